using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ZalveLix.Controls;

/// <summary>订单记录中的云盘购买/续费订单行</summary>
public partial class DiskOrderItem : UserControl
{
    private DispatcherTimer timer;

    public DiskOrderItem()
    {
        InitializeComponent();
    }

    /// <summary>
    /// These are plain properties with no change notification. UserControl_Loaded reads them once,
    /// so they must be set before the control loads.
    /// </summary>
    public string OrderNo { get; set; }
    public string DiskName { get; set; }
    public string Description { get; set; }
    public string OrderPrice { get; set; }
    public string BuyType { get; set; }
    public string OrderPriceStr { get; set; }
    public string VersionType { get; set; }
    public string Discount { get; set; }
    public string PayAway { get; set; }
    public string PayType { get; set; }
    public string Ctime { get; set; }
    public string CouponValue { get; set; }
    public string myOrderNum { get; set; }
    public string totalPrice { get; set; }
    public string payType { get; set; }
    public long closeTime { get; set; }
    public long SystemTime { get; set; }
    public int finishPay { get; set; }
    public string id { get; set; }

    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(DiskOrderItem), new PropertyMetadata(false));
    public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }

    private void Expand_Checked(object sender, RoutedEventArgs e) => sp.Height = double.NaN;

    private void Expand_Unchecked(object sender, RoutedEventArgs e) => sp.Height = 65;

    private void UserControl_Unloaded(object sender, RoutedEventArgs e) => timer?.Stop();

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Labels are filled by hand rather than bound. A property changed after this point reaches
        // the UI only on the next Loaded.
        lbDiskName.Content = DiskName;
        lbtotalPrice.Content = VersionType;
        lbOrderNo.Content = OrderNo;
        lbBuyType.Content = BuyType;
        lbDescription.Content = Description;
        lbOrderPrice.Content = OrderPrice;
        lbPayType.Content = PayType;
        lbPayAway.Content = PayAway;
        lbCtime.Content = Ctime;
        lbDiscount.Content = Discount;
        lbCouponValue.Content = CouponValue;
        // Resume on reload; the countdown is created only on the first load.
        timer?.Start();
        timer ??= OrderItemCountdown.Start(lbTimer, spTimer, spPay, spFinishPay, finishPay, closeTime, SystemTime);
    }
}
