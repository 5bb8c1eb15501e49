/*
 * Shows one order as a card whose fields come from string dependency properties, with a hover
 * shadow, a checkbox that expands or collapses the detail panel, and a payment countdown. When the
 * control loads with paying equal to "2", it compares closeTime with SystemTime. If that deadline
 * has already passed, the timer panel is swapped for the pay panel; otherwise a once-a-second
 * timer counts the remaining minutes and seconds down into lbTimer. Unloading stops that timer and
 * a later load restarts it, so closeTime, SystemTime and paying must be set before the control is
 * loaded.
 */
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace ZalveLix.Controls {
    /// <summary>
    /// StarOrderItem.xaml 的交互逻辑
    /// </summary>
    public partial class StarOrderItem : UserControl {
        /// <summary>
        /// Every string property defaults to an empty string, so the getters return "" rather than
        /// null until a value is set.
        /// </summary>
        public static readonly DependencyProperty diskNameProperty = DependencyProperty.Register("diskName", typeof(string), typeof(StarOrderItem), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty PriceProperty = DependencyProperty.Register("StarOrderPrice", typeof(string), typeof(StarOrderItem), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("StarOrderDescription", typeof(string), typeof(StarOrderItem), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty myOrderNumProperty = DependencyProperty.Register("myOrderNum", typeof(string), typeof(StarOrderItem), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty bSizeProperty = DependencyProperty.Register("bSize", typeof(string), typeof(StarOrderItem), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty validTimeProperty = DependencyProperty.Register("validTime", typeof(string), typeof(StarOrderItem), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty MoneyProperty = DependencyProperty.Register("Money", typeof(string), typeof(StarOrderItem), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty cTimeProperty = DependencyProperty.Register("cTime", typeof(string), typeof(StarOrderItem), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty exceptTimeProperty = DependencyProperty.Register("exceptTime", typeof(string), typeof(StarOrderItem), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty finishPayProperty = DependencyProperty.Register("finishPay", typeof(string), typeof(StarOrderItem), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty payTypeProperty = DependencyProperty.Register("payType", typeof(string), typeof(StarOrderItem), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty finishTimeProperty = DependencyProperty.Register("finishTime", typeof(string), typeof(StarOrderItem), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty usernameProperty = DependencyProperty.Register("username", typeof(string), typeof(StarOrderItem), new FrameworkPropertyMetadata(""));
        /// <summary>
        /// Registered under the name IsSelected and read and written only through the IsSelected
        /// wrapper below; defaults to false.
        /// </summary>
        static DependencyProperty m_isStarSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(StarOrderItem), new PropertyMetadata(false));
        /// <summary>
        /// These are plain properties, not dependency properties, so bindings read their values but
        /// get no notice when they change later.
        /// </summary>
        public string singleMoney { set; get; } = "";
        public string singleStar { set; get; } = "";
        public string id { set; get; } = "";
        public string paying { set; get; } = "";
        public string totalPrice { set; get; } = "";
        /// <summary>
        /// Created on the first load of a pending order, stopped on unload, and set back to null
        /// when the countdown reaches 00:00 so that a later load builds a new one.
        /// </summary>
        private DispatcherTimer? timer = null;

        public StarOrderItem() {
            InitializeComponent();
        }

        public string diskName {
            get => (string)GetValue(diskNameProperty);
            set => SetValue(diskNameProperty, value);
        }

        public string StarOrderPrice {
            get => (string)GetValue(PriceProperty);
            set => SetValue(PriceProperty, value);
        }

        public string StarOrderDescription {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public string myOrderNum {
            get => (string)GetValue(myOrderNumProperty);
            set => SetValue(myOrderNumProperty, value);
        }

        public string bSize {
            get => (string)GetValue(bSizeProperty);
            set => SetValue(bSizeProperty, value);
        }

        public string validTime {
            get => (string)GetValue(validTimeProperty);
            set => SetValue(validTimeProperty, value);
        }

        public string Money {
            get => (string)GetValue(MoneyProperty);
            set => SetValue(MoneyProperty, value);
        }

        public string cTime {
            get => (string)GetValue(cTimeProperty);
            set => SetValue(cTimeProperty, value);
        }

        public string exceptTime {
            get => (string)GetValue(exceptTimeProperty);
            set => SetValue(exceptTimeProperty, value);
        }

        public string finishPay {
            get => (string)GetValue(finishPayProperty);
            set => SetValue(finishPayProperty, value);
        }

        public string payType {
            get => (string)GetValue(payTypeProperty);
            set => SetValue(payTypeProperty, value);
        }

        public string finishTime {
            get => (string)GetValue(finishTimeProperty);
            set => SetValue(finishTimeProperty, value);
        }

        public string username {
            get => (string)GetValue(usernameProperty);
            set => SetValue(usernameProperty, value);
        }

        /// <summary>
        /// 星源订单购买到期时间-页面关闭时间
        /// </summary>
        public long closeTime { set; get; }
        /// <summary>
        /// Serves as the current moment for the countdown, so the remaining time is measured
        /// against this value instead of the local clock.
        /// </summary>
        public long SystemTime { set; get; }
        public bool IsSelected {
            get => (bool)GetValue(m_isStarSelectedProperty);
            set => SetValue(m_isStarSelectedProperty, value);
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e) {
            // NaN lets WPF size the panel to its content, which shows all the details.
            spInfo.Height = double.NaN;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e) {
            // Shrinks the panel back to a fixed height of 48 units.
            spInfo.Height = 48;
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e) {
            // Draws a light shadow straight below the card (direction -90, depth 3) while the
            // pointer is over it.
            this.Effect = new DropShadowEffect {
                BlurRadius = 8,
                Color = "#3666F2".Color(),
                Opacity = 0.2,
                ShadowDepth = 3,
                Direction = -90
            };
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e) {
            // Clearing the effect removes the hover shadow.
            this.Effect = null;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // Only orders whose paying value is "2" get a deadline check; any other value leaves
            // the panels as the XAML sets them.
            if (paying! == "2") {
                var now = V.GetDateTimeUTC1970(SystemTime);
                var itemTime = V.GetDateTimeUTC1970(closeTime);
                if (itemTime < now) {  // 订单过期
                    spTimer.Visibility = Visibility.Collapsed;
                    spPay.Visibility = Visibility.Visible;
                    // Hidden rather than Collapsed keeps the space of the finished-pay panel in
                    // the layout.
                    spFinishPay.Visibility = Visibility.Hidden;
                    return;
                }
                TimeSpan timeSpan = itemTime - now;
                // Only the Minutes and Seconds components are used, so hours drop out: with 1 h 2
                // min 30 s left, the count starts at 02:30.
                int minute = timeSpan.Minutes;
                int second = timeSpan.Seconds;
                if (timer == null) {
                    timer = VTimer.Timer(1000, t => {
                        // Traced from 01:01, one tick gives 0 seconds, which wraps to 59 and
                        // lowers the minute, so the label shows 00:59; from 00:01 the next tick
                        // stops the timer and shows 00:00.
                        second--;
                        if (minute > 0 && second <= 0) {
                            second = 59;
                            if (minute > 0) minute--;
                        }
                        // A start of exactly zero (deadline equal to SystemTime) also ends here on
                        // the first tick, with second clamped from -1 back to 0.
                        if (minute == 0 && second <= 0) {
                            second = 0;
                            timer?.Stop();
                            timer = null;
                        }
                        // The label is first written on the first tick, not when the timer is
                        // made.
                        lbTimer.Content = $"{minute:00}:{second:00}";
                    });
                } else {
                    // Restarting reuses the callback built on the first load, so the count carries
                    // on from its captured minute and second instead of being recomputed from
                    // SystemTime.
                    timer.Start();
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
            // Stopping here keeps ticks from running while the control is out of the visual tree;
            // the next load starts the same timer again.
            this.timer?.Stop();
        }
    }
}
