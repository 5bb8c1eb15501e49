/*
 * Binds a ClipboardDeviceListViewModel after the markup loads, hands it this view, and routes the
 * close button to its Close method.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels;

namespace ZalveLix.Views.CloudPhone;

/// <summary>
/// 剪贴板按序粘贴的设备顺序
/// </summary>
public partial class ClipboardDeviceListView : UserControl
{
    private readonly ClipboardDeviceListViewModel vm;

    public ClipboardDeviceListView(ClipboardDeviceListViewModel vm)
    {
        this.vm = vm;
        InitializeComponent();
        DataContext = vm;
        vm.View = this;
    }

    private void Close_Click(object sender, RoutedEventArgs e) => vm.Close();
}
