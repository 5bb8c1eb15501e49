/*
 * Binds a DeviceChangeTipsViewModel and hands it this view. The close button goes to Close and the
 * confirm button goes to Ok.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>设备更换（数据迁移）失败的处理提示</summary>
public partial class DeviceChangeTipsView : UserControl
{
    public DeviceChangeTipsViewModel ViewModel { get; }

    public DeviceChangeTipsView(DeviceChangeTipsViewModel vm)
    {
        DataContext = ViewModel = vm;
        vm.View = this;
        InitializeComponent();
    }

    private void Close_Click(object sender, RoutedEventArgs e) => ViewModel.Close();

    private void Ok_Click(object sender, RoutedEventArgs e) => ViewModel.Ok();
}
