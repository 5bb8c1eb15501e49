/*
 * Shows a coupon for purchase and creates its order when the user pays. The constructor fills the
 * text from the coupon, which also becomes the DataContext. Loaded sets the payment control's
 * amount to 0. The pay handler creates an order, puts its amount on the payment control, and hands
 * over breadcrumb trails that point back to this purchase flow. QR-code payment receives two
 * trails (confirmation and result); other modes receive only the result trail.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Controls;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.Models.VCodes;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.CloudPhone
{
    /// <summary>
    /// BuyCouponOrder.xaml 的交互逻辑
    /// </summary>
    public partial class BuyCouponOrder : Page
    {
        /// <summary>
        /// Used by both the constructor and the pay handler, and passed into the breadcrumb pages
        /// it rebuilds.
        /// </summary>
        private CouponModel Coupon;//优惠券
        public BuyCouponOrder(CouponModel _coupon)
        {
            InitializeComponent();
            Loaded += BuyCouponOrder_Loaded;
            this.Unloaded += BuyCouponOrder_Unloaded;
            this.DataContext = Coupon = _coupon;
            // Any non-discount type is shown as a threshold deduction. For example, maxValue 100
            // and couponValue 10 gives "满100元减10元".
            if (_coupon.couponType == (int)CouponType.Discount)
            {
                xtext.Text = _coupon.discount + "折";
                xisText.ItemsSource = "青禾套餐" + _coupon.discount + "折优惠券";
            }
            else
            {
                xtext.Text = $"满{_coupon.maxValue}元减{_coupon.couponValue}元";
                xquanType.Text = "抵扣券";
                xisText.ItemsSource = (_coupon.couponName ?? "");
            }

            // Cleared first so only one validity line remains. "1" means a number of days;
            // anything else shows a fixed end time.
            valid.Inlines.Clear();
            if (Coupon.validatyType == "1")
            {
                valid.Inlines.Add(new Run($"4.有效期{Coupon.validDays}天。"));
            }
            else
            {
                valid.Inlines.Add(new Run($"4.有效期至{Coupon.validEndTime}。"));
            }
        }

        private void BuyCouponOrder_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void BuyCouponOrder_Loaded(object sender, RoutedEventArgs e)
        {
            // The amount stays 0 until an order exists.
            xPaymentMode.SetStarCoins(0);

        }

        private async void btnPay_Click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            // Disabled to block duplicate orders while the request is pending. The finally block
            // re-enables it after early returns and exceptions too.
            btn.IsEnabled = false;
            try
            {
                ApiResult result = await VLogic.CouponOrder((Coupon.id).ToString(), OrderBuyType.CouponOrder);
                // Covers both a null result and a failed one, falling back to a generic message.
                if (result?.IsSuccess != true)
                {
                    VToastBox.ShowWarning(result?.msg ?? "创建订单失败，请稍后重试");
                    return;

                }
                var order = result.As<OrderModel>("data");
                if (order == null)
                {
                    VToastBox.ShowWarning("创建订单失败，请稍后重试");
                    return;
                }
                //跳转到支付界面

                xPaymentMode.SetStarCoins((order.totalAmount ?? order.amountPrice).ToDecimal());
                if (xPaymentMode.IsQRCode)
                {

                    List<Run> lsListOne = new List<Run>();
                    // Each trail entry builds fresh pages with the same coupon. The final entry
                    // has no target page.
                    lsListOne.Add(UINav.RunText("购买云手机", new BuyMP()));
                    lsListOne.Add(UINav.RunText("优惠券购买", new BuyCouponOrder(Coupon)));
                    lsListOne.Add(UINav.RunText("确认支付", null));

                    List<Run> lsListTwo = new List<Run>();
                    lsListTwo.Add(UINav.RunText("购买云手机", new BuyMP()));
                    lsListTwo.Add(UINav.RunText("优惠券购买", new BuyCouponOrder(Coupon)));
                    lsListTwo.Add(UINav.RunText("订单结果", null));

                    xPaymentMode.Payment(order, 70, lsListOne, lsListTwo);
                }
                else
                {
                    List<Run> ls = new List<Run>();
                    ls.Add(UINav.RunText("购买云手机", new BuyMP()));
                    ls.Add(UINav.RunText("优惠券购买", new BuyCouponOrder(Coupon)));
                    ls.Add(UINav.RunText("订单结果", null));
                    xPaymentMode.Payment(order, 70, ls);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the user sees no message.
                Log.Error(ex, "ZalveLix");
            }
            finally { btn.IsEnabled = true; }
        }

    }
}
