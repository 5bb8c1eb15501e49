/*
 * Binds a DeviceChangeOrderViewModel and gives it this view, then forwards load, close and buy
 * clicks. Loaded runs the view model's setup once the control is in the tree.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>设备更换需补差价：选择支付方式并支付</summary>
public partial class DeviceChangeOrderView : UserControl
{
    public DeviceChangeOrderViewModel ViewModel { get; }

    public DeviceChangeOrderView(DeviceChangeOrderViewModel vm)
    {
        DataContext = ViewModel = vm;
        vm.View = this;
        InitializeComponent();
    }

    private void DeviceChangeOrderView_Loaded(object sender, RoutedEventArgs e) => ViewModel.Loaded();

    private void Close_Click(object sender, RoutedEventArgs e) => ViewModel.Close();

    private void Buy_Click(object sender, RoutedEventArgs e) => ViewModel.Buy();
}
