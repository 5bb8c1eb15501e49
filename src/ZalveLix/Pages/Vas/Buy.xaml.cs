/*
 * Purchase page for one added-value service applied to one cloud phone. The two-argument
 * constructor records the service and the phone. On Loaded, LoadAsync adds a single service radio
 * button and checks it, which triggers LoadMealAsync to fetch that service's meals, build one
 * radio button per meal and check the first. Checking a meal stores it in currentMeal and calls
 * PayMethod to show the price in star coins or in money, and the payment-mode ModeChanged handler
 * reruns PayMethod for the current meal. btnBuy_Click creates the order through VLogic and hands
 * it to the payment control, sending the phone identifiers only when the phone panel is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.Models.VCodes;
using ZalveLix.Pages.StarCoins;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.Vas
{
    /// <summary>
    /// Buy.xaml 的交互逻辑
    /// </summary>
    public partial class Buy : UserControl
    {
        /// <summary>
        /// Single-element arrays holding the phone's disk name and id, set by the two-argument
        /// constructor and joined with commas when ordering; they stay null if only the
        /// parameterless constructor runs.
        /// </summary>
        string[] diskNames;
        string[] userCardIds;
        /// <summary>
        /// Quantity sent with the order when the phone panel is visible; nothing shown changes it
        /// from 1.
        /// </summary>
        int phoneQuantity = 1;
        /// <summary>
        /// Meal last checked in xspMeal; it is null until LoadMealAsync checks one, and
        /// btnBuy_Click sends its id.
        /// </summary>
        AddedValueServiceMealModel currentMeal;
        CloudPhoneModel phoneObj;
        public Buy()
        {
            InitializeComponent();
            Loaded += Buy_Loaded;

        }

        AddedValueServiceModel addedValueServiceModel;
        /// <summary>
        /// Chains to the parameterless constructor first, so InitializeComponent has created
        /// xtxtDiskName before it is assigned.
        /// </summary>
        public Buy(AddedValueServiceModel vas,CloudPhoneModel phone) : this()
        {
            addedValueServiceModel = vas;
            xtxtDiskName.Content = phone.diskName;
            diskNames = new string[] { phone.diskName};
            userCardIds = new string[] { phone.id.ToString() };
            phoneObj = phone;
        }
        private void Buy_Loaded(object sender, RoutedEventArgs e)
        {
            // The IsLoaded guard ignores mode changes while the page is not loaded, and nothing is
            // recomputed until a meal has been chosen.
            xPaymentMode.ModeChanged += (s, arg) =>
            {
                if (!IsLoaded)
                    return;
                if (currentMeal != null)
                    PayMethod(currentMeal);
            };
            LoadAsync();
        }

        /// <summary>
        /// Fetches the meals for seviceId and rebuilds xspMeal; the old buttons are cleared even
        /// when the request fails, which leaves the list empty. When more than five meals arrive,
        /// the expand/collapse checkbox is shown.
        /// </summary>
        private async void LoadMealAsync(string seviceId)
        {
            var response = await Http.GetAsync<ApiResult<List<AddedValueServiceMealModel>>>(ApiUri.QryAddedServiceMeal + "/" + seviceId, V.AuthorizationHeader);
            xspMeal.Children.Clear();
            if (response.IsSuccess)
            {
                var data = response.As();
                if (data.Count > 5)
                {
                    ckbOpenorClose.Visibility = Visibility.Visible;
                }
                foreach (var item in data)
                {
                    var meal = item;
                    RadioButton rdo = new RadioButton()
                    {
                        DataContext = item,
                        Style = this.StyleResource("rdoMealStyle"),
                        Margin = new Thickness(10, 0, 0, 0)
                    };

                    rdo.Checked += (s, e) =>
                    {
                        // A rangeType of "1" hides the phone panel, which makes btnBuy_Click send
                        // null ids and names with a quantity of 0.
                        if (item.rangeType == "1")
                        {
                            xspPhone.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            xspPhone.Visibility = Visibility.Visible;
                        }
                        currentMeal = meal;
                        PayMethod(meal);
                    };
                    xspMeal.Children.Add(rdo);
                }
                // With an empty meal list, currentMeal keeps its previous value and buying is
                // disabled. Otherwise, checking the first button in code fires its Checked
                // handler, so the price appears without user action.
                if (xspMeal.Children.Count == 0)
                {
                    btnBuy.IsEnabled = false;
                    return;
                }
                else
                    btnBuy.IsEnabled = true;
                (xspMeal.Children[0] as RadioButton).IsChecked = true;
            }
        }

        /// <summary>
        /// SetStarCoins receives the price first, so the IsStarCoins and IsPaymentStarCoins flags
        /// read afterwards reflect this meal. In star-coin mode the price is shown times ten: an
        /// actualPrice of "9.9" shows 99. In that mode xjg and xdes appear only when
        /// IsPaymentStarCoins is false. In money mode the price is rounded to two decimals, and
        /// lbdw is Hidden rather than Collapsed, so it keeps its layout space.
        /// </summary>
        private void PayMethod(AddedValueServiceMealModel meal)
        {
            xPaymentMode.SetStarCoins(meal.actualPrice.ToDecimal());
            if (xPaymentMode.IsStarCoins)
            {
                lbPayMoney.Content = meal.actualPrice.ToDecimal() * 10;
                lbdoller.Visibility = Visibility.Collapsed;
                lbdw.Visibility = Visibility.Visible;
                if (!xPaymentMode.IsPaymentStarCoins)
                {
                    xjg.Visibility = Visibility.Visible;
                    xdes.Visibility = Visibility.Visible;
                }
                else
                {
                    xjg.Visibility = Visibility.Collapsed;
                    xdes.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                xjg.Visibility = Visibility.Collapsed;
                xdes.Visibility = Visibility.Collapsed;
                lbPayMoney.Content = V.Round(meal.actualPrice, "0.00");
                lbdoller.Visibility = Visibility.Visible;
                lbdw.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Builds the single service button. Checking it in code fires Checked, which starts
        /// LoadMealAsync, so the meal list loads as soon as the page has loaded.
        /// </summary>
        private void LoadAsync()
        {
            RadioButton rdo = new RadioButton()
            {
                Content = addedValueServiceModel.name,
                DataContext = addedValueServiceModel,
                Style = this.StyleResource("rdoAValStyle"),
            };
            rdo.Checked += (s, e) =>
            {
                LoadMealAsync(addedValueServiceModel.id);
            };
            spServices.Children.Add(rdo);
            rdo.IsChecked = true;
        }

        private async void btnBuy_Click(object sender, RoutedEventArgs e)
        {
            // Ids, names and quantity depend on the phone panel's visibility, which the checked
            // meal's rangeType controls.
            string sn = xspPhone.Visibility != Visibility.Visible ? null : userCardIds == null ? null : string.Join(',', userCardIds);
            string names = xspPhone.Visibility != Visibility.Visible ? null : diskNames == null ? null : string.Join(',', diskNames);
            int num = xspPhone.Visibility == Visibility.Visible ? phoneQuantity : 0;
            Button btn = (Button)sender;
            // The button is disabled during the request, which blocks a second order while one is
            // pending; finally re-enables it after success, an early return or an exception.
            btn.IsEnabled = false;
            try
            {
                var response = await VLogic.AddedVulaeServiceOrder(currentMeal.id.ToInt32(), sn, names, num, OrderBuyType.AddedValueService);

                // A null or failed response shows the server's msg, falling back to a generic
                // message when there is none.
                if (!(response?.IsSuccess ?? false))
                {
                    VToastBox.ShowWarning(response?.msg ?? "创建订单失败，请稍后重试");
                    return;
                }
                var order = response.As<OrderModel>("data");
                if (order == null)
                {
                    VToastBox.ShowError("创建订单失败，请稍后重试");
                    return;
                }
                // QR-code payment receives two breadcrumb lists, one for the confirm page and one
                // for the result page; other modes receive only the result breadcrumbs.
                if (xPaymentMode.IsQRCode)
                {
                    List<Run> qrcodes = new List<Run> { UINav.RunText("增值服务", new VasIndex()), UINav.RunText("确认支付")};
                    List<Run> payresults = new List<Run> { UINav.RunText("增值服务", new VasIndex()), UINav.RunText("支付结果") };
                    xPaymentMode.Payment(order, 6, qrcodes, payresults);
                }
                else
                {
                    List<Run> payresults = new List<Run> { UINav.RunText("增值服务", new VasIndex()), UINav.RunText("支付结果") };
                    xPaymentMode.Payment(order, 6, payresults, null);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than shown, so the user sees no message when the
                // order call throws.
                Serilog.Log.Error(ex, "ZalveLix");
            }
            finally
            {
                btn.IsEnabled = true;
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            V.MainWindow.VM.ToBuy();
        }

        /// <summary>
        /// Checking expands the meal panel to its content height, since NaN means automatic sizing;
        /// unchecking clamps it to 183.
        /// </summary>
        private void ckb_Checked(object sender, RoutedEventArgs e)
        {
            xbdMeal.Height = double.NaN;
        }

        private void ckb_Unchecked(object sender, RoutedEventArgs e)
        {
            xbdMeal.Height = 183;
        }

        /// <summary>
        /// Opens the star-coin purchase page with a breadcrumb back to the star-coin records page.
        /// </summary>
        private void Run_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UINav.Navigate(new Buy2(), new List<Run> { UINav.RunText("星币", new SSrecord()), UINav.RunText("星币购买") });
        }
    }
}
