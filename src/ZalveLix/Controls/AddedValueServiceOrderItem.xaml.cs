using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ZalveLix.Models;

namespace ZalveLix.Controls;

/// <summary>订单记录中的增值服务订单行</summary>
public partial class AddedValueServiceOrderItem : UserControl
{
    private readonly OrderModel order;
    private DispatcherTimer timer;

    public AddedValueServiceOrderItem(OrderModel order)
    {
        this.order = order;
        InitializeComponent();
        DataContext = order;
    }

    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(AddedValueServiceOrderItem), new PropertyMetadata(false));
    public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }

    /// <summary>
    /// NaN lets the panel size to its content while expanded; unchecking clips it back to a fixed
    /// 65.
    /// </summary>
    private void Expand_Checked(object sender, RoutedEventArgs e) => sp.Height = double.NaN;

    private void Expand_Unchecked(object sender, RoutedEventArgs e) => sp.Height = 65;

    private void UserControl_Unloaded(object sender, RoutedEventArgs e) => timer?.Stop();

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // A reload only resumes the timer stopped in Unloaded. ??= builds it on the first load
        // alone, so each item holds at most one countdown. A null systemTime is passed as 0.
        timer?.Start();
        timer ??= OrderItemCountdown.Start(lbTimer, spTimer, spPay, spFinishPay, order.finishPay, order.closeTime, order.systemTime ?? 0);
    }
}
