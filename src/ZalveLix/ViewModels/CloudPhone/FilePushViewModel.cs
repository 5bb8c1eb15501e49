/*
 * Lets the user pick cloud phones, push a set of files to them, and then watch install progress.
 * Loaded starts the Loop polling task and fills the phone, group and package-type lists. The group
 * and package pickers narrow PhoneList into the displayed Phones through Search, and the selection
 * handlers keep the tri-state IsAllSelected, PhoneCount and IsPushEnabled in step. Push records
 * the chosen phone ids in UserCardIds, which Loop then uses to filter push records, and switches
 * the view into progress mode. Close cancels the token that stops Loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Business;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.Views;

namespace ZalveLix.ViewModels.CloudPhone;

public partial class FilePushViewModel : ViewModelBase
{
    /// <summary>
    /// Points to the most recently constructed instance, because the constructor overwrites it each
    /// time.
    /// </summary>
    public static FilePushViewModel? Self { get; private set; }

    [ObservableProperty]
    private string title = "安装应用";

    public List<FileItemViewModel> FileUploadInfoModelList { get; init; } = new();

    [ObservableProperty]
    private List<long> userCardIds = new();

    [ObservableProperty]
    private bool? isAllSelected = false;

    [ObservableProperty]
    private bool isDevice = true;

    [ObservableProperty]
    private bool isPush;

    [ObservableProperty]
    private bool isPushEnabled;

    [ObservableProperty]
    private bool isMealTypeOpened;

    [ObservableProperty]
    private string buyVipType = "所有套餐类型";

    [ObservableProperty]
    private bool isPhoneGroupOpened;

    [ObservableProperty]
    private string phoneGroupName = "全部分组";

    [ObservableProperty]
    private int phoneCount;

    [ObservableProperty]
    private List<PhoneItemViewModel>? phoneList = new();

    [ObservableProperty]
    private ObservableCollection<PhoneItemViewModel>? phones = new();

    [ObservableProperty]
    private ObservableCollection<FileItemViewModel>? uploadInfo = new();

    [ObservableProperty]
    private List<MealIconInfoViewModel>? mealIconInfoList = new();

    [ObservableProperty]
    private ObservableCollection<PhoneGroupModel>? phoneGroupList = new();

    private readonly CancellationTokenSource cancellationTokenSource;
    private int btnCount;

    /// <summary>
    /// A null value, or the id -99 sentinel entry, means no group filter in Search.
    /// </summary>
    PhoneGroupModel CurrentGroup;
    /// <summary>
    /// A null value, or the sentinel entry with phoneType "-99", means no package-type filter in
    /// Search.
    /// </summary>
    MealIconInfoViewModel CurrentMeal;

    public FilePushViewModel()
    {
        Self = this;
        cancellationTokenSource = new();
    }

    public async void Close()
    {
        VDialogPageView.Get(View)?.Close();

        cancellationTokenSource.Cancel();
        // The token source is disposed only after this wait, not immediately after Cancel.
        await Task.Delay(2000);
        cancellationTokenSource.Dispose();
    }

    async Task LoadPhoneGroupList()
    {
        PhoneGroupList.Clear();
        var ret = await VLogic.GetMultiWindowMonitorGroupList();
        // A null response or missing data gives an empty list, so the collection ends up holding
        // only the sentinel entry.
        PhoneGroupList = new ObservableCollection<PhoneGroupModel>(ret?.As<List<PhoneGroupModel>>("data") ?? new());
        PhoneGroupList.Insert(0, new PhoneGroupModel { id = -99, groupName = "全部分组" });
        CurrentGroup = PhoneGroupList[0];
    }



    public async void Loaded()
    {
        // Started without awaiting, so polling runs whether or not the lists below get loaded.
        Loop();

        // Once a push has succeeded, the view is in progress mode and the picker lists are not
        // reloaded.
        if (IsPush) return;

        var mealList = V.MealIconList.ToList().Select(x => new MealIconInfoViewModel(x)).ToList();
        mealList.ForEach(x => x.PhoneTypeName = x.Info.phoneTypeName + "安卓" + x.Info.androidVersion);
        // Sentinel entry that Search treats as no package-type filter; it becomes the current
        // selection.
        mealList.Insert(0, new MealIconInfoViewModel(new () { phoneType = "-99" }) { PhoneTypeName = "所有套餐类型" });
        MealIconInfoList = mealList;
        CurrentMeal = mealList[0];
        await LoadPhoneGroupList();

        var ret = await VLogic.GetCloudPhoneListAll();
        if (ret == null) return;

        var list = ret.As()?.diskInfo;
        // On a failed or empty response, PhoneList and Phones keep their previous contents.
        if (list == null || list.Count == 0) return;
        PhoneList = list.Select(x => new PhoneItemViewModel(x)).ToList();
        Phones = PhoneList.ToObservableCollection();
    }

    private async void Loop()
    {
        try
        {
            var ids = FileUploadInfoModelList.Select(x => x.Info.id).ToList();
            // Keyed by file id so records can be matched through userFileId; duplicate ids would
            // make ToDictionary throw, and the catch would end the loop.
            var dic = FileUploadInfoModelList.ToDictionary(x => x.Info.id);
            while (true)
            {
                cancellationTokenSource.Token.ThrowIfCancellationRequested();

                var ret = await VLogic.GetFilePushRecord(ids, 1, 100);
                var list = ret?.As()?.list;
                if (list != null && list.Count > 0)
                {
                    UploadInfo.Clear();
                    // Once Push has set UserCardIds, only records for the chosen phones whose file
                    // belongs to this push are shown, and each takes the local file name.
                    if (UserCardIds.Count > 0)
                    {
                        // Iterates backwards so that Remove does not shift records that are still
                        // to be visited.
                        for (int i = list.Count - 1; i >= 0; i--)
                        {
                            var x = list[i];
                            if (!UserCardIds.Contains(x.userCardId))
                            {
                                list.Remove(x);
                                continue;
                            }

                            if (!dic.TryGetValue(x.userFileId, out var item))
                            {
                                list.Remove(x);
                            }
                            else
                            {
                                x.fileName = item.Info.fileName;
                            }
                        }

                        list.Where(x => UserCardIds.Contains(x.userCardId)).Select(x => new FileItemViewModel(x)).ToList().ForEach(UploadInfo.Add);
                    }
                    else
                    {
                        // Before any push, every returned record is shown unchanged.
                        list.Select(x => new FileItemViewModel(x)).ToList().ForEach(UploadInfo.Add);
                    }
                }

                await Task.Delay(3000);
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "ZalveLix");
        }
    }

    public void GroupItemSelected(PhoneGroupModel group)
    {
        IsPhoneGroupOpened = false;
        // Clears selection on the phones that are about to be replaced by Search.
        Phones.ForEach(x => x.IsSelected = false);
        IsAllSelected = false;
        IsPushEnabled = false;

        PhoneGroupName = group.groupName;
        CurrentGroup = group;
        Search();
        // Recounted against the newly filtered Phones.
        PhoneCount = Phones.Count(x => x.IsSelected);
        IsPushEnabled = PhoneCount > 0;
    }

    public void BuyVipTypeItemSelected(MealIconInfoViewModel meal)
    {
        IsMealTypeOpened = false;
        Phones.ForEach(x => x.IsSelected = false);
        IsAllSelected = false;
        IsPushEnabled = false;

        BuyVipType = meal.PhoneTypeName;
        CurrentMeal = meal;
        Search();
        PhoneCount = Phones.Count(x => x.IsSelected);
        IsPushEnabled = PhoneCount > 0;
    }

    void Search()
    {
        IEnumerable<PhoneItemViewModel> query;
        // PhoneList is filtered here, so a phone hidden by one picker comes back when that filter
        // is reset.
        if (CurrentGroup == null || CurrentGroup.id == -99)
        {
            query = PhoneList.ToList();
        }
        else
        {
            query = PhoneList.Where(x => x.Phone.groupId == CurrentGroup.id);
        }

        if (CurrentMeal == null || CurrentMeal.Info.phoneType == "-99")
        {
            Phones = query.AddRange();
        }
        else
        {
            // A phone matches only if both its buyVipType and its Android version equal the chosen
            // entry; for example, the same type on a different Android version is excluded.
            Phones = query.Where(x => x.Phone.buyVipType == CurrentMeal.Info.phoneType && x.Phone.androidVersion == CurrentMeal.Info.androidVersion).AddRange();
        }
    }

    public void PhoneItemSelected(PhoneItemViewModel model)
    {
        model.IsSelected = !model.IsSelected;
        // Tri-state: all selected gives true, some gives null, none gives false. With 3 phones and
        // 2 selected, the result is null, PhoneCount is 2 and push is enabled. An empty Phones
        // makes All return true.
        if (Phones.All(x => x.IsSelected))
        {
            IsAllSelected = true;
        }
        else if (Phones.Any(x => x.IsSelected))
        {
            IsAllSelected = null;
        }
        else
        {
            IsAllSelected = false;
        }
        PhoneCount = Phones.Count(x => x.IsSelected);
        IsPushEnabled = PhoneCount > 0;
    }

    public void AllItemSelected()
    {
        // A partial (null) state is treated as false, so every phone is deselected.
        if (!IsAllSelected.HasValue)
        {
            IsAllSelected = false;
        }

        Phones.ForEach(x => x.IsSelected = IsAllSelected.Value);
        PhoneCount = Phones.Count(x => x.IsSelected);
        IsPushEnabled = PhoneCount > 0;
    }

    public async void Push()
    {
        // Blocks re-entry while the request is awaited; the finally block resets the flag on every
        // path.
        if (btnCount > 0) return;
        btnCount++;

        try
        {
            // Set before the request, so Loop filters by these ids even if the push fails.
            UserCardIds = Phones.Where(x=>x.IsSelected).Select(x => x.Phone.id).ToList();
            var ret = await VLogic.CardPushFile(FileUploadInfoModelList.Select(x => x.Info.id).ToList(), UserCardIds);
            if (ret == null)
            {
                VToastViewModel.Show("推送失败");
                return;
            }

            if (!ret.IsSuccess)
            {
                VToastViewModel.Show(ret.msg ?? "推送失败");
                return;
            }

            // Switches the view to progress mode; IsPush also makes later Loaded calls skip
            // reloading the lists.
            IsDevice = false;
            IsPush = true;
            Title = "安装进度";
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "FilePush");
        }
        finally
        {
            btnCount = 0;
        }
    }
}
