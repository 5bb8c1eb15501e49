using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GongSolutions.Wpf.DragDrop;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Shapes;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Enums;
using ZalveLix.Models;
namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class MultiWinMonitorViewModel : ViewModelBase
    {
        private VScreenDirection screenDirection;
        private ImmutableDictionary<long, MachineMonitorItemViewModel> phoneItemMap;
        private Dictionary<int, MultiWinMonitorGroupViewModel> groupItemMap;
        public MachineMonitorItemViewModel MainMonitorSyncVM;
        public VMediaChannelViewModel MainMediaSyncVM;

        [ObservableProperty]
        private ConcurrentDictionary<long, MachineMonitorItemViewModel> phoneSelectedList;
        [ObservableProperty]
        private int phoneCount;
        [ObservableProperty]
        private int expiringCount;
        [ObservableProperty]
        private int maintainCount;
        [ObservableProperty]
        private int faultCount;
        [ObservableProperty]
        private string itemViewSizeMode;
        [ObservableProperty]
        private bool batchModeChecked;
        [ObservableProperty]
        private bool? allItemSelected;
        [ObservableProperty]
        private bool allItemSelectedChange;
        [ObservableProperty]
        private bool syncOperateAllEnabled;
        [ObservableProperty]
        private bool viewSizePopup;

        private string currentMode;
        private bool isRefresh;
        private bool isShift;
        private (double, double, int, double, double, double, string) lastSizeConfig = (0, 0, 0, 0, 0, 0, "200"); //记住上次视图大小配置
        private (bool, bool) lastSelectionConfig = (false, false); //记住上次视图的批量模式配置
        private PhoneItemOrder phoneItemOrder = PhoneItemOrder.NameAsc;
        private ObservableCollection<MachineMonitorItemViewModel> cachedAllPhoneItemList;
        [ObservableProperty]
        private double virItemHeight;
        [ObservableProperty]
        private ObservableCollection<PhoneItemViewModel> phoneList;
        [ObservableProperty]
        private ObservableCollection<MultiWinMonitorGroupViewModel> phoneGroupList;
        [ObservableProperty]
        private ObservableCollection<MachineMonitorItemViewModel> phoneItemList;
        [ObservableProperty]
        private ObservableCollection<PhoneItemViewModel> searchPhoneList;
        public static MultiWinMonitorViewModel Self { get; private set; }
        private static string MultiControlSessionFile => System.IO.Path.Combine(V.UserDataDir, "multi_control_session.txt");

        public bool SyncOperateSelected { get; private set; } = false;
        private List<MachineMonitorItemViewModel> AllPhoneItemVMList { get; set; }
        public DropHandler PhoneListItemDropHandler { get; }

        public List<PhoneItemViewModel> RawVMList { get; private set; }
        private List<int> groupIds = [];
        private readonly MachineMonitorItemViewModel NewAddedItemVM = new();
        private List<CloudPhoneModel> MovePhoneList { get; set; } = [];
        private List<PhoneItemViewModel> SearchPhoneItemList { get; set; } = [];
        private MultiControlModel multiControlModel;
        private Rectangle selectionBox;
        private Point selectionBoxStartPoint;
        private ConcurrentDictionary<string, ConnectionState> newConnectionStates;
        public bool ItemListSelected => PhoneSelectedList.Count > 0;
        /// <summary>
        /// Self always points at the most recently constructed instance. The static
        /// GroupControlSendListOrderText reaches this instance's selection and connections through
        /// it, and so does the master check in LoopSendPaasCommandAsync.
        /// </summary>
        public MultiWinMonitorViewModel()
        {
            Self = this;
            PhoneSelectedList = new();
            RawVMList = [];
            groupItemMap = [];
            SyncOperateAllEnabled = true;
            BtnSyncOpText = "同步操作";
            ItemViewSizeMode = V.UserSettings.ItemViewSizeMode;
            screenDirection = (VScreenDirection)V.UserSettings.MultiWinScreenDirection;

            BatchModeChecked = true;
            IsMultipleSearch = true;
            PhoneCount = 0;
            ExpiringCount = 0;
            MaintainCount = 0;
            FaultCount = 0;
            PhoneListItemDropHandler = new DropHandler { OnDropChanged = SaveGroupOrder };
            PhoneGroupList = [];
            PhoneList = [];
            SearchPhoneList = [];
            SearchPhoneItemList = [];
            AllPhoneItemVMList = [];
            SelectedItemCount = 0;
        }
        /// <summary>
        /// A null result or a missing diskInfo gives an empty list and sets PhoneCount to 0. On an
        /// exception the method returns an empty list but leaves PhoneCount at its previous value.
        /// </summary>
        private async ValueTask<List<CloudPhoneModel>> GetRawPhoneData()
        {
            try
            {
                ApiResult<DataEx<CloudPhoneModel>> result = await VLogic.GetCloudPhoneListAll();
                List<CloudPhoneModel> data = result == null ? [] : (result.As()?.diskInfo ?? []);
                PhoneCount = data.Count;
                return data;
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(GetRawPhoneData));
                return [];
            }
        }
        /// <summary>
        /// 全局排序 - 一次性计算所有排序值
        /// </summary>
        private void OrderPhone(List<CloudPhoneModel> list)
        {
            if (list == null || list.Count == 0)
                return;
            int count = list.Count;
            if (count < 50)
            {
                ProcessSortingsSimple(list);
            }
            else if (count < 500)
            {
                ProcessSortingsOptimized(list);
            }
            else
            {
                ProcessSortingsParallel(list);
            }
        }
        /// <summary>
        /// 简单排序 - 少量数据使用同步分别排序
        /// </summary>
        private static void ProcessSortingsSimple(List<CloudPhoneModel> items)
        {
            // 按名称排序
            CloudPhoneModel[] ascByName = [.. items.OrderBy(x => x.diskName, VNaturalSortComparer.Instance)];
            // OrderByDescending is stable, so items with equal names keep their input order here.
            // SetDualOrder mirrors the ascending ranks instead, so the simple path and the other
            // paths rank tied items differently in descending order.
            CloudPhoneModel[] descByName = [.. items.OrderByDescending(x => x.diskName, VNaturalSortComparer.Instance)];
            SetSimpleOrder(ascByName, (p, o) => p.DiskNameOrderAsc = o);
            SetSimpleOrder(descByName, (p, o) => p.DiskNameOrderDesc = o);
            // 按有效时间排序
            CloudPhoneModel[] ascByTime = [.. items.OrderBy(x => x.validTime)];
            CloudPhoneModel[] descByTime = [.. items.OrderByDescending(x => x.validTime)];
            SetSimpleOrder(ascByTime, (p, o) => p.ValidTimeOrderAsc = o);
            SetSimpleOrder(descByTime, (p, o) => p.ValidTimeOrderDesc = o);
            // 按创建时间排序
            CloudPhoneModel[] ascByCreate = [.. items.OrderBy(x => x.ctime)];
            CloudPhoneModel[] descByCreate = [.. items.OrderByDescending(x => x.ctime)];
            SetSimpleOrder(ascByCreate, (p, o) => p.CreateTimeOrderAsc = o);
            SetSimpleOrder(descByCreate, (p, o) => p.CreateTimeOrderDesc = o);
        }
        /// <summary>
        /// 优化排序 - 中等数据量使用双向映射减少排序次数
        /// </summary>
        private static void ProcessSortingsOptimized(List<CloudPhoneModel> items)
        {
            SetDualOrder([.. items.OrderBy(x => x.diskName, VNaturalSortComparer.Instance)],
                (phone, asc, desc) => { phone.DiskNameOrderAsc = asc; phone.DiskNameOrderDesc = desc; });
            SetDualOrder([.. items.OrderBy(x => x.validTime)],
                (phone, asc, desc) => { phone.ValidTimeOrderAsc = asc; phone.ValidTimeOrderDesc = desc; });
            SetDualOrder([.. items.OrderBy(x => x.ctime)],
                (phone, asc, desc) => { phone.CreateTimeOrderAsc = asc; phone.CreateTimeOrderDesc = desc; });
        }
        /// <summary>
        /// 并行排序 - 大量数据使用多线程并行执行
        /// </summary>
        private static void ProcessSortingsParallel(List<CloudPhoneModel> items)
        {
            // Each delegate writes its own pair of rank fields. The three tasks share the items
            // but never write the same field.
            Parallel.Invoke(
                () => SetDualOrder([.. items.OrderBy(x => x.diskName, VNaturalSortComparer.Instance)],
                    (phone, asc, desc) => { phone.DiskNameOrderAsc = asc; phone.DiskNameOrderDesc = desc; }),
                () => SetDualOrder([.. items.OrderBy(x => x.validTime)],
                    (phone, asc, desc) => { phone.ValidTimeOrderAsc = asc; phone.ValidTimeOrderDesc = desc; }),
                () => SetDualOrder([.. items.OrderBy(x => x.ctime)],
                    (phone, asc, desc) => { phone.CreateTimeOrderAsc = asc; phone.CreateTimeOrderDesc = desc; })
            );
        }
        /// <summary>
        /// 设置排序 - 单向排序(正序)
        /// </summary>
        private static void SetSimpleOrder(CloudPhoneModel[] sortedItems, Action<CloudPhoneModel, int> setOrder)
        {
            // Ranks are 0-based positions in the sorted array.
            for (int i = 0; i < sortedItems.Length; i++)
            {
                setOrder(sortedItems[i], i);
            }
        }
        /// <summary>
        /// 设置排序 - 双向排序(正序+倒序)
        /// </summary>
        private static void SetDualOrder(CloudPhoneModel[] sortedItems, Action<CloudPhoneModel, int, int> setOrders)
        {
            // The descending rank is the mirror of the ascending one, so each key needs only one
            // sort. With 4 items, index 0 gets asc 0 and desc 3, and index 3 gets asc 3 and desc
            // 0.
            int count = sortedItems.Length;
            for (int i = 0; i < count; i++)
            {
                CloudPhoneModel phone = sortedItems[i];
                setOrders(phone, i, count - 1 - i);
            }
        }
        /// <summary>
        /// 选中项排序
        /// 按当前排序方式对选中项排序
        /// </summary>
        public List<MachineMonitorItemViewModel> OrderPhoneSelectedList()
        {
            // The sort keys are the ranks precomputed by OrderPhone, so sorting ascending on a
            // Desc rank yields descending order. NameAsc and any unlisted value fall back to
            // ascending name rank.
            return phoneItemOrder switch
            {
                PhoneItemOrder.NameDesc => [.. PhoneSelectedList.Values.OrderBy(x => x.PhoneVM.Phone.DiskNameOrderDesc)],
                PhoneItemOrder.TimeAsc => [.. PhoneSelectedList.Values.OrderBy(x => x.PhoneVM.Phone.ValidTimeOrderAsc)],
                PhoneItemOrder.TimeDesc => [.. PhoneSelectedList.Values.OrderBy(x => x.PhoneVM.Phone.ValidTimeOrderDesc)],
                PhoneItemOrder.CreateTimeAsc => [.. PhoneSelectedList.Values.OrderBy(x => x.PhoneVM.Phone.CreateTimeOrderAsc)],
                PhoneItemOrder.CreateTimeDesc => [.. PhoneSelectedList.Values.OrderBy(x => x.PhoneVM.Phone.CreateTimeOrderDesc)],
                _ => [.. PhoneSelectedList.Values.OrderBy(x => x.PhoneVM.Phone.DiskNameOrderAsc)],
            };
        }
        /// <summary>
        /// 列表排序
        /// 按当前排序方式对列表排序
        /// </summary>
        public List<PhoneItemViewModel> OrderPhoneList()
        {
            return phoneItemOrder switch
            {
                PhoneItemOrder.NameDesc => [.. RawVMList.OrderBy(x => x.Phone.DiskNameOrderDesc)],
                PhoneItemOrder.TimeAsc => [.. RawVMList.OrderBy(x => x.Phone.ValidTimeOrderAsc)],
                PhoneItemOrder.TimeDesc => [.. RawVMList.OrderBy(x => x.Phone.ValidTimeOrderDesc)],
                PhoneItemOrder.CreateTimeAsc => [.. RawVMList.OrderBy(x => x.Phone.CreateTimeOrderAsc)],
                PhoneItemOrder.CreateTimeDesc => [.. RawVMList.OrderBy(x => x.Phone.CreateTimeOrderDesc)],
                _ => [.. RawVMList.OrderBy(x => x.Phone.DiskNameOrderAsc)],
            };
        }
        /// <summary>
        /// 重新排序
        /// </summary>
        public void ReorderGroups(MultiWinMonitorGroupViewModel sourceItem, MultiWinMonitorGroupViewModel targetItem)
        {
            // This is a no-op for null items, the same item, or items not in PhoneGroupList.
            if (sourceItem == null || targetItem == null || sourceItem == targetItem)
                return;
            int sourceIndex = PhoneGroupList.IndexOf(sourceItem);
            int targetIndex = PhoneGroupList.IndexOf(targetItem);
            if (sourceIndex < 0 || targetIndex < 0)
                return;
            PhoneGroupList.RemoveAt(sourceIndex);
            // The target index is read again because removing an earlier item shifts the target
            // down by one. With source 1 and target 3, the target moves to 2 and the source is
            // inserted at 3, just after it. With source 3 and target 1, the source is inserted at
            // 1, just before it. Dragging down lands after the target and dragging up lands before
            // it.
            targetIndex = PhoneGroupList.IndexOf(targetItem);
            if (sourceIndex <= targetIndex)
            {
                PhoneGroupList.Insert(targetIndex + 1, sourceItem);
            }
            else
            {
                PhoneGroupList.Insert(targetIndex, sourceItem);
            }
        }
    }
}
