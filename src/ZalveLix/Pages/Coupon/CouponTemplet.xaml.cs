/*
 * Displays one coupon as a WPF user control. Each piece of text and each state flag is a
 * dependency property, so the XAML template can bind to it, while couponExplain,
 * couponProductDTOList and couponType are plain properties with no change notification. After the
 * control loads, the explanation element is hidden if couponExplain is blank. The use button does
 * nothing itself; it raises OnGoUse and leaves the action to whoever hosts the coupon.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ZalveLix.Business;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.Coupon {
    /// <summary>
    /// CouponTemplet.xaml 的交互逻辑
    /// </summary>
    public partial class CouponTemplet : UserControl {
        /// <summary>
        /// Boolean state flags default to false. Each registration uses nameof of its wrapper
        /// property, so the registered name always matches the property that bindings use.
        /// </summary>
        private static readonly DependencyProperty IsExpired_ =
          DependencyProperty.Register(nameof(IsExpired), typeof(bool), typeof(CouponTemplet), new PropertyMetadata(false));
        private static readonly DependencyProperty IsUsed_ =
          DependencyProperty.Register(nameof(IsUsed), typeof(bool), typeof(CouponTemplet), new PropertyMetadata(false));
        private static readonly DependencyProperty use_ =
         DependencyProperty.Register(nameof(use), typeof(bool), typeof(CouponTemplet), new PropertyMetadata(false));
        private static readonly DependencyProperty invalid_ =
         DependencyProperty.Register(nameof(invalid), typeof(bool), typeof(CouponTemplet), new PropertyMetadata(false));
        /// <summary>
        /// String properties are registered with null metadata, so their default value is null
        /// rather than an empty string.
        /// </summary>
        private static readonly DependencyProperty DayContent_ =
          DependencyProperty.Register(nameof(DayContent), typeof(string), typeof(CouponTemplet), null);
        /// <summary>
        /// Unlike the other flags, Is starts as true.
        /// </summary>
        private static readonly DependencyProperty Is_ =
          DependencyProperty.Register(nameof(Is), typeof(bool), typeof(CouponTemplet), new PropertyMetadata(true));

        //优惠券名称
        private static readonly DependencyProperty couponName_ =
          DependencyProperty.Register(nameof(couponName), typeof(string), typeof(CouponTemplet), null);
        //优惠券面值
        private static readonly DependencyProperty couponValue_ =
          DependencyProperty.Register(nameof(couponValue), typeof(string), typeof(CouponTemplet), null);

        /// <summary>
        /// Plain CLR property: it is read only in CouponTemplet_Loaded, so it must be set before
        /// the control loads to affect the explanation's visibility.
        /// </summary>
        public string? couponExplain { get; set; }
        //优惠券适用产品
        private static readonly DependencyProperty products_ =
          DependencyProperty.Register(nameof(products), typeof(string), typeof(CouponTemplet), null);
        //到期时间
        private static readonly DependencyProperty expirationTime_ =
          DependencyProperty.Register(nameof(expirationTime), typeof(string), typeof(CouponTemplet), null);
        //使用门槛
        private static readonly DependencyProperty useThreshold_ =
        DependencyProperty.Register(nameof(useThreshold), typeof(string), typeof(CouponTemplet), null);
        //立即使用
        private static readonly DependencyProperty whetherUseName_ =
        DependencyProperty.Register(nameof(whetherUseName), typeof(string), typeof(CouponTemplet), null);
        //剩余天数
        private static readonly DependencyProperty surplusDay_ =
        DependencyProperty.Register(nameof(surplusDay), typeof(string), typeof(CouponTemplet), null);
        private static readonly DependencyProperty explain_ =
        DependencyProperty.Register(nameof(explain), typeof(string), typeof(CouponTemplet), null);
        //关联产品ID集合
        private static readonly DependencyProperty productId_ =
        DependencyProperty.Register(nameof(productId), typeof(string), typeof(CouponTemplet), null);
        private static readonly DependencyProperty batchBuyExplain_ =
        DependencyProperty.Register(nameof(batchBuyExplain), typeof(string), typeof(CouponTemplet), null);

        private static readonly DependencyProperty termOfValidity_ =
        DependencyProperty.Register(nameof(termOfValidity), typeof(string), typeof(CouponTemplet), null);

        private static readonly DependencyProperty deductionPrice_ =
        DependencyProperty.Register(nameof(deductionPrice), typeof(string), typeof(CouponTemplet), null);


        public List<CouponProductDTO>? couponProductDTOList { get; set; }

        public int? couponType { get; set; }

        /// <summary>
        /// Every wrapper below goes straight to GetValue/SetValue. WPF bindings and styles write
        /// the dependency property directly and bypass these setters, so logic added to a setter
        /// would not run for bound values.
        /// </summary>
        public string termOfValidity {
            get => (string)GetValue(termOfValidity_);
            set => SetValue(termOfValidity_, value);
        }


        public string DayContent {
            get => (string)GetValue(DayContent_);
            set => SetValue(DayContent_, value);
        }

        public bool IsExpired {
            get => (bool)GetValue(IsExpired_);
            set => SetValue(IsExpired_, value);
        }

        public bool IsUsed {
            get => (bool)GetValue(IsUsed_);
            set => SetValue(IsUsed_, value);
        }

        public bool Is {
            get => (bool)GetValue(Is_);
            set => SetValue(Is_, value);
        }

        public bool use {
            get => (bool)GetValue(use_);
            set => SetValue(use_, value);
        }

        public bool invalid {
            get => (bool)GetValue(invalid_);
            set => SetValue(invalid_, value);
        }

        public string couponName {
            get => (string)GetValue(couponName_);
            set => SetValue(couponName_, value);
        }

        public string couponValue {
            get => (string)GetValue(couponValue_);
            set => SetValue(couponValue_, value);
        }

        public string products {
            get => (string)GetValue(products_);
            set => SetValue(products_, value);
        }

        public string expirationTime {
            get => (string)GetValue(expirationTime_);
            set => SetValue(expirationTime_, value);
        }

        public string useThreshold {
            get => (string)GetValue(useThreshold_);
            set => SetValue(useThreshold_, value);
        }

        public string whetherUseName {
            get => (string)GetValue(whetherUseName_);
            set => SetValue(whetherUseName_, value);
        }

        public string surplusDay {
            get => (string)GetValue(surplusDay_);
            set => SetValue(surplusDay_, value);
        }

        public string explain {
            get => (string)GetValue(explain_);
            set => SetValue(explain_, value);
        }

        public string productId {
            get => (string)GetValue(productId_);
            set => SetValue(productId_, value);
        }


        public string batchBuyExplain {
            get => (string)GetValue(batchBuyExplain_);
            set => SetValue(batchBuyExplain_, value);
        }
        public string deductionPrice {
            get => (string)GetValue(deductionPrice_);
            set => SetValue(deductionPrice_, value);
        }
        /// <summary>
        /// Forwards the click with the coupon itself as sender, so a shared handler can tell which
        /// coupon was chosen; with no subscribers nothing happens.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {
            OnGoUse?.Invoke(this, e);
        }

        public event EventHandler OnGoUse;

        /// <summary>
        /// Loaded is subscribed after InitializeComponent, so named elements such as xcouponExplain
        /// exist when the handler runs.
        /// </summary>
        public CouponTemplet() {
            InitializeComponent();
            Loaded += CouponTemplet_Loaded;
        }
        //加载后事件
        private void CouponTemplet_Loaded(object sender, RoutedEventArgs e) {
            //设置优惠券说明隐藏
            if (string.IsNullOrWhiteSpace(couponExplain)) {
                // Visibility is only ever set to Collapsed here, never restored, so a coupon that
                // later gets an explanation stays hidden even if Loaded fires again.
                xcouponExplain.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A label taller than 25 pixels (for example 40, but not 25) pins xell to the top with a
        /// 2-pixel top margin. The change is not reverted if the label shrinks again.
        /// </summary>
        private void Label_SizeChanged(object sender, SizeChangedEventArgs e) {
            if (e.NewSize.Height > 25) {
                xell.Margin = new Thickness(0, 2, 0, 0);
                xell.VerticalAlignment = VerticalAlignment.Top;
            }
        }
    }
    /// <summary>
    /// Element type of couponProductDTOList, pairing an integer products value with a mealId
    /// string.
    /// </summary>
    public class CouponProductDTO {
        public int products { get; set; }
        public string mealId { get; set; }
    }
}
