/*
 * Page for buying coins with an optional coupon and a chosen payment mode. On load it fetches the
 * coupon list and then the purchase plans, turning each plan into a radio button whose Tag holds
 * the price. Checking the first button starts the pricing chain. Rdo_Checked reorders and filters
 * the coupons for the chosen price, and selecting a coupon raises xCouponsList_Selected. Both
 * paths end in Rdo_Checked2, which computes the payable amount and hands it to xPaymentMode.
 * btnPay_Click then creates the order from the plan id and coupon id and passes it to
 * xPaymentMode.Payment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Controls;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.StarCoins
{
    /// <summary>
    /// Buy2.xaml 的交互逻辑
    /// </summary>
    public partial class Buy2 : UserControl
    {
        public Buy2()
        {
            InitializeComponent();
            Loaded += Buy2_Loaded;
        }

        private async void Buy2_Loaded(object sender, RoutedEventArgs e)
        {
            VLogic.PayPageReport((int)VOneservice.CoinBuy);

            // Coupons are loaded before the plans, so xCouponsList.DataSource is already set when
            // the first plan button is checked and Rdo_Checked runs.
            var result = await VLogic.GetCouponList(4);
            if (result?.IsSuccess == true)
            {
                var couponPage = result.As();
                if (couponPage != null && couponPage.list != null && couponPage.list.Count > 0)
                {
                    couponPage.list.ForEach(x =>
                    {
                        string thresholdText = "无门槛";
                        if (x.couponType != (int)CouponType.CouponTypeZK)
                        {
                            // For a fixed-amount coupon with a threshold, couponValue 5 and
                            // maxValue 50 give the threshold text "满50元减5元". With maxValue 0 the
                            // text stays "无门槛".
                            if(x.maxValue > 0) thresholdText = $"满{x.maxValue}元减{x.couponValue}元";
                            x.DisplayName = $"-{V.Round(x.couponValue, "0.00")}元（{thresholdText}）";
                        }
                        else
                        {
                            // Discount coupons show only their deductionPrice with a suffix, e.g.
                            // 8 becomes "8折券".
                            thresholdText = x.deductionPrice + "折券";
                            x.DisplayName = thresholdText;
                        }
                    });
                    //添加一个空数据
                    couponPage.list.Insert(0, new CouponModel { id = 0, couponName="不使用优惠券", DisplayName= "不使用优惠券", useStatus=1 });
                    xCouponsList.DisplayName = "DisplayName";
                    xCouponsList.DisplayValue = "id";

                    //去除不可用的优惠券
                    for (int i = couponPage.list.Count - 1; i >= 0; i--)
                    {
                        if (couponPage.list[i].useStatus == (int)CouponDataType.CouponDataTypeExpired)
                        {
                            couponPage.list.Remove(couponPage.list[i]);
                        }
                    }

                    xCouponsList.DataSource = couponPage.list;
                }
            }

            string url = ApiUri.StarcoinBuy2InfoList + $"?type=c";
            var apiResult = JsonExtends.Json<ApiResult<List<BuyStarCoinsList>>>(await Http.GetAsync(url, V.AuthorizationHeader));
            if (apiResult?.IsSuccess == true)
            {
                var plan = apiResult.As() ?? new List<BuyStarCoinsList>();
                int i = 0;
                rdos.Children.Clear();
                // The expand toggle appears only when there are more than five plans; otherwise
                // the list fits in the collapsed height set by ckb_Unchecked.
                if (plan.Count > 5)
                {
                    ckbOpenorClose.Visibility = Visibility.Visible;
                }
                else
                {
                    ckbOpenorClose.Visibility = Visibility.Collapsed;
                }
                foreach (var item in plan)
                {
                    // The currency sign and the unit text are stripped so that Tag holds a plain
                    // number for Convert.ToDecimal in Rdo_Checked and Content holds just the
                    // amount.
                    item.coinsMoney = item.coinsMoney.Trim('￥');
                    item.coinsNum = item.coinsNum.Replace("星币", "");
                    // The first six buttons get no top margin and later ones get 15, so buttons
                    // after the sixth are spaced away from the row above.
                    var margin = i < 6 ? new Thickness(15, 0, 0, 0) : new Thickness(15, 15, 0, 0);
                    var rdo = new RadioButton
                    {
                        Content = item.coinsNum,
                        Tag = item.coinsMoney,
                        Style = Resources["rdo1"] as Style,
                        Margin = margin
                    };
                    rdo.Checked += Rdo_Checked;
                    // Checking the first button raises Checked immediately, which calculates the
                    // price of the default plan.
                    if (i == 0)
                    {
                        rdo.IsChecked = true;
                    }
                    // The plan id is kept separately from Tag, and btnPay_Click reads it from
                    // there to create the order.
                    UI.SetTag(rdo, item.id);
                    rdos.Children.Add(rdo);
                    i++;
                }
            }
        }

        /// <summary>
        /// Holds the currently chosen plan button. xCouponsList_Selected and btnPay_Click read it,
        /// so it must be set before a coupon selection triggers a recalculation.
        /// </summary>
        RadioButton? curRdo;
        /// <summary>
        /// 优惠后的金额
        /// </summary>
        private void Rdo_Checked(object sender, RoutedEventArgs e)
        {
            curRdo = (sender as RadioButton)!;
            var price = Convert.ToDecimal(curRdo.Tag!);
            if (xCouponsList.DataSource != null)
            {
                var list = xCouponsList.DataSource.Cast<CouponModel>();
                // Orders coupons by the saving they give on this price, largest first. A discount
                // coupon with deductionPrice 8 on a price of 100 saves (1 - 8/10) * 100 = 20, and
                // a fixed coupon saves its couponValue. The placeholder gets decimal.MaxValue, so
                // it always stays first.
                list = list.OrderByDescending(x =>
                {
                    if (x.id != 0)
                    {
                        return x.couponType == (int)CouponType.CouponTypeZK
                                    ? (1 - x.deductionPrice.ToDecimal() / 10) * price
                                    : x.couponValue.ToDecimal();
                    }
                    else
                    {
                        return decimal.MaxValue;
                    }
                }).ToList();
                xCouponsList.DataSource = list;
                // The predicate flags coupons whose threshold maxValue is above the selected
                // price, so they are treated differently from coupons the price qualifies for.
                xCouponsList.ItemVisibility<CouponModel>(x =>
                {
                    return x.maxValue > 0 && price < x.maxValue;
                });
                //没有可用的优惠券
                if (xCouponsList.ItemVisibilityCount() == 1 && xCouponsList.SelectedIndex != 0)
                {
                    xCouponsList.SelectedIndex = 0;
                    xCouponsList.ItemVisibility<CouponModel>(x =>
                    {
                        return (x.maxValue > 0 && price < x.maxValue) || x.id == 0;
                    });
                    xCouponsList.Inlines.Clear();
                    xCouponsList.Inlines.Add(new Run
                    {
                        Foreground = "#999999".Brush(),
                        FontSize = 12,
                        Text = "无可用优惠券"
                    });

                }
                if (xCouponsList.ItemVisibilityCount() == 1 && xCouponsList.SelectedIndex == 0)
                {
                    xCouponsList.ItemVisibility<CouponModel>(x =>
                    {
                        return (x.maxValue > 0 && price < x.maxValue) || x.id == 0;
                    });
                }
                
                // With more than one entry counted, a coupon is selected. That raises
                // xCouponsList_Selected, which recalculates through Rdo_Checked2; otherwise the
                // price is recalculated directly here.
                if(xCouponsList.ItemVisibilityCount() > 1)
                {
                    xCouponsList.SelectVisibility(1);
                }
                else
                {
                    Rdo_Checked2(sender, e);
                }
            }
            else
            {
                Rdo_Checked2(sender,e);
            }
        }

        private void Rdo_Checked2(object sender, RoutedEventArgs e)
        {
            curRdo = (sender as RadioButton)!;
            // Starts from the plan price. A fixed coupon subtracts its value and a discount coupon
            // multiplies by deductionPrice / 10, e.g. 100 with deductionPrice 8 gives 80.
            var cash = Convert.ToDecimal(curRdo.Tag!);
            var coupon = xCouponsList.SelectedItem as CouponModel;
            if (xCouponsList.DataSource != null && coupon != null && coupon.id != 0)
            {
                if (coupon.couponType != (int)CouponType.CouponTypeZK)
                {
                    cash = Convert.ToDecimal(curRdo.Tag!) - Convert.ToDecimal(coupon.couponValue);
                }
                else
                {
                    cash = Convert.ToDecimal(curRdo.Tag!) * (Convert.ToDecimal(coupon.deductionPrice) / 10);
                }
                // The displayed amount never falls below 0.01: a price of 10 with a 15 coupon
                // gives -5, which is shown as "￥0.01".
                lbDiskPayStarCoin.Content = cash <= 0 || cash <= 0.01M ? "￥0.01" : "￥" + V.Round(cash, "0.00");
            }
            else
            {
                lbDiskPayStarCoin.Content = "￥" + V.Round(cash, "0.00"); ;
            }
            xPaymentMode.SetStarCoins(cash);
        }
        private void xCouponsList_Selected(object sender, VComboBoxSelectedArgs e)
        {
            var control = sender as VComboBox;
            var value = e.Value as CouponModel;
            //选择项
            control!.Inlines.Clear();
            // The placeholder shows only its name, and the price is recalculated without a
            // discount.
            if (value!.id == 0)
            {
                control.Inlines.Add(new Run(value.couponName)
                {
                    Foreground = "#333333".Brush()
                });
            }
            else
            {
                // The fixed prefix is stripped from expirationTime before parsing. An expired
                // coupon shows a dialog and returns before the price is recalculated.
                if (DateTime.Parse(value.expirationTime!.Replace("有效期至 ", "")) < V.ServerTime)
                {
                    VDialogBox.Show("您选择的优惠券已过期", "系统消息", MessageBoxButton.OKCancel);
                    return;
                }
                string thresholdText = "无门槛";
                if (value.couponType != (int)CouponType.CouponTypeZK)
                {
                    if (value.maxValue > 0) thresholdText = $"满{value.maxValue}元减{value.couponValue}元";
                    control.Inlines.Add(new Run("-" + V.Round(value.couponValue, "0.00") + "元")
                    {
                        Foreground = "#F5222D".Brush()
                    });
                    control.Inlines.Add(new Run(" （" + thresholdText + "）")
                    {
                        Foreground = "#999999".Brush()
                    });
                }
                else if (value.couponType == (int)CouponType.CouponTypeZK)
                {
                    thresholdText = value.deductionPrice + "折券";
                    control.Inlines.Add(new Run(" " + thresholdText)
                    {
                        Foreground = "#333333".Brush()
                    });
                }
            }
            // curRdo is null until a plan button has been checked. Until then, choosing a coupon
            // only changes the displayed text.
            if (curRdo != null)
            {
                Rdo_Checked2(curRdo, null);
            }
        }

        private async void btnPay_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            btn!.IsEnabled = false;
            try
            {
                // SelectedValue is the coupon id because DisplayValue was set to "id"; "0" stands
                // for the placeholder, meaning no coupon.
                string couponId = xCouponsList.SelectedValue == null ? "0" : xCouponsList.SelectedValue.ToString()!;
                ApiResult<OrderModel>? result = await VLogic.StarCoinsPayOrder(UI.GetTag(curRdo)!.ToString()!.ToInt32(),couponId.ToInt32());
                if (result?.IsSuccess != true)
                {
                    VToastBox.ShowWarning(result?.msg ?? "创建订单失败，请稍后重试");
                    return;
                }
                var order = result.As<OrderModel>("data");
                if (order == null)
                {
                    VToastBox.ShowError("创建订单失败，请稍后重试");
                    return;
                }
                // Payment by QR code gets two breadcrumb lists, one for the confirmation step and
                // one for the result; other modes get only the result breadcrumb.
                if (xPaymentMode.IsQRCode)
                {
                    var stepTexts = new List<Run>()
                    {
                        UINav.RunText("星币",new SSrecord()),
                        UINav.RunText("购买星币",new Buy2()),
                        UINav.RunText("确认支付")
                    };
                    var successStepTexts = new List<Run>()
                    {
                        UINav.RunText("星币",new SSrecord()),
                        UINav.RunText("购买星币",new Buy2()),
                        UINav.RunText("支付结果")
                    };
                    xPaymentMode.Payment(order, 2, stepTexts, successStepTexts);
                }
                else
                {
                    xPaymentMode.Payment(order, 2, new List<Run>()
                    {
                        UINav.RunText("星币",new SSrecord()),
                        UINav.RunText("购买星币",new Buy2()),
                        UINav.RunText("支付结果"),
                    });
                }
                
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error(ex, "btnPay_Click");
            }
            finally
            {
                // The button is re-enabled in finally, so a failed or thrown order attempt never
                // leaves it disabled.
                btn!.IsEnabled = true;
            }
        }

        private void ckb_Checked(object sender, RoutedEventArgs e)
        {
            // NaN sets the height to automatic in WPF, so the plan area grows to show every
            // button.
            xbdMeal.Height = double.NaN;
        }

        private void ckb_Unchecked(object sender, RoutedEventArgs e)
        {
            // Restores the collapsed fixed height of the plan area.
            xbdMeal.Height = 155;
        }
    }

    /// <summary>
    /// Converts a bound value into a BitmapImage by reading its string form as a relative URI.
    /// </summary>
    [ValueConversion(typeof(object), typeof(System.Windows.Media.Imaging.BitmapImage))]
    public class Buy2BitmapImageConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
           return new System.Windows.Media.Imaging.BitmapImage(new Uri(value.ToString(), UriKind.Relative));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion is one-way; converting back always yields null.
            return null;
        }
        #endregion
    }

    /// <summary>
    /// Plan row from the API, filled from JSON. coinsMoney and coinsNum arrive with a currency sign
    /// and a unit suffix, which Buy2_Loaded strips off before use.
    /// </summary>
    public class BuyStarCoinsList
    {
        public string id { get; set; } = "";
        public string coinsNum { get; set; } = "";
        public string coinsMoney { get; set; } = "";
    }
}
