/*
 * Drives the cloud-phone renewal screen: it loads the user's phones, phone groups and plan
 * configurations, filters phones by the chosen plan type, Android version, expiry flag and search
 * text, tracks which phones are selected, prices the order and submits it. Loaded picks the first
 * configuration through MealInfoChecked, which resets the selection and calls FindPhoneList and
 * FindMeal. FindMeal selects the first plan through ItemMealMouseDown, which ends in CalcPrice.
 * SelectPhoneList, SelectCount, Meal, MealBatch and the private androidVersion are shared by these
 * methods, and every selection or plan change is expected to finish with SelectCountChanged and/or
 * CalcPrice so the displayed price stays current.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class RenewalViewModel : ViewModelBase
    {
        /// <summary>
        /// Each new instance replaces the static Self. PayMode is registered as the payment-mode
        /// callback so that switching payment method reprices the current plan.
        /// </summary>
        public RenewalViewModel()
        {
            Self = this;
            PaymentMode.PayModeChange = PayMode;
        }

        /// <summary>
        /// Holds the most recently constructed instance, not necessarily the one bound to a visible
        /// view.
        /// </summary>
        public static RenewalViewModel Self { get; private set; }

        /// <summary>
        /// Currently chosen plan configuration; FindPhoneList, FindMeal and Buy all return early
        /// while it is null.
        /// </summary>
        [ObservableProperty] private PhoneMealConfigure mealIconInfo;
        [ObservableProperty] private List<PhoneMealConfigure> mealIconInfoModels = new();
        /// <summary>
        /// True only when the chosen configuration lists more than one Android version; the row
        /// below is 82 high to show the version picker and 0 to hide it.
        /// </summary>
        [ObservableProperty] private bool isAndroidVersion;
        [ObservableProperty] private GridLength isAndroidVersionRow = new GridLength(82);
        /// <summary>
        /// When true, FindPhoneList keeps only phones whose ExpiredLessThan3Day flag is set.
        /// </summary>
        [ObservableProperty] private bool isExcept3day;
        /// <summary>
        /// Tri-state set by SelectCountChanged: true when every listed phone is selected, null for
        /// a partial selection, false for none.
        /// </summary>
        [ObservableProperty] private bool? allSelect = false;
        /// <summary>
        /// Kept equal to SelectPhoneList.Count by SelectCountChanged and used as the quantity in
        /// both pricing and the order.
        /// </summary>
        [ObservableProperty] private int selectCount;

        /// <summary>
        /// 搜索文本
        /// </summary>
        [ObservableProperty] private string searchText = string.Empty;

        /// <summary>
        /// 手机列表
        /// </summary>
        [ObservableProperty] private ObservableCollection<PhoneItemViewModel> phoneList = new ObservableCollection<PhoneItemViewModel>();

        /// <summary>
        /// 手机分组列表
        /// </summary>
        [ObservableProperty] private ObservableCollection<PhoneGroupViewModel> phoneGroupList = new ObservableCollection<PhoneGroupViewModel>();

        /// <summary>
        /// 已选手机列表
        /// </summary>
        [ObservableProperty] private List<PhoneItemViewModel> selectPhoneList = new List<PhoneItemViewModel>();

        /// <summary>
        /// 所有手机
        /// </summary>
        [ObservableProperty] private List<PhoneItemViewModel> phoneAllList = new List<PhoneItemViewModel>();

        /// <summary>
        /// Group definitions from the server, used only to bucket the filtered phones into
        /// PhoneGroupList.
        /// </summary>
        private List<PhoneGroupModel> phoneGroupModels = new List<PhoneGroupModel>();

        /// <summary>
        /// 充值方案列表
        /// </summary>
        [ObservableProperty] private List<MealModel.MealInfo> mealList = new List<MealModel.MealInfo>();

        /// <summary>
        /// 批量购买列表
        /// </summary>
        [ObservableProperty] private ObservableCollection<MealBatchPurchaseModel> mealBatchPurchases = new();

        /// <summary>
        /// 选择的充值方案
        /// </summary>
        [ObservableProperty] private MealModel.MealInfo meal;

        /// <summary>
        /// 批量购买
        /// </summary>
        [ObservableProperty] private MealBatchPurchaseModel mealBatch;

        /// <summary>
        /// 显示的总价
        /// </summary>
        [ObservableProperty] private string price = "￥0.0";

        /// <summary>
        /// 显示去购买星币提示
        /// </summary>
        [ObservableProperty] private Visibility starTips = Visibility.Hidden;

        /// <summary>
        /// 98 when the chosen plan has batch tiers, 0 otherwise.
        /// </summary>
        [ObservableProperty] private GridLength batchHeight = new GridLength(0);
        /// <summary>
        /// FindMeal restores these two; Buy sets them to 0.5 and the sold-out text when the order
        /// call returns status 4406.
        /// </summary>
        [ObservableProperty] private double buyBtnOpacity = 1;
        [ObservableProperty] private string buyBtnText = "续费云手机";
        [ObservableProperty] private PaymentModeViewModel paymentMode = new PaymentModeViewModel();
        [ObservableProperty] private ObservableCollection<AndroidVersionViewModel> androidVersionList = new ObservableCollection<AndroidVersionViewModel>();
        /// <summary>
        /// These margins move the phone list down when the version picker row is visible (top
        /// 106/132) and up when it is hidden (24/50).
        /// </summary>
        [ObservableProperty] private Thickness selectPhoneTitleTextTop = new Thickness(24, 106, 0, 0);
        [ObservableProperty] private Thickness selectPhoneListTop = new Thickness(24, 132, 48, 5);
        /// <summary>
        /// Version used to filter phones, request plans and place the order; it falls back to "10"
        /// when a configuration lists no versions.
        /// </summary>
        private string androidVersion = "10";

        /// <summary>
        /// Refilters on every change of the search text.
        /// </summary>
        partial void OnSearchTextChanged(string value)
        {
            FindPhoneList();
        }

        /// <summary>
        /// Fetches all cloud phones and keeps only those with authPhone "0" that are not time
        /// phones, then loads groups and plan configurations. Every null response falls back to an
        /// empty list, so with no configurations MealIconInfo stays null and the list stays empty.
        /// </summary>
        public async void Loaded()
        {
            var phones = (await VLogic.GetCloudPhoneListAll())?.As()?.diskInfo ?? new List<CloudPhoneModel>();
            PhoneAllList = phones.Where(x => x.authPhone == "0" && !x.IsTimePhone).Select(x => new PhoneItemViewModel(x)).ToList();
            var groups = await VLogic.GetMultiWindowMonitorGroupList();
            phoneGroupModels = groups?.As<List<PhoneGroupModel>>("data") ?? new List<PhoneGroupModel>();
            var mealListModel = (await VLogic.GetMealList(false))?.As<MealListModel>("data");
            MealIconInfoModels = mealListModel?.phoneMealConfigureList?.ToList() ?? new List<PhoneMealConfigure>();
            if (MealIconInfoModels.Count > 0)
            {
                MealIconInfoModels[0].IsSelected = true;
                MealInfoChecked(MealIconInfoModels[0]);
            }
        }

        /// <summary>
        /// Rebuilds the version list with its first entry checked, then branches on how many
        /// versions the configuration offers to set the layout and androidVersion.
        /// </summary>
        public void MealInfoChecked(PhoneMealConfigure mealInfo)
        {
            AndroidVersionList = mealInfo.androidVersion?.Select(x => new AndroidVersionViewModel(x)).ToObservableCollection() ?? new ObservableCollection<AndroidVersionViewModel>();
            if (AndroidVersionList.Any())
            {
                AndroidVersionList[0].IsChecked = true;
            }

            MealIconInfo = mealInfo;
            IsAndroidVersion = mealInfo.androidVersion?.Length > 1;
            IsAndroidVersionRow = IsAndroidVersion ? new GridLength(82) : new GridLength(0);
            if (mealInfo.androidVersion?.Length > 1 && AndroidVersionList.Count > 0)
            {
                SelectPhoneTitleTextTop = new Thickness(24, 106, 0, 0);
                SelectPhoneListTop = new Thickness(24, 132, 48, 5);
                AndroidVersionList.ProcessItems(mealInfo.androidVersion, p => p.Version, p => p.Visible = Visibility.Visible, p => p.Visible = Visibility.Hidden);
                // First throws if ProcessItems leaves no item visible.
                var get = AndroidVersionList.First(x => x.Visible == Visibility.Visible);
                get.IsChecked = true;
                androidVersion = get.Version;
            }
            else if (mealInfo.androidVersion?.Length == 1)
            {
                SelectPhoneTitleTextTop = new Thickness(24, 24, 0, 0);
                SelectPhoneListTop = new Thickness(24, 50, 48, 5);
                AndroidVersionList.ForEach(x => x.Visible = Visibility.Hidden);
                androidVersion = mealInfo.androidVersion[0];
            }
            else
            {
                SelectPhoneTitleTextTop = new Thickness(24, 24, 0, 0);
                SelectPhoneListTop = new Thickness(24, 50, 48, 5);
                AndroidVersionList.ForEach(x => x.Visible = Visibility.Hidden);
                androidVersion = "10";
            }

            // IsSelected is cleared before the list is emptied because PhoneAllList reuses the
            // same item view models across filters; otherwise phones would still show as selected
            // after the switch.
            AllSelect = false;
            SelectPhoneList.ForEach(x => x.IsSelected = false);
            SelectCount = 0;
            SelectPhoneList.Clear();
            FindPhoneList();
            FindMeal();
        }

        /// <summary>
        /// Only refilters; unlike a version or plan change, the current selection is left in place.
        /// </summary>
        public void ExpiredLessThan3Day()
        {
            FindPhoneList();
        }

        /// <summary>
        /// A version change resets the selection and reloads phones and plans, just as choosing a
        /// new configuration does.
        /// </summary>
        public void AndroidVersion(string version)
        {
            androidVersion = version;
            AllSelect = false;
            SelectPhoneList.ForEach(x => x.IsSelected = false);
            SelectCount = 0;
            SelectPhoneList.Clear();
            FindPhoneList();
            FindMeal();
        }

        /// <summary>
        /// The filters run in this order: the phone's buyVipType must equal the plan type, then the
        /// optional expiry filter, then the Android version, then a case-sensitive substring match
        /// on diskName.
        /// </summary>
        public void FindPhoneList()
        {
            if (MealIconInfo == null)
            {
                return;
            }

            var where = PhoneAllList.Where(x => x.Phone.buyVipType == MealIconInfo.cloudSetMealType);
            if (IsExcept3day)
            {
                where = @where.Where(x => x.Phone.ExpiredLessThan3Day);
            }

            where = @where.Where(x => x.Phone.androidVersion == androidVersion);
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                where = @where.Where(x => x.Phone.diskName.Contains(SearchText));
            }

            // Materialized once so PhoneList and the groups hold the same item instances, which
            // ItemPhoneMouseDown relies on when it finds a phone's group with Contains.
            var phones = where.ToList();
            PhoneList = phones.ToObservableCollection();
            PhoneGroupList.Clear();
            // Only groups with at least one matching phone are shown; phones whose groupId matches
            // no group appear in PhoneList but in no group.
            foreach (var group in phoneGroupModels)
            {
                var list = phones.Where(x => x.Phone.groupId == group.id).ToList();
                if (list.Count == 0)
                {
                    continue;
                }

                var model = new PhoneGroupViewModel()
                {
                    GroupId = group.id,
                    GroupName = group.groupName
                };
                model.UserCards.AddRange(list);
                model.Count = list.Count;
                PhoneGroupList.Add(model);
            }
        }

        /// <summary>
        /// Requests the plan list for the current type and Android version. MealList is emptied
        /// before the empty check, so an empty response shows no plans.
        /// </summary>
        private async void FindMeal()
        {
            BuyBtnOpacity = 1;
            BuyBtnText = "续费云手机";
            if (MealIconInfo == null)
            {
                return;
            }

            var list = (await VLogic.MealInfoRewrite(MealIconInfo.cloudSetMealType!, 2, androidVersion, "ORDINARY"))?.As()?.list ?? new List<MealModel.MealInfo>();
            MealList = new List<MealModel.MealInfo>();
            if (list.Count == 0)
            {
                return;
            }

            // BatchActualPrice starts at actualPrice and batchPurchaseList is replaced by an empty
            // collection, so the ItemMealMouseDown call below always takes its no-tier branch.
            list.ForEach(x =>
            {
                x.BatchActualPrice = x.actualPrice;
                x.batchPurchaseList = new();
            });
            list[0].IsSelected = true;
            MealList = list;
            ItemMealMouseDown(list[0]);
        }

        /// <summary>
        /// Called when the payment mode changes; rerunning ItemMealMouseDown refreshes the allowed
        /// pay types and the price.
        /// </summary>
        private void PayMode()
        {
            if (Meal == null)
            {
                return;
            }

            ItemMealMouseDown(Meal);
        }

        /// <summary>
        /// Makes the plan current, defaulting its allowed pay types to "wxPay" when none are given.
        /// If it has batch tiers, the first tier is selected and the tier panel is shown; otherwise
        /// the tier is cleared.
        /// </summary>
        public void ItemMealMouseDown(MealModel.MealInfo meal)
        {
            Meal = meal;
            PaymentMode.PaySupportType = meal.paySupportTypeList ?? "wxPay";
            if (meal.batchPurchaseList?.Count > 0)
            {
                MealBatchPurchases = meal.batchPurchaseList;
                MealBatchPurchases[0].Selected = true;
                ItemMealBatchMouseDown(MealBatchPurchases[0]);
                BatchHeight = new GridLength(98);
            }
            else
            {
                MealBatch = null;
                BatchHeight = new GridLength(0);
            }

            CalcPrice();
        }

        /// <summary>
        /// Also overwrites the plan's BatchActualPrice with the tier price; it does not recompute
        /// the total itself.
        /// </summary>
        public void ItemMealBatchMouseDown(MealBatchPurchaseModel batch)
        {
            MealBatch = batch;
            if (Meal != null)
            {
                Meal.BatchActualPrice = batch.intervalPrice;
            }
        }

        /// <summary>
        /// The add or remove step reads the selection state from before the toggle. The containing
        /// group then refreshes its check state, and the count and price follow.
        /// </summary>
        public void ItemPhoneMouseDown(PhoneItemViewModel model)
        {
            if (!model.IsSelected)
            {
                SelectPhoneList.Add(model);
            }
            else
            {
                SelectPhoneList.Remove(model);
            }

            model.IsSelected = !model.IsSelected;
            PhoneGroupList.FirstOrDefault(g => g.UserCards.Contains(model))?.CheckedState();
            SelectCountChanged();
            CalcPrice();
        }

        /// <summary>
        /// A null group state counts as unchecked. Only phones whose state actually differs are
        /// added or removed, so SelectPhoneList gets no duplicates.
        /// </summary>
        public void GroupStateChanged(PhoneGroupViewModel group)
        {
            var all = group.IsChecked ?? false;
            foreach (var user in group.UserCards)
            {
                if (user.IsSelected != all)
                {
                    user.IsSelected = all;
                    if (all)
                    {
                        SelectPhoneList.Add(user);
                    }
                    else
                    {
                        SelectPhoneList.Remove(user);
                    }
                }
            }

            SelectCountChanged();
            CalcPrice();
        }

        /// <summary>
        /// Without a tier, the total is the unit price times SelectCount, using starNum for
        /// star-coin payment and actualPrice otherwise; for example, actualPrice 30 with 3 phones
        /// gives ￥90.
        /// </summary>
        private void CalcPrice()
        {
            if (Meal == null)
            {
                return;
            }

            {
                decimal total = 0;
                if (MealBatch == null)
                {
                    if (PaymentMode.IsStarCoin)
                    {
                        total = Meal.starNum * SelectCount;
                    }
                    else
                    {
                        total = Meal.actualPrice * SelectCount;
                    }
                }
                else
                {
                    // When the count leaves the current tier's range, a tier is picked again. With
                    // tiers 1–4 and 5–9, a count of 6 selects 5–9, 12 selects the last tier, and 0
                    // selects the first. The tier's intervalPrice is used for either payment mode.
                    if (SelectCount < MealBatch.startInterval || SelectCount > MealBatch.endInterval)
                    {
                        var min = MealBatchPurchases.Min(x => x.startInterval);
                        var max = MealBatchPurchases.Max(x => x.endInterval);
                        if (SelectCount < min)
                        {
                            MealBatch = MealBatchPurchases.First();
                        }
                        else if (SelectCount > max)
                        {
                            MealBatch = MealBatchPurchases.Last();
                        }
                        else
                        {
                            MealBatch = MealBatchPurchases.First(x => x.startInterval <= SelectCount && SelectCount <= x.endInterval);
                        }

                        MealBatch.Selected = true;
                    }

                    MealBatch.Count = SelectCount;
                    total = MealBatch.intervalPrice * SelectCount;
                }

                // The star-coin hint appears only when the balance is below the total.
                if (PaymentMode.IsStarCoin)
                {
                    Price = $"{total}星币";
                    StarTips = PaymentMode.StarCoins < total ? Visibility.Visible : Visibility.Hidden;
                }
                else
                {
                    Price = $"￥{total}";
                    StarTips = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Needs both a plan and a configuration. The selected phones' names and ids are sent as
        /// comma-joined lists, and the batch id is 0 when no tier is chosen.
        /// </summary>
        public async void Buy()
        {
            if (Meal == null)
            {
                return;
            }

            if (MealIconInfo == null)
            {
                return;
            }

            var mealId = Meal.id;
            var funcType = MealIconInfo.cloudSetMealType!;
            var idNum = string.Join(",", SelectPhoneList.Where(x => x.IsSelected).Select(x => x.Phone.diskName).ToList());
            var phoneIds = string.Join(",", SelectPhoneList.Where(x => x.IsSelected).Select(x => x.Phone.id).ToList());
            var batch = MealBatch?.id ?? 0;
            var api = await VLogic.CloudPhoneOrder(mealId, 2, funcType, SelectCount, idNum, 0, 0, 0, phoneIds, "购买按钮进入", androidVersion, batch);
            // Any unsuccessful or null response shows a warning using the server message or the
            // sold-out text; only status 4406 also disables the buy button.
            if (api?.IsSuccess != true)
            {
                if (api?.status == 4406)
                {
                    BuyBtnOpacity = 0.5;
                    BuyBtnText = "已售罄";
                }

                VToastBox.ShowWarning(api?.msg ?? "已售罄");
                return;
            }

            var pay = api.As<OrderModel>("data");
            if (pay == null)
            {
                VToastBox.ShowError("订单创建失败，请重试！");
                return;
            }

            // On success, the order is handed to PaymentMode.ToResult together with breadcrumb
            // text for the confirm and result steps, each starting with a link back to the buy
            // page.
            PaymentMode.ToResult(pay, 1, new List<Run> { UINav.RunText("购买", () => V.MainWindow.VM.ToBuy()), UINav.RunText("确认支付", null) },
                new List<Run> { UINav.RunText("购买", () => V.MainWindow.VM.ToBuy()), UINav.RunText("支付结果", null) });
        }

        /// <summary>
        /// Reads AllSelect after the checkbox has toggled it, treating null as false, and applies
        /// it to PhoneList only. Selecting all replaces SelectPhoneList with a copy of PhoneList.
        /// Rerunning ItemMealMouseDown resets the tier to the first one before repricing.
        /// </summary>
        public void AllSelectMouseDow()
        {
            var all = AllSelect.GetValueOrDefault();
            AllSelect = all;
            PhoneList.ForEach(x => x.IsSelected = all);
            if (all)
            {
                SelectPhoneList = PhoneList.ToList();
            }
            else
            {
                SelectPhoneList.Clear();
            }

            foreach (var group in PhoneGroupList)
            {
                group.IsChecked = all;
            }

            SelectCountChanged();
            if (Meal == null)
            {
                return;
            }

            ItemMealMouseDown(Meal);
        }

        /// <summary>
        /// All-selected is decided by comparing the count with PhoneList.Count, so an empty
        /// PhoneList with nothing selected also yields true.
        /// </summary>
        private void SelectCountChanged()
        {
            SelectCount = SelectPhoneList.Count;
            if (SelectCount == PhoneList.Count)
            {
                AllSelect = true;
            }
            else if (SelectCount > 0)
            {
                AllSelect = default;
            }
            else
            {
                AllSelect = false;
            }
        }
    }
}
