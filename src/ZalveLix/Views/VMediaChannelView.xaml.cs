/*
 * Shows a media channel window bound to VMediaChannelViewModel. The constructor copies the phone's
 * disk name, keeps the view model and links it back before the XAML loads. Enter restores the
 * window from maximized.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Input;
using ZalveLix.ViewModels;

namespace ZalveLix.Views;

/// <summary>
/// VMediaChannelView.xaml 的交互逻辑
/// </summary>
public partial class VMediaChannelView : Window
{
    public VMediaChannelView(VMediaChannelViewModel vm)
    {
        // The disk name is read once here, so later changes to vm.Phone are not reflected.
        DiskName = vm.Phone.diskName;
        ViewModel = vm;
        vm.View = this;
        DataContext = vm;
        InitializeComponent();
    }

    public string DiskName { get; private set; }

    public VMediaChannelViewModel ViewModel { get; set; }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Enter is handled only while the window is maximized; in every other case the key passes
        // on unhandled.
        if (e.Key == Key.Enter && WindowState == WindowState.Maximized)
        {
            WindowState = WindowState.Normal;
            e.Handled = true;
        }
    }
}
