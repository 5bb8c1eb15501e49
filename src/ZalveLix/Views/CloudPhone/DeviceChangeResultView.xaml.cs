/*
 * Binds a DeviceChangeResultViewModel, hands it this view and exposes it as ViewModel. The close
 * button is the only event forwarded.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>设备更换已提交的结果提示</summary>
public partial class DeviceChangeResultView : UserControl
{
    public DeviceChangeResultViewModel ViewModel { get; }

    public DeviceChangeResultView(DeviceChangeResultViewModel vm)
    {
        DataContext = ViewModel = vm;
        vm.View = this;
        InitializeComponent();
    }

    private void Close_Click(object sender, RoutedEventArgs e) => ViewModel.Close();
}
