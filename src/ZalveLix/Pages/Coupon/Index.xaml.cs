/*
 * Lists the user's coupons under four radio-button tabs: unused, in use, used and expired. On load
 * it fetches all coupons once, copies the counts and the four lists into coupons, labels the tabs
 * with their counts and draws the unused tab. Each tab switch clears the wrap panel wp and re-adds
 * the same CouponTemplet controls from the matching list, styled for that tab. xg1 holds the list
 * and xg2 the empty message, and only one of them is visible. A coupon's go-use event checks its
 * expiry against server time and navigates to a purchase page chosen by its product code.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Pages.CloudDisk;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.Coupon
{
    /// <summary>
    /// Index.xaml 的交互逻辑
    /// </summary>
    public partial class Index : UserControl
    {
        /// <summary>
        /// Holds the parsed counts and lists. The lists stay null until a successful fetch, and the
        /// tab handler checks for that.
        /// </summary>
        CouponTemplets coupons;
        ApiResult api;
        public Index()
        {
            InitializeComponent();
            coupons = new();
            Loaded += Index_Loaded;
        }

        private async void Index_Loaded(object sender, RoutedEventArgs e)
        {
            // The response text is parsed only if it is valid JSON. An invalid body or an
            // unsuccessful result leaves coupons unfilled and the tabs empty.
            string resContent = await Http.GetAsync(ApiUri.getAllCoupon, V.AuthorizationHeader);
            
            if (JsonExtends.IsValidJson(resContent))
            {
                api = JsonExtends.Json<ApiResult>(resContent);
                if (api?.IsSuccess != true)
                    return;
                coupons.useCount = api.As<int>("useCount");
                coupons.overdueCount = api.As<int>("overdueCount");
                coupons.effectiveCount = api.As<int>("effectiveCount");
                coupons.useingCount = api.As<int>("useingCount");
                coupons.effective = api.As<List<CouponTemplet>>("effective");
                SetVisible();
                // Draws the unused tab by passing wsy as the sender. That branch reads only
                // coupons.effective, so the other three lists can be assigned after it.
                RadioButton_Checked(wsy, null);
                coupons.useing = api.As<List<CouponTemplet>>("useing");
                coupons.use = api.As<List<CouponTemplet>>("use");
                coupons.invalid = api.As<List<CouponTemplet>>("invalid");
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Calls made before the control has loaded are ignored.
            if (!IsLoaded)
                return;
            // Clearing wp detaches the coupon controls, so the same instances can be added again
            // on the next switch. xg2, with the empty message, stays shown unless the chosen list
            // has items.
            wp.Children.Clear();
            xg1.Visibility = Visibility.Collapsed;
            xg2.Visibility = Visibility.Visible;
            RadioButton rb = (RadioButton)sender;
            try
            {
                if (rb.Name == "wsy")
                {
                    // Every branch sets its empty-list message first, then swaps xg1 in only when
                    // its list is non-null and non-empty.
                    noCoupon.Content = "还没有未使用的优惠券哦〜";
                    if (coupons.effective != null && coupons.effective.Count > 0)
                    {
                        xg1.Visibility = Visibility.Visible;
                        xg2.Visibility = Visibility.Collapsed;

                        foreach (var item in coupons.effective)
                        {
                            // A blank surplusDay leaves whatever DayContent the coupon already
                            // has.
                            if (!string.IsNullOrWhiteSpace(item.surplusDay))
                                item.DayContent = item.surplusDay;
                            item.Margin = new Thickness(0, 10, 0, 0);
                            // Discount coupons show the spzhekou panel and every other couponType
                            // shows spyouhui. The same rule repeats in each tab.
                            if (item.couponType == (int)CouponType.Discount)
                            {
                                item.spyouhui.Visibility = Visibility.Collapsed;
                                item.spzhekou.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                item.spyouhui.Visibility = Visibility.Visible;
                                item.spzhekou.Visibility = Visibility.Collapsed;
                            }
                            // Removing the handler before adding it keeps exactly one
                            // subscription, even though the same coupon is re-added on every visit
                            // to this tab.
                            item.OnGoUse -= Coupon_OnGoUse;
                            item.OnGoUse += Coupon_OnGoUse;
                            wp.Children.Add(item);
                        }
                    }
                }
                else if (rb.Name == "syz")
                {
                    noCoupon.Content = "还没有使用中的优惠券哦〜";
                    if (coupons.useing != null && coupons.useing.Count > 0)
                    {
                        xg1.Visibility = Visibility.Visible;
                        xg2.Visibility = Visibility.Collapsed;
                        foreach (var item in coupons.useing)
                        {
                            // In-use coupons hide their use button and get no go-use handler.
                            item.btnUse.Visibility = Visibility.Collapsed;
                            if (!string.IsNullOrWhiteSpace(item.surplusDay))
                                item.DayContent = item.surplusDay;
                            item.Margin = new Thickness(0, 10, 0, 0);
                            if (item.couponType == (int)CouponType.Discount)
                            {
                                item.spyouhui.Visibility = Visibility.Collapsed;
                                item.spzhekou.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                item.spyouhui.Visibility = Visibility.Visible;
                                item.spzhekou.Visibility = Visibility.Collapsed;
                            }
                            wp.Children.Add(item);
                        }
                    }
                }
                else if (rb.Name == "ysy")
                {
                    noCoupon.Content = "还没有已使用的优惠券哦〜";
                    if (coupons.use != null && coupons.use.Count > 0)
                    {
                        xg1.Visibility = Visibility.Visible;
                        xg2.Visibility = Visibility.Collapsed;
                        foreach (var item in coupons.use)
                        {
                            if (!string.IsNullOrWhiteSpace(item.surplusDay))
                                item.DayContent = item.surplusDay;
                            if (item.couponType == (int)CouponType.Discount)
                            {
                                item.spyouhui.Visibility = Visibility.Collapsed;
                                item.spzhekou.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                item.spyouhui.Visibility = Visibility.Visible;
                                item.spzhekou.Visibility = Visibility.Collapsed;
                            }
                            item.Margin = new Thickness(0, 10, 0, 0);
                            // Used coupons get IsUsed set and Is cleared before being added.
                            item.IsUsed = true;
                            item.Is = false;
                            wp.Children.Add(item);
                        }
                    }
                }
                else if (rb.Name == "ygq")
                {
                    noCoupon.Content = "还没有已过期的优惠券哦〜";
                    if (coupons.invalid != null && coupons.invalid.Count > 0)
                    {
                        xg1.Visibility = Visibility.Visible;
                        xg2.Visibility = Visibility.Collapsed;
                        foreach (var item in coupons.invalid)
                        {
                            if (!string.IsNullOrWhiteSpace(item.surplusDay))
                                item.DayContent = item.surplusDay;
                            if (item.couponType == (int)CouponType.Discount)
                            {
                                item.spyouhui.Visibility = Visibility.Collapsed;
                                item.spzhekou.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                item.spyouhui.Visibility = Visibility.Visible;
                                item.spzhekou.Visibility = Visibility.Collapsed;
                            }
                            item.Margin = new Thickness(0, 10, 0, 0);
                            // Expired coupons get IsExpired set and Is cleared in the same way.
                            item.IsExpired = true;
                            item.Is = false;
                            wp.Children.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is LogoutException)
            {
                // Only LogoutException is caught here, and it is thrown again. Other exceptions
                // pass through without being caught.
                throw ex;
            }
        }

        /// <summary>
        /// 立即使用：按适用产品跳转
        /// </summary>
        private void Coupon_OnGoUse(object? s, EventArgs ee)
        {
            // The sender is the coupon control that raised OnGoUse.
            var item = (CouponTemplet)s;
            DateTime dt = V.ServerTime;
            // The "有效期至 " prefix is removed before parsing, so only the date text is read. A date
            // earlier than V.ServerTime stops with an expired message. Text that does not parse
            // makes DateTime.Parse throw.
            if (DateTime.Parse(item.expirationTime.Replace("有效期至 ", "")) < dt)
            {
                VDialogBox.Show("您选择的优惠券已过期", "系统消息", MessageBoxButton.OK);
                return;
            }
            // A null or empty product list does nothing.
            if (item.couponProductDTOList?.Count > 0)
            {
                // Product 20 is used if any entry has it; otherwise the first entry's code is
                // used. [4, 20] gives "20" and [2, 4] gives "2".
                string prod = item.couponProductDTOList.Exists(x => x.products == 20) ? "20" : item.couponProductDTOList[0].products.ToString();
                // Codes 10 to 60 in steps of ten open the main buy view, 2 opens the disk
                // expansion page and 4 the star coin purchase page. Any other code does nothing.
                if (prod == "40" || prod == "30" || prod == "20" || prod == "10" || prod == "50" || prod == "60")
                {
                    V.MainWindow.VM.ToBuy();
                }
                else if (prod == "2")
                {
                    UINav.Navigate(new BuyDisk(), new List<Run> { UINav.RunText("云盘", new DiskMain()), UINav.RunText("云盘扩容") });
                }
                else if (prod == "4")
                {
                    // The breadcrumb's 星币记录 entry is given an action that does nothing.
                    UINav.Navigate(new ZalveLix.Pages.StarCoins.Buy2(), new List<Run> { UINav.RunText("星币记录", () => { return; }), UINav.RunText("购买星币") });
                }
            }
        }

        void SetVisible()
        {
            // Each tab label shows its count in full-width brackets when the count is non-zero, so
            // effectiveCount 3 gives 未使用（3）. At zero the label is the bare name.
            if (coupons.effectiveCount == 0)
                wsy.Content = "未使用";
            else
                wsy.Content = $"未使用（{coupons.effectiveCount}）";
            if (coupons.useingCount == 0)
                syz.Content = "使用中";
            else
                syz.Content = $"使用中（{coupons.useingCount}）";
            if (coupons.useCount == 0)
                ysy.Content = "已使用";
            else
                ysy.Content = $"已使用（{coupons.useCount}）";
            if (coupons.overdueCount == 0)
                ygq.Content = "已过期";
            else
                ygq.Content = $"已过期（{coupons.overdueCount}）";
        }

        private void ScrollViewer_MouseEnter(object sender, MouseEventArgs e)
        {
            // The vertical scrollbar shows only while the mouse is over sv.
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
        }

        private void ScrollViewer_MouseLeave(object sender, MouseEventArgs e)
        {
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }

        /// <summary>
        /// Index_Loaded fills this class's four lists and four counts by name from the getAllCoupon
        /// result.
        /// </summary>
        public class CouponTemplets
        {
            /// <summary>
            /// 所有可用优惠券
            /// </summary>
            public List<CouponTemplet> userCoupon { get; set; }
            /// <summary>
            /// 未使用
            /// </summary>
            public List<CouponTemplet> effective { get; set; }
            /// <summary>
            /// 已使用
            /// </summary>
            public List<CouponTemplet> use { get; set; }
            /// <summary>
            /// 已失效
            /// </summary>
            public List<CouponTemplet> invalid { get; set; }
            /// <summary>
            /// 使用中
            /// </summary>
            public List<CouponTemplet> useing { get; set; }
            /// <summary>
            /// 使用中数量
            /// </summary>
            public int useingCount { get; set; }
            /// <summary>
            /// 未使用数量
            /// </summary>
            public int effectiveCount { get; set; }
            /// <summary>
            /// 已使用数量
            /// </summary>
            public int useCount { get; set; }
            /// <summary>
            /// 已过期数量
            /// </summary>
            public int overdueCount { get; set; }
        }
    }
}
