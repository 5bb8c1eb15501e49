/*
 * Binds a DeviceChangeCancelTipsViewModel and gives it this view. The close button goes to Close
 * and the confirm button goes to Ok, so cancelling a migration takes an explicit confirmation.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>取消数据迁移的确认提示</summary>
public partial class DeviceChangeCancelTipsView : UserControl
{
    public DeviceChangeCancelTipsViewModel ViewModel { get; }

    public DeviceChangeCancelTipsView(DeviceChangeCancelTipsViewModel vm)
    {
        DataContext = ViewModel = vm;
        vm.View = this;
        InitializeComponent();
    }

    private void Close_Click(object sender, RoutedEventArgs e) => ViewModel.Close();

    private void Ok_Click(object sender, RoutedEventArgs e) => ViewModel.Ok();
}
