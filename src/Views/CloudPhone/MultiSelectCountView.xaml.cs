using System.Windows;
using System.Windows.Controls;
using ZalveLix.Foundation.AppMixDependencyProperty;

namespace ZalveLix.Views.CloudPhone;

public partial class MultiSelectCountView : UserControl
{
    public MultiSelectCountView()
    {
        InitializeComponent();
    }
}
