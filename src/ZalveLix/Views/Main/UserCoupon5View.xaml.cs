/*
 * Creates its own UserCoupon5ViewModel instead of receiving one, and links it to this view.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.Main;

namespace ZalveLix.Views.Main;

/// <summary>支付后赠送优惠券的提示弹窗</summary>
public partial class UserCoupon5View : UserControl
{
    public UserCoupon5ViewModel ViewModel { get; }

    public UserCoupon5View()
    {
        DataContext = ViewModel = new UserCoupon5ViewModel();
        ViewModel.View = this;
        InitializeComponent();
    }

    private void Close_Click(object sender, RoutedEventArgs e) => ViewModel.Close();

    private void ToBuy_Click(object sender, RoutedEventArgs e)
    {
        // Close comes before ToBuy, so the purchase step runs after this popup has been dismissed.
        ViewModel.Close();
        ViewModel.ToBuy();
    }
}
