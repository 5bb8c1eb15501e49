/*
 * Shows one coupon card whose XAML binds to the control's own dependency properties, because the
 * constructor makes the control its own DataContext. Callers fill the card by setting the string
 * properties, and each change reaches the bound elements through the dependency property system.
 * productId is an ordinary property, so changing it notifies no binding.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalveLix.Controls;

/// <summary>新到优惠券弹窗中的一张优惠券卡片（DataContext 为自身）</summary>
public partial class DiscountCouponItem : UserControl
{
    /// <summary>
    /// Every property is registered as a string with no metadata, so each starts as null until it
    /// is set.
    /// </summary>
    public static readonly DependencyProperty OvertimeProperty = DependencyProperty.Register(nameof(Overtime), typeof(string), typeof(DiscountCouponItem));
    public static readonly DependencyProperty IsOvertimeProperty = DependencyProperty.Register(nameof(IsOvertime), typeof(string), typeof(DiscountCouponItem));
    public static readonly DependencyProperty HeadContentProperty = DependencyProperty.Register(nameof(HeadContent), typeof(string), typeof(DiscountCouponItem));
    public static readonly DependencyProperty DiscountPriceProperty = DependencyProperty.Register(nameof(DiscountPrice), typeof(string), typeof(DiscountCouponItem));
    public static readonly DependencyProperty PriceProperty = DependencyProperty.Register(nameof(Price), typeof(string), typeof(DiscountCouponItem));
    public static readonly DependencyProperty ProductsProperty = DependencyProperty.Register(nameof(Products), typeof(string), typeof(DiscountCouponItem));
    public static readonly DependencyProperty IndateProperty = DependencyProperty.Register(nameof(Indate), typeof(string), typeof(DiscountCouponItem));
    public static readonly DependencyProperty ExplainProperty = DependencyProperty.Register(nameof(Explain), typeof(string), typeof(DiscountCouponItem));

    public DiscountCouponItem()
    {
        InitializeComponent();
        DataContext = this;
    }

    /// <summary>适用产品（1/10/20… 云手机，2 云盘，4 星币）</summary>
    public int productId { get; set; }
    /// <summary>
    /// IsOvertime is a string, not a bool, so bindings receive whatever text the caller sets.
    /// </summary>
    public string IsOvertime { get => (string)GetValue(IsOvertimeProperty); set => SetValue(IsOvertimeProperty, value); }
    public string Overtime { get => (string)GetValue(OvertimeProperty); set => SetValue(OvertimeProperty, value); }
    public string HeadContent { get => (string)GetValue(HeadContentProperty); set => SetValue(HeadContentProperty, value); }
    public string DiscountPrice { get => (string)GetValue(DiscountPriceProperty); set => SetValue(DiscountPriceProperty, value); }
    public string Price { get => (string)GetValue(PriceProperty); set => SetValue(PriceProperty, value); }
    public string Products { get => (string)GetValue(ProductsProperty); set => SetValue(ProductsProperty, value); }
    public string Indate { get => (string)GetValue(IndateProperty); set => SetValue(IndateProperty, value); }
    public string Explain { get => (string)GetValue(ExplainProperty); set => SetValue(ExplainProperty, value); }
}
