/*
 * Shows one order or device-change record as a card whose text values are held in string
 * dependency properties for the XAML to display. When the card loads, payType and finishPay decide
 * which panels appear. For finishPay 2 it counts down once per second from the gap between
 * closeTime and SystemTime. Checking the checkbox expands the card and unchecking folds it back.
 * The Loaded and Unloaded handlers share the single timer field: Unloaded stops it and a later
 * Loaded resumes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using ZalveLix.Foundation.Extensions;

namespace ZalveLix.Controls
{
    /// <summary>
    /// OrderDeviceChangeItem.xaml 的交互逻辑
    /// </summary>
    public partial class OrderDeviceChangeItem : UserControl
    {
        /// <summary>
        /// Created on the first Loaded that needs a countdown and reused after that, so one card
        /// never holds more than one timer.
        /// </summary>
        private DispatcherTimer timer;
        public OrderDeviceChangeItem()
        {
            InitializeComponent();

        }
        public static readonly DependencyProperty QuantityProperty = DependencyProperty.Register(nameof(Quantity), typeof(string), typeof(OrderDeviceChangeItem), new FrameworkPropertyMetadata(""));
        /// <summary>
        /// Only assignments made through this CLR setter run the check below. Values written
        /// straight to the property with SetValue skip it.
        /// </summary>
        public string Quantity { get => (string)GetValue(QuantityProperty); set
            {
                // The unit character is trimmed from both ends before parsing, so "3台" parses to 3
                // and shows the panel. Text that fails to parse leaves quantity at 0, which keeps
                // the panel as it is.
                int.TryParse(value?.Trim('台'),out int quantity);
                if (!string.IsNullOrWhiteSpace(value) && quantity > 1)
                {
                    // The panel is only ever made visible here and never hidden again, so a later
                    // value of 1 leaves it showing.
                    spQuantity.Visibility = Visibility.Visible;
                }
                SetValue(QuantityProperty, value);
            }
        }

        public string totalPrice { get; set; }
        public static readonly DependencyProperty totalAmountProperty = DependencyProperty.Register(nameof(totalAmount), typeof(string), typeof(OrderDeviceChangeItem), new FrameworkPropertyMetadata(""));
        public string totalAmount { get => (string)GetValue(totalAmountProperty); set => SetValue(totalAmountProperty, value); }

        public static readonly DependencyProperty amountPriceProperty = DependencyProperty.Register(nameof(amountPrice), typeof(string), typeof(OrderDeviceChangeItem), new FrameworkPropertyMetadata(""));
        public string amountPrice { get => (string)GetValue(amountPriceProperty); set => SetValue(amountPriceProperty, value); }

        /// <summary>
        /// The field is named PriceProperty, but the property is registered as OrderPrice, which is
        /// the name a binding has to use.
        /// </summary>
        public static readonly DependencyProperty PriceProperty = DependencyProperty.Register(nameof(OrderPrice), typeof(string), typeof(OrderDeviceChangeItem), new FrameworkPropertyMetadata(""));
        public string OrderPrice { get => (string)GetValue(PriceProperty); set => SetValue(PriceProperty, value); }

        public static readonly DependencyProperty PriceStrProperty = DependencyProperty.Register(nameof(OrderPriceStr), typeof(string), typeof(OrderDeviceChangeItem), new FrameworkPropertyMetadata(""));
        public string OrderPriceStr { get => (string)GetValue(PriceStrProperty); set => SetValue(PriceStrProperty, value); }

        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(nameof(Description), typeof(string), typeof(OrderDeviceChangeItem), new FrameworkPropertyMetadata(""));
        public string Description { get => (string)GetValue(DescriptionProperty); set => SetValue(DescriptionProperty, value); }

        public static readonly DependencyProperty OrderNoProperty = DependencyProperty.Register(nameof(OrderNo), typeof(string), typeof(OrderDeviceChangeItem), new FrameworkPropertyMetadata(""));
        public string OrderNo { get => (string)GetValue(OrderNoProperty); set => SetValue(OrderNoProperty, value); }

        public static readonly DependencyProperty BuyTypeProperty = DependencyProperty.Register(nameof(BuyType), typeof(string), typeof(OrderDeviceChangeItem), new FrameworkPropertyMetadata(""));
        public string BuyType { get => (string)GetValue(BuyTypeProperty); set => SetValue(BuyTypeProperty, value); }

        public static readonly DependencyProperty PayTypeProperty = DependencyProperty.Register(nameof(PayType), typeof(string), typeof(OrderDeviceChangeItem), new FrameworkPropertyMetadata(""));
        public string PayType { get => (string)GetValue(PayTypeProperty); set => SetValue(PayTypeProperty, value); }

        public static readonly DependencyProperty PayAwayProperty = DependencyProperty.Register(nameof(PayAway), typeof(string), typeof(OrderDeviceChangeItem), new FrameworkPropertyMetadata(""));
        public string PayAway { get => (string)GetValue(PayAwayProperty); set => SetValue(PayAwayProperty, value); }

        public static readonly DependencyProperty CtimeProperty = DependencyProperty.Register(nameof(Ctime), typeof(string), typeof(OrderDeviceChangeItem), new FrameworkPropertyMetadata(""));
        public string Ctime { get => (string)GetValue(CtimeProperty); set => SetValue(CtimeProperty, value); }

        public static readonly DependencyProperty PayTimeProperty = DependencyProperty.Register(nameof(PayTime), typeof(string), typeof(OrderDeviceChangeItem), new FrameworkPropertyMetadata(""));
        public string PayTime { get => (string)GetValue(PayTimeProperty); set => SetValue(PayTimeProperty, value); }

        /// <summary>
        /// Registered as "IsSelected" through a private field, with a default of false.
        /// </summary>
        private static DependencyProperty m_isSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(OrderDeviceChangeItem), new PropertyMetadata(false));
        /// <summary>
        /// 获取或设置一个布尔值,该值指示该项是否被选中
        /// </summary>
        public bool IsSelected
        {
            get => (bool)GetValue(m_isSelectedProperty);
            set => SetValue(m_isSelectedProperty, value);
        }

        /// <summary>
        /// This and the following plain properties are read only in UserControl_Loaded, so they
        /// must be set before the control loads.
        /// </summary>
        public int payType { get; set; } = 0;
        public long closeTime { get; set; } = 0;
        public int finishPay { get; set; }
        public long SystemTime { get; set; }
        public string androidVersion { get; set; }

        public string id { get; set; }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // NaN lets the height follow the content, so the card expands to show everything.
            sp.Height = double.NaN;
        }


        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Folds the card back to a fixed 65-pixel strip.
            sp.Height = 65;
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hover shadow, built from the hex colour string, is set on enter and removed on
            // leave.
            Effect = new DropShadowEffect()
            {
                BlurRadius = 8,
                Color = "#3666F2".Color(),
                Opacity = 0.09,
                ShadowDepth = 3,
                Direction = -90
            };
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            Effect = null;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // For payType 5 the time label is renamed and the price and payment panels are hidden.
            // Hidden, not Collapsed, keeps their layout space.
            if (payType == 5)
            {
                lbcreateTime.Content = "兑换时间";
                spPrice.Visibility = Visibility.Hidden;
                spPayType.Visibility = Visibility.Hidden;
                spPayWay.Visibility = Visibility.Hidden;
                spPayTime.Visibility = Visibility.Hidden;
            }

            if (finishPay == 2)
            {
                // Both values are counted in seconds, so each is multiplied by TicksPerSecond
                // (10,000,000) before it is converted.
                var systemTime = V.GetDateTimeUTC1970FromTicks(SystemTime * TimeSpan.TicksPerSecond);
                var closeTimeUtc = V.GetDateTimeUTC1970FromTicks(closeTime * TimeSpan.TicksPerSecond);

                // An already-passed close time skips the countdown and shows the pay panel. Equal
                // times fall through and show "00:00", and the first tick then stops the timer.
                if (closeTimeUtc < systemTime)
                {
                    spTimer.Visibility = Visibility.Collapsed;
                    spPay.Visibility = Visibility.Visible;
                    spFinishPay.Visibility = Visibility.Hidden;
                    return;

                }

                var oneSeconds = TimeSpan.FromSeconds(1);
                var time = closeTimeUtc - systemTime;
                // Only minutes and seconds are shown, so 125 seconds gives "02:05", and so does
                // 3725 seconds, because the hour is left out.
                lbTimer.Content = $"{time.Minutes:00}:{time.Seconds:00}";
                if (timer == null)
                {
                    // The callback captures the local time variable from this call and counts it
                    // down by one second on each 1000 ms tick.
                    timer = VTimer.Timer(oneSeconds.TotalMilliseconds, t =>
                    {
                        // Guards against ticks that arrive after the countdown has already reached
                        // zero.
                        if (time.TotalSeconds <= 0) { timer?.Stop(); return; }
                        time -= oneSeconds;
                        lbTimer.Content = $"{time.Minutes:00}:{time.Seconds:00}";
                        if (time.TotalSeconds == 0)
                            timer?.Stop();

                    });
                }
                else
                {
                    // A later Loaded resumes the existing timer, and that timer keeps counting the
                    // value it captured when it was created. The difference computed above on this
                    // pass only updates the label.
                    timer.Start();
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pausing here keeps the timer from ticking while the card is off screen. The Loaded
            // handler restarts it.
            timer?.Stop();
        }
    }
}
