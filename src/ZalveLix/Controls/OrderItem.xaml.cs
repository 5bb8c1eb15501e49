/*
 * Shows one order as a list item whose text fields are string dependency properties, plus plain
 * properties that UserControl_Loaded reads once to pick which panels are visible. An unchecked
 * checkbox keeps the item at a fixed height, and checking it lets the item grow to fit its
 * content. A hover shadow is added on mouse enter and removed on leave. For an order with
 * finishPay 2 whose close time is still ahead of SystemTime, Loaded starts a one-second countdown
 * in a DispatcherTimer. Unloaded stops that timer and a later Loaded starts it again, so the timer
 * field is shared across those handlers and the tick callback.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using ZalveLix.Foundation.Extensions;
using static System.Net.Mime.MediaTypeNames;

namespace ZalveLix.Controls
{
    /// <summary>
    /// 订单列表项
    /// </summary>
    public partial class OrderItem : UserControl
    {
        /// <summary>
        /// Every string property here defaults to the empty string, so an unset field shows blank
        /// rather than null.
        /// </summary>
        public static readonly DependencyProperty QuantityProperty =
            DependencyProperty.Register("Quantity", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty amountPriceProperty =
            DependencyProperty.Register("amountPrice", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// Registered under the name "OrderPrice", not "Price", so name-based bindings must use
        /// OrderPrice; the next field is likewise registered as "OrderPriceStr".
        /// </summary>
        public static readonly DependencyProperty PriceProperty =
            DependencyProperty.Register("OrderPrice", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty PriceStrProperty =
            DependencyProperty.Register("OrderPriceStr", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty OrderNoProperty =
            DependencyProperty.Register("OrderNo", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty VersionTypeProperty =
            DependencyProperty.Register("VersionType", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty BuyTypeProperty =
            DependencyProperty.Register("BuyType", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty DiscountProperty =
            DependencyProperty.Register("Discount", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty PayTypeProperty =
            DependencyProperty.Register("PayType", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty PayAwayProperty =
            DependencyProperty.Register("PayAway", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty CtimeProperty =
            DependencyProperty.Register("Ctime", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty ExceptTimeProperty =
            DependencyProperty.Register("ExceptTime", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty PayTimeProperty =
            DependencyProperty.Register("PayTime", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty GiveStarNumProperty =
            DependencyProperty.Register("GiveStarNum", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty RenewRbdMoneyProperty =
            DependencyProperty.Register("RenewRbdMoney", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty RenewRbdDayProperty =
            DependencyProperty.Register("RenewRbdDay", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// Unlike the fields above it is private and not readonly, but it is still registered as
        /// "IsSelected" with a false default; the IsSelected wrapper is its only use in this class.
        /// </summary>
        private static DependencyProperty m_isSelectedProperty =
        DependencyProperty.Register("IsSelected", typeof(bool), typeof(OrderItem), new PropertyMetadata(false));

        public OrderItem()
        {
            InitializeComponent();
        }

        #region 属性

        public string Quantity { get { return (string)GetValue(QuantityProperty); } set { SetValue(QuantityProperty, value); } }

        public string amountPrice { get { return (string)GetValue(amountPriceProperty); } set { SetValue(amountPriceProperty, value); } }

        public string OrderPrice { get { return (string)GetValue(PriceProperty); } set { SetValue(PriceProperty, value); } }

        public string OrderPriceStr { get { return (string)GetValue(PriceStrProperty); } set { SetValue(PriceStrProperty, value); } }

        public string Description { get { return (string)GetValue(DescriptionProperty); } set { SetValue(DescriptionProperty, value); } }

        public string OrderNo { get { return (string)GetValue(OrderNoProperty); } set { SetValue(OrderNoProperty, value); } }

        public string VersionType { get { return (string)GetValue(VersionTypeProperty); } set { SetValue(VersionTypeProperty, value); } }

        public string BuyType { get { return (string)GetValue(BuyTypeProperty); } set { SetValue(BuyTypeProperty, value); } }

        public string Discount { get { return (string)GetValue(DiscountProperty); } set { SetValue(DiscountProperty, value); } }

        public string PayType { get { return (string)GetValue(PayTypeProperty); } set { SetValue(PayTypeProperty, value); } }

        public string PayAway { get { return (string)GetValue(PayAwayProperty); } set { SetValue(PayAwayProperty, value); } }

        public string Ctime { get { return (string)GetValue(CtimeProperty); } set { SetValue(CtimeProperty, value); } }

        public string ExceptTime { get { return (string)GetValue(ExceptTimeProperty); } set { SetValue(ExceptTimeProperty, value); } }

        public string PayTime { get { return (string)GetValue(PayTimeProperty); } set { SetValue(PayTimeProperty, value); } }

        public string GiveStarNum { get { return (string)GetValue(GiveStarNumProperty); } set { SetValue(GiveStarNumProperty, value); } }

        public string RenewRbdMoney { get { return (string)GetValue(RenewRbdMoneyProperty); } set { SetValue(RenewRbdMoneyProperty, value); } }

        public string RenewRbdDay { get { return (string)GetValue(RenewRbdDayProperty); } set { SetValue(RenewRbdDayProperty, value); } }

        public bool IsSelected { get { return (bool)GetValue(m_isSelectedProperty); } set { SetValue(m_isSelectedProperty, value); } }

        #endregion

        /// <summary>
        /// These are plain CLR properties, so setting them raises no change notification. payType,
        /// closeTime, finishPay and SystemTime are read only in UserControl_Loaded, so they must be
        /// assigned before the control loads to have any effect.
        /// </summary>
        public string totalPrice { get; set; }

        public int payType { get; set; }

        public long closeTime { get; set; }

        public int finishPay { get; set; }

        public long SystemTime { get; set; }

        /// <summary>
        /// 安卓版本
        /// </summary>
        public string androidVersion { get; set; }

        //手机id
        public string id { get; set; }

        #region 事件
        /// <summary>
        /// checkbox选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // A NaN height makes the panel size to its content, so the item expands while the box
            // is checked.
            sp.Height = double.NaN;
        }

        /// <summary>
        /// checkbox取消选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking returns the panel to its fixed 65-unit height.
            sp.Height = 65;
        }
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // A new shadow effect is built on every mouse enter from a hex color string, and
            // UserControl_MouseLeave clears it.
            Effect = new DropShadowEffect
            {
                BlurRadius = 8,
                Color = "#3666F2".Color(),
                Opacity = 0.09,
                ShadowDepth = 3,
                Direction = -90,
            };
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            Effect = null;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // payType 5 swaps the price panel for the activation-code panel; any other value
            // leaves both as declared in XAML.
            if (payType == 5)
            {
                spPrice.Visibility = Visibility.Collapsed;
                spActivationCode.Visibility = Visibility.Visible;
            }
            //未支付
            if (finishPay == 2)
            {
                // Both values are multiplied by 10,000,000, the number of 100-nanosecond ticks in
                // one second, so SystemTime and closeTime are treated as whole seconds. Comparing
                // against SystemTime rather than the local clock ties expiry to the supplied time.
                var now = V.GetDateTimeUTC1970FromTicks(SystemTime * 10000000);

                var close = V.GetDateTimeUTC1970FromTicks(closeTime * 10000000);
                // When the close time is already past, the countdown panel is hidden and the two
                // other panels are switched. Otherwise the remaining time is shown and counted
                // down.
                if (close < now)
                {
                    //已失效                    
                    this.spTimer.Visibility = Visibility.Collapsed;
                    this.spPay.Visibility = Visibility.Visible;
                    this.spFinishPay.Visibility = Visibility.Collapsed;
                }
                else
                {

                    var oneSeconds = new TimeSpan(0, 0, 1);
                    TimeSpan time = close - now;
                    // Only the Minutes and Seconds parts are formatted, so hours are dropped: 1 h
                    // 5 min 3 s remaining displays as "05:03".
                    this.lbTimer.Content = $"{time.Minutes:00}:{time.Seconds:00}";

                    // The timer is created on the first qualifying load only. A later load after
                    // Unloaded restarts the existing timer, whose callback keeps counting down the
                    // time value it captured when it was created.
                    if (timer == null)
                    {
                        timer = VTimer.Timer(1000, t =>
                         {
                             // The guard covers a time already at or below zero. Normally each
                             // tick subtracts one second, for example from 00:01 down to 00:00,
                             // and the zero check below then stops the timer with "00:00" shown.
                             if (time.TotalSeconds <= 0) { timer?.Stop(); return; }
                             time -= oneSeconds;
                             this.lbTimer.Content = $"{time.Minutes:00}:{time.Seconds:00}";
                             if (time.TotalSeconds == 0)
                             {
                                 timer?.Stop();
                             }
                         });
                    }
                    else
                    {
                        timer.Start();
                    }
                }
            }

        }


        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops the countdown while the control is out of the visual tree; UserControl_Loaded
            // restarts it.
            timer?.Stop();
        }
        #endregion

        /// <summary>
        /// Stays null until a load finds finishPay 2 and a close time not yet reached.
        /// </summary>
        private DispatcherTimer timer;
    }
}
