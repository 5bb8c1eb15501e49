/*
 * A WPF page for buying cloud disk storage plans. On load it fetches the usable coupons, then the
 * plans, and shows one DiskSetmeal tile per plan. Clicking a tile re-ranks the coupons by how much
 * they save on that plan and may pick one. The price step then stores mealId and couponId, applies
 * the coupon and shows the amount in star coins or yuan. The buy button sends the stored mealId
 * and couponId to create an order and hands it to xPaymentMode. Picking a coupon or switching the
 * payment mode reruns only the price step for the checked tile.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Controls;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.CloudDisk
{
    /// <summary>
    /// BuyDisk.xaml 的交互逻辑
    /// </summary>
    public partial class BuyDisk
    {
        #region 事件
        /// <summary>
        /// <para>调用：xBuyDisk.ConnectClicked += (object sender, bool isPayStarCoin) => { };</para>
        /// <para>订阅：</para>
        /// <para>1、isPayStarCoin 付款方式</para>
        /// <para>true：星币</para>
        /// <para>false：微信</para>
        /// </summary>
        public delegate void ConnectHandler(object sender, bool isPayStarCoin);
        #endregion
        #region 参数
        /// <summary>
        /// 订购项Id
        /// </summary>
        public int mealId { get; set; }
        public int DiskFilter { get; set; }
        /// <summary>
        /// "0" stands for no coupon. The price step overwrites it from the combo box's selected id,
        /// and the buy button sends it with the order.
        /// </summary>
        public string couponId { get; set; } = "0";
        #endregion
        #region 成员
        /// <summary>
        /// 可售的云盘套餐
        /// </summary>
        List<DiskMealModel> setDiskMealObjs = new();
        #endregion
        #region 构造函数
        public BuyDisk()
        {
            InitializeComponent();
        }
        #endregion

        #region 加载优惠券
        /// <summary>
        /// The plan model for the checked tile, found by matching the tile's Uid to the plan id. It
        /// is reassigned whenever a tile is selected.
        /// </summary>
        public DiskMealModel DiskChooseSetMeal { get; set; }
        private async Task GetCoupons()
        {
            // If the request fails or the list is empty, DataSource is left as it was, so the
            // combo box keeps any earlier coupons.
            ApiResult<Coupons> coupons = await VLogic.GetCouponList(2);
            if (coupons?.IsSuccess == true)
            {
                var lst = coupons.As();
                if (lst != null && lst.list != null && lst.list.Count > 0)
                {
                    lst.list.ForEach(x =>
                    {
                        //云盘走后端订单，优惠券后端计算
                        var condition = "无门槛";
                        // Fixed-amount coupons show the amount plus a threshold condition, or the
                        // no-threshold text when maxValue is 0. Discount coupons show only their
                        // deductionPrice rate.
                        if (x.couponType != (int)CouponType.Discount)
                        {
                            if (x.maxValue > 0)
                            {
                                condition = $"满{x.maxValue}元减{x.couponValue}元";
                            }
                            x.DisplayName = $"-{(V.Round(x.couponValue, "0.00"))}元（{condition}）";
                        }
                        else
                        {
                            condition = $"{x.deductionPrice}折券";
                            x.DisplayName = condition;
                        }
                    });

                    // The "no coupon" row has id 0, which the rest of the page treats as "apply
                    // nothing". Its useStatus of 1 keeps it through the filter below.
                    lst.list.Insert(0, new CouponModel()
                    {
                        id = 0,
                        couponName = "不使用优惠券",
                        DisplayName = "不使用优惠券",
                        useStatus = 1
                    });

                    xCouponsList.DisplayName = "DisplayName";
                    xCouponsList.DisplayValue = "id";

                    // The loop walks backwards so each removal shifts only entries already
                    // checked.
                    for (int i = lst.list.Count - 1; i >= 0; i--)
                    {
                        //已使用、已过期的优惠券不可用
                        if (lst.list[i].useStatus == 0)
                        {
                            lst.list.Remove(lst.list[i]);
                        }
                    }

                    xCouponsList.DataSource = lst.list;
                }
            }
        }
        /// <summary>
        /// 优惠券选择的事件在更改云盘套餐的事件之前
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xCouponsList_Selected(object sender, VComboBoxSelectedArgs e)
        {
            var comboBox = sender as VComboBox;
            var val = e.Value as CouponModel;

            // Inlines are cleared before anything else. An expired coupon returns before new text
            // is added, so the box is left empty.
            comboBox.Inlines.Clear();
            if (val.id == 0)
            {
                comboBox.Inlines.Add(new Run { Foreground = "#333333".Brush(), Text = val.couponName });
            }
            else
            {
                var now = V.ServerTime;
                // expirationTime carries a text prefix that is stripped before parsing, and the
                // result is compared with server time rather than local time.
                if (DateTime.Parse(val.expirationTime.Replace("有效期至 ", "")) < now)
                {
                    VDialogBox.Show("您选择的优惠券已过期", "系统消息", MessageBoxButton.OKCancel);
                    return;
                }

                var condition = "无门槛";
                if (val.couponType != (int)CouponType.Discount)
                {
                    if (val.maxValue > 0)
                    {
                        condition = $"满{val.maxValue}元减{val.couponValue}元";
                    }
                    comboBox.Inlines.Add(new Run { Foreground = "#F5222D".Brush(), Text = "-" + (V.Round(val.couponValue, "0.00")) + "元" });
                    comboBox.Inlines.Add(new Run { Foreground = "#999999".Brush(), Text = " （" + condition + "）" });
                }
                else if (val.couponType == (int)CouponType.Discount)
                {
                    condition = $"{val.deductionPrice}折券";
                    comboBox.Inlines.Add(new Run { Foreground = "#333333".Brush(), Text = " " + condition });
                }
            }
            // This calls the plain price step, not the ranking handler. Calling the ranking
            // handler would re-sort and reselect coupons from inside a coupon selection.
            foreach (DiskSetmeal item in spSetDiskMealList.Children)
            {
                if (item.IsDiskCheck)
                {
                    SetDiskMealItem_MouseLeftButtonUp(item, null);
                }
            }
        }
        #endregion
        #region 

        /// <summary>
        /// 加载云盘计费套餐
        /// </summary>
        private async void LoadDiskSetmeal()
        {
            // Coupons are awaited first so that DataSource is filled before the first tile
            // selection ranks it.
            await GetCoupons();
            spSetDiskMealList.Children.Clear();
            setDiskMealObjs.Clear();
            VLoding.Loading(true);

            var obj = await VLogic.GetDiskMealInfo();
            setDiskMealObjs = obj?.As<List<DiskMealModel>>("resultList") ?? new();
            VLoding.Loading(false);
            // The expand checkbox only appears with more than five plans. The collapsed height in
            // ckb_Unchecked hides the rest.
            if (setDiskMealObjs != null && setDiskMealObjs.Count > 5)
            {
                ckbOpenorClose.Visibility = Visibility.Visible;
            }
            else
            {
                ckbOpenorClose.Visibility = Visibility.Collapsed;
            }
            foreach (var item in setDiskMealObjs)
            {
                // Uid holds the plan id as text. Every later lookup converts it back with ToInt32
                // to find the plan in setDiskMealObjs.
                DiskSetmeal diskSetmeal = new DiskSetmeal()
                {
                    Uid = item.id.ToString(),
                    DiskSize = item.cloudSize.ToString(),
                    DiskCompany = item.cloudCompany,
                    DiskTotalPrice = item.totalPrice,
                    DiskTotalStar = item.totalStar,
                    DiskTimeType = item.cloudTime + item.cloudTimeType,
                    IsDiskCheck = false,
                    Margin = new Thickness(0, 0, 15, 0),
                };
                // Clicks go to the ranking handler, so a coupon is re-chosen each time the plan
                // changes.
                diskSetmeal.MouseLeftButtonUp += SetDiskMealItem_MouseLeftButtonUp2;
                spSetDiskMealList.Children.Add(diskSetmeal);
            }

            if (spSetDiskMealList.Children.Count > 0)
            {
                // Every tile was just created unchecked, so this always ends on the first tile.
                // The loop only matters if a tile is already checked.
                var curRdo = (DiskSetmeal)spSetDiskMealList.Children[0];
                foreach (DiskSetmeal child in spSetDiskMealList.Children)
                {
                    if (child.IsDiskCheck)
                    {
                        curRdo = child;
                    }
                }
                DiskChooseSetMeal = setDiskMealObjs.FirstOrDefault(i => i.id == curRdo.Uid.ToInt32());
                curRdo.IsDiskCheck = true;
                SetDiskMealItem_MouseLeftButtonUp2(curRdo, null);//优惠券默认最优惠的
            }
        }
        private void SetDiskMealItem_MouseLeftButtonUp2(object sender, MouseButtonEventArgs e)
        {
            foreach (DiskSetmeal child in spSetDiskMealList.Children)
            {
                child.IsDiskCheck = false;
            }
            var curRdo = (DiskSetmeal)sender;
            curRdo.IsDiskCheck = true;
            DiskChooseSetMeal = setDiskMealObjs.FirstOrDefault(i => i.id == curRdo.Uid.ToInt32());

            // This plan price is used only to rank and filter coupons. The amount actually charged
            // is computed from the tile in the price step.
            decimal totalprice = Convert.ToDecimal(DiskChooseSetMeal.totalPrice);

            //优惠券选中项重新排序
            if (xCouponsList.DataSource != null)
            {
                IEnumerable<CouponModel>? coupons = xCouponsList.DataSource.Cast<CouponModel>();
                // Coupons are ranked by savings, and the "no coupon" row gets decimal.MaxValue so
                // it stays first. Example with a price of 30: a discount coupon with
                // deductionPrice 8 saves (1 − 0.8) × 30 = 6, and a fixed coupon worth 5 saves 5.
                // The order becomes no coupon, the discount coupon, then the fixed coupon.
                coupons = coupons.OrderByDescending(x => x.id != 0 ? (x.couponType == (int)CouponType.Discount ? (1 - x.deductionPrice.ToDecimal() / 10) * totalprice : x.couponValue.ToDecimal()) : decimal.MaxValue).ToList();//不使用优惠券在最前面，
                xCouponsList.DataSource = coupons;

                // The predicate marks coupons whose spend threshold maxValue is above this plan's
                // price. The counts below treat a single visible item as having no usable coupon.
                xCouponsList.ItemVisibility<CouponModel>(x => x.maxValue > 0 && totalprice < x.maxValue);
                if (xCouponsList.ItemVisibilityCount() == 1 && xCouponsList.SelectedIndex != 0)
                {
                    //该套餐不满足满减条件且当前套餐不满足优惠券可使用条件
                    xCouponsList.SelectedIndex = 0;
                    xCouponsList.ItemVisibility<CouponModel>(x => x.maxValue > 0 && totalprice < x.maxValue || x.id == 0);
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
                    xCouponsList.ItemVisibility<CouponModel>(x => x.maxValue > 0 && totalprice < x.maxValue || x.id == 0);
                }
                else if (xCouponsList.ItemVisibilityCount() >= 2)
                {
                    // With at least two items visible, position 1 is the best-saving coupon after
                    // the sort. Returning here skips the direct price update below.
                    xCouponsList.SelectVisibility(1);
                    return;
                }
            }

            // This is reached when no coupon was auto-selected, so the price is computed with
            // whatever coupon is currently selected.
            SetDiskMealItem_MouseLeftButtonUp(sender, e);
        }
        /// <summary>
        /// 云盘套餐选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetDiskMealItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            foreach (DiskSetmeal child in spSetDiskMealList.Children)
            {
                child.IsDiskCheck = false;
            }
            DiskSetmeal item = (DiskSetmeal)sender;
            if (item != null)
            {
                DiskChooseSetMeal = setDiskMealObjs.First(i => i.id == item.Uid.ToInt32());
                item.IsDiskCheck = true;
                mealId = item.Uid.ToInt32();
                // DisplayValue is "id", so SelectedValue is the coupon id. With nothing selected,
                // the value falls back to "0".
                couponId = xCouponsList.SelectedValue == null ? "0" : xCouponsList.SelectedValue.ToString();

                decimal payTotal = item.DiskTotalPrice.ToDecimal();
                if (couponId.ToInt32() > 0)
                {
                    var couponModel = xCouponsList.SelectedItem as CouponModel;
                    if (couponModel != null && couponModel.id != 0)
                    {
                        decimal ret;
                        if (couponModel.couponType == (int)CouponType.Discount)
                        {
                            // Discount example: payTotal 30 with deductionPrice 8 gives 30 × 0.8 =
                            // 24.
                            ret = payTotal * (couponModel.deductionPrice.ToDecimal() / 10);
                        }
                        else
                        {
                            // A fixed coupon subtracts its value directly: 30 − 5 = 25. A coupon
                            // worth 40 would give −10, which the next line raises to 0.01.
                            ret = payTotal - Convert.ToDecimal(couponModel.couponValue);
                        }
                        // The amount never drops below 0.01, so a coupon can never make the order
                        // free or negative.
                        payTotal = ret <= 0 || ret < 0.01m ? 0.01m : ret;
                    }
                }

                //存储免密支付的金额
                xPaymentMode.SetStarCoins(couponId.ToInt32() > 0 ? -1 : payTotal);
                // Star coins are ten per yuan, rounded up. For example, 24.05 becomes 240.5 and is
                // shown as 241.
                lbDiskPayStarCoin.Content = xPaymentMode.IsStarCoins ? $"{Math.Ceiling(payTotal * 10)} 星币" : "¥ " + V.Round(payTotal, "0.00");
            }
        }
        #endregion

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            VLogic.PayPageReport(41);
            LoadDiskSetmeal();
            // When the payment mode changes, the price for the checked tile is recomputed so the
            // label switches between star coins and yuan. The IsLoaded guard skips events that
            // arrive while the page is not loaded.
            xPaymentMode.ModeChanged += (s, arg) =>
            {
                if (!IsLoaded)
                    return;
                foreach (DiskSetmeal child in spSetDiskMealList.Children)
                {
                    if (child.IsDiskCheck)
                    {
                        SetDiskMealItem_MouseLeftButtonUp(child, null);
                        break;
                    }
                }
            };
        }

        private async void btnBuyDisk_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled until the finally block, so repeated clicks cannot create
            // several orders while the request is pending.
            btnBuyDisk.IsEnabled = false;
            try
            {
                // mealId and couponId come from the last price step. If none ran, mealId is still
                // 0 and couponId is "0".
                ApiResult result = await VLogic.CloudDiskOrder(mealId, 4, couponId.ToInt32());
                if (result?.IsSuccess != true)
                {
                    VToastBox.ShowWarning(result?.msg ?? "创建订单失败，请稍后重试");
                    return;
                }
                // A successful result can still lack a "data" order, so that case gets its own
                // warning.
                OrderModel order = result.As<OrderModel>("data");
                if (order == null)
                {
                    VToastBox.ShowWarning("创建订单失败，请稍后重试");
                    return;
                }
                if (xPaymentMode.IsQRCode)
                {
                    // The lists are navigation runs. Each builds fresh DiskMain and BuyDisk pages,
                    // so going back reloads the coupons and plans.
                    var beforList = new List<Run>() { UINav.RunText("云盘", new DiskMain()), UINav.RunText("扩容空间", new BuyDisk()), UINav.RunText("确认支付", null) };
                    var afterList = new List<Run>() { UINav.RunText("云盘", new DiskMain()), UINav.RunText("扩容空间", new BuyDisk()), UINav.RunText("支付结果", null) };
                    xPaymentMode.Payment(order, 4, beforList, afterList);
                }
                else
                {
                    //小程序跳扫码页面后只能返回小程序
                    xPaymentMode.Payment(order, 4, new List<Run>() { UINav.RunText("云盘", new DiskMain()), UINav.RunText("扩容空间", new BuyDisk()), UINav.RunText("支付结果", null) }, null);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, with no message shown to the user. The finally block
                // still re-enables the button.
                Serilog.Log.Error(ex, "ZalveLix");
            }
            finally
            {
                btnBuyDisk.IsEnabled = true;
            }
        }



        #region 显示与隐藏多余的云盘套餐
        private void ckb_Checked(object sender, RoutedEventArgs e)
        {
            // A NaN Height makes WPF size the panel to its content, which shows every plan.
            xbdMeal.Height = Double.NaN;
        }

        private void ckb_Unchecked(object sender, RoutedEventArgs e)
        {
            // A fixed 155 clips the panel back to its collapsed size.
            xbdMeal.Height = 155;
        }
        #endregion
    }
}
