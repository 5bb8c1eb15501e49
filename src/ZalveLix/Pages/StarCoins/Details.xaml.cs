/*
 * Shows one star-coin order's details from a VRecord and switches the panels between a paid layout
 * and an unpaid one that offers paying or cancelling. For unpaid orders (status "2"), loading the
 * page starts a one-second countdown built from the server's system time and the order's close
 * time. Paying by Alipay opens the Alipay URI through the shell and starts a two-second poll that
 * moves to the pay result page once a result comes back; WeChat opens a modal payment window
 * instead. Unloading stops both timers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ZalveLix;
using ZalveLix.Common;
using ZalveLix.Foundation;
using static ZalveLix.Foundation.Extensions.StringExtension;
using ZalveLix.Models;

namespace ZalveLix.Pages.StarCoins
{
    /// <summary>
    /// Details.xaml 的交互逻辑
    /// </summary>
    public partial class Details : UserControl
    {


        public Details()
        {
            InitializeComponent();
        }

        public long closeTime = 0;
        public long SystemTime = 0;
        public string myOrderNum = "";
        public string payType = "";
        public string Price = "";
        public string finishPayStatus = "";
        public List<Run> NavList { get; set; } = new List<Run>();
        /// <summary>
        /// Copies the record into fields for the handlers. The ￥ sign is trimmed from the price so
        /// it can be parsed later, e.g. "￥12.5" is stored as "12.5" and shown as "12.5元".
        /// </summary>
        public Details(VRecord record) : this()
        {
            myOrderNum = record.myOrderNum;
            payType = record.payType;
            Price = record.totalAmount.Trim('￥');
            finishPayStatus = record.finishPayStatus.ToString();
            closeTime = record.closeTime;
            SystemTime = record.SystemTime;
            yhj.Content = string.IsNullOrWhiteSpace(record.couponRemark) ? "无" : record.couponRemark;
            xcount.Text = record.totalStarCoin ?? "";
            lbPrice.Content = record.totalAmount ?? "";
            je.Content = record.totalAmount.Trim('￥') + "元";
            po.Content = record.myOrderNum ?? "";
            ctime.Content = record.ctime ?? "";
            status.Content = record.stringPayType ?? "";
            fs.Content = record.payType ?? "";
            time.Content = record.buyTime ?? "";
            // Status "1" gets the finished layout, with the countdown hidden and the pay buttons
            // collapsed. Any other status shows the countdown, the unpaid label and the pay panel.
            if (record.finishPayStatus.ToString() == "1")
            {
                spTimer.Width = 460;
                spPrice.Margin = new Thickness(0);
                spweifuk.Visibility = Visibility.Collapsed;
                spTimer.Visibility = Visibility.Hidden;
                spPay.Visibility = Visibility.Collapsed;
                spFinishPay.Visibility = Visibility.Visible;
            }
            else
            {
                spTimer.Width = 240;
                spPrice.Margin = new Thickness(80, 0, 0, 0);
                spweifuk.Visibility = Visibility.Visible;
                spTimer.Visibility = Visibility.Visible;
                spPay.Visibility = Visibility.Visible;
                spFinishPay.Visibility = Visibility.Collapsed;
            }
        }

        private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }


        System.Windows.Threading.DispatcherTimer timer1;
        /// <summary>
        /// The timer is only created on the first call, so clicking pay again does not start a
        /// second two-second poll.
        /// </summary>
        private void CheckPayResult()
        {
            if (timer1 == null)
            {
                timer1 = VTimer.Timer(2000, t =>
                {
                    CheckResult();
                });
            }
        }

        private async void btnPay_Click(object sender, RoutedEventArgs e)
        {
            // The order is checked with the server before any payment starts. If the call fails or
            // the result is not a success, the user only sees the "expired" toast.
            var res = (await Http.GetAsync(ApiUri.CancelOrderHandle + "?myOrderNum=" + myOrderNum, V.AuthorizationHeader)).Json<ApiResult>();
            if (res?.IsSuccess ?? false)
            {

                // payType may hold either a numeric code or the display name, so both forms are
                // matched.
                if (payType == "1" || payType == "支付宝")
                {
                    WindowsShell.Start(ApiUri.CPhoneAliPay + "?myOrderNum=" + myOrderNum);
                    CheckPayResult();
                }

                if (payType == "2" || payType == "微信")
                {
                    // The price is shown with two decimals, e.g. "12.5" becomes "12.50".
                    var window = new WindowViews.winOrderPaytype()
                    {
                        Owner = V.MainWindow,
                        price = Price.ToDouble().ToString("0.00"),
                        myOrderNum = myOrderNum,
                        BuyType = 2
                    };
                    window.ShowDialog();
                }
            }
            else
            {
                WindowViews.VToastBox.Show(V.MainWindow, "订单已过期", 60, 170, 2000, WindowViews.VToastState.Warning);
            }
        }
        System.Windows.Threading.DispatcherTimer timer2;
        private async void btnCancelPay_Click(object sender, RoutedEventArgs e)
        {
            var res = (await Http.GetAsync(ApiUri.CancelOrder + "?myOrderNum=" + myOrderNum, V.AuthorizationHeader)).Json<ApiResult>();
            // On success the page switches to the finished layout, labelled as cancelled, and the
            // countdown stops.
            if (res?.IsSuccess ?? false)
            {
                spweifuk.Visibility = Visibility.Collapsed;
                spTimer.Width = 400;
                spTimer.Visibility = Visibility.Hidden;
                spPay.Visibility = Visibility.Collapsed;
                spFinishPay.Visibility = Visibility.Visible;
                lbfk.Content = "已取消";
                timer2?.Stop();

            }
            else
            {
                WindowViews.VToastBox.Show(V.MainWindow, "取消订单失败", 60, 170, 2000, WindowViews.VToastState.Warning);
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Only orders with status "2" get a countdown.
            if (finishPayStatus == "2")
            {
                var systemTime = V.GetDateTimeUTC1970(SystemTime);
                var closeTimeSpan = V.GetDateTimeUTC1970(closeTime);
                var remaining = closeTimeSpan - systemTime;
                // Only the Minutes and Seconds parts of the span are taken, so a span of 1:05:30
                // starts the countdown at 05:30.
                var minute = remaining.Minutes;
                var second = remaining.Seconds;
                if (timer2 == null)
                {
                    timer2 = VTimer.Timer(1000, t =>
                    {
                        // Each tick takes one second off. When the seconds go below zero while
                        // minutes remain, they wrap to 59 and one minute is taken off, so 02:00
                        // becomes 01:59.
                        second = --second;
                        if (minute > 0 && second < 0)
                        {
                            second = 59;
                            if (minute > 0)
                            {
                                minute = --minute;
                            }
                        }
                        // At 00:00 the timer is stopped and cleared, and the label keeps showing
                        // 00:00.
                        if (minute == 0 && second == 0)
                        {
                            timer2?.Stop();
                            timer2 = null;
                        }
                        lbTimer.Content = $"{minute:00}:{second:00}";
                    });
                }
            }
        }

        /// <summary>
        /// Appending seven zeros turns a count of seconds into 100-nanosecond ticks (1 s =
        /// 10,000,000 ticks). For example "60" gives 600000000 ticks, which is 60 seconds added to
        /// the epoch in local time. Input that is not a number makes long.Parse throw.
        /// </summary>
        public static DateTime GetTime(string timeStamp)
        {
            DateTime dt_1970 = TimeZoneInfo.ConvertTimeFromUtc(new DateTime(1970, 1, 1), TimeZoneInfo.Local);
            long lTime = long.Parse(timeStamp + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dt_1970.Add(toNow);
        }

        /// <summary>
        /// Stops both timers so they do not keep ticking after the control leaves the screen.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            timer1?.Stop();
            timer2?.Stop();
        }

        private async void CheckResult()
        {
            try
            {
                var result = (await ZalveLix.Business.VLogic.GetOrderResult(myOrderNum));
                // Status 5002 returns without navigating, so the next poll tick asks again.
                if (result?.status == 5002)
                {
                    return;
                }
                if (result?.As() != null)
                {
                    // The breadcrumb change and the navigation run through the Dispatcher because
                    // they touch the UI.
                    Dispatcher.Invoke(() =>
                    {
                        NavList.Add(UINav.RunText("支付结果"));
                        UINav.Navigate(new Pages.Main.PayResult { BuyType = 2, Order = new OrderModel { myOrderNum = myOrderNum } }, NavList);
                    });
                }

            }
            catch (LogoutException ex)
            {
                throw ex;
            }
            catch (Exception ex) { throw ex; }
        }

    }
}
