/*
 * Code-behind with no logic of its own; the constructor only loads the XAML-defined panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalveLix.Views.CloudPhone;

/// <summary>
/// RenewalView.xaml 的交互逻辑
/// </summary>
public partial class RenewalView : UserControl
{
    public RenewalView()
    {
        InitializeComponent();
    }
}
