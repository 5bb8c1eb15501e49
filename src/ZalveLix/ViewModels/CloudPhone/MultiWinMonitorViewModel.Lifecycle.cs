/*
 * Drives the lifecycle and view state of a monitor that shows many phones. Loaded restores sort
 * order and tile size from user settings and stops any multi-control session left in a file. It
 * then loads the phone and group lists and starts a five-minute loop that refreshes server time
 * and overdue flags. ReGetPhoneData and ReGetPhoneName fetch raw phone data and patch the shared
 * PhoneItemViewModel instances in place, then rebuild phoneItemMap, the id-keyed lookup from phone
 * id to monitor item. The filter and group methods set visibility flags and call ShowItems, which
 * rebuilds PhoneItemList from AllPhoneItemVMList through phoneItemMap. Unloaded empties and
 * replaces every collection.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Serilog;
using ZalveLix.Business;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Enums;
using ZalveLix.Models;
using ZalveLix.WindowViews;
using Page = System.Windows.Controls.Page;

namespace ZalveLix.ViewModels.CloudPhone;

public partial class MultiWinMonitorViewModel : ViewModelBase
{
    #region private method

    /// <summary>
    /// SSE更新云手机列表: PhoneItemViewModel是非界面控件,分组、普通、添加都用它
    /// </summary>    
    private async ValueTask ReGetPhoneData()
    {
        // An empty fetch returns here, so a failed or empty response leaves every existing phone
        // in place instead of removing them all.
        var list = await GetRawPhoneData();
        if (list.Count == 0) return;
        var idSet = new HashSet<long>();
        foreach (var x in list.Select(x => x.id))
        {
            idSet.Add(x);
        }
        // The removals are collected into a list first because the loop below removes from
        // RawVMList, and enumerating the Where query while removing from its source would throw.
        List<PhoneItemViewModel> removePhoneVMs = RawVMList.Where(x => !idSet.Contains(x.Phone.id)).ToList();
        foreach (var removePhoneVM in removePhoneVMs)
        {
            RawVMList.Remove(removePhoneVM);
            PhoneList.Remove(removePhoneVM);
            foreach (var groupVM in PhoneGroupList)
            {
                groupVM.UserCards?.Remove(removePhoneVM);
            }
            // phoneItemMap is null before its first build and after Unloaded. The monitor item is
            // deselected before it leaves the lists.
            if (phoneItemMap is not null && phoneItemMap.TryGetValue(removePhoneVM.Phone.id, out var model))
            {
                model.Selected = false;
                PhoneItemList.Remove(model);
                AllPhoneItemVMList.Remove(model);
            }
            // Dropping the id from the selection keeps SelectedItemCount, set at the end of this
            // method, equal to the selections that remain.
            PhoneSelectedList.TryRemove(removePhoneVM.Phone.id, out _);
        }
        // Built after the removals, so it holds only phones that are still present.
        // ToImmutableDictionary throws if two view models share an id.
        var allDic = RawVMList.ToImmutableDictionary(x => x.Phone.id);
        var groupDic = new Dictionary<long, PhoneItemViewModel>();
        foreach (var groupVM in PhoneGroupList)
        {
            // Merges every group's cards into one id map. A group whose UserCards is null adds
            // nothing. For example, groups holding ids {1,2} and {3} give a map of {1,2,3}.
            groupDic = groupDic.Union(groupVM.UserCards?.ToDictionary(x => x.Phone.id) ?? []).ToDictionary(k => k.Key, v => v.Value);
        }
        // RawVMList七个字段(实时参数/Adb)不能被数据覆盖
        list.ForEach(data =>
        {
            // The chained assignment writes diskName to both the model and the view-model
            // property, so bindings on either side see the new name.
            if (phoneItemMap is not null && phoneItemMap.TryGetValue(data.id, out var model))
            {
                model.PhoneVM.DiskName = model.PhoneVM.Phone.diskName = data.diskName;
            }
            if (allDic.TryGetValue(data.id, out var allDicVM))
            {
                allDicVM.DiskName = allDicVM.Phone.diskName = data.diskName;
            }
            if (groupDic.TryGetValue(data.id, out var groupDicVM))
            {
                groupDicVM.DiskName = groupDicVM.Phone.diskName = data.diskName;
            }
            // A null allDicVM means the id is new. A known phone only takes the new groupId, while
            // a new phone gets a view model in all three lists, and its monitor item is wired to
            // PhoneSelectedChanged.
            if (allDicVM is not null)
            {
                allDicVM.Phone.groupId = data.groupId;
            }
            else
            {
                var phoneVM = new PhoneItemViewModel(data);
                RawVMList.Add(phoneVM);
                PhoneList.Add(phoneVM);
                AllPhoneItemVMList.Add(new MachineMonitorItemViewModel(phoneVM) { PhoneSelectedChanged = PhoneSelectedChanged });
            }
        });
        // Group membership is rebuilt from groupId after the updates, so a phone whose group
        // changed moves to its new group. Each UserCards collection is replaced, not edited.
        VStatic.ForEach(PhoneGroupList, g => g.UserCards = new(RawVMList.Where(x => x.Phone.groupId == g.GroupId)));
        // Rebuilt so that monitor items added above can be found by id. Clearing the cache stops
        // ShowItems from reusing a collection that lacks new phones.
        phoneItemMap = AllPhoneItemVMList.ToImmutableDictionary(x => x.PhoneVM.Phone.id);
        cachedAllPhoneItemList = null;
        OrderPhone(RawVMList.Select(x => x.Phone).ToList());
        RefreshOrder();
        VStatic.ForEach(PhoneGroupList, x => x.UpdateMonitorVisibility());
        SelectedItemCount = PhoneSelectedList.Count;
    }

    /// <summary>
    /// 轮询关闭显示窗口
    /// </summary>
    /// <param name="phone"></param>
    private void CloseResourceStatusWindow(CloudPhoneModel phone)
    {
        // Only resourceStatus 1 and 2 close the window. These are the same values the maintain and
        // fault filters select. A phone without an open window gives null and nothing happens.
        // Dispatcher.Invoke runs Close on the window's own thread.
        switch (phone.resourceStatus)
        {
            case 1:
            case 2:
                V.OpenedWindows.TryGetValue(phone.id, out var window);
                window?.Dispatcher.Invoke(window.Close);
                break;
        }
    }

    /// <summary>
    /// websocket重命名
    /// </summary>
    private async void ReGetPhoneName()
    {
        // Unlike ReGetPhoneData, only diskName is patched here. No phone is added or removed, and
        // group membership is not touched.
        var dataList = await GetRawPhoneData();
        if (dataList.Count == 0) return;
        // PhoneName/DiskName 是登录态字段 云机→userCloudName, 盘机→diskName
        var allDic = RawVMList.ToImmutableDictionary(x => x.Phone.id, x => x);
        var groupDic = new Dictionary<long, PhoneItemViewModel>();
        foreach (var groupVM in PhoneGroupList)
        {
            groupDic = groupDic.Union(groupVM.UserCards?.ToDictionary(x => x.Phone.id, x => x) ?? []).ToDictionary(k => k.Key, v => v.Value);
        }
        dataList.ForEach(data =>
        {
            // monitor和list使用了同一份PhoneVM
            if (phoneItemMap is not null && phoneItemMap.TryGetValue(data.id, out var monitor))
            {
                monitor.PhoneVM.DiskName = monitor.PhoneVM.Phone.diskName = data.diskName;
            }
            if (allDic.TryGetValue(data.id, out var all))
            {
                all.DiskName = all.Phone.diskName = data.diskName;
            }
            if (groupDic.TryGetValue(data.id, out var group))
            {
                group.DiskName = group.Phone.diskName = data.diskName;
            }
        });
        // Reordered because a name change can move a phone when sorting by name.
        OrderPhone(RawVMList.Select(x => x.Phone).ToList());
        RefreshOrder();
    }

    /// <summary>
    ///  加载窗口
    /// </summary>
    public async void Loaded()
    {
        // Unloaded clears Self only while it still points at this instance.
        Self = this;
        if (V.UserSettings.IsListMoreGroup)
        {
            IsPhoneGroup = true;
        }
        // IsPhoneAll is always the inverse of IsPhoneGroup. When the setting is off, IsPhoneGroup
        // keeps whatever value it already had.
        IsPhoneAll = !IsPhoneGroup;

        var order = V.UserSettings.PhoneListOrder;
        // A stored order above 5 falls back to value 0. For example, 7 becomes 0, while 3 is used
        // as is. The matching radio flag is then set.
        phoneItemOrder = (PhoneItemOrder)(order > 5 ? 0 : order);
        switch (phoneItemOrder)
        {
            case PhoneItemOrder.NameAsc:
                IsNameAsc = true;
                break;
            case PhoneItemOrder.NameDesc:
                IsNameDesc = true;
                break;
            case PhoneItemOrder.TimeAsc:
                IsTimeAsc = true;
                break;
            case PhoneItemOrder.TimeDesc:
                IsTimeDesc = true;
                break;
            case PhoneItemOrder.CreateTimeAsc:
                IsCreateTimeAsc = true;
                break;
            case PhoneItemOrder.CreateTimeDesc:
                IsCreateTimeDesc = true;
                break;
            default:
                break;
        }

        // Only width and height are needed here, for the virtualized item size.
        var (width, height, _, _, _, _) = GetItemViewSize(ItemViewSizeMode);
        VirItemWidth = width;
        VirItemHeight = height;

        // Not awaited: the stop request runs while loading continues.
        MultiControlStop();

        // The raw list is awaited before the groups load. After a 100 ms delay the time loop
        // starts without being awaited.
        await LoadRawPhoneList();
        LoadPhoneGroupList();

        await Task.Delay(100);
        LoopPhoneTime();
    }

    /// <summary>
    /// 前次多设备控制进程退出
    /// </summary>
    private async void MultiControlStop()
    {
        try
        {
            // The file is deleted right after reading and before the blank check, so neither a
            // blank nor a used session id is read again next time. Any I/O or request exception is
            // logged and not rethrown.
            var file = MultiControlSessionFile;
            if (!File.Exists(file))
            {
                Log.Information("Main - MultiControlStop  no sessionid");
                return;
            }
            var sessionid = File.ReadAllText(file).Trim();
            File.Delete(file);
            if (string.IsNullOrWhiteSpace(sessionid))
            {
                Log.Information("Main - MultiControlStop  no sessionid");
                return;
            }
            var result = await VLogic.MultiControlStop(sessionid);
            Log.Information("Main - MultiControlStop {sessionid} {msg}", sessionid, result?.msg ?? "");
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Main - MultiControlStop");
        }
    }

    #endregion

    #region public method

    public void Unloaded()
    {
        // An active sync operation is ended with SyncOperate(1) before its flag is cleared.
        if (SyncOperateSelected)
        {
            SyncOperate(1);
        }
        SyncOperateSelected = false;
        if (Self == this) Self = null; // 新监控台已创建时不清掉它

        // Each collection is cleared before being replaced, so bindings still holding the old
        // instances see them empty. phoneItemMap is set to null so later lookups skip monitor
        // items.
        MovePhoneList.Clear();
        PhoneList.Clear();
        RawVMList.Clear();
        PhoneGroupList.Clear();
        groupItemMap.Clear();

        MovePhoneList = [];
        PhoneList = [];
        RawVMList = [];
        PhoneGroupList = [];
        groupItemMap = [];
        phoneItemMap = null;

        HttpImage.RemoveHttps(); // 主监控台
    }

    /// <summary>
    /// 循环显示器时间
    /// </summary>
    public async void LoopPhoneTime()
    {
        // Each cycle refreshes the status counts, waits five minutes, fetches server time, then
        // checks expiry. View.IsLoaded is tested only at the top, so the loop can run one more
        // cycle after the view unloads.
        var _5min = TimeSpan.FromMinutes(5);
        while (View?.IsLoaded ?? false)
        {
            GetPhoneStatusCount();
            await Task.Delay(_5min);
            V.ServerTime = await VLogic.GetServerSystemTime2();

            foreach (var x in PhoneItemList)
            {
                // Items whose exceptTime does not parse are skipped. Overdue is only ever set to
                // true here, never cleared.
                if (DateTime.TryParse(x.PhoneVM.Phone.exceptTime, out var exceptTime))
                {
                    x.PhoneVM.OnExceptTimeStrChanged();
                    if (V.ServerTime > exceptTime)
                    {
                        x.PhoneVM.Phone.overdue = true;
                        x.IsOverdue();
                    }
                }
            }
        }

    }

    /// <summary>
    /// 主视图 KeyDown
    /// </summary>
    /// <param name="e"></param>
    public void KeyDown(System.Windows.Input.KeyEventArgs e)
    {
        // Only the left Ctrl and Shift keys are handled. Shift sets isShift and may switch batch
        // mode on through IsShiftState.
        if (e.Key == Key.F5)
        {
            Refresh();
            e.Handled = true;
        }
        else if (e.Key == Key.LeftCtrl)
        {
            // 键盘事件
            e.Handled = true;
        }
        else if (e.Key == Key.LeftShift)
        {
            isShift = true;
            IsShiftState();
            e.Handled = true;
        }
    }

    /// <summary>
    /// 主视图 KeyUp
    /// </summary>
    /// <param name="e"></param>
    public void KeyUp(System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == Key.LeftCtrl)
        {
            e.Handled = true;
        }
        else if (e.Key == Key.LeftShift)
        {
            isShift = false;
            e.Handled = true;
        }
    }

    /// <summary>
    /// 按住Shift时进入批量模式
    /// </summary>
    /// <returns></returns>
    public bool IsShiftState()
    {
        // Returns true only when this call switched batch mode on. If Shift is not held or batch
        // mode is already on, it returns false and changes nothing.
        if (isShift && !BatchModeChecked)
        {
            BatchModeChecked = true;
            PhoneItemBatchMode();
            return true;
        }
        return false;
    }

    /// <summary>
    /// With no condition every card is made visible and ShowItems picks its own source. With a
    /// condition, the matching cards are passed explicitly. All mode scans RawVMList, and group
    /// mode scans each group's UserCards.
    /// </summary>
    private void ShowPhoneStateList(Func<PhoneItemViewModel, bool>? condition = null)
    {
        if (IsPhoneAll)
        {
            if (condition is not null)
            {
                var list = new List<PhoneItemViewModel>();
                foreach (var x in RawVMList)
                {
                    if (condition(x))
                    {
                        x.Visible = Visibility.Visible;
                        list.Add(x);
                    }
                    else
                    {
                        x.Visible = Visibility.Collapsed;
                    }
                }
                ShowItems(list);
            }
            else
            {
                foreach (var x in RawVMList)
                {
                    x.Visible = Visibility.Visible;
                }
                ShowItems();
            }
        }
        else
        {
            if (condition is not null)
            {
                var list = new List<PhoneItemViewModel>();
                foreach (var groupVM in PhoneGroupList)
                {
                    foreach (var x in groupVM.UserCards)
                    {
                        if (condition(x))
                        {
                            x.Visible = Visibility.Visible;
                            list.Add(x);
                        }
                        else
                        {
                            x.Visible = Visibility.Collapsed;
                        }
                    }
                }
                ShowItems(list);
            }
            else
            {
                foreach (var groupVM in PhoneGroupList)
                {
                    foreach (var x in groupVM.UserCards)
                    {
                        x.Visible = Visibility.Visible;
                    }
                }
                ShowItems();
            }
        }
    }

    /// <summary>
    /// 搜索故障
    /// </summary>
    public void AllFaultSelectedState()
    {
        // The fault, maintain and expiring filters exclude one another: each clears the other two
        // flags. Fault selects resourceStatus 2.
        IsMaintain = false;
        IsExpiring = false;
        if (IsFault)
        {
            ShowPhoneStateList(x => x.Phone.resourceStatus == 2);
        }
        else
        {
            ShowPhoneStateList();
        }
    }

    /// <summary>
    /// 搜索维护
    /// </summary>
    public void AllMaintainState()
    {
        IsFault = false;
        IsExpiring = false;
        if (IsMaintain)
        {
            ShowPhoneStateList(x => x.Phone.resourceStatus == 1);
        }
        else
        {
            ShowPhoneStateList();
        }
    }

    /// <summary>
    ///  只显示3天内到期的
    /// </summary>
    public void AllExpireSelectedState()
    {
        IsFault = false;
        IsMaintain = false;
        if (IsExpiring)
        {
            ShowPhoneStateList(x =>
            {
                // Remaining time is residueTime in seconds when it is positive. Otherwise, when
                // validTime is positive, it is exceptTime minus local now. An unparsable
                // exceptTime leaves dt at zero, which passes the three-day test, and so does an
                // already-passed date, whose dt is negative. Example: residueTime 172800 gives 2
                // days, so the phone is included if authPhone is "0" and IsTimePhone is false.
                var dt = TimeSpan.Zero;
                if (x.Phone.residueTime > 0)
                {
                    dt = TimeSpan.FromSeconds(x.Phone.residueTime);
                }
                else if (x.Phone.validTime > 0)
                {
                    DateTime.TryParse(x.Phone.exceptTime, out var exceptTime);
                    if (exceptTime != DateTime.MinValue)
                    {
                        dt = exceptTime - DateTime.Now;
                    }
                }
                return dt.TotalDays <= 3 && x.Phone.authPhone == "0" && !x.Phone.IsTimePhone;// 按天计费也不续费了
            });
        }
        else
        {
            ShowPhoneStateList();
        }
    }

    public void ShowItems(string mode)
    {
        // Selecting the mode that is already current does nothing, not even a rebuild.
        if (mode == currentMode)
        {
            return;
        }
        currentMode = mode;

        // 启动批量模式并且选中过了
        if (IsPhoneGroup && BatchModeChecked && PhoneSelectedList.Count > 0)
        {
            // 如果分组中的设备ID被选中，将这些分组的ID添加到expandIds中
            HashSet<long> selectedPhoneIds = new(PhoneSelectedList.Keys);

            // In group batch mode, each group holding a selected phone is expanded and its id
            // added to groupIds. This lets its selected phones pass the group filter in ShowItems.
            // A StackPanelHeight of NaN lets WPF auto-size the panel.
            foreach (var group in PhoneGroupList)
            {
                if (group.UserCards == null || group.UserCards.Count == 0) continue;

                // 检查分组中是否有被选中的设备
                bool hasSelectedDevice = group.UserCards.Any(c => selectedPhoneIds.Contains(c.Phone.id));
                if (!hasSelectedDevice) continue;

                // 标记具体的云机为可见
                foreach (var x in group.UserCards)
                {
                    if (selectedPhoneIds.Contains(x.Phone.id))
                    {
                        x.IsMonitorVisible = true;
                    }
                }

                group.UpdateMonitorVisibility();

                if (!groupIds.Contains(group.GroupId))
                {
                    groupIds.Add(group.GroupId);
                }
                group.IsExpand = true;
                group.StackPanelHeight = double.NaN;
            }
        }



        ShowItems();
    }

    public void ShowItems(IEnumerable<PhoneItemViewModel>? phones = null)
    {
        // The size values and the batch and sync flags are compared with the last call to decide
        // whether cached items are stale.
        var (width, height, fontSize, bHeight, bSize, diskNameWidth) = GetItemViewSize(ItemViewSizeMode);
        var currentSizeConfig = (width, height, fontSize, bHeight, bSize, diskNameWidth, ItemViewSizeMode);
        var currentSelectionConfig = (BatchModeChecked, SyncOperateAllEnabled);
        
        bool needsClear = (lastSizeConfig != currentSizeConfig) ||
                          (lastSelectionConfig != currentSelectionConfig);

        // 判断是否为"全部显示"模式，用于缓存
        if (phones == null && !IsSearchArea && IsPhoneAll && !needsClear && cachedAllPhoneItemList != null)
        {
            // 如果缓存有效，且不需要清理，则直接复用
            if (!ReferenceEquals(PhoneItemList, cachedAllPhoneItemList))
            {
                PhoneItemList = cachedAllPhoneItemList;
            }
            return;
        }

        bool isCountableMode = false;

        List<MachineMonitorItemViewModel> tempItemList;
        
        if (phones is not null)
        {
            // 有选择ItemViewSizeMode的情况下 ，状态统计
            tempItemList = phoneItemMap is null ? [] : phones
                .Where(x => phoneItemMap.ContainsKey(x.Phone.id))
                .Select(x => phoneItemMap[x.Phone.id]).ToList();
        }
        else if (IsSearchArea && SearchPhoneItemList is not null)
        {
            tempItemList = phoneItemMap is null ? [] : SearchPhoneItemList
                .Where(x => phoneItemMap.ContainsKey(x.Phone.id))
                .Select(x => phoneItemMap[x.Phone.id]).ToList();
        }
        else
        {
            if (IsPhoneAll)
            {
                // Only the unfiltered all-phones path is cacheable.
                isCountableMode = true;
                tempItemList = [.. AllPhoneItemVMList];
            }
            else
            {
                if(IsPhoneGroup) // 合并分组云机
                {
                    if(groupIds?.Count > 0) //开启分组
                    {

                        // Group mode shows only phones in expanded groups that are also marked
                        // IsMonitorVisible. With no expanded group the list is empty.
                        tempItemList = AllPhoneItemVMList
                             .Where(x => groupIds.Contains(x.PhoneVM.Phone.groupId) && x.PhoneVM.IsMonitorVisible)
                         .ToList();
                    }
                    else
                    {
                        tempItemList = [];
                    }
                }
                else
                {
                    tempItemList = [];
                }
            }
        }

        // 始终保留展开分组已选中的云机/注入选中的云机
        if (IsPhoneGroup && BatchModeChecked && PhoneSelectedList.Count > 0)
        {
            // Selected items missing from the list are appended, so a selection stays on screen
            // even when its group filter would hide it.
            var tempIdSet = new HashSet<long>(tempItemList.Select(x => x.PhoneVM.Phone.id));
            foreach (var x in PhoneSelectedList.Values)
            {
                if (!tempIdSet.Contains(x.PhoneVM.Phone.id))
                {
                    tempItemList.Add(x);
                }
            }
        }
        // The add-phone tile is appended last on every rebuilt list.
        tempItemList.Add(NewAddedItemVM);
        foreach (var x in tempItemList)
        {
            // Sizes are pushed into every item, including the add tile. IsSelectedMode follows
            // BatchModeChecked except on the add tile and on items marked IsSynchronize.
            x.ConfigureSizeBatch(
                width,
                height,
                fontSize,
                bHeight,
                bSize,
                diskNameWidth,
                ItemViewSizeMode);
            
            // 禁止添加/修改IP里从底层修改选中状态
            if (!ReferenceEquals(x, NewAddedItemVM) && !x.IsSynchronize && x.IsSelectedMode != BatchModeChecked)
            {
                x.IsSelectedMode = BatchModeChecked;
            }
        }

        // 更新缓存状态
        if (needsClear)
        {
            // After a settings change the new configuration is stored and the cache dropped. The
            // collection built in this same call is not cached either. Example: after a size
            // change, the first call rebuilds without caching, the second caches, and the third
            // reuses.
            lastSizeConfig = currentSizeConfig;
            lastSelectionConfig = currentSelectionConfig;
            cachedAllPhoneItemList = null;
        }

        // A new collection is built each time, so assigning PhoneItemList swaps the reference
        // instead of editing it in place.
        var newCollection = new ObservableCollection<MachineMonitorItemViewModel>(tempItemList);
        
        if (isCountableMode && !needsClear)
        {
            cachedAllPhoneItemList = newCollection;
        }

        PhoneItemList = newCollection;
    }

    public void GroupStateChanged(MultiWinMonitorGroupViewModel model)
    {
        // A group with no cards is ignored entirely, and ShowItems is not called.
        if (model.UserCards == null || model.UserCards.Count == 0) return;

        // A null IsChecked counts as unchecked.
        if (!(model.IsChecked ?? false))
        {
            // 同步操作无法取消监控台窗口，会导致分组绑定云机失效
            if (SyncOperateSelected)
            {
                var mainPhoneVM = MainMonitorSyncVM?.PhoneVM;
                if (mainPhoneVM is not null && model.UserCards.Contains(mainPhoneVM))
                {
                    // While syncing, a group holding the main sync phone may be hidden only if at
                    // least one other selected, visible phone lies outside it. Example: if the
                    // only selections are the main phone and one phone in this group, the count is
                    // 0, so the change is refused and the box is re-checked.
                    if (PhoneSelectedList.Values.Where(p => !ReferenceEquals(p.PhoneVM, mainPhoneVM) && p.PhoneVM.IsMonitorVisible).Count(p => !model.UserCards.Contains(p.PhoneVM)) < 1)
                    {
                        VToastBox.ShowWarning("同步操作最少需要一台被控设备显示");
                        model.IsChecked = true;
                        return;
                    }
                }

                // 标记具体的云机不可见
                foreach (var x in model.UserCards)
                {
                    // The main sync phone stays visible when its group is collapsed.
                    if (!ReferenceEquals(x, mainPhoneVM))
                    {
                        x.IsMonitorVisible = false;
                    }
                }

                model.UpdateMonitorVisibility();
            }
            else
            {
                // 标记具体的云机不可见
                foreach (var x in model.UserCards)
                {
                    x.IsMonitorVisible = false;
                }

                model.IsChecked = false;
            }

            groupIds.Remove(model.GroupId);
            model.IsExpand = false;
            // A collapsed group keeps a fixed height of 36, while an expanded one uses NaN to
            // auto-size.
            model.StackPanelHeight = 36;

            if (!SyncOperateSelected)
            {
                // 最后重置并反选云机
                foreach (var x in model.UserCards)
                {
                    // Selections inside the group are cleared only when sync is off, so a running
                    // sync keeps its selected phones.
                    if (phoneItemMap is not null
                    && phoneItemMap.TryGetValue(x.Phone.id, out var monitorModel)
                    && PhoneSelectedList.ContainsKey(x.Phone.id))
                    {
                        monitorModel.Selected = false;
                    }
                }
            }
        }
        else
        {
            // 标记具体的云机可见
            foreach (var x in model.UserCards)
            {
                // Checking a group makes all its cards visible and expands it, and groupIds gains
                // no duplicates.
                x.IsMonitorVisible = true;
            }
            if (!groupIds.Contains(model.GroupId))
            {
                groupIds.Add(model.GroupId);
            }
            model.IsExpand = true;
            model.StackPanelHeight = double.NaN;
        }

        // Rebuilds the visible list from the updated groupIds and visibility flags.
        ShowItems();
    }

    #endregion
}
