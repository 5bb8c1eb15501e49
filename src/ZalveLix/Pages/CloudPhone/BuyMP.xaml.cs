/*
 * Drives a cloud-phone purchase panel: choosing a meal type, an Android version, a meal, a
 * quantity, a batch tier, a coupon and a payment mode, then placing the order. Page_Loaded fetches
 * the meal-type list and calls MealInfo_Checked, which fixes androidVersion and calls
 * LoadPhoneSetmeal to fetch meals and build one radio button per meal. Checking a meal runs
 * SetMealItem_MouseLeftButtonUp, which loads coupons through LoadCoupons and prices the order
 * through SetPayMoney2, FilterCoupon and SetPayMoney. The fields ChooseSetMeal, PhoneQuantity,
 * mealBatchPurchaseModel, androidVersion and CouponModel carry the current choice between these
 * handlers, and btnBuy_Click sends them to VLogic.CloudPhoneOrder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZalveLix.Controls;
using ZalveLix.Foundation.Extensions;
using ZalveLix.ViewModels;
using ZalveLix.WindowViews;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.Foundation;
using ZalveLix.Models;
using ZalveLix.Business;
using System.IO;
using Serilog;
using ZalveLix.Common;
using ZalveLix.Pages.StarCoins;

namespace ZalveLix.Pages.CloudPhone
{
    /// <summary>
    /// 购买套餐面板
    /// </summary>
    public partial class BuyMP : UserControl
    {
        #region PublicParam
        /// <summary>
        /// 购买台数
        /// </summary>
        int PhoneQuantity = 1;
        /// <summary>
        /// 手机规格列表数据集
        /// </summary>
        ObservableCollection<AndroidVersionViewModel> androidVersionList = [];
        /// <summary>
        /// 手机规格
        /// </summary>
        string androidVersion = "10";
        /// <summary>
        /// 套餐集合
        /// </summary>
        List<MealModel.MealInfo> setMealObjs = [];
        /// <summary>
        /// 批量购买事件集合
        /// </summary>
        ObservableCollection<MealBatchPurchaseModel> mealBatchPurchaseModels = [];
        /// <summary>
        /// 是否还可购买
        /// </summary>
        bool isCardIdleQuantity = true;

        #endregion
        /// <summary>
        /// Payment-mode state; the constructor makes it the DataContext of xPaymentMode, and
        /// SetPayMoney reads IsStarCoin and StarCoins from it.
        /// </summary>
        private PaymentModeViewModel paymentModeVM = new();
        #region 属性
        /// <summary>
        /// Points at the most recently constructed panel, because each constructor overwrites it.
        /// </summary>
        public static BuyMP Self { get; private set; }
        /// <summary>
        /// 选择的套餐信息
        /// </summary>
        MealModel.MealInfo ChooseSetMeal { get; set; }
        /// <summary>
        /// Batch tier matching the current quantity; it is null when the chosen meal has no
        /// batchPurchaseList, and its id (or null) is sent with the order.
        /// </summary>
        MealBatchPurchaseModel mealBatchPurchaseModel { get; set; }
        /// <summary>
        /// 加载过来的类型（试用和非试用）
        /// </summary>
        public int CurreSourceType { get; set; }
        /// <summary>
        /// 加载过来的页码（界面：购买按钮、试用界面购买按钮、预览界面续费、备份文件续费进入）
        /// </summary>
        public int CurreSourcePage { get; set; }
        /// <summary>
        /// 购买的机型
        /// </summary>
        public string FromPhoneType { get; set; }
        /// <summary>
        /// 选中优惠券
        /// </summary>
        public CouponModel CouponModel { get; set; }
        /// <summary>
        /// 打开购买列表的机型
        /// </summary>
        public string FromAndroidVersion { get; set; }
        #endregion
        /// <summary>
        /// The static Self is assigned before InitializeComponent, so it already refers to this
        /// instance while the XAML is being loaded.
        /// </summary>
        public BuyMP()
        {
            Self = this;
            InitializeComponent();
            this.xPaymentMode.DataContext = paymentModeVM;
        }

        #region 套餐方法

        /// <summary>
        /// Meal-type configuration last passed to MealInfo_Checked; its cloudSetMealType drives the
        /// coupon product code, the reload on version change and the order request.
        /// </summary>
        PhoneMealConfigure mealIconInfoModel;
        /// <summary>
        /// 切换套餐
        /// </summary>
        /// <param name="mealInfo"></param>
        public void MealInfo_Checked(PhoneMealConfigure mealInfo)
        {
            // The version view models are rebuilt from the meal type's version array, giving an
            // empty collection when that array is null.
            androidVersionList = mealInfo.androidVersion
                ?.Select(x => new AndroidVersionViewModel(x))?.ToObservableCollection() ?? new();
            icAndroidVersion.ItemsSource = androidVersionList;

            mealIconInfoModel = mealInfo;
            // The price, buy button, chosen meal and title are reset before the reload, so no
            // stale meal from the previous type can be bought while meals are loading.
            lbPayMoney.Content = "0";
            btnBuy.IsEnabled = false;
            ChooseSetMeal = null;
            xmealtitldesc.Content = "请选择套餐";
            if (spSetMeal != null) spSetMeal.Visibility = Visibility.Visible;
            //读取机型
            if (mealInfo.androidVersion?.Length > 1 && androidVersionList.Count > 0)
            {
                bdAndroidVersion.Visibility = Visibility.Visible;
                // ProcessItems receives the meal's version list, the Version key and two actions
                // that show or collapse an entry.
                androidVersionList.ProcessItems(
                    mealInfo.androidVersion,
                    p => p.Version,
                    p => p.Visible = Visibility.Visible,
                    p => p.Visible = Visibility.Collapsed
                );
                AndroidVersionViewModel firstChecked = null;
                //如果有APP带过来机型则优先该机型
                if (!string.IsNullOrWhiteSpace(FromAndroidVersion))
                {
                    firstChecked = androidVersionList.FirstOrDefault(x => x.Visible == Visibility.Visible && x.Version == FromAndroidVersion);
                }
                if (firstChecked == null || string.IsNullOrWhiteSpace(FromAndroidVersion))
                {
                    firstChecked = androidVersionList.First(x => x.Visible == Visibility.Visible);
                }
                // Checking the entry may also fire rdoAndroid_Checked and start a reload; the
                // isLoadMeal guard in LoadPhoneSetmeal stops the second overlapping load.
                firstChecked.IsChecked = true;
                androidVersion = firstChecked.Version;
            }
            else if (mealInfo.androidVersion?.Length == 1)
            {
                bdAndroidVersion.Visibility = Visibility.Collapsed;
                androidVersionList.ForEach(x => x.Visible = Visibility.Collapsed);
                androidVersion = mealInfo.androidVersion[0];
            }
            else
            {
                bdAndroidVersion.Visibility = Visibility.Collapsed;
                androidVersionList.ForEach(x => x.Visible = Visibility.Collapsed);
                androidVersion = "10";
            }
            // The load is async void and is not awaited, so this method returns before the meals
            // appear.
            LoadPhoneSetmeal(mealInfo.cloudSetMealType);
        }
        /// <summary>
        /// 加载套餐
        /// </summary>
        /// <param name="typ"></param>
        private async void LoadPhoneSetmeal(string typ)
        {
            // Runs only after the control is loaded and never twice at once; isLoadMeal is cleared
            // in finally, so a failed load does not block later ones.
            if (!IsLoaded) return;
            if (isLoadMeal) return;
            isLoadMeal = true;
            try
            {
                bdBatchBuy.Visibility = Visibility.Collapsed;
                // Coupon selection, the sold-out flag and the button's Tag are reset for the new
                // meal type; Tag becomes "0" again only when stock runs out.
                xCouponsList.SelectedIndex = 0;
                isCardIdleQuantity = true;
                btnBuy.Tag = "1";

                setMealObjs.Clear();
                VLoding.Loading(true);
                // The meal query passes the type, the current androidVersion and fixed arguments;
                // the loading indicator is switched off before the result is examined.
                var api = await VLogic.MealInfoRewrite(typ, 1, androidVersion, "ORDINARY");
                VLoding.Loading(false);
                var model = api?.As();

                LabelTitleCopy.Text = model?.labelTitleCopy;
                // 下载并显示图片
                var icons = model?.menuAddedService;
                if (icons != null)
                {
                    try
                    {
                        foreach (var icon in icons)
                        {
                            try
                            {
                                // Icons are cached in the temp folder as fileId.png, so each file
                                // is downloaded only once and later loads read it from disk.
                                string file = System.IO.Path.Combine(System.IO.Path.GetTempPath() ?? "", icon.fileId + ".png");
                                if (!File.Exists(file))
                                {
                                    using Stream stream = await Http.DownloadAsStreamAsync(VLogic.FileCenterDirectUrl(icon.fileId), System.Net.Http.HttpMethod.Get, null, null);
                                    // A null download skips the icon and leaves its fileUrl unset;
                                    // any other per-icon exception is swallowed so one bad icon
                                    // does not stop the rest.
                                    if (stream == null) continue;
                                    using FileStream fs = new(file, FileMode.OpenOrCreate);
                                    await stream.CopyToAsync(fs);
                                }

                                icon.fileUrl = new BitmapImage(new Uri(@file));
                            }
                            catch { }
                        }
                        ItAddedValueService.ItemsSource = model.menuAddedService;
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "ZalveLix");
                    }
                }
                else
                {
                    ItAddedValueService.ItemsSource = null;
                }

                // A null result yields an empty meal list, and the rebuilt panel then has no radio
                // buttons.
                setMealObjs = model?.list ?? [];
                spSetMealList.Children.Clear();
                foreach (var i in setMealObjs)
                {
                    // For the STAR type the stock count cardIdleQuantity from the response is
                    // checked; at zero or below the button is labelled sold out and
                    // isCardIdleQuantity turns false, which stops further checks and makes
                    // btnBuy_Click refuse the order.
                    if (isCardIdleQuantity && typ == "STAR")
                    {
                        int? cardIdleQuantity = api?.As<int>("cardIdleQuantity");
                        if (cardIdleQuantity <= 0)
                        {
                            btnBuy.Tag = "0";
                            btnBuy.Content = "已售罄";
                            isCardIdleQuantity = false;
                        }
                    }
                    var mealPriceItem = new RadioButton();
                    mealPriceItem.Style = this.StyleResource("rdo1");
                    mealPriceItem.Margin = new Thickness(0, 15, 15, 0);
                    // BatchActualPrice starts at the meal's actual price; batch tiers later
                    // overwrite it with the tier's intervalPrice.
                    i.BatchActualPrice = i.actualPrice;
                    // Each meal radio forwards its Checked event to SetMealItem_MouseLeftButtonUp
                    // with a null event argument, which that method never reads.
                    mealPriceItem.Checked += (s, e) => { SetMealItem_MouseLeftButtonUp(s, null); };
                    mealPriceItem.DataContext = i;
                    spSetMealList.Children.Add(mealPriceItem);
                }
                if (spSetMealList.Children.Count > 0)
                {
                    var fl = spSetMealList.Children[0] as RadioButton;
                    // ChooseSetMeal is set before the first radio is checked, so the selection
                    // handler finds it non-null and resets its batch price and tier flags before
                    // re-reading it from the radio's DataContext.
                    ChooseSetMeal = setMealObjs[0];
                    fl.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "LoadPhoneSetmeal");
            }
            finally
            {
                isLoadMeal = false;
            }
        }
        #endregion

        #region 选择套餐
        /// <summary>
        /// 套餐更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void SetMealItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The meal being left gets its plain actual price back and its tiers deselected, so a
            // tier price picked earlier does not linger when the user returns to it.
            if (ChooseSetMeal != null)
            {
                ChooseSetMeal.BatchActualPrice = ChooseSetMeal.actualPrice;
                ChooseSetMeal.batchPurchaseList?.ForEach(x => x.Selected = false);
            }
            ChooseSetMeal = (sender as RadioButton)?.DataContext as MealModel.MealInfo;

            if (ChooseSetMeal.batchPurchaseList != null)
            {
                mealBatchPurchaseModel = null;
                mealBatchPurchaseModels = ChooseSetMeal.batchPurchaseList;
                xMealBatchPurchaseList.ItemsSource = mealBatchPurchaseModels;

                // When the box already shows PhoneQuantity the tier is matched directly; otherwise
                // writing the text raises txtNumber_TextChanged, which matches the tier and
                // reprices by itself.
                int.TryParse(txtNumber.Text, out int number);
                if (number == PhoneQuantity)
                {
                    MealBatchChange();
                }
                else
                {
                    txtNumber.Text = $"{PhoneQuantity}";
                }
                if (mealBatchPurchaseModel != null)
                {
                    ChooseSetMeal.BatchActualPrice = mealBatchPurchaseModel.intervalPrice;
                }
            }
            else
            {
                mealBatchPurchaseModel = null;

                // A negative phoneRemainQuantity is shown as 100, the same cap that
                // txtNumber1_TextChanged applies; a value of 0 disables buying and the quantity
                // box.
                xtai.Text = ChooseSetMeal.phoneRemainQuantity < 0 ? "100" : ChooseSetMeal.phoneRemainQuantity.ToString();
                btnBuy.IsEnabled = ChooseSetMeal.phoneRemainQuantity != 0;
                if (ChooseSetMeal.phoneRemainQuantity == 0)
                {
                    xspBuyCount.IsEnabled = false;
                }
            }

            // Payment types come from the meal, defaulting to "wxPay" when none are listed.
            paymentModeVM.PaySupportType = ChooseSetMeal.paySupportTypeList ?? "wxPay";
            string typ2 = mealIconInfoModel.cloudSetMealType;
            // Maps the meal type to a coupon product code: VIP 10, SVIP 20, STAR 30, STARRYSKY 50,
            // STARBALL 60, and 40 for any other type, the general code in LoadCoupons' filter
            // comment. The price is computed only after the coupons have loaded.
            await LoadCoupons(typ2 == "VIP" ? 10 : typ2 == "SVIP" ? 20 : typ2 == "STAR" ? 30 : typ2 == "STARRYSKY" ? 50 : typ2 == "STARBALL" ? 60 : 40, ChooseSetMeal.id);
            SetPayMoney2();
        }
        #endregion

        #region 套餐相关UI

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            #region 绑定支付
            // Switching payment mode reprices through SetPayMoney, but only while the panel is
            // loaded.
            paymentModeVM.PayModeChange = () =>
            {
                if (!IsLoaded) return;

                SetPayMoney();
            };
            #endregion

            #region 页面大小取改变
            SizeChanged += (s, e) =>
            {
                // The scroll area fills the panel height minus 92 (50 + 42) pixels taken by the
                // fixed parts around it.
                xsvContent.Height = e.NewSize.Height - 50 - 42;
            };
            #endregion

            #region 鼠标移入整个套餐上事件
            // Registered with handledEventsToo set to true, so the wheel handler runs even when a
            // child control has already handled the event.
            spTaocan.AddHandler(WrapPanel.MouseWheelEvent, new MouseWheelEventHandler(WrapPanel_MouseWheel), true);
            #endregion

            #region 优惠券滚动条
            xCouponsList.SetIsOpenScrollViewer(xsvContent);
            #endregion

            xSellCoupons.ItemsSource = (await VLogic.QrySellCoupon())?.As();

            #region  机型加载
            var mealResult = await VLogic.GetMealList(false);
            var data = mealResult?.As<MealListModel>("data");
            var details = data?.phoneMealConfigureList;
            // An empty or missing list leaves phoneMealList unchanged, which starts out as an
            // empty array.
            if (details?.Length > 0) phoneMealList = details;
            xMealTypeItems.ItemsSource = phoneMealList;
            if (phoneMealList.Length > 0)
            {
                // A meal type passed in by the caller is preselected when it exists; both incoming
                // values are cleared after use, so a later Loaded event falls back to the first
                // type. MealInfo_Checked reads FromAndroidVersion before it is cleared.
                if (!string.IsNullOrWhiteSpace(FromPhoneType))
                {
                    var phoneMealConfigure = phoneMealList.FirstOrDefault(x => x.cloudSetMealType == FromPhoneType);
                    if (phoneMealConfigure != null)
                    {
                        phoneMealConfigure.IsSelected = true;
                        MealInfo_Checked(phoneMealConfigure);

                        FromPhoneType = null;
                        FromAndroidVersion = null;
                        return;
                    }
                }
                phoneMealList[0].IsSelected = true;
                MealInfo_Checked(phoneMealList[0]);
            }
            #endregion
        }
        #endregion

        #region PublicMethod
        /// <summary>
        /// 批量购买相关
        /// </summary>
        private void MealBatchChange()
        {
            // If the quantity still lies in the current tier's half-open range [startInterval,
            // endInterval), only the tier's count is updated.
            if (mealBatchPurchaseModel != null && mealBatchPurchaseModel.startInterval <= PhoneQuantity
                && mealBatchPurchaseModel.endInterval > PhoneQuantity)
            {
                mealBatchPurchaseModel.Count = PhoneQuantity;
                return;
            }

            // Tiers are searched in list order. With tiers [1,5), [5,10) and [10,20), a quantity
            // of 7 picks the second tier; 25 is above the maximum end of 20, so the last tier is
            // used and the box is reset to its start, 10.
            mealBatchPurchaseModel = mealBatchPurchaseModels
                .FirstOrDefault(x => x.startInterval <= PhoneQuantity && x.endInterval > PhoneQuantity);
            var minStart = mealBatchPurchaseModels.Min(x => x.startInterval);
            var maxEnd = mealBatchPurchaseModels.Max(x => x.endInterval);
            // Below the lowest start the first tier is used and the box is set to its start;
            // writing the text raises txtNumber_TextChanged again, which runs this method with the
            // corrected quantity.
            if (PhoneQuantity < minStart)
            {
                mealBatchPurchaseModel = mealBatchPurchaseModels.First();
                mealBatchPurchaseModel.Count = mealBatchPurchaseModel.startInterval;
                mealBatchPurchaseModel.Selected = true;
                txtNumber.Text = $"{mealBatchPurchaseModel.startInterval}";
                return;
            }
            if (PhoneQuantity > maxEnd)
            {
                mealBatchPurchaseModel = mealBatchPurchaseModels.Last();
                mealBatchPurchaseModel.Count = mealBatchPurchaseModel.startInterval;
                mealBatchPurchaseModel.Selected = true;
                txtNumber.Text = $"{mealBatchPurchaseModel.startInterval}";
                return;
            }
            // A quantity inside the overall span that no tier covers, such as one equal to the
            // largest endInterval, falls back to the first tier in the list.
            if (mealBatchPurchaseModel == null)
            {
                mealBatchPurchaseModel = mealBatchPurchaseModels[0];
                mealBatchPurchaseModel.Count = mealBatchPurchaseModel.startInterval;
                mealBatchPurchaseModel.Selected = true;
                txtNumber.Text = $"{mealBatchPurchaseModel.startInterval}";
                return;
            }

            // isNumberChanged is raised while the tier is marked selected, so if MealCount_Checked
            // runs during this it keeps the typed count instead of resetting the box to the tier
            // start.
            isNumberChanged = true;
            mealBatchPurchaseModel.Count = PhoneQuantity;
            mealBatchPurchaseModel.Selected = true;
            isNumberChanged = false;
        }
        /// <summary>
        /// 获取列表容器模板
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject, new()
        {
            // Depth-first search of the visual tree that returns the first descendant of type T.
            if (obj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is T) return (T)child;
                    T childop = FindVisualChild<T>(child);
                    if (childop != null) return childop;
                }
            }
            // When nothing is found a fresh, unattached T is returned instead of null, so callers
            // always get an instance.
            return new T();
        }

        private void WrapPanel_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The sender is cast to StackPanel, so the element the handler is registered on must
            // be one.
            var scrollViewer = FindVisualChild<ScrollViewer>((StackPanel)sender);
            if (scrollViewer != null)
            {
                int delta = e.Delta;
                // Wheel up scrolls one line left and wheel down one line right, turning vertical
                // wheel motion into horizontal scrolling; ScrollToTop then keeps the vertical
                // offset at zero.
                if (delta > 0)
                {
                    scrollViewer.LineLeft();
                }
                if (delta < 0)
                {
                    scrollViewer.LineRight();
                }
                scrollViewer.ScrollToTop();
            }
        }

        /// <summary>
        /// 7.加载优惠券
        /// </summary>
        /// <param name="typ">1翼 10V 20S 30*</param>
        /// <returns></returns>
        private async Task LoadCoupons(int typ, int mealId)
        {
            // A failed request returns without touching the list, so the coupons from the previous
            // load stay in place.
            var couponResult = await VLogic.GetCouponList(typ);
            if (couponResult?.IsSuccess == true)
            {
                //检查未使用的优惠券
                var couponPage = couponResult.As();
                // Runs at most twice: if the filter below removes every coupon, the loop repeats,
                // the empty check shows the no-coupons text and the method returns.
                do
                {
                    if (couponPage == null || couponPage.list == null || couponPage.list.Count <= 0)
                    {
                        xCouponsList.DataSource = null;
                        xCouponsList.Inlines.Clear();
                        xCouponsList.Inlines.Add(
                            new Run("无可用优惠券")
                            {
                                Foreground = "#999999".Brush(),
                                FontSize = 12
                            }
                        );
                        return;
                    }
                    // Walks backwards so RemoveAt does not shift the unvisited entries. A coupon
                    // is dropped when it names this product code with a non-empty mealId list that
                    // lacks this meal; for example, with code 30 and meal 7, "3,5" is dropped,
                    // "3,7" is kept and a blank list is kept.
                    for (int i = couponPage.list.Count - 1; i >= 0; i--)
                    {
                        //products: 1, //1翼 10V 20S 30* 40通用
                        var isSkip = couponPage.list[i].productsList?.Exists(x => x.products == typ && !string.IsNullOrWhiteSpace(x.mealId) && !x.mealId.Split(',').Contains($"{mealId}"));
                        if (isSkip == true)
                            couponPage.list.RemoveAt(i);
                    }
                    //存在 且 都不满足使用条件
                } while (couponPage.list.Count == 0);

                //处理显示文字
                couponPage.list.ForEach(x =>
                {
                    // Fixed-value coupons display as "-value元" plus a threshold note, so
                    // couponValue 5 with maxValue 50 gives "-5.00元（满50元减5元）"; without a threshold
                    // the note is the no-threshold text. Discount coupons display as their
                    // deductionPrice followed by "折券", such as "8折券".
                    string desc2 = "无门槛";
                    if (x.couponType != (int)CouponType.折扣)
                    {
                        if (x.maxValue > 0)
                        {
                            desc2 = $"满{x.maxValue}元减{x.couponValue}元";
                        }
                        x.DisplayName = $"-{V.Round(x.couponValue, "0.00")}元（{desc2}）";
                    }
                    else if (x.couponType == (int)CouponType.折扣)
                    {
                        desc2 = x.deductionPrice + "折券";
                        x.DisplayName = desc2;
                    }
                });
                //加入一个第一条信息
                couponPage.list.Insert(0, new()
                {
                    id = 0,
                    couponName = "不使用优惠券",
                    DisplayName = "不使用优惠券",
                    useStatus = 1
                });

                xCouponsList.DisplayName = "DisplayName";
                xCouponsList.DisplayValue = "id";
                //加入
                for (int i = couponPage.list.Count - 1; i >= 0; i--)
                {
                    // Coupons with useStatus 0 are removed from the list just before it is bound,
                    // after the placeholder has been added.
                    if (couponPage.list[i].useStatus == 0)
                    {
                        couponPage.list.Remove(couponPage.list[i]);
                    }
                }

                xCouponsList.DataSource = couponPage.list;
            }
        }
        /// <summary>
        /// 优惠券选择
        /// </summary>
        private void xCouponsList_Selected(object sender, VComboBoxSelectedArgs e)
        {
            VComboBox combobox = sender as VComboBox;
            var data = e.Value as CouponModel;
            combobox.Inlines.Clear();
            // The placeholder shows its name in dark text; a real coupon is checked for expiry
            // before its amount is shown.
            if (data.id == 0)
            {
                combobox.Inlines.Add(
                    new Run(data.couponName)
                    {
                        Foreground = "#333333".Brush()
                    }
                );
            }
            else
            {
                //检查优惠券是否过期
                DateTime dtW = V.ServerTime;
                // The expiry text has its "有效期至 " prefix removed and is parsed with
                // DateTime.Parse, which throws for text that is not a date. It is compared with
                // V.ServerTime.
                string d2 = data.expirationTime.Replace("有效期至 ", "");
                if (DateTime.Parse(d2) < dtW)
                {
                    // An expired coupon shows a dialog and returns before SetPayMoney, leaving the
                    // combobox text already cleared and the price unchanged.
                    VDialogBox.Show("您选择的优惠券已过期", "系统消息", MessageBoxButton.OKCancel);
                    return;
                }

                string desc2 = "无门槛";
                if (data.couponType != (int)CouponType.折扣)
                {
                    if (data.maxValue > 0)
                    {
                        desc2 = $"满{data.maxValue}元减{data.couponValue}元";
                    }
                    combobox.Inlines.Add(new Run("-" + V.Round(data.couponValue, "0.00") + "元") { Foreground = "#F5222D".Brush() });
                    combobox.Inlines.Add(new Run(" （" + desc2 + "）") { Foreground = "#999999".Brush() });
                }
                else if (data.couponType == (int)CouponType.折扣)
                {
                    desc2 = data.deductionPrice + "折券";
                    combobox.Inlines.Add(new Run(" " + desc2) { Foreground = "#333333".Brush() });
                }
            }
            // Every non-expired selection reprices, and SetPayMoney picks up the newly selected
            // coupon.
            SetPayMoney();
        }
        /// <summary>
        /// 立即购买
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnBuy_Click(object sender, RoutedEventArgs e)
        {
            // STAR stock already found exhausted in LoadPhoneSetmeal blocks the order before any
            // request is made.
            if (isCardIdleQuantity == false)
            {
                VDialogBox.Show("套餐火爆已被抢光，选其他套餐吧", "系统消息", MessageBoxButton.OK);
                return;
            }
            // The button is disabled while the order request is in flight so a second click cannot
            // send another order.
            btnBuy.IsEnabled = false;
            try
            {
                string[] diskNames = [];
                long[] userCardIds = [];
                int couponId = CouponModel == null ? 0 : CouponModel.id;
                // The source description combines page and type; for example, page 2 with type 1
                // yields "预览界面续费按钮进入-普通试用". Pages 0 and 1 ignore the type, and unknown values give
                // an empty string.
                string sourceTypeText = CurreSourceType switch
                {
                    0 => "-非试用",
                    1 => "-普通试用",
                    2 => "-激活码试用",
                    _ => ""
                };
                string sourcePage = CurreSourcePage switch
                {
                    0 => "购买按钮进入",
                    1 => "试用界面购买",
                    2 => "预览界面续费按钮进入" + sourceTypeText,
                    3 => "列表续费按钮进入" + sourceTypeText,
                    4 => "文件流量不足续费" + sourceTypeText,
                    5 => "弹窗续费进入" + sourceTypeText,
                    6 => "试用广告弹窗进入" + sourceTypeText,
                    _ => "",
                };
                //传入套餐Id 套餐类型 数量 云机Id 创建类型 1购买套餐 2 绑定手机 3绑定手机免费购买到期时间
                var result = await VLogic.CloudPhoneOrder(ChooseSetMeal.id, (int)CreateType.购买套餐, mealIconInfoModel.cloudSetMealType, PhoneQuantity, string.Join(",", diskNames), 0, couponId, 0, string.Join(",", userCardIds), sourcePage, androidVersion, mealBatchPurchaseModel?.id, 0);
                if (result?.IsSuccess != true)
                {
                    // Status 4406 also marks the button as sold out. Any failure shows the server
                    // message, or the sold-out text when there is none.
                    if (result?.status == 4406)
                    {
                        btnBuy.Tag = "0";
                        btnBuy.Content = "已售罄";
                    }
                    VToastBox.ShowWarning(result?.msg ?? "已售罄");
                    return;
                }
                var datas = result.As<OrderModel>("data");
                if (datas == null)
                {
                    VToastBox.ShowWarning("订单创建失败，请重试");
                    return;
                }
                // Hands the created order to the payment view model with two breadcrumb trails
                // whose first entry leads back to the buy page through MainWindow.VM.ToBuy.
                paymentModeVM.ToResult(datas, 0,
                    new() {
                        UINav.RunText("购买", () =>
                        {
                            V.MainWindow.VM.ToBuy();
                        }),
                        UINav.RunText("确认支付")},
                        new() {
                        UINav.RunText("购买", () =>
                        {
                            V.MainWindow.VM.ToBuy();
                        }),
                        UINav.RunText("支付结果") });
            }
            catch (Exception err)
            {
                Log.Error(err, "ZalveLix");
            }
            btnBuy.IsEnabled = true;
        }
        /// <summary>
        /// 套餐修改算支付金额2
        /// </summary>
        private void SetPayMoney2()
        {
            // Same subtotal as SetPayMoney, computed here only to let FilterCoupon filter and rank
            // coupons against it.
            decimal money2 = ChooseSetMeal == null ? 0 : ChooseSetMeal.BatchActualPrice;
            if (ChooseSetMeal != null)
            {
                if (ChooseSetMeal.remainQuantity > 0 && PhoneQuantity > ChooseSetMeal.remainQuantity)
                {
                    int temp = PhoneQuantity - ChooseSetMeal.remainQuantity;
                    decimal tempMoney = ChooseSetMeal.remainQuantity * money2;
                    decimal tempMoney2 = (decimal)temp * ChooseSetMeal.originalPrice.ToDecimal();
                    money2 = tempMoney + tempMoney2;
                }
                else
                {
                    money2 = PhoneQuantity * money2;
                }

                // When FilterCoupon reports a changed selection, nothing more is done here;
                // otherwise SetPayMoney refreshes the shown price. A meal with support 0 hides
                // coupons altogether.
                if (FilterCoupon(money2, ChooseSetMeal.support))
                {
                    return;
                }
                else
                {
                    SetPayMoney();
                }
            }
            else
                SetPayMoney();
        }
        /// <summary>
        /// 设置支付金额
        /// </summary>
        private void SetPayMoney()
        {
            decimal money = ChooseSetMeal == null ? 0 : ChooseSetMeal.BatchActualPrice;
            if (ChooseSetMeal != null)
            {
                // Only remainQuantity units get the current price, and the rest cost
                // originalPrice. With remainQuantity 3, quantity 5, price 10 and originalPrice 15
                // the subtotal is 3×10 + 2×15 = 60; a remainQuantity of 0 or less prices every
                // unit at the current price.
                if (ChooseSetMeal.remainQuantity > 0 && PhoneQuantity > ChooseSetMeal.remainQuantity)
                {
                    int temp = PhoneQuantity - ChooseSetMeal.remainQuantity;
                    decimal tempMoney = ChooseSetMeal.remainQuantity * money;
                    decimal tempMoney2 = (decimal)temp * ChooseSetMeal.originalPrice.ToDecimal();
                    money = tempMoney + tempMoney2;
                }
                else
                {
                    money = PhoneQuantity * money;
                }

                // A coupon counts only when the list has entries and more than one item is
                // visible; otherwise CouponModel is cleared and the subtotal is unchanged.
                if (xCouponsList.DataSource != null && xCouponsList.DataSource.Count() > 0 && xCouponsList.ItemVisibilityCount() > 1)
                {
                    //计算优惠券
                    var coupon = xCouponsList.SelectedItem as CouponModel;
                    if (coupon is not null && coupon.id != 0)
                    {
                        decimal rc;
                        if (coupon.couponType == (int)CouponType.折扣)
                        {
                            // A discount coupon multiplies by deductionPrice/10, so an "8" coupon
                            // turns 60 into 48; a fixed coupon subtracts couponValue, so 70 off 60
                            // gives -10.
                            rc = (money) * (coupon.deductionPrice.ToDecimal() / 10);
                        }
                        else
                        {
                            rc = money - Convert.ToDecimal(coupon.couponValue);
                        }

                        // Any result of zero or less is raised to 0.01, so a coupon never makes
                        // the order free; the applied coupon is kept in CouponModel and sent with
                        // the order.
                        money = rc > 0 ? rc : 0.01m;
                        this.CouponModel = coupon;
                    }
                    else
                        this.CouponModel = null;
                }
                else
                    this.CouponModel = null;

                //星币支付和优惠券只能选其中一种
                if (paymentModeVM.IsStarCoin)
                {
                    // Star-coin payment and a coupon exclude each other: a warning is shown,
                    // PayChecked runs with IsCoupon briefly true, and the method returns before
                    // the price display is updated.
                    if (CouponModel != null)
                    {
                        VToastBox.ShowWarning("星币支付不支持使用优惠券");
                        paymentModeVM.IsCoupon = true;
                        paymentModeVM.PayChecked();
                        paymentModeVM.IsCoupon = false;
                        return;
                    }
                }
            }
            // With no meal chosen the amount is 0 and buying is disabled.
            btnBuy.IsEnabled = money > 0;

            if (paymentModeVM.IsStarCoin)
            {
                // One yuan is shown as 10 star coins and the int cast drops fractions, so 4.85
                // becomes 48; when the balance is below the needed amount the shortfall elements
                // are shown.
                decimal starCoin = money * 10;
                lbPayMoney.Content = (int)starCoin;
                lbdoller.Visibility = Visibility.Collapsed;
                lbdw.Visibility = Visibility.Visible;
                if (paymentModeVM.StarCoins < starCoin)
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

                // Cash amounts are rounded to two decimals, showing the currency symbol and hiding
                // the star-coin unit.
                lbPayMoney.Content = V.Round(money, "0.00");
                lbdoller.Visibility = Visibility.Visible;
                lbdw.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        #region PublicText
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks from the clicked grid up through its templated TextBox to the templated
            // RadioButton and checks it, so the template must nest Grid in TextBox in RadioButton.
            var grid = sender as Grid;
            var textBox = grid.TemplatedParent as TextBox;
            var radioBtn = textBox.TemplatedParent as RadioButton;
            radioBtn.IsChecked = true;
        }
        #endregion
        #region 云机数量操作

        /// <summary>
        /// Set only inside MealBatchChange while a tier is marked selected, so MealCount_Checked
        /// can tell a programmatic change from a user click.
        /// </summary>
        bool isNumberChanged;
        private bool isLoadMeal;

        private void txtNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Non-digit input is rejected, and so is a leading "0" typed into an empty box; zeros
            // entered any other way are stripped in txtNumber_TextChanged.
            if (!e.Text.IsNumber())
            {
                e.Handled = true;
            }
            if (txtNumber.Text.Length == 0 && e.Text == "0")
                e.Handled = true;
        }

        private void txtNumber_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is blocked here because it is not delivered through PreviewTextInput.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private void txtNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!IsLoaded) return;
            // PhoneQuantity is updated even before a meal is chosen, and unparsable text sets it
            // to 0.
            _ = int.TryParse(txtNumber.Text, out PhoneQuantity);
            if (ChooseSetMeal == null) return;
            // The quantity is capped below the largest tier end: with maxEnd 20, typing 25
            // rewrites the text to 19, which raises this handler again with the capped value.
            var maxEnd = mealBatchPurchaseModels.Max(x => x.endInterval);
            if (PhoneQuantity <= 0)
            {
                txtNumber.Text = "1";
                return;
            }
            else if (PhoneQuantity >= maxEnd)
            {
                txtNumber.Text = $"{maxEnd - 1}";
                return;
            }
            else if (txtNumber.Text.StartsWith("0"))
            {
                txtNumber.Text = PhoneQuantity.ToString();
                return;
            }

            // The decrement control is greyed out and disabled at 1, the lowest allowed quantity.
            if (txtNumber.Text == "1")
            {
                xsubLine.IsEnabled = false;
                xsubLine.Stroke = "#EDEEF0".Brush();
            }
            else
            {
                xsubLine.IsEnabled = true;
                xsubLine.Stroke = "#BBBBBB".Brush();
            }
            MealBatchChange();
            SetPayMoney2();
        }

        private void NumberUp_Click(object sender, RoutedEventArgs e)
        {
            _ = int.TryParse(txtNumber.Text, out int number);
            // Decreases the quantity by one and never goes below 1.
            if (number == 1) return;
            txtNumber.Text = (number - 1).ToString();
        }

        private void NumberDown_Click(object sender, RoutedEventArgs e)
        {
            _ = int.TryParse(txtNumber.Text, out int number);
            // Increases the quantity by one up to 9999; txtNumber_TextChanged may still cap it
            // lower through the tier range.
            if (number == 9999) return;
            txtNumber.Text = (number + 1).ToString();
        }

        private void txtNumber_GotFocus(object sender, RoutedEventArgs e)
        {
            txtNumber.SelectAll();
        }

        private void txtNumber1_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!e.Text.IsNumber())
            {
                e.Handled = true;
            }
            if (txtNumber1.Text.Length == 0 && e.Text == "0")
                e.Handled = true;
        }

        private void txtNumber1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private void txtNumber1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!IsLoaded) return;
            // Quantity box used for meals without batch tiers; it writes to the same PhoneQuantity
            // field as txtNumber.
            _ = int.TryParse(txtNumber1.Text, out PhoneQuantity);
            if (ChooseSetMeal == null) return;
            // When remaining stock is not zero, values of 0 or less become 1 and leading zeros are
            // stripped; with zero stock these corrections are skipped.
            if (ChooseSetMeal.phoneRemainQuantity != 0 && PhoneQuantity <= 0)
            {
                txtNumber1.Text = "1";
                return;
            }
            else if (txtNumber1.Text.StartsWith("0") && ChooseSetMeal.phoneRemainQuantity != 0)
            {
                txtNumber1.Text = PhoneQuantity.ToString();
                return;
            }

            if (txtNumber1.Text == "1")
            {
                xsubLine1.IsEnabled = false;
                xsubLine1.Stroke = "#EDEEF0".Brush();
            }
            else
            {
                xsubLine1.IsEnabled = true;
                xsubLine1.Stroke = "#BBBBBB".Brush();
            }
            // 剩余数量为负时最多100台（与 xtai 显示一致）
            int maxQuantity = ChooseSetMeal.phoneRemainQuantity < 0 ? 100 : ChooseSetMeal.phoneRemainQuantity;
            if (PhoneQuantity > maxQuantity)
            {
                VToastBox.ShowWarning($"每次最多支持购买{maxQuantity}台");
                txtNumber1.Text = "100";
                txtNumber1.Text = maxQuantity.ToString();
                return;
            }
            else if (PhoneQuantity == maxQuantity)
            {
                // At the cap both increment controls are greyed out; below it they are enabled
                // again.
                xaddLine11.IsEnabled = false;
                xaddLine11.Stroke = "#EDEEF0".Brush();
                xaddLine21.IsEnabled = false;
                xaddLine21.Stroke = "#EDEEF0".Brush();
            }
            else
            {
                xaddLine11.IsEnabled = true;
                xaddLine11.Stroke = "#BBBBBB".Brush();
                xaddLine21.IsEnabled = true;
                xaddLine21.Stroke = "#BBBBBB".Brush();
            }
            // Unlike txtNumber_TextChanged, no tier matching happens here, only repricing.
            SetPayMoney2();
        }

        private void NumberUp1_Click(object sender, RoutedEventArgs e)
        {
            _ = int.TryParse(txtNumber1.Text, out int number);
            if (number == 1) return;
            txtNumber1.Text = (number - 1).ToString();
        }

        private void NumberDown1_Click(object sender, RoutedEventArgs e)
        {
            _ = int.TryParse(txtNumber1.Text, out int number);
            if (number == 9999) return;
            txtNumber1.Text = (number + 1).ToString();
        }

        private void txtNumber1_GotFocus(object sender, RoutedEventArgs e)
        {
            txtNumber1.SelectAll();
        }
        #endregion

        #region 优惠券筛选

        /// <summary>
        /// 优惠券筛选
        /// </summary>
        /// <param name="price"></param>
        /// <returns>true 表示选中项发生了变化</returns>
        private bool FilterCoupon(decimal price, int support = 1)
        {
            // A meal with support 0 takes no coupons: the list area is collapsed, the no-coupons
            // text is shown and the chosen coupon is cleared.
            if (support == 0)
            {
                xCouponsList.ItemVisibility<CouponModel>(_ => true);
                xCouponsList.Inlines.Clear();
                xCouponsList.Inlines.Add(new Run { Foreground = "#999999".Brush(), FontSize = 12, Text = "无可用优惠券" });
                CouponModel = null;
                bdCouponsList.Visibility = Visibility.Collapsed;
                return false;
            }

            bdCouponsList.Visibility = Visibility.Visible;
            // With no loaded coupons nothing changes, and false tells SetPayMoney2 to reprice.
            if (xCouponsList.DataSource == null || xCouponsList.DataSource.Count() == 0)
            {
                return false;
            }
            var data = xCouponsList.DataSource.Cast<CouponModel>();

            //排序
            data = data.OrderByDescending(x =>
            {
                if (x.id == 0)
                {
                    return decimal.MaxValue;
                }

                if (x.couponType == (int)CouponType.折扣)
                {
                    return (1 - x.deductionPrice.ToDecimal() / 10) * price;
                }
                else
                {
                    return x.couponValue.ToDecimal();
                }
            }).ToList();
            xCouponsList.DataSource = data;

            //批量购买1不要批量购买优惠券
            xCouponsList.ItemVisibility<CouponModel>(
                PhoneQuantity <= 1
                ? x =>
                (x.maxValue > 0 && price < x.maxValue)
                : x => (x.batchBuy != 1 && x.id != 0) || (x.maxValue > 0 && price < x.maxValue)
                );

            //如果最大值小于当前金额
            var num = xCouponsList.ItemVisibilityCount();
            if (num == 1 && xCouponsList.SelectedIndex != 0)
            {
                xCouponsList.SelectedIndex = 0;
                xCouponsList.ItemVisibility<CouponModel>(
                    PhoneQuantity <= 1
                    ? x =>
                        (x.maxValue > 0 && price < x.maxValue)
                    : x =>
                        (x.batchBuy != 1 && x.id != 0) || (x.maxValue > 0 && price < x.maxValue));
                xCouponsList.Inlines.Clear();
                xCouponsList.Inlines.Add(new Run { Foreground = "#999999".Brush(), FontSize = 12, Text = "无可用优惠券" });
                CouponModel = null;
                return false;
            }
            else if (num == 1 && xCouponsList.SelectedIndex == 0)
            {
                xCouponsList.ItemVisibility<CouponModel>(
                    PhoneQuantity <= 1
                    ? x =>
                        (x.maxValue > 0 && price < x.maxValue)
                    : x =>
                        (x.batchBuy != 1 && x.id != 0) || (x.maxValue > 0 && price < x.maxValue));
                return false;
            }
            else if (num >= 2)
            {
                // Only this branch returns true, telling SetPayMoney2 that the selection moved and
                // that it should not reprice itself.
                xCouponsList.SelectVisibility(1);
            }
            else
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Activity Banner事件

        private void ckb_Checked(object sender, RoutedEventArgs e)
        {
            // Checking the box lets the meal area take its content height (NaN means automatic);
            // unchecking fixes it at 183.
            bdMeal.Height = double.NaN;
        }

        private void ckb_Unchecked(object sender, RoutedEventArgs e)
        {
            bdMeal.Height = 183;
        }
        #endregion
        /// <summary>
        /// 手机机型列表，默认情况下随着 MealView 显示
        /// </summary>
        private PhoneMealConfigure[] phoneMealList = [];

        private void Run_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the star-coin purchase page with a two-part breadcrumb whose first entry links
            // to the star-coin record page.
            UINav.Navigate(new Buy2(), new List<Run> { UINav.RunText("星币", new SSrecord()), UINav.RunText("星币购买") });
        }
        private void SellCoupon_Click(object sender, RoutedEventArgs e)
        {
            // Opens the coupon purchase page for the clicked coupon; the breadcrumb back creates a
            // new BuyMP, which also replaces Self.
            UINav.Navigate(new BuyCouponOrder((sender as Button).DataContext as CouponModel), new List<Run> { UINav.RunText("购买云手机", new BuyMP()), UINav.RunText("优惠券购买") });
        }
        private void CheckBox_Checked_1(object sender, RoutedEventArgs e)
        {
            // Checking expands the meal description to 162 pixels; unchecking shrinks it back to
            // 45.
            xMealDesc.Height = 162;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            xMealDesc.Height = 45;
        }

        #region 机型选择
        /// <summary>
        /// 切换手机规格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rdoAndroid_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded) return;
            // Reads the version from whichever visible entry is checked, then reloads the meals
            // for the current meal type with that version.
            androidVersion = androidVersionList.First(x => x.IsChecked && x.Visible == Visibility.Visible).Version;
            if (string.IsNullOrWhiteSpace(mealIconInfoModel?.cloudSetMealType)) return;
            LoadPhoneSetmeal(mealIconInfoModel.cloudSetMealType);
        }
        #endregion

        private void MealCount_Checked(object sender, RoutedEventArgs e)
        {
            // Clicking a tier applies its intervalPrice to the chosen meal and, unless
            // MealBatchChange is updating the tier, sets the box to the tier's start, which
            // reprices through txtNumber_TextChanged.
            mealBatchPurchaseModel = (sender as RadioButton)?.DataContext as MealBatchPurchaseModel;
            if (mealBatchPurchaseModel == null) return;
            ChooseSetMeal.BatchActualPrice = mealBatchPurchaseModel.intervalPrice;
            if (!isNumberChanged)
            {
                txtNumber.Text = $"{mealBatchPurchaseModel.startInterval}";
            }
        }
    }
}
