/*
 * Loads the XAML of the toast control and holds no logic of its own.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ZalveLix.ViewModels;

namespace ZalveLix.Views;

/// <summary>
/// VToastView.xaml 的交互逻辑
/// </summary>
public partial class VToastView : UserControl
{
    public VToastView()
    {
        InitializeComponent();
    }
}
