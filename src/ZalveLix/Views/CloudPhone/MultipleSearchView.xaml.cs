/*
 * Loads the XAML and gives the MultipleSearchViewModel that the XAML set as DataContext a
 * reference to this view.
 */
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

public partial class MultipleSearchView : UserControl
{
    public MultipleSearchView()
    {
        InitializeComponent();
        ((MultipleSearchViewModel)DataContext).View = this;
    }
}
