/*
 * Runs a dialog in which the user picks a plan type and Android version, selects cloud phones one
 * by one, by group or all at once, chooses a replacement reason and whether to sync data, and then
 * submits a device replacement. Loaded fetches plan settings, Android versions, phones, groups and
 * agreement HTML. It then selects the first plan icon, which flows through VipSelected into
 * AndroidVersionSelected to filter phones, rebuild groups and load target plans. phoneList holds
 * every non-time phone. currentPhoneList holds the subset for the current plan and version, and
 * search and sort re-derive Phones and PhoneGroupList from it. OkChange checks the input, asks for
 * confirmation, calls the replacement API and branches on the returned status.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Business;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;

namespace ZalveLix.ViewModels.CloudPhone;

public partial class DeviceChangeViewModel : ViewModelBase
{
    public DeviceChangeViewModel()
    {
        // Each new instance overwrites the static Self, and the static GetPhoneByState reads the
        // sync mode through it, so with two instances alive the newest one decides.
        Self = this;
    }


    #region 生命周期

    public static DeviceChangeViewModel? Self { get; private set; }


    /// <summary>
    /// Receives the selected phone ids: called directly after a status 0 result only in no-sync
    /// mode, or handed to the order dialog after a status 2300 result.
    /// </summary>
    public Action<List<long>>? SuccessCallback { get; init; }

    /// <summary>
    /// Set by the view; receives the agreement content, or an empty string when the content is
    /// null.
    /// </summary>
    public Action<string>? LoadHtml { get; internal set; }


    public void Close()
    {
        // Closes the dialog page hosting View; does nothing if no hosting page is found.
        VDialogPageView.Get(View)?.Close();
    }

    /// <summary>
    /// async void, so the awaits run in sequence and any exception escapes to the caller's context
    /// rather than to a Task.
    /// </summary>
    public async void Loaded()
    {
        var mealIconList = V.MealIconListDistinct;
        PhoneMealList = mealIconList;

        // 套餐配置信息
        var apiResult = await VLogic.GetMealList(false);
        // Keyed by cloudSetMealType; ToDictionary throws if the API returns two entries with the
        // same type. A failed call leaves an empty dictionary.
        phoneMealConfigureDic = apiResult?.As<MealListModel>("data")?.phoneMealConfigureList?.ToDictionary(x => x.cloudSetMealType)
            ?? new Dictionary<string, PhoneMealConfigure>();

        // A missing or failed response gives an empty version list, and in that case no version
        // gets checked below.
        if (apiResult?.As<MealListModel>("data")?.androidVersionList?.Select(x => new AndroidVersionViewModel(x)).ToObservableCollection() is { } vms)
        {
            AndroidVersionList = vms;
        }
        else
        {
            AndroidVersionList = [];
        }
        if (AndroidVersionList.Any())
        {
            AndroidVersionList[0].IsChecked = true;
        }


        var apiResult_phoneList = await VLogic.GetCloudPhoneListAll();
        // Time phones are excluded; if the call fails phoneList stays null and later filtering
        // treats it as empty.
        phoneList = apiResult_phoneList?.As()?.diskInfo?.Where(x => x.IsTimePhone == false).Select(x => new PhoneItemViewModel(x)).ToList();

        var apiResult_groupList = await VLogic.GetMultiWindowMonitorGroupList();
        phoneGroupModels = apiResult_groupList?.As<List<PhoneGroupModel>>("data") ?? [];

        // Must come after phones and groups are loaded, because VipSelected leads to
        // AndroidVersionSelected, which filters phoneList and builds groups from phoneGroupModels.
        if (mealIconList.Count > 0)
        {
            mealIconList[0].IsSelected = true;
            VipSelected(mealIconList[0]);
        }

        // Fetched last; the agreement HTML is only pushed to the view when the request reports
        // success.
        var apiResult_agreement = await Http.GetAsync<ApiResult>($"{ApiUri.Agreement}?agreementCoding=TCGZSJ2024XX");
        if (apiResult_agreement.IsSuccess)
        {
            var htmlContent = apiResult_agreement.As<string>("content");
            LoadHtml?.Invoke(htmlContent ?? "");
        }

    }

    #endregion

    #region 【列表】

    private List<PhoneItemViewModel>? phoneList;
    private List<PhoneItemViewModel> currentPhoneList = [];
    private List<PhoneGroupModel> phoneGroupModels = [];
    /// <summary>
    /// Cache of target plan lists per phone id, so switching plan or version does not refetch for a
    /// phone already queried.
    /// </summary>
    private Dictionary<long, List<ChangePackageModel>> phoneChangeMealList = new();

    /// <summary>
    /// 选中【安卓版本】
    /// </summary>
    public async void AndroidVersionSelected(AndroidVersionViewModel vm)
    {
        // Switching version always returns to no-sync mode.
        AndroidVersion = vm.Version;
        IsNoSyncData = true;

        // 清空选择，重新赋值待选
        currentPhoneList.ForEach(x => x.IsSelected = false);
        // Clearing before SearchText is reset means that, if the search handler fires, it filters
        // an empty list, and its result is then replaced by the fresh Phones below.
        currentPhoneList.Clear();
        SearchText = "";
        AllChecked = false;
        // No name filter is passed, so this is every phone of BuyVip and the checked version, in
        // the current sort order.
        currentPhoneList = GetPhoneList(phoneList ?? []);
        Phones = new ObservableCollection<PhoneItemViewModel>(currentPhoneList);
        // 重建分组列表
        BuildPhoneGroupList(currentPhoneList);



        if (currentPhoneList.Count > 0)
        {


            // Only the first eligible phone's target plans are loaded; that one list is then shown
            // for the whole selection.
            var first = currentPhoneList.FirstOrDefault(GetPhoneByState);
            if (first is null)
            {
                ChangeMealList = [];
                return;
            }
            await ChangeMealListSelected(first); // 选第一个

            // Marks the product whose version and phone type match the current choice. If several
            // match, each becomes selectMeal in turn, so the last match wins.
            ChangeMealList.ForEach(x =>
            {
                x.mealUpgradeProductVOList?.ForEach(y =>
                {
                    if (y.androidVersion == vm.Version && BuyVip == y.phoneType)
                    {
                        y.IsSelected = true;
                        selectMeal = y;
                        MealItemSelected(y);
                    }
                    else y.IsSelected = false;
                });
            });

        }
        else
        {
            ChangeMealList = [];
        }

    }

    /// <summary>
    /// 套餐类型选择
    /// </summary>
    public void VipSelected(MealIconInfoViewModel model)
    {

        // Plan change drops all phone and version selections before re-deriving them.
        currentPhoneList?.ForEach(x => x.IsSelected = false);
        VStatic.ForEach(AndroidVersionList, x => x.IsChecked = false);

        BuyVip = model.Info.phoneType;
        AllChecked = false;

        var reciveAndroidVersion = V.MealIconDictionary[BuyVip];


        // The version picker is only shown when the chosen plan type offers more than one Android
        // version.
        IsAndroidVersion = reciveAndroidVersion.Count > 1;
        foreach (var item in AndroidVersionList)
        {
            // Hides versions the chosen plan type does not offer, e.g. a type with only one
            // version leaves just that entry visible.
            item.Visible = reciveAndroidVersion.Any(x => item.Version == x.androidVersion) ? Visibility.Visible : Visibility.Collapsed;
        }
        var target = AndroidVersionList.FirstOrDefault(x => x.Version == model.Info.androidVersion);
        // Reset so that a product from the previous plan type cannot be submitted; if no matching
        // version exists it stays null and OkChange asks for a plan.
        selectMeal = null;
        // 内部会执行 【套餐列表】选择第一个
        if (target != null)
        {
            target.IsChecked = true;
            // Not awaited because AndroidVersionSelected is async void, so this method returns
            // before the target plans finish loading.
            AndroidVersionSelected(target);
        }
    }

    /// <summary>
    /// 【列表项】被选中
    /// </summary>
    /// <param name="model"></param>
    public void PhoneItemSelected(PhoneItemViewModel model)
    {
        // In sync mode a phone expiring within a day cannot be picked; the toast explains this
        // instead of toggling.
        if (model.Phone.ExpiredLessThan1Day && IsSyncData)
        {
            VToastViewModel.Show(VDialogPageView.Get(View), "不足24小时的云手机不支持更换设备", null, null, 14, 2000);
            return;
        }
        if (model.Phone.opStatus == 3)
        {
            VToastViewModel.Show(VDialogPageView.Get(View), "设备维护中", null, null, 14, 2000);
            return;
        }

        // Toggles, so a second click on the same card deselects it.
        model.IsSelected = !model.IsSelected;



        // 同步分组选中状态
        var phoneGroup = PhoneGroupList.FirstOrDefault(g => g.UserCards.Contains(model));
        // Lets the card's group recompute its checkbox from its cards.
        phoneGroup?.CheckedState();

        UpdateAllCheckedState();
    }

    /// <summary>
    /// Filled in Loaded, keyed by cloudSetMealType.
    /// </summary>
    Dictionary<string, PhoneMealConfigure> phoneMealConfigureDic = new();
    [ObservableProperty]
    ObservableCollection<PhoneGroupViewModel> phoneGroupList = [];
    [ObservableProperty]
    List<MealIconInfoViewModel> phoneMealList = [];
    [ObservableProperty]
    List<ChangePackageModel> changeMealList = [];
    /// <summary>
    /// The four order flags are checked by GetPhoneList in the order name, name descending, time,
    /// time descending; the first true one decides. Name ascending is the default.
    /// </summary>
    [ObservableProperty]
    bool isOrderName = true;
    [ObservableProperty]
    bool isOrderNameDesc = false;
    [ObservableProperty]
    bool isOrderTime;
    [ObservableProperty]
    bool isOrderTimeDesc;
    [ObservableProperty]
    bool isAndroidVersion;
    [ObservableProperty]
    bool isBtnEnabled = true;
    [ObservableProperty]
    string buyVip;
    [ObservableProperty]
    string diskNameSearch = "";
    /// <summary>
    /// Tri-state: true when all eligible phones are selected, null when some are, false when none
    /// are.
    /// </summary>
    [ObservableProperty]
    bool? allChecked = false;


    /// <summary>
    /// 【变配信息】列表选择（目标套餐）
    /// </summary>
    async Task ChangeMealListSelected(PhoneItemViewModel model)
    {
        // A cache hit returns the same list instance, so IsSelected and IsDisable flags set on its
        // products earlier are still there.
        if (phoneChangeMealList.TryGetValue(model.Phone.id, out var meals))
        {
            ChangeMealList = meals;
        }
        else
        {
            // Requested by userCardId but cached under Phone.id; a failed call yields an empty
            // list, which is cached too.
            var list = await VLogic.GetChangePackageList([model.Phone.userCardId]) ?? [];
            list.Sort(new ChangePackageModelComparer());
            list.ForEach(x => x.mealUpgradeProductVOList?.Sort(new MealUpgradeProductVOComparer()));
            ChangeMealList = list;

            phoneChangeMealList[model.Phone.id] = ChangeMealList;
        }
    }

    /// <summary>
    /// 套餐类型选择
    /// </summary>
    ChangePackageModel.MealUpgradeProductVO? selectMeal = null;
    /// <summary>
    /// Also called from AndroidVersionSelected when it auto-selects a matching product.
    /// </summary>
    public void MealItemSelected(ChangePackageModel.MealUpgradeProductVO model)
    {
        selectMeal = model;
    }

    /// <summary>
    /// 全选
    /// </summary>
    public void AllCheckedClick()
    {
        if (Phones?.Count is null or 0) return; // 事件触发次序不固定，防止被提前执行导致异常

        // The indeterminate state is normalised to false, so a click from a partial selection
        // clears eligible phones.
        if (!AllChecked.HasValue)
        {
            AllChecked = false;
        }
        var allChecked = AllChecked.Value;

        // Works on the visible Phones only and leaves ineligible phones untouched.
        VStatic.ForEach(Phones!, x =>
        {
            if (GetPhoneByState(x)) x.IsSelected = allChecked;
        });

        // Groups are set directly instead of recomputed from their cards.
        foreach (var g in PhoneGroupList)
        {
            g.IsChecked = allChecked;
        }
    }

    [ObservableProperty]
    bool isOptionPopup;

    /// <summary>
    /// 【打开选项框】
    /// </summary>
    public void OpenOptionPopup()
    {
        IsOptionPopup = true;
    }

    /// <summary>
    /// 【点击排序】
    /// </summary>
    public void OrderPhone()
    {
        IsOptionPopup = false;

        // No search text is passed, so the result lists all of currentPhoneList even while
        // SearchText holds a value.
        var filtered = GetPhoneList(currentPhoneList);
        Phones = new ObservableCollection<PhoneItemViewModel>(filtered);
        BuildPhoneGroupList(filtered);
    }



    /// <summary>
    /// 过滤查询
    /// </summary>
    List<PhoneItemViewModel> GetPhoneList(List<PhoneItemViewModel> raw, string diskName = null!)
    {
        // The version comes from the checked list entry, not from the AndroidVersion property.
        var checkedVersion = AndroidVersionList.FirstOrDefault(x => x.IsChecked)?.Version;
        // Example: with IsOrderName and IsOrderNameDesc false and IsOrderTime true, matches are
        // returned in ascending validTime.
        if (IsOrderName)
            return raw
                .Where(x =>
                {
                    // The first ! negates; the trailing ! are null-forgiving and change nothing.
                    // The name match is a case-insensitive substring test through ToLower.
                    if (!string.IsNullOrWhiteSpace(diskName)!)
                    {
                        return x.Phone.buyVipType == BuyVip
                                   && x.Phone.androidVersion == checkedVersion
                                   && x.Phone.diskName.ToLower().Contains(diskName.ToLower())!;
                    }
                    return x.Phone.buyVipType == BuyVip
                                       && x.Phone.androidVersion == checkedVersion;
                })
                .OrderBy(x => x.Phone.diskName)
                .ToList();
        if (IsOrderNameDesc)
            return raw
                .Where(x =>
                {
                    if (!string.IsNullOrWhiteSpace(diskName)!)
                    {
                        return x.Phone.buyVipType == BuyVip
                                   && x.Phone.androidVersion == checkedVersion
                                   && x.Phone.diskName.ToLower().Contains(diskName.ToLower())!;
                    }
                    return x.Phone.buyVipType == BuyVip
                                       && x.Phone.androidVersion == checkedVersion;
                })
                .OrderByDescending(x => x.Phone.diskName)
                .ToList();
        if (IsOrderTime)
            return raw
                .Where(x =>
                {
                    if (!string.IsNullOrWhiteSpace(diskName)!)
                    {
                        return x.Phone.buyVipType == BuyVip
                                   && x.Phone.androidVersion == checkedVersion
                                   && x.Phone.diskName.ToLower().Contains(diskName.ToLower())!;
                    }
                    return x.Phone.buyVipType == BuyVip
                                       && x.Phone.androidVersion == checkedVersion;
                })
                .OrderBy(x => x.Phone.validTime)
                .ToList();
        if (IsOrderTimeDesc)
            return raw
                .Where(x =>
                {
                    if (!string.IsNullOrWhiteSpace(diskName)!)
                    {
                        return x.Phone.buyVipType == BuyVip
                                   && x.Phone.androidVersion == checkedVersion
                                   && x.Phone.diskName.ToLower().Contains(diskName.ToLower())!;
                    }
                    return x.Phone.buyVipType == BuyVip
                                       && x.Phone.androidVersion == checkedVersion;
                })
                .OrderByDescending(x => x.Phone.validTime)
                .ToList();
        // When no order flag is set, the result is empty and the list shows nothing.
        return [];
    }


    /// <summary>
    /// A phone is eligible when resourceStatus is 0 or 2, and, in sync mode, also when it does not
    /// expire within a day. If Self is null, the method acts as if not syncing.
    /// </summary>
    static bool GetPhoneByState(PhoneItemViewModel x)
    {
        if (x.Phone.ExpiredLessThan1Day)
        {
            if (Self?.IsSyncData ?? false) return false;
        }

        return x.Phone.resourceStatus is 0 or 2;
    }

    /// <summary>
    /// 重建分组列表
    /// </summary>
    void BuildPhoneGroupList(List<PhoneItemViewModel> filteredList)
    {
        // Groups are rebuilt in the order of phoneGroupModels. Groups with no matching phone are
        // skipped, and a phone whose groupId matches no group appears in no group.
        PhoneGroupList.Clear();

        foreach (var group in phoneGroupModels)
        {
            var list = filteredList.Where(x => x.Phone.groupId == group.id).ToList();
            if (list.Count == 0) continue;
            var vm = new PhoneGroupViewModel()
            {
                GroupId = group.id,
                GroupName = group.groupName,
            };

            vm.UserCards.AddRange(list);
            vm.Count = list.Count;
            PhoneGroupList.Add(vm);
        }
    }

    public void GroupStateChanged(PhoneGroupViewModel group)
    {
        // An indeterminate group state counts as unchecked.
        var groupChecked = group.IsChecked.GetValueOrDefault();

        // Only eligible cards follow the group checkbox; the rest keep their selection.
        foreach (var card in group.UserCards.Where(GetPhoneByState))
        {
            if (card.Phone.ExpiredLessThan1Day)
            {
                if (IsSyncData) continue;
            }
            card.IsSelected = groupChecked;
        }



        UpdateAllCheckedState();
    }

    /// <summary>
    /// 更新【列表全选框】选中状态
    /// </summary>
    private void UpdateAllCheckedState()
    {
        // Example: with three eligible phones, two selected gives null, three gives true and none
        // gives false; ineligible phones are ignored.
        if (currentPhoneList.Where(GetPhoneByState).Any(x => x.IsSelected))
        {
            AllChecked = currentPhoneList.Where(GetPhoneByState).All(x => x.IsSelected) ? true : null;
        }
        else
        {
            AllChecked = false;
        }
    }
    #endregion



    #region 【弹窗】按钮事件

    /// <summary>
    /// 确认变配
    /// </summary>
    public async void OkChange()
    {
        if (currentPhoneList.Count == 0) return;
        // Ids come from currentPhoneList, so selected phones hidden by the current search are
        // still submitted.
        var ids = currentPhoneList.Where(x => x.IsSelected)
                                  .Select(x => x.Phone.id).ToList();
        if (ids.Count == 0)
        {
            VMessageDialogViewModel.ShowDialog(VDialogPageView.Get(View), "提示", "请选择需要操作的设备");
            return;
        }
        if (selectMeal is null)
        {
            VMessageDialogViewModel.ShowDialog(VDialogPageView.Get(View), "提示", "请选择更换的套餐类型");
            return;
        }
        // Codes 1 to 4 are accepted; the initial value 0 means no reason was chosen.
        if (reasonForReplacement is < 1 or > 4)
        {
            VMessageDialogViewModel.ShowDialog(VDialogPageView.Get(View), "提示", "请选择更换原因");
            return;
        }
        var result = VMessageDialogViewModel.ShowDialog(VDialogPageView.Get(View), "提示",
            IsSyncData ? $"数据同步无法保证100%成功，请提前备份重要数\n据。整个过程预计10-30分钟（视数据量而\n定），更换后IP地址将改变。" : $"设备更换后，将清除全部数据\n确定更换吗？");
        // A null result, as well as false, counts as cancelling.
        if (!result ?? true) return;


        // Comma-joined ids are passed on to the order dialog.
        var ida = string.Join(',', ids);
        var apiResult = await VLogic.SelectReplaceCloud(ids, selectMeal.id, IsSyncData ? 1 : 0, reasonForReplacement);

        if (apiResult is null)
        {
            VToastViewModel.Show("操作失败");
            return;
        }
        // Status 2300 opens an order dialog, and the success callback is deferred to that dialog.
        if (apiResult.status == 2300)
        {
            Close();

            var order = apiResult.As();
            order.currentCount = ids.Count;

            var vm = new DeviceChangeOrderViewModel()
            {
                Model = order,
                MealId = selectMeal.id,
                MealType = selectMeal.phoneType,
                UserCardIdCount = ids.Count,
                UserCardIds = ida,
                ReasonForReplacement = reasonForReplacement,
                SuccessCallback = () => SuccessCallback?.Invoke(ids)
            };
            VDialogPageView.ShowDialog(new DeviceChangeOrderView(vm));

        }
        else if (apiResult.status == 0)
        {
            if (IsSyncData)
            {
                if (V.MainWindow.VM.ContentView is MultiWinMonitorView { ViewModel: not null } view)
                {
                    // In sync mode, when the main content is the multi-window monitor view, each
                    // submitted phone has its business status updated there.
                    ids.ForEach(id => view.ViewModel.PhoneBusinessStatus(id, -1, 11));
                }
            }
            Close();

            var result1 = apiResult.As();
            VDialogPageView.ShowDialog(new DeviceChangeResultView(new DeviceChangeResultViewModel()
            {
                Model = result1,
            }));


            // Only in no-sync mode is the callback called here.
            if (IsNoSyncData) SuccessCallback?.Invoke(ids);

        }
        else
        {
            // Any other status shows the server message, falling back to a generic failure toast.
            VToastViewModel.Show(apiResult.msg ?? "操作失败");
        }
    }

    /// <summary>
    /// 【数据选择】
    /// </summary>
    public void RdoSyncData(int t)
    {
        // 1 selects no-sync mode and re-enables every target product without changing selectMeal.
        if (t == 1)
        {
            IsNoSyncData = true;
            // 不同步数据可以变更套餐
            foreach (var item in ChangeMealList)
            {
                foreach (var list in item.mealUpgradeProductVOList ?? [])
                {
                    list.IsDisable = false;
                }
            }
        }
        else
        {
            // Any other value selects sync mode.
            IsSyncData = true;

            currentPhoneList.ForEach(x =>
            {
                // Phones expiring within a day are deselected because sync mode cannot replace
                // them.
                if (x.Phone.ExpiredLessThan1Day && x.IsSelected)
                {
                    x.IsSelected = false;
                }
            });


            // 同步数据不可以变更套餐
            foreach (var item in ChangeMealList)
            {
                foreach (var list in item.mealUpgradeProductVOList ?? [])
                {
                    // Products with upgradeChangeMode 0 are selected and become selectMeal, the
                    // last one winning; all others are disabled.
                    if (list.upgradeChangeMode == 0)
                    {
                        list.IsSelected = true;
                        selectMeal = list;
                    }
                    else
                    {
                        list.IsDisable = true;
                    }
                }
            }
        }
    }
    #endregion

    #region 更换原因

    [ObservableProperty]
    bool isSyncData;

    [ObservableProperty]
    bool isNoSyncData = true;
    [ObservableProperty]
    bool isReasonForReplacementOpenPopup;
    [ObservableProperty]
    string reasonForReplacementStr;
    /// <summary>
    /// 原因更换选项
    /// </summary>
    /// <param name="e"></param>
    public void ReasonForReplacementOpenPopup(MouseEventArgs e)
    {
        IsReasonForReplacementOpenPopup = !IsReasonForReplacementOpenPopup;
        // Marks the mouse event handled so it stops routing further.
        e.Handled = true;
    }
    /// <summary>
    /// 0 means none chosen; set only through ReasonForReplacementSelected.
    /// </summary>
    int reasonForReplacement = 0;// 原因更换选项 
    public void ReasonForReplacementSelected(string reason, int reasonCode)
    {
        IsReasonForReplacementOpenPopup = false;
        ReasonForReplacementStr = reason;
        reasonForReplacement = reasonCode;
    }
    #endregion

    #region 设备搜索
    [ObservableProperty]
    private ObservableCollection<AndroidVersionViewModel> androidVersionList = [];

    [ObservableProperty]
    string androidVersion;
    /// <summary>
    /// Replaced with a new collection on every filter or sort rather than changed in place.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<PhoneItemViewModel> phones;

    [ObservableProperty]
    string searchText = "";

    /// <summary>
    /// Source-generated hook that runs whenever SearchText changes value.
    /// </summary>
    partial void OnSearchTextChanged(string value)
    {
        var filtered = GetPhoneList(currentPhoneList, value);
        Phones = new ObservableCollection<PhoneItemViewModel>(filtered);

        // Groups are rebuilt from the filtered list so they only hold phones that are currently
        // visible.
        BuildPhoneGroupList(filtered);
    }

    #endregion
}
