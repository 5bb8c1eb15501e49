/*
 * Binds an OrderPayViewModel and pairs Loaded with Unloaded, so whatever the view model starts on
 * load can be stopped when the control leaves the tree. The close button goes to Close.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.Main;

namespace ZalveLix.Views.Main;

/// <summary>弹窗内支付（设备更换订单）：微信/支付宝二维码或星币扣费，等待支付结果</summary>
public partial class OrderPayView : UserControl
{
    public OrderPayViewModel ViewModel { get; }

    public OrderPayView(OrderPayViewModel vm)
    {
        DataContext = ViewModel = vm;
        vm.View = this;
        InitializeComponent();
    }

    private void OrderPayView_Loaded(object sender, RoutedEventArgs e) => ViewModel.Loaded();

    private void OrderPayView_Unloaded(object sender, RoutedEventArgs e) => ViewModel.Unloaded();

    private void Close_Click(object sender, RoutedEventArgs e) => ViewModel.Close();
}
