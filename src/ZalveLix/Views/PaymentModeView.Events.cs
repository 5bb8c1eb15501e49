using System.Windows;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views;

/// <summary>PaymentModeView 的事件：加载时读取星币余额</summary>
public partial class PaymentModeView
{
    /// <summary>
    /// Does nothing when DataContext is not a PaymentModeViewModel.
    /// </summary>
    private void PaymentModeView_Loaded(object sender, RoutedEventArgs e)
    {
        (DataContext as PaymentModeViewModel)?.Loaded();
    }
}
