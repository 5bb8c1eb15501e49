/*
 * Loads the cloud phone list and builds the monitor tiles, selection tracking and phone groups for
 * the multi-window monitor. LoadRawPhoneList fetches phones and sorts and wraps them on a
 * background thread. It then swaps the results into RawVMList, PhoneList, phoneItemMap and the
 * displayed PhoneItemList, with NewAddedItemVM placed after the phone tiles. Each tile reports
 * selection changes through a callback that keeps PhoneSelectedList, SelectedItemCount and the
 * tri-state AllItemSelected in step. LoadPhoneGroupList groups RawVMList by groupId, so it needs
 * the phones loaded first, and applies a locally saved group order. ReGetPhoneGroupList later
 * syncs the group list's names and entries with the server.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Channels;
using System.Windows.Controls;
using System.Windows.Input;
using Flurl.Http;
using Serilog;
using ZalveLix.Business;
using ZalveLix.Foundation.Enums;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;

namespace ZalveLix.ViewModels.CloudPhone;

public partial class MultiWinMonitorViewModel : ViewModelBase
{
    /// <summary>
    /// Reloads everything from scratch. IsDataLoading stays true for the whole call, and the
    /// finally block resets it on the empty-list early return and on an exception too.
    /// </summary>
    private async Task LoadRawPhoneList()
    {
        IsDataLoading = true;

        try
        {
            // The old lists are cleared before the fetch, so stale phones are gone while the
            // request is awaited.
            PhoneList.Clear();
            RawVMList.Clear();
            AllPhoneItemVMList.Clear();
            cachedAllPhoneItemList = null;

            // 获取总开关（当前服务器配置）
            List<CloudPhoneModel> phoneList = await GetRawPhoneData();
            // With no phones, only the add tile is shown. PhoneList, RawVMList and the cache stay
            // empty, and the sizing work below is skipped.
            if (phoneList.Count == 0)
            {
                PhoneItemList =
                [
                    NewAddedItemVM,
                ];

                return;
            }

            var (width, height, fontSize, bh, bs, diskNameWidth) = GetItemViewSize(ItemViewSizeMode);

            // Bound properties are copied into locals so the background work reads one fixed
            // snapshot rather than values that could change on the UI thread mid-build.
            string viewSizeMode = ItemViewSizeMode;
            bool batchMode = BatchModeChecked;
            bool syncEnabled = SyncOperateAllEnabled;
            PhoneItemOrder currentOrder = phoneItemOrder;

            // ========== 后台线程：分组、排序 + 构建VM（合并后台操作）==========
            // 在后台线程完成分组排序和VM创建，配置器只处理UI绑定的属性
            var (rawVMList, itemList, itemMap, sortedList) = await Task.Run(() =>
            {
                // An order value not listed here yields an empty VM list, so no phone tiles appear
                // even though phones were fetched. The name and create-time orders pass
                // V.NaturalSortComparer, while the valid-time orders use the default comparer.
                List<PhoneItemViewModel> phoneSortVmList = currentOrder switch
                {
                    PhoneItemOrder.NameAsc => phoneList
                        .OrderBy(x => x.diskName, V.NaturalSortComparer)
                        .Select(x => new PhoneItemViewModel(x))
                        .ToList(),
                    PhoneItemOrder.NameDesc => phoneList
                        .OrderByDescending(x => x.diskName, V.NaturalSortComparer)
                        .Select(x => new PhoneItemViewModel(x))
                        .ToList(),
                    PhoneItemOrder.TimeAsc => phoneList
                        .OrderBy(x => x.validTime)
                        .Select(x => new PhoneItemViewModel(x))
                        .ToList(),
                    PhoneItemOrder.TimeDesc => phoneList
                        .OrderByDescending(x => x.validTime)
                        .Select(x => new PhoneItemViewModel(x))
                        .ToList(),
                    PhoneItemOrder.CreateTimeAsc => phoneList
                        .OrderBy(x => x.ctime, V.NaturalSortComparer)
                        .Select(x => new PhoneItemViewModel(x))
                        .ToList(),
                    PhoneItemOrder.CreateTimeDesc => phoneList
                        .OrderByDescending(x => x.ctime, V.NaturalSortComparer)
                        .Select(x => new PhoneItemViewModel(x))
                        .ToList(),
                    _ => []
                };

                // 在后台线程创建所有VM并直接配置，避免UI线程二次遍历
                List<MachineMonitorItemViewModel> tempMonitorItemList = phoneSortVmList.AsParallel()
                    .WithDegreeOfParallelism(Environment.ProcessorCount).Select
                        (phoneVM =>
                        {
                            // 在后台线程检查 OpenedWindows 并设置状态
                            phoneVM.IsOperating = V.OpenedWindows.TryGetValue(phoneVM.Phone.id, out _);

                            // 创建 VM（构造函数已经初始化了所有数据）
                            MachineMonitorItemViewModel vm = new(phoneVM)
                            {
                                // 在后台线程设置回调
                                PhoneSelectedChanged = PhoneSelectedChanged
                            };

                            // 直接在后台线程配置尺寸属性
                            vm.ConfigureSizeBatch(width, height, fontSize, bh, bs, diskNameWidth, viewSizeMode);

                            // 根据 SyncOperate 状态配置选中属性
                            if (!vm.IsSynchronize)
                            {
                                // Tiles with IsSynchronize set keep their selection state
                                // untouched. All other tiles get the captured batch and sync
                                // flags.
                                vm.ConfigureSelectionBatch(batchMode, syncEnabled, false);
                            }

                            return vm;
                        }
                    ).ToList();

                // 在后台线程构建查找字典
                ImmutableDictionary<long, MachineMonitorItemViewModel> tempItemMap =
                    tempMonitorItemList.ToImmutableDictionary(x => x.PhoneVM.Phone.id);

                // phoneList is returned unchanged as sortedList. ToImmutableDictionary throws on a
                // repeated phone id, and that exception would surface at the await.
                return (phoneSortVmList, tempMonitorItemList, tempItemMap, phoneList);
            });

            // ========== UI线程：快速赋值并绑定到 UI ==========
            // 只赋值引用和绑定，不做任何集合操作或属性遍历
            RawVMList = rawVMList;
            // PhoneList is a new collection filled from RawVMList, so adding or removing items in
            // one does not change the other's membership.
            PhoneList = new ObservableCollection<PhoneItemViewModel>(RawVMList);
            phoneItemMap = itemMap;
            AllPhoneItemVMList = itemList;

            // 配置已在后台线程完成，这里只记录配置值
            lastSizeConfig = (width, height, fontSize, bh, bs, diskNameWidth, viewSizeMode);
            // The recorded size and selection tuples are exactly the values applied to every tile
            // in the background step.
            lastSelectionConfig = (batchMode, syncEnabled);

            // The add tile is not part of the background list, so it is sized separately with the
            // same values.
            NewAddedItemVM.ConfigureSizeBatch(width, height, fontSize, bh, bs, diskNameWidth, viewSizeMode);

            // 创建包含NewAddedItemVM的完整列表并缓存（设置cachedAllPhoneItemList，这样切换到全部数据时不需要重新创建列表）
            List<MachineMonitorItemViewModel> allListWithNewAdded = [..AllPhoneItemVMList, NewAddedItemVM];
            // The cache holds all phone tiles followed by NewAddedItemVM, so 10 phones give 11
            // entries. Outside the IsPhoneAll view, only the add tile is displayed.
            cachedAllPhoneItemList = new ObservableCollection<MachineMonitorItemViewModel>(allListWithNewAdded);

            // 根据当前选择直接赋值合适的列表（如果是"全部数据"模式，使用刚才创建的缓存列表）
            PhoneItemList = IsPhoneAll
                ? cachedAllPhoneItemList
                : [NewAddedItemVM];

            // 重设NewAddedItemVM 排序id
            NewAddedItemVM.PhoneVM.Phone.DiskNameOrderAsc = NewAddedItemVM.PhoneVM.Phone.CreateTimeOrderAsc =
                NewAddedItemVM.PhoneVM.Phone.ValidTimeOrderAsc = NewAddedItemVM.PhoneVM.Phone.CreateTimeOrderDesc =
                    NewAddedItemVM.PhoneVM.Phone.ValidTimeOrderDesc = NewAddedItemVM.PhoneVM.Phone.DiskNameOrderDesc =
                        sortedList.Count + 1;
            // The add tile's six sort ids were just set to one past the phone count, for example
            // 11 for 10 phones. OrderPhone runs on the thread pool without being awaited, so this
            // method returns and IsDataLoading drops before it finishes, and its exceptions are
            // not observed here.
            _ = Task.Run(() => { OrderPhone(sortedList); });
        }
        finally
        {
            IsDataLoading = false;
        }
    }

    /// <summary>
    /// Phone选中状态变更时触发
    /// </summary>
    /// <param name="isSelected">是否选中</param>
    private void PhoneSelectedChanged(bool isSelected, MachineMonitorItemViewModel monitorItem)
    {
        // 如果处于同步操作修改状态，则不做任何处理
        if (SyncOperateSelected)
        {
            // While SyncOperateSelected is set, selection changes are ignored entirely, so
            // PhoneSelectedList and the counts are left as they are.
            return;
        }

        if (isSelected)
        {
            // 添加到选中列表
            bool added = PhoneSelectedList.TryAdd(monitorItem.PhoneVM.Phone.id, monitorItem);

            // 如果处于单选模式，则取消所有其他选中的项
            if (added && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // With Ctrl held, a newly added item clears Selected on every other item in the
                // list. A TryAdd that fails because the id is already present does not trigger
                // this. Copying Values first makes the loop walk a fixed snapshot even if the
                // dictionary changes while items are deselected.
                PhoneSelectedList.Values.ToList().ForEach(item =>
                {
                    if (item != monitorItem)
                    {
                        item.Selected = false;
                    }
                });
            }
        }
        else
        {
            // 移除选中列表
            PhoneSelectedList.TryRemove(monitorItem.PhoneVM.Phone.id, out _);
        }

        // 在UI线程更新属性值（已经在UI线程执行，不需要BeginInvoke）
        SelectedItemCount = PhoneSelectedList.Count;

        // 如果是全部选中或全部取消状态，则不处理
        if (AllItemSelectedChange)
        {
            // When AllItemSelectedChange is set, the count is still updated but AllItemSelected is
            // left alone. Otherwise the full count is PhoneItemList.Count - 1 because of the add
            // tile: with 5 phones plus the add tile, 5 selected gives true, 0 gives false and 3
            // gives null.
            return;
        }

        // 最多只能全选N-1个，最后一个为新增加的
        AllItemSelected = PhoneSelectedList.Count switch
        {
            <= 0 => false,
            { } count when count != PhoneItemList.Count - 1 => null,
            _ => true
        };
    }

    /// <summary>
    /// 创建单个监控项VM
    /// </summary>
    /// <param name="phoneVM"></param>
    /// <returns></returns>
    private MachineMonitorItemViewModel CreateMonitorItemVM(PhoneItemViewModel phoneVM)
    {
        // Builds a tile whose callback repeats PhoneSelectedChanged's logic inline. It ignores the
        // item argument it receives and uses the captured monitorItem instead.
        MachineMonitorItemViewModel monitorItem = new(phoneVM);

        monitorItem.PhoneSelectedChanged = (isSelected, _) =>
        {
            // 如果处于同步操作修改状态，则不做任何处理
            if (SyncOperateSelected)
            {
                return;
            }

            if (isSelected)
            {
                // 添加到选中列表
                bool added = PhoneSelectedList.TryAdd(monitorItem.PhoneVM.Phone.id, monitorItem);

                // 如果处于单选模式，则取消所有其他选中的项
                if (added && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    PhoneSelectedList.Values.ToList().ForEach(item =>
                    {
                        if (item != monitorItem)
                        {
                            item.Selected = false;
                        }
                    });
                }
            }
            else
            {
                // 移除选中列表
                PhoneSelectedList.TryRemove(monitorItem.PhoneVM.Phone.id, out _);
            }

            // 在UI线程更新属性值（已经在UI线程执行，不需要BeginInvoke）
            SelectedItemCount = PhoneSelectedList.Count;

            // 如果是全部选中或全部取消状态，则不处理
            if (AllItemSelectedChange)
            {
                return;
            }

            // 最多只能全选N-1个，最后一个为新增加的
            AllItemSelected = PhoneSelectedList.Count switch
            {
                <= 0 => false,
                { } count when count != PhoneItemList.Count - 1 => null,
                _ => true
            };
        };

        return monitorItem;
    }

    /// <summary>
    ///     加载群控分组 按照groupId分类
    /// </summary>
    private async Task LoadPhoneGroupList()
    {
        // Both the group list and its lookup map are emptied first. groupItemMap is rebuilt from
        // PhoneGroupList at the end.
        PhoneGroupList.Clear();
        groupItemMap.Clear();

        var result = await VLogic.GetMultiWindowMonitorGroupList();
        // A null response yields an empty list and therefore no groups.
        List<PhoneGroupModel> groupList = result?.As<List<PhoneGroupModel>>("data") ?? [];
        string orderFilePath = Path.Combine(V.UserDataDir, "group_order.json");
        List<GroupOrderData> savedOrder = [];

        // Without the order file, the server order is kept. File content that deserializes to null
        // is treated as an empty order.
        if (File.Exists(orderFilePath))
        {
            string orderContent = await File.ReadAllTextAsync(orderFilePath);
            savedOrder = orderContent.Json<List<GroupOrderData>>() ?? [];
        }

        groupList = ApplySavedOrder(groupList, savedOrder);

        foreach (PhoneGroupModel item in groupList)
        {
            MultiWinMonitorGroupViewModel vm = new()
            {
                GroupId = item.id,
                GroupName = item.groupName
            };

            PhoneGroupList.Add(vm);
            vm.UserCards.Clear();
            // Membership comes from RawVMList, so the phones must be loaded first. If RawVMList is
            // empty, every group gets a count of 0.
            vm.UserCards.AddRange((from x in RawVMList where x.Phone.groupId == item.id select x).ToList());
            vm.Count = vm.UserCards.Count;
        }

        // ToDictionary throws if the server returns the same group id twice.
        groupItemMap = PhoneGroupList.ToDictionary(x => x.GroupId);
    }

    /// <summary>
    /// 应用保存的排序
    /// </summary>
    /// <returns></returns>
    private List<PhoneGroupModel> ApplySavedOrder(List<PhoneGroupModel> allGroups, List<GroupOrderData> savedOrder)
    {
        // 如果没有保存的排序，直接返回服务器列表
        if (savedOrder.Count == 0)
        {
            return allGroups;
        }

        // Saved entries are walked by ascending Order. Each entry that matches a server group
        // places that group and copies Order into DisplayOrder, while unmatched ids are collected
        // as deleted.
        List<PhoneGroupModel> orderedGroups = [];

        var processedIds = new HashSet<int>(); // 记录已处理的分组ID

        List<int> deletedGroupIds = [];

        // 按保存的顺序添加分组
        foreach (GroupOrderData orderData in savedOrder.OrderBy(o => o.Order))
        {
            PhoneGroupModel group = allGroups.FirstOrDefault(g => g.id == orderData.GroupId);

            if (group != null)
            {
                group.DisplayOrder = orderData.Order; // 设置显示顺序
                orderedGroups.Add(group);
                processedIds.Add(group.id);
            }
            else
            {
                deletedGroupIds.Add(orderData.GroupId);
            }
        }

        // 处理新增分组（服务器有但保存的排序中没有的）
        var newGroups = allGroups.Where(g => !processedIds.Contains(g.id)).ToList();

        foreach (var newGroup in newGroups)
        {
            // Groups absent from the saved order are appended in server order, with DisplayOrder
            // set to the list length at that moment. For example, after two saved groups with
            // Orders 0 and 5, the first new group gets 2 and the next gets 3.
            newGroup.DisplayOrder = orderedGroups.Count;
            orderedGroups.Add(newGroup);
        }

        // 自动清理已删除的分组
        if (deletedGroupIds.Count > 0)
        {
            // CleanupDeletedGroups is async void and is not awaited, so the file rewrite continues
            // after this method has returned its list.
            CleanupDeletedGroups(deletedGroupIds, savedOrder);
        }

        return orderedGroups;
    }

    /// <summary>
    /// 清理已删除的分组数据
    /// </summary>
    /// <param name="deletedGroupIds"></param>
    /// <param name="savedOrder"></param>
    private async void CleanupDeletedGroups(List<int> deletedGroupIds, List<GroupOrderData> savedOrder)
    {
        // Rewrites the order file without the entries whose group no longer exists on the server.
        // Any failure, including a file write error, is only logged.
        try
        {
            // 过滤掉已删除的分组
            var cleanedOrder = savedOrder.Where(x => !deletedGroupIds.Contains(x.GroupId)).ToList();

            // 如果数据有变化，保存清理后的结果
            if (cleanedOrder.Count != savedOrder.Count)
            {
                string orderFilePath = Path.Combine(V.UserDataDir, "group_order.json");
                string cleanedContent = cleanedOrder.Json();

                await File.WriteAllTextAsync(orderFilePath, cleanedContent);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "❌ 清理排序数据失败");
        }
    }

    /// <summary>
    /// Matches phones whose lower-cased diskName, or whose resourceId text, contains any one of the
    /// terms. Terms are not lower-cased here, so a term with capital letters cannot match through
    /// the name.
    /// </summary>
    private List<PhoneItemViewModel> SearchPhone(string[] search)
    {
        IEnumerable<PhoneItemViewModel> models = RawVMList.Where
        (
            x => search.Any(y =>
                    x.Phone.diskName.ToLower().Contains(y) ||
                    x.Phone.resourceId.ToString().Contains(y)
            )
        );

        // Sorting here uses default comparers rather than V.NaturalSortComparer. NameAsc falls to
        // the default branch, which keeps the RawVMList order of the matches.
        return phoneItemOrder switch
        {
            PhoneItemOrder.NameDesc => models.OrderByDescending(x => x.Phone.diskName).ToList(),
            PhoneItemOrder.TimeAsc => models.OrderBy(x => x.Phone.validTime).ToList(),
            PhoneItemOrder.TimeDesc => models.OrderByDescending(x => x.Phone.validTime).ToList(),
            PhoneItemOrder.CreateTimeAsc => models.OrderBy(x => x.Phone.ctime).ToList(),
            PhoneItemOrder.CreateTimeDesc => models.OrderByDescending(x => x.Phone.ctime).ToList(),
            _ => models.ToList()
        };
    }

    /// <summary>
    ///     定时刷新群控分组列表
    /// </summary>
    private async Task ReGetPhoneGroupList()
    {
        // Refreshes the group list in place, so existing group view models and their UserCards and
        // Count are kept.
        var result = await VLogic.GetMultiWindowMonitorGroupList();
        List<PhoneGroupModel> groupList = result?.As<List<PhoneGroupModel>>("data") ?? [];

        var ids = new HashSet<int>(groupList.Select(x => x.id));

        // Groups missing from the server are removed, but only when they are present in
        // groupItemMap. The ToList copy lets PhoneGroupList be modified inside the loop.
        foreach (MultiWinMonitorGroupViewModel rmv in PhoneGroupList.Where(x => !ids.Contains(x.GroupId)).ToList())
        {
            if (groupItemMap.TryGetValue(rmv.GroupId, out MultiWinMonitorGroupViewModel vm))
            {
                groupItemMap.Remove(rmv.GroupId);
                PhoneGroupList.Remove(vm);
            }
        }

        // Known groups only have their name updated. Unknown groups are appended at the end,
        // without any saved-order placement and without filling UserCards or Count here.
        foreach (PhoneGroupModel item in groupList)
        {
            if (groupItemMap.TryGetValue(item.id, out MultiWinMonitorGroupViewModel vm))
            {
                vm.GroupId = item.id;
                vm.GroupName = item.groupName;
            }
            else
            {
                vm = new MultiWinMonitorGroupViewModel
                {
                    GroupId = item.id,
                    GroupName = item.groupName
                };
                groupItemMap.Add(item.id, vm);
                PhoneGroupList.Add(vm);
            }
        }
    }
}
