/*
 * Binds OptionsViewModel. Closing finds the window that hosts this control and closes it, doing
 * nothing when the control isn't in a window.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.Main;

namespace ZalveLix.Views.Main;

/// <summary>设置页：快捷键、云机窗口尺寸与位置、列表模式、协议、检查更新</summary>
public partial class OptionsView : UserControl
{
    public OptionsView(OptionsViewModel vm)
    {
        vm.View = this;
        DataContext = vm;
        InitializeComponent();
    }

    private void Close_Click(object sender, RoutedEventArgs e) => Window.GetWindow(this)?.Close();
}
