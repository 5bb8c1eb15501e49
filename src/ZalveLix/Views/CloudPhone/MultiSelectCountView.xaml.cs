/*
 * Loads the XAML, then hands this view to the MultiSelectCountViewModel that the XAML set as
 * DataContext; the cast needs InitializeComponent to have set it first.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

public partial class MultiSelectCountView : UserControl
{
    public MultiSelectCountView()
    {
        InitializeComponent();
        ((MultiSelectCountViewModel)DataContext).View = this;
    }
}
