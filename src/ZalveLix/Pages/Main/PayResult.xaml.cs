/*
 * Shows the outcome of a payment and a rotating ad banner. When the control loads, it fetches a
 * group-join number and a slogan, then starts a background thread that, for star-coin payments,
 * first asks the server to pay with coins and otherwise waits five seconds. That thread then polls
 * the order result and switches the view from the paying panel to a success or failure panel
 * through the Dispatcher. The caller must set Order, BuyType and the two payment flags before the
 * control loads, because the loaded path reads them. Unloading clears the flag for Alipay
 * payments, which ends the poll loop, and stops the banner timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Enums;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.ViewModels;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.Views;
using ZalveLix.Views.Main;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.Main
{
    public partial class PayResult : UserControl
    {
        /// <summary>
        /// Banner brushes and indicator dots are parallel lists, so the same index refers to one ad
        /// in both.
        /// </summary>
        List<ImageBrush> images;
        List<Ellipse> ellipses;
        /// <summary>
        /// Shared by the banner timer and the banner click handler, so a click reports the ad that
        /// is currently shown.
        /// </summary>
        int curImageIndex = 0;
        public bool IsPayStarCoin { get; set; }
        /// <summary>
        /// Keeps the poll loop running while this is true; unloading sets it to false, which ends
        /// the loop at its next check.
        /// </summary>
        public bool IsPayZhifubao { get; set; }
        public OrderModel Order { get; set; }
        public int BuyType { get; set; }
        System.Windows.Threading.DispatcherTimer Timer { get; set; }

        public PayResult()
        {
            InitializeComponent();
            Loaded += Page_Loaded;
            Unloaded += PayResult_Unloaded;
        }

        /// <summary>
        /// Stopping the timer here ends banner rotation after the lists are emptied.
        /// </summary>
        private void PayResult_Unloaded(object sender, RoutedEventArgs e)
        {
            IsPayZhifubao = false;
            images?.Clear();
            ellipses?.Clear();
            Timer?.Stop();
        }

        /// <summary>
        /// The group-join buttons keep a null Tag when the slogan request fails, so clicking them
        /// does nothing.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ApiResult api = await Http.GetAsync<ApiResult>(ApiUri.GetSlogan, V.AuthorizationHeader);
            if (api.IsSuccess)
            {
                btnJoinQQ.Tag = api.As<string>("qqNumber");
                btnJoinQQ1.Tag = api.As<string>("qqNumber");
                if(api.As<string>("slogan")!= null)
                {
                    lbltext.Content = api.As<string>("slogan");
                    lbltext1.Content = api.As<string>("slogan");
                }
                else
                {
                    // Used when the server succeeds but sends no slogan.
                    lbltext1.Content = lbltext.Content = "点击上面“加入QQ群”按钮，可免费领取星币（兑换时长）";
                }
            }

            // NaN is WPF's Auto height, so this reveals the paying panel while the result is
            // pending.
            spPaying.Height = double.NaN;
            //检查支付结果
            new System.Threading.Thread(() => { CheckPayResult(); }).Start();

            //获取轮播广告
            api = await VADService.GetAdInfoByAdPlace(AdPlacement._25, 1080, 960);
            // The count is read before success is checked; the loop below only runs when both
            // hold.
            int count = api.As<int>("?count");
            if (api.IsSuccess && count > 0)
            {
                xLoopImageGrid.Visibility = Visibility.Visible;
                int i = 0;
                images = new List<ImageBrush>();
                ellipses = new List<Ellipse>();
                foreach (var x in Enumerable.Range(0, count))
                {
                    SolidColorBrush ellipsesColor;
                    // Only the first dot starts highlighted, matching the first image, which is
                    // shown below.
                    if (i != 0)
                    {
                        ellipsesColor = new SolidColorBrush(Colors.White) { Opacity = 0.5 };
                    }
                    else
                    {
                        ellipsesColor = "#3B7FFF".Brush();
                    }


                    string imgUrl = api.As<string>($"[{x}].imgUrls.[0]");
                    // An empty URL gives a brush with no image, so the ad list and the dot list
                    // stay the same length.
                    images.Add(new ImageBrush(string.IsNullOrEmpty(imgUrl) ? null : new BitmapImage(new Uri(imgUrl))) { Stretch = Stretch.Fill });
                    Ellipse ellipse = new Ellipse
                    {
                        Fill = ellipsesColor,
                        Width = 6,
                        Height = 6,
                        Margin = new Thickness(5, 0, 0, 0),
                    };
                    ellipses.Add(ellipse);
                    xLoopImageSp.Children.Add(ellipse);

                    i++;
                }
                xLoopImageBorder.MouseLeftButtonDown += (ss, ee) =>
                {
                    VADService.ADDataReporting(api, AdTrackType._1002, curImageIndex);
                    VADService.ADOperating(api, curImageIndex, null);
                };
                xLoopImageBorder.Background = images[0];
                // With a single ad there is nothing to rotate, so no timer is created.
                if (images.Count == 1) return;
                // Every 3 seconds the current dot is dimmed and the index advances, wrapping
                // around; with 3 ads the index goes 2 → 3, and 3 ≥ 3 resets it to 0.
                Timer = VTimer.Timer(3000, (t) =>
                {
                    ((SolidColorBrush)ellipses[curImageIndex].Fill).Opacity = 0.5;
                    ((SolidColorBrush)ellipses[curImageIndex].Fill).Color = Colors.White;
                    curImageIndex++;

                    if (curImageIndex >= images.Count)
                    {
                        curImageIndex = 0;
                    }
                    ellipses[curImageIndex].Fill = "#3B7FFF".Brush();
                    xLoopImageBorder.Background = images[curImageIndex];
                });
            }
        }

        /// <summary>
        /// Only a 2001 status is reported to the user here; other outcomes are left to the result
        /// polling that follows.
        /// </summary>
        async Task StartPayCoin()
        {
            if(Order!= null)
            {
                var api = await VLogic.PayStarCoin(Order.myOrderNum);
                if (api?.status == 2001)
                {
                    Dispatcher.Invoke(() =>
                    {
                        VToastBox.Show(api.msg, VToastState.Warning);
                    });
                }
            }
        }

        /// <summary>
        /// Runs on its own thread, so every UI change below goes through Dispatcher.Invoke. A null
        /// Order means no query is made, and the paying panel stays shown.
        /// </summary>
        private async void CheckPayResult()
        {
            try
            {
                if (IsPayStarCoin)
                {
                    await StartPayCoin();
                }
                else
                {
                    // For non-coin payments this gives the external payment time to settle before
                    // the first query.
                    await Task.Delay(5000);
                }

                if(Order != null)
                {
                    ApiResult<PayResultModel> payResult;
                    while (true)
                    {
                        payResult = await VLogic.GetOrderResult(Order.myOrderNum);
                        // When the payment is not Alipay, only one query is made and its result is
                        // used as it is.
                        if (!IsPayZhifubao) break;

                        if (payResult == null)//支付宝情况下，未拿到数据 多等一会
                        {
                            await Task.Delay(1000);
                            continue;
                        }
                        else
                        {
                            // Status 5002 is retried once per second for as long as the Alipay
                            // flag stays set.
                            if (payResult.status == 5002)
                            {
                                await Task.Delay(1000);
                                continue;
                            }
                            else break;
                        }
                    }
                    if (payResult != null && payResult.IsSuccess)//支付成功
                    {
                        Dispatcher.Invoke(() =>
                        {
                            PayResultModel payResultModel = payResult.As();
                            ShowDiskPayResult(payResultModel);
                            IsRenewal(payResultModel);
                        });
                        return;
                    }
                    else
                    {
                        // Alipay and WeChat failures go through the shared result view; the Alipay
                        // flag picks which name is shown.
                        if(IsPayZhifubao || !IsPayStarCoin)
                        {
                            Dispatcher.Invoke(() =>
                            {
                                ShowDiskPayResult(new PayResultModel() { payResult = 0, payType = IsPayZhifubao ? (int)PayType.AliPay : (int)PayType.WeChat });
                            });
                            return;
                        }
                        // A failed star-coin payment gets a failure panel built directly here.
                        Dispatcher.Invoke(() =>
                        {
                            lbPayMsg.Content = "支付失败";
                            ckPayResult.IsChecked = false;
                            spPayMoney.Height = 0;
                            btnOrder.Visibility = Visibility.Hidden;
                            btnBack.Visibility = Visibility.Visible;
                            spPaying.Height = 0;
                            spPayResult.Height = double.NaN;
                        });

                    }
                }

            }
            catch (LogoutException ex)
            {
                (Application.Current as App).ShowLogoutException(ex);
            }
        }
        /// <summary>
        /// Only buyType 2 updates the renewal tip. A null response counts as 0 due items, which
        /// hides the tip.
        /// </summary>
        static async void IsRenewal(PayResultModel payResult)
        {
            if (payResult.buyType == 2)
            {
                var res = await VLogic.GetUserCardStatusList();
                int count = res?.As<int>("dueNumber") ?? 0;
                V.MainWindow.VM.IsRenewalTip = count > 0 ? Visibility.Visible : Visibility.Collapsed;
                V.MainWindow.VM.RenewalCount = count;
            }
        }

        void ShowDiskPayResult(PayResultModel payResult)
        {
            // Any nonzero payResult counts as success.
            var check = payResult.payResult != 0;
            ckPayResult.IsChecked = check;
            string payType = PayTypeName((PayType)payResult.payType);
            lbPayType.Content = "支付方式：" + payType + "支付";
            if (check)
            {
                lbPayMsg.Content = "支付成功";
                spPayMoney.Height = double.NaN;
                lbPayMoney.Content = payResult.price;
                // For star-coin payments, the currency unit label is swapped for the coin label.
                if ((PayType)payResult.payType == PayType.StarCoin)
                {
                    danWei.Visibility = Visibility.Hidden;
                    xingBi.Visibility = Visibility.Visible;
                }
                btnOrder.Visibility = Visibility.Visible;
                btnBack.Visibility = Visibility.Hidden;
                //星币支付 赠送卡券
                if (payResult.userCouponInfo != null && payResult.userCouponInfo.id > 0)
                {
                    VDialogPageView.ShowDialog(new UserCoupon5View());
                }

            }
            else
            {
                lbPayMsg.Content = "支付失败";
                spPayMoney.Height = 0;
                btnOrder.Visibility = Visibility.Hidden;
                btnBack.Visibility = Visibility.Visible;
            }
            // Both branches finish by collapsing the paying panel and sizing the result panel to
            // its content.
            spPaying.Height = 0;
            spPayResult.Height = double.NaN;
        }

        /// <summary>
        /// Any type not listed here, including the star-coin type checked above, gets the default
        /// name "其他".
        /// </summary>
        internal static string PayTypeName(PayType payType)
        {
            string name = "其他";
            switch (payType)
            {
                case PayType.Balance:
                    name = "余额";
                    break;
                case PayType.AliPay:
                    name = "支付宝";
                    break;
                case PayType.WeChat:
                    name = "微信";
                    break;
                case PayType.UnionPay:
                    name = "银联";
                    break;
                case PayType.BulingBuling:
                    name = "星币";
                    break;
            }
            return name;
        }

        private void btnJoinQQ_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn.Tag != null)
            {
                // The group link opens only if either of the two named apps is installed;
                // otherwise a toast asks the user to install QQ.
                bool isQQInstall = V.IsAppInstall("腾讯QQ") || V.IsAppInstall("TiM");
                if (!isQQInstall)
                {
                    VToastBox.Show("未安装QQ,请先安装QQ", 60, 170, 2000, VToastState.None);
                }
                else
                {
                    WindowsShell.Start(V.Tencent(btn.Tag.ToString()));
                }
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // BuyType 1 returns the buy view to page 1, and every other type returns it to page 0.
            BuyViewModel.ToPage = BuyType == 1 ? 1 : 0;
            V.MainWindow.VM.ToBuy();
        }

        private void btnOrder_Click(object sender, RoutedEventArgs e)
        {
            // BuyType 2 opens the star-coin record page; every other type opens buy page 2.
            if (BuyType == 2)
            {
                UINav.Navigate(new StarCoins.SSrecord(), "星币");
            }
            else
            {
                BuyViewModel.ToPage = 2;
                V.MainWindow.VM.ToBuy();
            }
        }
    }


}
