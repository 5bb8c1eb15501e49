/*
 * Hosts the purchase tabs. The constructor links the view and BuyViewModel both ways, and each
 * tab's Checked handler asks the view model to switch to its page.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>购买中心：购买、续费、批量购买、订单四个标签（BuyViewModel.ToPage 决定初始标签）</summary>
public partial class BuyView : UserControl
{
    public BuyViewModel ViewModel { get; }

    public BuyView(BuyViewModel vm)
    {
        // ViewModel is assigned before InitializeComponent because a tab checked in the markup
        // raises Checked while the markup loads, and that handler calls ViewModel.
        DataContext = ViewModel = vm;
        vm.View = this;
        InitializeComponent();
    }

    private void BuyView_Loaded(object sender, RoutedEventArgs e) => ViewModel.Loaded();

    private void Buy_Checked(object sender, RoutedEventArgs e) => ViewModel.ToBuy();

    private void Renewal_Checked(object sender, RoutedEventArgs e) => ViewModel.ToRenewal();

    private void BuyBatch_Checked(object sender, RoutedEventArgs e) => ViewModel.ToBuyBatch();

    private void Order_Checked(object sender, RoutedEventArgs e) => ViewModel.ToOrder();
}
