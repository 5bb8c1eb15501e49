/*
 * Code-behind for the billing rules dialog. It sets the view model as DataContext, starts loading
 * when the view loads, and closes through the view model.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>计时云手机计费规则与剩余时长倒计时</summary>
public partial class BillingRulesView : UserControl
{
    public BillingRulesViewModel ViewModel { get; }

    public BillingRulesView(BillingRulesViewModel vm)
    {
        DataContext = ViewModel = vm;
        vm.View = this;
        InitializeComponent();
    }

    private void BillingRulesView_Loaded(object sender, RoutedEventArgs e) => ViewModel.Loaded();

    private void Close_Click(object sender, RoutedEventArgs e) => ViewModel.Close();
}
