/*
 * Backs one tile of a cloud-phone monitoring grid. It tracks the tile's size, selection,
 * maintenance and business status and mount state for a single phone, and keeps a small live
 * preview image current. Loaded and Unloaded drive the lifecycle: Loaded throttles simultaneous
 * starts, InitializeAsync mounts through StartMountAsync (a cached row or GetRbd2 with retries)
 * under a semaphore shared by every item, and StartPreviewImage then runs either a PaaS preview
 * loop or HTTP polling through HttpImage. MountState (0 mounted, 1 not mounted, 2 mounting) gates
 * mounting, preview start and the websocket business commands. A generation counter lets
 * StopPreviewImage and the 401 re-authentication path retire preview loops that are still
 * sleeping.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using Serilog;
using SkiaSharp;
using System.Buffers;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WatsonWebsocket;
using ZalveLix.Foundation.External;
using ZalveLix.Common;
using ZalveLix.Foundation;

using ZalveLix.Business;

using ZalveLix.Foundation;

using ZalveLix.Foundation.Enums;

using ZalveLix.Common;

using ZalveLix.Models;

using ZalveLix.ViewModels;

using ZalveLix.Views;

using ZalveLix.Views.CloudPhone;

using ZalveLix.WindowViews;

using VMessageDialogViewModel = ZalveLix.ViewModels.VMessageDialogViewModel;
using Int32Rect = System.Windows.Int32Rect;
using MessageBox = System.Windows.MessageBox;
using ZalveLix.Foundation.Enums;

using ZalveLix.Models;

namespace ZalveLix.ViewModels.CloudPhone;

/// <summary>
/// 云手机项视图模型
/// </summary>
public partial class MachineMonitorItemViewModel : ViewModelBase
{
    /// <summary>
    /// Expected values are "100%", "80%", "60%", "40%" and "20%"; StartPreviewImage and
    /// GetPreviewImageArgs map them to preview size and quality, and any other value falls back to
    /// the "100%" settings.
    /// </summary>
    public string ViewSizeMode { get; set; }

    /// <summary>
    /// Canvas的宽
    /// </summary>
    public double Width { get; set; }

    /// <summary>
    /// Canvas的高
    /// </summary>
    public double Height { get; set; }

    /// <summary>
    /// 是否显示主控/非主控默认不显示
    /// </summary>
    public bool IsMasterAndNoMasterShow { get; set; }


    /// <summary>
    /// 统一配置缩放相关属性
    /// </summary>
    public void ConfigureSizeBatch(double width, double height, int fontSize, double bHeight,
        double bSize, double diskNameWidth, string viewSizeMode)
    {
        // Width, Height and ViewSizeMode are plain auto-properties and raise no change
        // notification, while the last four go through generated observable setters. Nothing here
        // recomputes orientation; SizeChanged reads Width and Height when it runs.
        Width = width;
        Height = height;
        ViewSizeMode = viewSizeMode;
        FontSize = fontSize;
        BHeight = bHeight;
        BSize = bSize;
        DiskNameWidth = diskNameWidth;
    }

    /// <summary>
    /// 统一配置选择状态（避免 4+ 次通知）
    /// </summary>
    public void ConfigureSelectionBatch(bool isSelectedMode, bool enabled, bool selected)
    {
        // 批量更新，只在值实际变化时通知
        if (this.isSelectedMode != isSelectedMode)
        {
            // Writes the backing fields directly, so the generated setter and
            // OnIsSelectedModeChanged do not run and no PropertyChanged is raised; the checkbox
            // visibility is mirrored by hand instead. Unlike OnIsSelectedModeChanged, leaving
            // selection mode here does not clear selected.
            this.isSelectedMode = isSelectedMode;
            checkedBoxVisibility = isSelectedMode ? Visibility.Visible : Visibility.Hidden;
        }
        if (this.selected != selected)
        {
            // The generated OnSelectedChanged is bypassed as well, so the callback is fired
            // explicitly, once per actual change of value.
            this.selected = selected;
            PhoneSelectedChanged?.Invoke(selected, this);
        }
    }

    /// <summary>
    /// 是否显示同步控制
    /// </summary>
    public bool IsSynchronize { get; set; }

    /// <summary>
    /// 是否显示新增 Hidden为云手机模式
    /// </summary>
    public Visibility IsNotNewAdded { get; set; }

    /// <summary>
    /// Set true in Loaded and false in Unloaded. Several async paths check it again after an await
    /// and abandon the work when the tile has left the view in the meantime.
    /// </summary>
    public bool IsLoaded { get; private set; }

    /// <summary>
    /// 挂载技术人员方法的锁
    /// </summary>
    public static readonly SemaphoreSlim Semaphore = new SemaphoreSlim(5);

    /// <summary>
    /// 新机创建中
    /// </summary>
    public Visibility IsNewAdded { get; set; } = Visibility.Collapsed;

    /// <summary>
    /// Reads through PhoneVM, so it throws NullReferenceException while PhoneVM is null.
    /// </summary>
    public long Id => PhoneVM.Phone.id;

    /// <summary>
    /// 双击回调(双击后是否立即远程控制镜像)
    /// </summary>
    public Func<long, bool> OnDoubleClick;

    /// <summary>
    /// 选中状态值改变的一个事件
    /// </summary>
    public Action<bool, MachineMonitorItemViewModel> PhoneSelectedChanged;

    private Int32Rect dirtyRect;

    [ObservableProperty] public WriteableBitmap writeable;

    /// <summary>
    /// Pixels of the latest decoded PaaS frame. They are set on the UI dispatcher together with
    /// ImageWidth, ImageHeight and ImageOrientation, just before ImageRender.
    /// </summary>
    public ArraySegment<byte> ImageBytes { get; set; }
    public int ImageWidth { get; set; }
    public int ImageHeight { get; set; }
    /// <summary>
    /// Full HTTP preview URL with scale and quality appended; built in GetPreviewImageArgs and
    /// cleared by Refresh.
    /// </summary>
    public string ImageUrl { get; set; }

    //挂载状态
    public bool IsConnected { get; set; }

    public bool IsRendering { get; set; }

    /// <summary>
    /// 挂载状态 0已挂载1未挂载2挂载中
    /// </summary>
    public int MountState { get; set; } = 1;

    /// <summary>
    /// 图片方向 0 横 1 竖 -1默认
    /// </summary>
    public int ImageOrientation { get; set; } = -1;

    public int ImagePreOrientation { get; set; } = -1;

    public bool IsGetScreenPicMs { get; set; }

    /// <summary>
    /// 云手机视频通道
    /// </summary>
    public PaaSMediaStream MediaStreamClient { get; set; }

    /// <summary>
    /// 双击检测计时器
    /// </summary>
    private DateTime _lastClickTime = DateTime.MinValue;

    private const int DoubleClickThresholdMs = 300; // 双击的时间阈值

    //字体大小
    [ObservableProperty] private int fontSize;
    //整个Canvas的大小
    [ObservableProperty] private double bHeight = 30;
    //整个button的大小
    [ObservableProperty] private double bSize = 40;
    //diskName的宽度
    [ObservableProperty] private double diskNameWidth = 80;
    //图片旋转角度
    [ObservableProperty] private double angle;
    //修复画面倒置角度
    [ObservableProperty] private double previewAngle;
    //第一次渲染画面
    [ObservableProperty] private bool isRenderView;
    //是否启用设备
    [ObservableProperty] private bool isEnabled = true;
    //是否选中设备
    [ObservableProperty] private bool selected;
    //是否为选中模式
    [ObservableProperty] private bool isSelectedMode;
    //选中按钮的显示模式
    [ObservableProperty] private Visibility checkedBoxVisibility = Visibility.Hidden;
    //到期状态展示
    [ObservableProperty] private string expectedTime;
    //维护状态展示
    [ObservableProperty] private string endTime;
    //设备状态展示
    [ObservableProperty] private string deviceState;
    //设备状态展示1
    [ObservableProperty] private Visibility deviceState1Visibility = Visibility.Collapsed;
    //设备状态展示2
    [ObservableProperty] private Visibility deviceState2Visibility = Visibility.Collapsed;
    //云手机切换    
    [ObservableProperty] private Visibility switchDeviceVisibility = Visibility.Collapsed;
    //切换按钮字体大小
    [ObservableProperty] private double switchDeviceFontSize = 16;
    //item显示隐藏
    [ObservableProperty] private Visibility itemVisibility;
    //非主控文字 横屏
    [ObservableProperty] private Visibility isNoMasterH = Visibility.Collapsed;
    //主控文字 横屏
    [ObservableProperty] private Visibility isMasterH = Visibility.Collapsed;
    //非主控文字 竖屏
    [ObservableProperty] private Visibility isNoMasterV = Visibility.Collapsed;
    //主控文字 竖屏
    [ObservableProperty] private Visibility isMasterV = Visibility.Collapsed;
    //换机换宽按钮
    [ObservableProperty] private Orientation businessStatus12Orientation = Orientation.Vertical;
    //换机换宽按钮
    [ObservableProperty] private Thickness businessStatus12Margin = new(0, 8, 0, 0);
    //换机换宽按钮
    [ObservableProperty] private Visibility businessStatus12Button = Visibility.Collapsed;
    //换机换宽按钮
    [ObservableProperty] private Visibility businessStatus11Button = Visibility.Collapsed;
    //云手机模型
    [ObservableProperty]
    private PhoneItemViewModel phoneVM;

    public MachineMonitorItemViewModel(PhoneItemViewModel phoneVM)
    {
        // Card type 1 is judged by residueTime and every other type by validTime; zero or less
        // counts as expired. For example, type 1 with residueTime 0 gives overdue = true, and
        // StartMountAsync then refuses to mount.
        phoneVM.Phone.overdue = phoneVM.Phone.userCardType == 1 ? phoneVM.Phone.residueTime <= 0 : phoneVM.Phone.validTime <= 0;
        if (phoneVM.Phone.overdue)
        {
            phoneVM.IsWaiting = phoneVM.Phone.overdue;
            phoneVM.WaitText = "设备已过期";
        }

        // Initial visibility of the two status buttons. IsMaintenance recomputes them later, and
        // MaintenanceScreenDirection hides both while the device is under maintenance or faulty.
        BusinessStatus11Button = phoneVM.Phone.businessStatus == 11 ? Visibility.Visible : Visibility.Collapsed;
        BusinessStatus12Button = phoneVM.Phone.businessStatus == 12 ? Visibility.Visible : Visibility.Collapsed;
        PhoneVM = phoneVM;
    }

    /// <summary>
    /// Generated hook; it runs only when the Selected setter actually changes the value.
    /// </summary>
    partial void OnSelectedChanged(bool value)
    {
        PhoneSelectedChanged?.Invoke(value, this);
    }

    /// <summary>
    /// Entering selection mode only shows the checkbox. Leaving it hides the checkbox and sets
    /// Selected to false, which fires PhoneSelectedChanged through OnSelectedChanged if the item
    /// was selected.
    /// </summary>
    partial void OnIsSelectedModeChanged(bool value)
    {
        if (value)
        {
            CheckedBoxVisibility = Visibility.Visible;
            return;
        }

        CheckedBoxVisibility = Visibility.Hidden;
        Selected = value;
    }

    /// <summary>
    /// State for throttling Loaded. _loadingCount is a static count of Loaded calls in flight,
    /// changed only through Interlocked; the Random instance is shared by all items.
    /// </summary>
    private static readonly Random _loadDelayRandom = new Random();
    private static int _loadingCount = 0;
    private const int MaxConcurrentLoading = 3;
    private const int LoadDelayMinMs = 30;
    private const int LoadDelayMaxMs = 300;

    /// <summary>
    /// IsLoaded is set before the throttle delay so that an Unloaded arriving during the delay can
    /// cancel the start. InitializeAsync catches its own exceptions, so nothing escapes this async
    /// void.
    /// </summary>
    public async void Loaded()
    {
        IsLoaded = true;
        int count = Interlocked.Increment(ref _loadingCount);
        try
        {
            if (count > MaxConcurrentLoading)
            {
                // The delay grows with the number of loads in flight. count 4 gives 30 + 1*20 = 50
                // ms, count 7 gives 60 + 4*20 = 140 ms, and count 16 gives 320, capped at 300. A
                // random 0-29 ms is added to each.
                int baseDelay = count <= 6 ? LoadDelayMinMs : 60;
                await Task.Delay(Math.Min(baseDelay + (count - MaxConcurrentLoading) * 20, 300) + _loadDelayRandom.Next(0, LoadDelayMinMs));
                // A tile scrolled out of view during the delay skips initialization entirely.
                if (!IsLoaded)
                    return;
            }
            await InitializeAsync(false);
            // StartPreviewImage 已移入 InitializeAsync 内挂载成功时调用，确保 WS 就绪
        }
        finally
        {
            // Runs however the attempt ends, so the counter cannot drift upward and keep slowing
            // later loads.
            Interlocked.Decrement(ref _loadingCount);
        }
    }

    public void Unloaded()
    {
        // Placeholder tiles for devices being created return early from InitializeAsync, so there
        // is no preview to stop.
        if (IsNewAdded == Visibility.Visible)
        {
            IsLoaded = false;
            return;
        }
        // Must come before IsLoaded is cleared, because StopPreviewImage returns at once when
        // IsLoaded is false.
        StopPreviewImage();
        IsLoaded = false;
    }

    private async Task InitializeAsync(bool isForceRefresh = false)
    {
        try
        {
            if (IsNewAdded == Visibility.Visible || !IsLoaded)
                return;

            // Refreshes the maintenance and fault text before any mount attempt, whatever the
            // mount outcome.
            IsMaintenance();

            // Shortcut for a tile already mounted with a built HTTP URL: it restarts the preview
            // without remounting. previewImageUrl is only built on the non-PaaS path. A mounted
            // PaaS item instead falls through: StartMountAsync returns at once for state 0, the
            // wait returns true, and the preview starts below.
            if (MountState == 0 && IsLoaded && !string.IsNullOrWhiteSpace(previewImageUrl))
            {
                StartPreviewImage();
                return;
            }

            // If another caller is already mounting (state 2), StartMountAsync returns without
            // waiting; the poll below covers that case until the other attempt finishes.
            await StartMountAsync(isForceRefresh);
            if (!await WaitForMountStateChangeAsync(TimeSpan.FromSeconds(5)))
            {
                Log.Warning("等待挂载状态超时 - DeviceId: {0}", PhoneVM?.Phone.id);
                return;
            }

            // Only a successful mount starts the preview. State 1 leaves the tile idle until
            // Refresh or CheckStatus runs.
            if (MountState == 0 && IsLoaded)
                StartPreviewImage();
        }
        catch (Exception e)
        {
            Log.Error(e, "Loaded 初始化失败");
        }
    }

    /// <summary>
    /// Returns true as soon as the state is anything other than 2, including a failed mount (1), so
    /// callers must check MountState themselves. Poll delays double as 50, 100, 200, 400, then stay
    /// at 500 ms. With 5 s the cancellation token usually ends the last delay, which returns false.
    /// </summary>
    private async Task<bool> WaitForMountStateChangeAsync(TimeSpan timeout)
    {
        if (MountState != 2)
            return true;

        using var cts = new CancellationTokenSource(timeout);

        var token = cts.Token;
        int delay = 50;
        int maxDelay = 500; // 设置最大轮询延迟
        int elapsedTime = 0; // 跟踪已等待时间

        try
        {
            while (MountState == 2)
            {
                if (elapsedTime >= timeout.TotalMilliseconds)
                {
                    return false;
                }

                await Task.Delay(delay, token);
                elapsedTime += delay;
                delay = Math.Min(delay * 2, maxDelay); // 指数退避策略
            }

            return true; // 状态已改变
        }
        catch (OperationCanceledException)
        {
            return false;
        }
    }

    /// <summary>
    /// For resourceStatus 1 (maintenance) or 2 (fault), maintenanceEndTime must hold a date part
    /// and a time part separated by a space. The first part goes into ExpectedTime and the second
    /// into EndTime.
    /// </summary>
    public void IsMaintenance()
    {
        if (PhoneVM.Phone.resourceStatus == 1 || PhoneVM.Phone.resourceStatus == 2)
        {
            DeviceState = PhoneVM.Phone.resourceStatus == 1 ? "设备维护中" : "设备故障";
            PhoneVM.Phone.opStatus = PhoneVM.Phone.resourceStatus == 1 ? 3 : 4; // 1维护中3维护操作中
            var endTimeArr = PhoneVM.Phone.maintenanceEndTime.Split(' ');
            ExpectedTime = $"预计{endTimeArr[0]}";
            EndTime = $"{endTimeArr[1]}维护结束";
            // Badge visibility is not set here; SizeChanged reaches MaintenanceScreenDirection
            // through SetScreenDirection, which picks badge 1 or 2 by orientation.
            SizeChanged();
            return;
        }

        // Normal status: both maintenance badges are hidden and the status buttons are recomputed
        // from businessStatus.
        DeviceState1Visibility = Visibility.Collapsed;
        DeviceState2Visibility = Visibility.Collapsed;
        BusinessStatus11Button = PhoneVM.Phone.businessStatus == 11 ? Visibility.Visible : Visibility.Collapsed;
        BusinessStatus12Button = PhoneVM.Phone.businessStatus == 12 ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Acts only during maintenance or fault. It hides both status buttons, shows badge 1 for a
    /// horizontal layout and badge 2 for a vertical one; otherwise it changes nothing.
    /// </summary>
    private void MaintenanceScreenDirection(VScreenDirection direction)
    {
        //维护中或维护中操作角标&维护状态位置
        if (PhoneVM.Phone.resourceStatus == 1 || PhoneVM.Phone.resourceStatus == 2)
        {
            BusinessStatus11Button = Visibility.Collapsed;
            BusinessStatus12Button = Visibility.Collapsed;
            if (direction == VScreenDirection.Horizontal)
            {
                DeviceState1Visibility = Visibility.Visible;
                DeviceState2Visibility = Visibility.Collapsed;
                return;
            }

            DeviceState1Visibility = Visibility.Collapsed;
            DeviceState2Visibility = Visibility.Visible;
        }
    }

    #region Method

    /// <summary>
    /// The switch button appears only in synchronized mode, and never on the tile that is currently
    /// the main sync target.
    /// </summary>
    public void MouseEnter()
    {
        if (!IsSynchronize)
            return;

        if (MultiWinMonitorViewModel.Self?.MainMonitorSyncVM == this)
            return;

        SwitchDeviceVisibility = Visibility.Visible;
    }

    public void MouseLeave()
    {
        SwitchDeviceVisibility = Visibility.Collapsed;
    }

    /// <summary>
    /// In sync mode both paths make this tile the main sync target, the second only after
    /// OpenStreamWindow's status and expiry checks pass. Because IsSynchronize is true and
    /// forceNewWindow is false there, no new window is created. Handled stops the click from
    /// reaching parent handlers.
    /// </summary>
    public async void SwitchStreamWindowSync(MouseButtonEventArgs e)
    {
        if (IsNewAdded == Visibility.Visible)
        {
            V.MainWindow.VM.ToBuy();
            return;
        }

        if (!IsSynchronize)
            return;

        if (V.OpenedWindows.TryGetValue(PhoneVM.Phone.id, out var window))
        {
            MultiWinMonitorViewModel.Self?.SetMainSyncOp(this, true);
            e.Handled = true;
        }
        else
        {
            e.Handled = true;
            await OpenStreamWindow();
        }
    }

    /// <summary>
    /// Always goes through OpenStreamWindow and leaves e.Handled untouched.
    /// </summary>
    public async void ClickOpenStreamWindow(MouseButtonEventArgs e)
    {
        await OpenStreamWindow();
    }

    private ValueTask<bool> CloudPhoneMount()
    {
        return CloudPhoneMountCore(showToast: true, skipIfReady: false);
    }

    /// <summary>
    /// Silent variant that returns true at once when a media client exists or the item is already
    /// mounted.
    /// </summary>
    public ValueTask<bool> GetCloudPhoneMount()
    {
        return CloudPhoneMountCore(showToast: false, skipIfReady: true);
    }

    /// <summary>
    /// Makes a single GetRbd2 call, unlike IsMount2's three tries. It refreshes the WebRTC analysis
    /// and the PaaS client, marks the item mounted and stores the cache row. It neither takes the
    /// shared semaphore nor passes through state 2.
    /// </summary>
    private async ValueTask<bool> CloudPhoneMountCore(bool showToast, bool skipIfReady)
    {
        if (skipIfReady && (MediaStreamClient != null || MountState == 0))
            return true;

        var result = await VLogic.GetRbd2(PhoneVM.Phone.id);

        if (result == null)
        {
            if (showToast)
            {
                ReportCardLinkLog(DateTime.Now, 5, 2, $"http error");
                VToastBox.ShowWarning("[1011]" + $"网络异常，请稍后重试");
            }

            return false;
        }

        if (result.status != 0)
        {
            if (showToast)
            {
                ReportCardLinkLog(DateTime.Now, 4, 2, $"" + result.msg);
                VToastBox.ShowWarning("[5229]" + result.msg);
            }

            return false;
        }

        var rbdModel = result.As();

        if (rbdModel == null)
            return false;
        V.ObjectByCopy(PhoneVM.Phone, rbdModel);

        if (PhoneVM.Phone.isWebrtc)
            await GetWebRtcNetworkAnalysisAsync();

        if (PhoneVM.Phone.IsPaaS)
            await PaaSIfCreate();

        // Same row shape that IsMount2 reads back: the phone id, the Phone serialized to JSON, and
        // the local time in invariant "yyyy-MM-dd HH:mm:ss" form. IsMount2 trusts the row for up
        // to one hour.
        var model = new CloudPhoneMountModel2
        {
            id = PhoneVM.Phone.id,
            model = PhoneVM.Phone.Json(),
            update_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
        };

        // Marked mounted before the insert is awaited; an insert exception still propagates to the
        // caller.
        MountState = 0;
        await VSQLite.InsertAsync(model);
        return true;
    }

    /// <summary>
    /// Does nothing beyond marking the event handled when the main window's content is not a
    /// MultiWinMonitorView.
    /// </summary>
    public void OpenSingleDevicePopup(MouseButtonEventArgs e)
    {
        e.Handled = true;
        (V.MainWindow.VM.ContentView as MultiWinMonitorView)?.ViewModel?.OpenSingleDevicePopup(PhoneVM, e);
    }

    /// <summary>
    /// 打开云手机视频通道
    /// </summary>
    private async Task OpenStreamWindow(bool forceNewWindow = false)
    {
        // Shown at most once, since the flag is saved in user settings; it never blocks opening
        // when four or more windows are open.
        if (V.OpenedVM.Count >= 4 && !V.UserSettings.HasShownWindowOverloadWarning)
        {
            VMessageDialogViewModel.ShowDialogNoCancel(V.MainWindow, "资源警告",
                "当前打开的窗口过多，继续打开窗口可能会\n引起卡顿或程序崩溃", "确定");
            V.UserSettings.HasShownWindowOverloadWarning = true;
            V.UserSettings.Save();
        }

        // An already-open phone window is restored and activated on its own dispatcher, and all
        // later checks are skipped for it.
        if (V.OpenedWindows.TryGetValue(PhoneVM.Phone.id, out var existingWindow))
        {
            existingWindow.Dispatcher.Invoke(() =>
            {
                if (existingWindow.WindowState == WindowState.Minimized)
                    existingWindow.WindowState = WindowState.Normal;
                existingWindow.Activate();
                existingWindow.Show();
            });
            return;
        }

        // Any non-zero resourceStatus blocks opening: 1 shows the maintenance text and every other
        // value shows the fault text.
        if (PhoneVM.Phone.resourceStatus != 0)
        {
            VToastBox.ShowWarning(PhoneVM.Phone.resourceStatus == 1 ? "设备维护中" : "设备故障");
            return;
        }

        // businessStatus 8, 9 and 11 show a warning and stop, 12 stops silently, and all other
        // values continue.
        switch (PhoneVM.Phone.businessStatus)
        {
            case 8 or 9:
                VToastBox.ShowWarning(PhoneVM.Phone.businessStatus == 8 ? "设备重启中" : "设备恢复出厂中");
                return;
            case 11:
                VToastBox.ShowWarning("设备更换中");
                return;
            case 12:
                return;
        }

        // An unparsable time or MinValue skips this check. The comparison uses V.ServerTime, so an
        // expiry equal to server time already counts as expired.
        if (DateTime.TryParse(PhoneVM.Phone.exceptTime, out var expireTime) && expireTime != DateTime.MinValue)
        {
            if ((expireTime - V.ServerTime).TotalSeconds <= 0)
            {
                VToastBox.ShowWarning($"云手机[{PhoneVM.Phone.diskName}]已过期！");
                return;
            }
        }

        // Time-billed phones query their remaining time on every open; a result of zero or less
        // blocks opening.
        if (PhoneVM.Phone.IsTimePhone)
        {
            var residueTime =
                (await Http.GetAsync<ApiResult>($"{ApiUri.GetResidueTime}?userCardId={PhoneVM.Phone.id}", V.AuthorizationHeader))
                .As<int>("data");
            if (residueTime <= 0)
            {
                VToastBox.ShowWarning($"云手机[{PhoneVM.Phone.diskName}]没有可用时长！");
                return;
            }
        }

        // In sync mode this tile becomes the main sync target instead of opening a separate
        // window, unless forceNewWindow is set.
        if (IsSynchronize && !forceNewWindow)
        {
            MultiWinMonitorViewModel.Self?.SetMainSyncOp(this, true);
        }
        else
        {
            CreateStreamWindow(PhoneVM.Phone);
        }
    }

    /// <summary>
    /// 创建云手机流窗口
    /// </summary>
    public void CreateStreamWindow(CloudPhoneModel phone, bool IsBatchOpenWindow = false)
    {
        try
        {
            // The phone list comes from the monitor's ordering, or is empty when no monitor
            // instance exists.
            var streamVm = new VMediaChannelViewModel(phone)
            {
                PhoneList = MultiWinMonitorViewModel.Self?.OrderPhoneList().Select(x => x.Phone).ToList() ?? [],
                IsTileMode = IsBatchOpenWindow,
            };

            var streamWindow = new VMediaChannelView(streamVm);

            // 直接在主线程添加，避免 Dispatcher 操作导致的竞态条件
            if (!V.OpenedWindows.TryAdd(phone.id, streamWindow))
            {
                return;
            }

            // Not reset in the shown code.
            PhoneVM.IsOperating = true;

            // On close, SetMaster with no argument hides the master and non-master labels and
            // disables their recalculation; the tile preview is then restarted.
            streamVm.Closed = () =>
            {
                SetMaster();
                // 监听PaaS视频通道状态
                StartPreviewImage();
            };

            // Batch-opened windows skip this call; only single opens pass the window and phone id
            // to VMediaChannelViewModel.Set.
            if (!IsBatchOpenWindow)
                VMediaChannelViewModel.Set(streamWindow, streamVm.Phone.id);

            streamWindow.Show();
        }
        catch (Exception e)
        {
            Log.Error(e, "创建流窗口失败");
            V.OpenedWindows.TryRemove(phone.id, out _);
        }
    }

    /// <summary>
    /// Clearing MountState and both URLs keeps InitializeAsync from taking the already-mounted
    /// shortcut, so it has to mount again. isForceRefresh set to true also bypasses the SQLite
    /// cache in IsMount2.
    /// </summary>
    public async ValueTask Refresh(bool isForceRefresh = false)
    {
        try
        {
            if (IsNewAdded == Visibility.Visible)
                return;

            StopPreviewImage();

            IsRenderView = false;
            MountState = 1;
            previewImageUrl = null;
            ImageUrl = null;

            if (!IsLoaded)
                return;
            await InitializeAsync(isForceRefresh);
        }
        catch (Exception e)
        {
            Log.Error(e, "MachineMonitorItemViewModel.Refresh");
        }
        finally
        {
            // This can start the preview a second time after InitializeAsync did. For PaaS items
            // the isPreviewLoop gate turns the second start into a logged no-op.
            if (IsLoaded)
                StartPreviewImage();
        }
    }

    /// <summary>
    /// isJmp skips the IsLoaded checks, so background paths (websocket commands, re-authentication,
    /// CheckStatus) can mount a tile that is not on screen. The state is set to 2 before the
    /// semaphore wait, so a second caller for the same item returns instead of queueing.
    /// </summary>
    private async ValueTask StartMountAsync(bool isForceRefresh, bool isJmp = false)
    {
        var acquired = false;
        try
        {
            if (PhoneVM == null || PhoneVM.Phone.overdue)
                return;
            if (!isJmp && !IsLoaded)
                return;
            if (MountState != 1)
                return;
            MountState = 2;

            // Because of ConfigureAwait(false), everything after this await, including MountState
            // writes and PhoneVM.Refresh, may run on a thread-pool thread.
            await Semaphore.WaitAsync().ConfigureAwait(false); // 确保挂载任务是线程安全的
            acquired = true;
            // Checked again because the wait behind four or five other mounts can be long, and the
            // tile may have been unloaded meanwhile.
            if (!isJmp && !IsLoaded)
            {
                MountState = 1;
                return;
            }

            var isValid = await IsMount2(isForceRefresh).ConfigureAwait(false);
            MountState = isValid ? 0 : 1;

            if (MountState == 0)
                PhoneVM.Refresh(PhoneVM.Phone);
        }
        catch (Exception e)
        {
            MountState = 1;
            Log.Error(e, "ZalveLix.StartMountAsync");
        }
        finally
        {
            // acquired ensures the semaphore is released only when this call actually took it;
            // early returns and failures before the wait release nothing.
            if (acquired)
                Semaphore.Release(); // 释放已获取的信号量
        }
    }

    private async void DeleteMountInfo()
    {
        MountState = 1;
        await VSQLite.ExecuteNonQueryAsync($"delete from cloud_phone_mount2 where id = {PhoneVM.Phone.id}");
    }


    /// <summary>
    /// Sends one business command over a fresh websocket. The item must be mounted, remounting with
    /// a forced refresh if needed, and internetHttp, localIp and cardToken must all be non-blank.
    /// </summary>
    private async Task<bool> ExecuteWebSocketCommand(Action<MessageReceivedEventArgs> messageHandler, string commandJson, string methodName)
{
    if (PhoneVM == null)
        return false;
    
    try
    {
        if (MountState != 0)
        {
            await StartMountAsync(true, true);
        }
        
        if (MountState != 0)
            return false;


        var http_url = PhoneVM.Phone.internetHttp;
        var localIp = PhoneVM.Phone.localIp;
        var cardToken = PhoneVM.Phone.cardToken;

        if (string.IsNullOrWhiteSpace(http_url) ||
            string.IsNullOrWhiteSpace(localIp) ||
            string.IsNullOrWhiteSpace(cardToken))
            return false;

        WatsonWsClient client = null;
        // Up to four connection attempts. count goes 1, 2, 3, 4, and a failure with count 4
        // returns false. The StartMountAsync between attempts only remounts if MountState has
        // meanwhile been reset to 1.
        int count = 1;
        while (true)
        {
            client =
                new WatsonWsClient(new Uri($"ws://{http_url}/businessChannel?cardIp={localIp}&token={cardToken}&type=business"));

            client.EnableStatistics = false;
            client.ConfigureOptions(options =>
            {
                options.Proxy = null;
                options.DangerousDeflateOptions = null;
                options.UseDefaultCredentials = false;
                options.KeepAliveInterval = TimeSpan.FromSeconds(2);
            });

            // The client is disposed as the first message arrives, before messageHandler runs, so
            // each connection handles one reply.
            client.MessageReceived += (_, e) =>
            {
                client.Dispose();
                messageHandler(e);
            };

            await client.StartAsync();
            // A fixed 50 ms wait; a handshake slower than that counts as a failed attempt.
            await Task.Delay(50); //待websocket连上的时间
            if (client.Connected)
                break;

            if (count > 3)
                return false;

            count++;
            await StartMountAsync(true, true);
        }

        // Returns true once the command is sent; the reply is handled later by the callback, not
        // awaited here.
        await client.SendAsync(commandJson, WebSocketMessageType.Text);
        return true;
    }
    catch (Exception e)
    {
        Log.Error(e, $"MachineMonitorItemViewModel.{methodName}");
        return false;
    }
}

public Task HuntAppList(string taskId, Action<object, MessageReceivedEventArgs> action)
{
    // The handler receives null as sender.
    var message = new { taskId, type = "huntAppList" };
    return ExecuteWebSocketCommand(e => action(null, e), message.ToJson(), nameof(HuntAppList));
}

    public Task ShortCat()
    {
        // Replies are acted on only when binary and their byte at index 1 is 10. The same runMode
        // string is passed to ShortCatTaskId.
        var message = new { type = "shortCat", args = new { runMode = "213212" } };
        return ExecuteWebSocketCommand(e => {
            if (e.Data.Count < 1) return;
            if (e.MessageType == WebSocketMessageType.Binary && e.Data[1] == 10)
            {
                VVideoCommand.ShortCatTaskId(e.Data, PhoneVM.DiskName, "213212");
            }
        }, message.ToJson(), nameof(ShortCat));
    }

    #endregion

    #region 预览图片数据源

    /// <summary>
    /// PaaS 预览图片数据回调（非托管内存，通过 ReadOnlySpan 直接解码）
    /// </summary>

    private unsafe void OnPaaSPreviewResponse(nint dataPtr, int len)
    {
        // 严格串行：任一时刻只允许一个 SKBitmap.Decode + 渲染在飞。
        if (Interlocked.CompareExchange(ref _paasPreviewBusy, 1, 0) != 0)
            return;      // 上一帧还没渲染完，这帧直接丢弃

        // 必须在当前调用栈里拷贝 native 内存——callback 返回后 native 可能释放
        byte[] pooled = null;
        try
        {
            // Rent can return a larger array than requested; only the first len bytes are copied,
            // and only those are decoded below.
            pooled = ArrayPool<byte>.Shared.Rent(len);
            new ReadOnlySpan<byte>((void*)dataPtr, len).CopyTo(pooled);

            var data = pooled;
            // From here the background task owns the buffer and returns it in its finally; nulling
            // the local stops the outer catch from returning it a second time.
            pooled = null;                   // ownership 转给后台任务
            var length = len;
            // The busy flag stays 1 until this task finishes. Frames arriving while a decode runs
            // are dropped. The flag is cleared after the UI update is queued, not after it
            // renders.
            _ = Task.Run(() =>
            {
                try
                {
                    // Decode returns null for undecodable data; the frame is then dropped, and the
                    // finally still frees the buffer and clears the flag.
                    using var skBitmap = SKBitmap.Decode(new ReadOnlySpan<byte>(data, 0, length));
                    if (skBitmap == null) return;

                    var img   = skBitmap.Bytes;
                    // The dispatcher callback uses only these locals, because skBitmap is disposed
                    // when this lambda ends. For example, 288x512 gives orientation 1 and 512x288
                    // gives 0.
                    var orien = skBitmap.Width <= skBitmap.Height ? 1 : 0;
                    var w     = skBitmap.Width;
                    var h     = skBitmap.Height;
                    // BeginInvoke queues the update, so the properties and ImageRender are touched
                    // only on the UI thread.
                    Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ImageBytes       = img;
                        ImageOrientation = orien;
                        ImageWidth       = w;
                        ImageHeight      = h;
                        ImageRender(true);
                    });
                }
                catch (Exception decodeEx)
                {
                    Log.Error(decodeEx, "PaaS PreviewResponse decode");
                }
                finally
                {
                    ArrayPool<byte>.Shared.Return(data);
                    Interlocked.Exchange(ref _paasPreviewBusy, 0);
                }
            });
        }
        catch (Exception ex)
        {
            // Frees the buffer only if it was not yet handed to the task, and clears the flag so
            // the next frame is accepted.
            if (pooled != null) ArrayPool<byte>.Shared.Return(pooled);
            Interlocked.Exchange(ref _paasPreviewBusy, 0);
            Log.Error(ex, "PaaS PreviewResponse");
        }
    }

    /// <summary>
    /// Base URL without scale or quality. Its presence lets InitializeAsync restart the preview
    /// without remounting.
    /// </summary>
    private string previewImageUrl;

    /// <summary>
    /// Limits logging to one error per run of missing arguments; the flag is cleared once the
    /// arguments are complete again.
    /// </summary>
    private bool _previewArgsLoggedMissing = false;

    // 预览画面鉴权刷新时间戳与并发标志。
    private const int PreviewAuthFailMax = 3;
    /// <summary>
    /// Gate value 0 or 1, taken with CompareExchange, so only one re-authentication runs at a time.
    /// </summary>
    private int _previewAuthRefreshing = 0;
    /// <summary>
    /// Stopwatch timestamp of the last re-authentication; StopPreviewImage resets it to 0.
    /// </summary>
    private long _previewLastAuthRefreshTicks = 0;
    /// <summary>
    /// Stopwatch.Frequency is ticks per second, so this is 30 seconds in Stopwatch ticks.
    /// </summary>
    private static readonly long PreviewAuthCoolDownTicks =
        Stopwatch.Frequency * 30;
    /// <summary>
    /// Consecutive re-authentications. A successful status or StopPreviewImage resets it; exceeding
    /// PreviewAuthFailMax stops retrying.
    /// </summary>
    private int _previewAuthFailStreak = 0;

// 启动预览图片
    public void StartPreviewImage()
{
    // The callbacks are assigned, not added, so repeated starts replace them rather than stacking
    // handlers. With no client, the loop still runs, but its StartPreview calls do nothing.
    if (PhoneVM.Phone.IsPaaS)
    {
        if (!IsLoaded) return;
        
        if (MediaStreamClient != null)
            MediaStreamClient.PreviewStatus = OnPaaSPreviewStatus;
        if (MediaStreamClient != null)
            MediaStreamClient.PreviewResponse = OnPaaSPreviewResponse;

        // For example, "60%" requests 216x384 at quality 40, and an unknown mode uses 288x512 at
        // quality 50.
        var (w, h, q) = ViewSizeMode switch
        {
            "100%" => (288, 512, 50),
            "80%" => (251, 448, 45),
            "60%" => (216, 384, 40),
            "40%" => (180, 320, 35),
            "20%" => (144, 256, 30),
            _ => (288, 512, 50)
        };

        LoopCheckPreviewImage(w, h, q);
        return;
    }

    // Builds ImageUrl, then registers the item with HttpImage whatever the result. When the
    // arguments are incomplete, ImageUrl keeps its previous value.
    var hasArgs = GetPreviewImageArgs();
    HttpImage.AddHttp(this);
}

    /// <summary>
    /// 循环启动视频预览，直到反馈收到请求体
    /// </summary>
    private bool isPreviewLoop;

    /// <summary>
    /// Sends StartPreview at once and then every 3 s until the status callback reports success, the
    /// tile unloads, or the generation changes. An old loop sleeping in Task.Delay notices a bumped
    /// generation on its next wake, even if a newer loop has already started.
    /// </summary>
    private async void LoopCheckPreviewImage(int w, int h, int q)
    {
        if (isPreviewLoop)
        {
            Log.Warning("[PaaS预览] LoopCheckPreviewImage 被 isPreviewLoop 闸门挡住，未启动新循环 name={name}", PhoneVM.DiskName);
            return;
        }

        // 记录当前代数到局部变量
        int myGen = _previewLoopGeneration;
        Log.Warning("[PaaS预览] LoopCheckPreviewImage 进入循环 name={name} gen={gen} {0}x{1} q{2}", PhoneVM.DiskName, myGen, w, h, q);
        isPreviewLoop = true;
        // Cleared so that a success flag left over from an earlier session does not end the new
        // loop at once.
        isPreview = false;
        try
        {
            while (true)
            {
                // ===== 每次循环开头都检查：代数变了 → 直接退出 =====
                if (_previewLoopGeneration != myGen) {
                    Log.Warning("[PaaS预览] 循环退出(代数不匹配) name={name} myGen={myGen} curGen={curGen}", PhoneVM.DiskName, myGen, _previewLoopGeneration);
                    return;
                }

                if (!IsLoaded) { Log.Warning("[PaaS预览] 循环退出(IsLoaded=false) name={name}", PhoneVM.DiskName); return; }
                if (isPreview) { Log.Warning("[PaaS预览] 循环退出(isPreview=true) name={name}", PhoneVM.DiskName); return; }

                Log.Warning("[PaaS预览] 请求 StartPreview name={name} {0}x{1} q{2}", PhoneVM.DiskName, w, h, q);
                MediaStreamClient?.StartPreview(w, h, q, 1);
                await Task.Delay(3000);
            }
        }
        catch
        {
            return;
        }
        finally
        {
            Log.Warning("[PaaS预览] LoopCheckPreviewImage 退出 finally name={name}", PhoneVM.DiskName);
            this.isPreviewLoop = false;
        }
    }

    /// <summary>
    /// 值为true表示启动成功
    /// </summary>
    /// <returns></returns>
    public bool GetPreviewImageArgs()
{
    // internetHttp, localIp and sn all come from the mount data; until a mount fills them, no URL
    // is built.
    if (string.IsNullOrWhiteSpace(PhoneVM.Phone.internetHttp)
        || string.IsNullOrWhiteSpace(PhoneVM.Phone.localIp)
        || string.IsNullOrWhiteSpace(PhoneVM.Phone.sn))
    {
        if (!_previewArgsLoggedMissing)
        {
            _previewArgsLoggedMissing = true;
            Log.Error("{0}-{1}-{2}-{3}", PhoneVM.Phone.diskName, PhoneVM.Phone.internetHttp, PhoneVM.Phone.localIp,
                PhoneVM.Phone.sn);
        }

        return false;
    }
    // 参数完整之后清空标志，让连续2次 null 后又恢复的情况下能再次打印
    _previewArgsLoggedMissing = false;

    // 根据视图大小设置预览参数
    var (scale, quality) = ViewSizeMode switch
    {
        "100%" => (0.4, 80),
        "80%" => (0.35, 70),
        "60%" => (0.3, 60),
        "40%" => (0.25, 50),
        "20%" => (0.2, 40),
        _ => (0.4, 80)
    };

    var http_url = PhoneVM.Phone.internetHttp;
    var localIp = PhoneVM.Phone.localIp;
    // sn must have at least 16 characters. Its last 16, as UTF-8, form the key passed to
    // AesEncrypt, which runs in ECB mode.
    var key = PhoneVM.Phone.sn[^16..];
    // Plaintext is "sn|userCardId|millisecond timestamp", so every call yields a different token.
    var token = $"{PhoneVM.Phone.sn}|{PhoneVM.Phone.userCardId}|{V.MillisecondTimestampUTC1970}".AesEncrypt(Encoding.UTF8.GetBytes(key), mode: CipherMode.ECB);

    // The token is URL-encoded so that characters in the encrypted text survive as a query value.
    // For "40%" the final URL ends with scale=0.25&quality=50.
    previewImageUrl = $"http://{http_url}/getPic?cardIp={localIp}&token={HttpUtility.UrlEncode(token)}";
    ImageUrl = $"{previewImageUrl}&scale={scale}&quality={quality}";

    return true;
}

    //停止预览图片
    public void StopPreviewImage(bool isRefsh = false, [CallerMemberName] string name = null)
    {
        // Does nothing for an unloaded tile, which is why Unloaded calls it before clearing
        // IsLoaded.
        if (!IsLoaded) return;
        
        // With isRefsh set, the client's preview is left running, but the loop is still retired
        // below. name is filled from the calling member and written to the log.
        if (!isRefsh) {
            Log.Warning("{DiskName} StopPreviewImage-> {name}", PhoneVM.DiskName, name);
            MediaStreamClient?.StopPreview();
        }

        // Every stop bumps the generation, which makes any sleeping preview loop exit on its next
        // wake.
        int newGen = Interlocked.Increment(ref _previewLoopGeneration);
        Log.Warning("[PaaS预览] StopPreviewImage 递增代数 gen={gen} name={name}", newGen, PhoneVM.DiskName);
        isPreviewLoop = false;
        isPreview = false;
        HttpImage.RemoveHttp(this);
        //清零鉴权计数器
        _previewAuthFailStreak = 0;
        // Clearing the timestamp lets the next 401 re-authenticate immediately instead of waiting
        // out the cooldown.
        Volatile.Write(ref _previewLastAuthRefreshTicks, 0);
    }

    private void OnPaaSPreviewStatus(int m, int code, string msg)
    {
        // Code 0 with m == 0 sets isPreview, which ends the preview loop. Code 0 with another m
        // keeps the loop retrying.
        if (code == 0)
        {
            Log.Warning("[PaaS预览] OnPaaSPreviewStatus code=0 m={0} isPreview={1} name={2}", m, m == 0, PhoneVM.DiskName);
            isPreview = m == 0;
            _previewAuthFailStreak = 0;
            return;
        }
        Log.Warning("[PaaS预览] OnPaaSPreviewStatus code={0} name={1}", code, PhoneVM.DiskName);
        // Any failure code keeps the loop retrying; only 401 also triggers a fire-and-forget
        // re-authentication.
        isPreview = false;
        if (code != 401) return;
        
        if (!IsLoaded) return;
        _ = TryRefreshPaaSAuthAsync(code, msg);
    }

    private async Task TryRefreshPaaSAuthAsync(int code, string msg)
{
    // Calls arriving during a refresh return immediately.
    if (Interlocked.CompareExchange(ref _previewAuthRefreshing, 1, 0) != 0)
        return;
    try
    {
        long now = Stopwatch.GetTimestamp();
        long last = Volatile.Read(ref _previewLastAuthRefreshTicks);
        // A 401 within 30 s of the last refresh is ignored, and it does not count toward the
        // streak.
        if (now - last < PreviewAuthCoolDownTicks)
            return;
        Volatile.Write(ref _previewLastAuthRefreshTicks, now);

        // The fourth counted refresh (streak 4 > 3) stops the loop and leaves the item unmounted
        // without retrying. The preview stays off until StopPreviewImage resets the streak and
        // something restarts it.
        if (++_previewAuthFailStreak > PreviewAuthFailMax)
        {
            Log.Warning("PaaS 预览图 {0} 熝断：{1}", code, PhoneVM.DiskName);
            //熝断时清零 MountState
            MountState = 1;
            Interlocked.Increment(ref _previewLoopGeneration);
            isPreviewLoop = false;
            return;
        }

        Log.Warning("PaaS 预览图 {0} 重连第 {1} 次：{2}", code, _previewAuthFailStreak, PhoneVM.DiskName);

        // 停止旧轮询循环
        Interlocked.Increment(ref _previewLoopGeneration);
        isPreviewLoop = false;
        isPreview     = false;
try { MediaStreamClient?.StopPreview(); } catch { }

        // StartMountAsync proceeds only from state 1. Forced refresh skips the SQLite cache, and
        // isJmp lets it run even for an unloaded tile.
        MountState = 1;
        await StartMountAsync(true, true).ConfigureAwait(false);

        // After ConfigureAwait(false) this may run off the UI thread, hence the explicit
        // Dispatcher.Invoke.
        if (IsLoaded && MountState == 0)
            Application.Current.Dispatcher.Invoke(StartPreviewImage);
    }
    catch (Exception ex)
    {
        Log.Error(ex, "TryRefreshPaaSAuthAsync");
    }
    finally
    {
        Interlocked.Exchange(ref _previewAuthRefreshing, 0);
    }
}
    #endregion

    #region 布局

    /// <summary>
    /// 计算旋转角度
    /// </summary>
    /// <param name="isPaaS"></param>
    private void CalculateAngle(bool isPaaS)
    {
        // PaaS: a tile wider than tall rotates a portrait frame (1) by 90. Otherwise a landscape
        // frame (0) gets 90, and every other case gets 0. While View is null the comparison is
        // false, so the second rule applies.
        if (isPaaS)
        {
            var width = View?.ActualWidth;
            var height = View?.ActualHeight;
            if (width > height && width != null && height != null)
            {
                Angle = ImageOrientation == 1 ? 90 : 0;
                return;
            }

            Angle = ImageOrientation == 0 ? 90 : 0;
        }
        else
        {
            // Non-PaaS only adjusts Angle. A wide tile turns 0 into 90 for orientation 0 or 1. A
            // tall tile resets orientation 0 to 0, and orientation 1 from 90 to 0. Orientation -1
            // leaves Angle unchanged.
            var width = View?.ActualWidth;
            var height = View?.ActualHeight;
            if (width > height && width != null && height != null)
            {
                if ((ImageOrientation == 0 || ImageOrientation == 1) && Angle == 0)
                {
                    Angle = 90;
                }
            }
            else
            {
                if ((ImageOrientation == 0 && Angle == 0)
                    || (ImageOrientation == 0 && Angle == 90)
                    || (ImageOrientation == 1 && Angle == 90))
                {
                    Angle = 0;
                }
            }
        }
    }

    public void SizeChanged()
    {
        // Tiles narrower than 158 get the smaller switch-button font.
        SwitchDeviceFontSize = Width < 158 ? 11 : 16;
        // Every branch resolves to Horizontal exactly when Width > Height, whatever
        // ImageOrientation is; equal sizes give Vertical.
        if (ImageOrientation == -1)
            SetScreenDirection(Width > Height ? VScreenDirection.Horizontal : VScreenDirection.Vertical);
        else if (Width > Height && ImageOrientation == 0)
            SetScreenDirection(VScreenDirection.Horizontal);
        else if (Width > Height && ImageOrientation == 1)
            SetScreenDirection(VScreenDirection.Horizontal);
        else
            SetScreenDirection(Width > Height ? VScreenDirection.Horizontal : VScreenDirection.Vertical);
    }

    private void SetScreenDirection(VScreenDirection direction)
    {
        BusinessStatus12Orientation = direction == VScreenDirection.Horizontal
            ? Orientation.Horizontal
            : Orientation.Vertical;
        BusinessStatus12Margin = direction == VScreenDirection.Horizontal ? new Thickness(8, 0, 0, 0) : new Thickness(0, 8, 0, 0);
        // A horizontal layout turns the preview by -90, and that PreviewAngle later decides
        // between the H and V master labels.
        PreviewAngle = direction == VScreenDirection.Horizontal ? -90 : 0;
        MaintenanceScreenDirection(direction);
        //主控文字
        if (!IsMasterAndNoMasterShow)
            return;
        // Reached only when labels are enabled; here MultiWinMonitorViewModel.Self must be
        // non-null.
        var isMain = MultiWinMonitorViewModel.Self.MainMonitorSyncVM == this;
        IsMasterV = Visibility.Collapsed;
        IsNoMasterV = Visibility.Collapsed;
        IsMasterH = Visibility.Collapsed;
        IsNoMasterH = Visibility.Collapsed;
        if (PreviewAngle == 0)
        {
            IsMasterV = isMain ? Visibility.Visible : Visibility.Collapsed;
            IsNoMasterV = isMain ? Visibility.Collapsed : Visibility.Visible;
        }
        else
        {
            IsMasterH = isMain ? Visibility.Visible : Visibility.Collapsed;
            IsNoMasterH = isMain ? Visibility.Collapsed : Visibility.Visible;
        }
    }

    #endregion

    #region 设备换宽状态

    /// <summary>
    /// Only a returned businessStatus of 0 changes anything. The item then leaves the waiting state
    /// and remounts with a forced refresh and isJmp. It starts the preview when loaded, or just
    /// builds the HTTP URL arguments when not.
    /// </summary>
    public async Task CheckStatus()
    {
        try
        {
            var cloudPhone = await VLogic.GetPhoneObj(PhoneVM.Phone.id);

            if (!cloudPhone.IsSuccess)
                return;

            var phoneObj = cloudPhone.As();

            if (phoneObj?.businessStatus == 0)
            {
                PhoneVM.Phone.businessStatus = 0;
                PhoneVM.IsWaiting = false;
                IsRenderView = false;
                MountState = 1;
                await StartMountAsync(true, true);
                if (IsLoaded)
                    StartPreviewImage();
                else GetPreviewImageArgs();
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "CheckStatus");
        }
    }

    #endregion

    #region 网络访问

    private async ValueTask<bool> IsMount2(bool isForceRefresh)
    {
        if (PhoneVM == null || IsNewAdded == Visibility.Visible)
            return false;

        try
        {
            // The cache is considered only when not forced, businessStatus is 0 and a media client
            // already exists.
            if (!isForceRefresh)
            {
                if (PhoneVM.Phone.businessStatus == 0 && MediaStreamClient != null)
                {
                    try
                    {
                        var cachedMount = await VSQLite.SelectByPrimaryKeyAsync<CloudPhoneMountModel2>($"{PhoneVM.Phone.id}");
                        if (cachedMount != null && !string.IsNullOrWhiteSpace(cachedMount.model) &&
                            DateTime.TryParse(cachedMount.update_date, out var updateTime))
                        {
                            // Uses the local clock. A row saved 30 minutes ago with a matching
                            // resourceId restores 14 connection fields with no GetRbd2 call.
                            if ((DateTime.Now - updateTime).TotalHours <= 1)
                            {
                                var rbdModel = cachedMount.model.Json<CloudPhoneModel>();
                                if (rbdModel?.resourceId is not null && rbdModel.resourceId == PhoneVM.Phone.resourceId)
                                {
                                    PhoneVM.Phone.internetHttp = rbdModel.internetHttp;
                                    PhoneVM.Phone.internetHttps = rbdModel.internetHttps;
                                    PhoneVM.Phone.isWebrtc = rbdModel.isWebrtc;
                                    PhoneVM.Phone.internetIp = rbdModel.internetIp;
                                    PhoneVM.Phone.localIp = rbdModel.localIp;
                                    PhoneVM.Phone.internetBusinessPort = rbdModel.internetBusinessPort;
                                    PhoneVM.Phone.internetVideoPort = rbdModel.internetVideoPort;
                                    PhoneVM.Phone.cardToken = rbdModel.cardToken;
                                    PhoneVM.Phone.sn = rbdModel.sn;
                                    PhoneVM.Phone.factory = rbdModel.factory;
                                    PhoneVM.Phone.webrtcNetworkAnalysis = rbdModel.webrtcNetworkAnalysis;
                                    PhoneVM.Phone.webrtcSignalOuter = rbdModel.webrtcSignalOuter;
                                    PhoneVM.Phone.audioVideoVersionNumber = rbdModel.audioVideoVersionNumber;
                                    PhoneVM.Phone.paasConnectInfo = rbdModel.paasConnectInfo;

                                    if (PhoneVM.Phone.isWebrtc)
                                        await GetWebRtcNetworkAnalysisAsync();

                                    if (PhoneVM.Phone.IsPaaS)
                                        await PaaSIfCreate();

                                    return true;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Cache read or parse errors are logged, and the code falls through to the
                        // network path.
                        Log.Error(e, "IsMount2 Read CloudPhoneMountModel2");
                    }
                }
            }

            // At most three GetRbd2 calls, with no delay between them. Only a non-zero status is
            // retried; a null result, meaning the request failed, ends at once.
            for (var retryCount = 0; retryCount <= 2; retryCount++)
            {
                var result = await VLogic.GetRbd2(PhoneVM.Phone.id);
                if (result is null)
                    return false;
                if (result.status == 0)
                {
                    var data = result.As();
                    if (data is null)
                        return false;
                    V.ObjectByCopy(PhoneVM.Phone, data);
                    if (PhoneVM.Phone.isWebrtc)
                        await GetWebRtcNetworkAnalysisAsync();

                    if (PhoneVM.Phone.IsPaaS)
                        await PaaSIfCreate();

                    // Not awaited: true is returned before the cache row is written.
                    InsertModel(new CloudPhoneMountModel2
                    {
                        id = PhoneVM.Phone.id,
                        model = PhoneVM.Phone.Json(),
                        update_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                    });

                    return true;
                }

                if (retryCount >= 2)
                {
                    return false;
                }
            }

            return false;
        }
        catch (Exception e)
        {
            Log.Error(e, "IsMount2");
        }

        return false;
    }

    private static async void InsertModel(CloudPhoneMountModel2 model)
    {
        await VSQLite.InsertAsync(model);
    }

    #endregion

    public void SetMaster(bool? isMain = null)
    {
        // With no argument, all labels are hidden and IsMasterAndNoMasterShow is turned off, so
        // SetScreenDirection stops recalculating them.
        if (!isMain.HasValue)
        {
            IsMasterAndNoMasterShow = false;
            IsMasterV = Visibility.Collapsed;
            IsNoMasterV = Visibility.Collapsed;
            IsMasterH = Visibility.Collapsed;
            IsNoMasterH = Visibility.Collapsed;
        }
        else
        {
            IsMasterAndNoMasterShow = true;
            // With a value, exactly one label is shown: vertical labels when PreviewAngle is 0,
            // horizontal ones otherwise.
            if (PreviewAngle == 0)
            {
                IsMasterV = isMain.Value ? Visibility.Visible : Visibility.Collapsed;
                IsNoMasterV = isMain.Value ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                IsMasterH = isMain.Value ? Visibility.Visible : Visibility.Collapsed;
                IsNoMasterH = isMain.Value ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }

    private async ValueTask GetWebRtcNetworkAnalysisAsync()
    {
        var result = await VLogic.WebRtcNetworkAnalysisNew(PhoneVM.Phone);
        // On failure the previous analysis stays on the phone model.
        if (result.IsSuccess)
            PhoneVM.Phone.WebRtcNetAnalysis = result.As();
    }

    #region 设备过期/换机换宽

    public void IsOverdue()
    {
        PhoneVM.Phone.businessStatus = 0;
        PhoneVM.Phone.resourceStatus = 0;
        PhoneVM.WaitText = "设备已过期";
        PhoneVM.OnPropertyChanged();
        // This method does not change overdue, so the waiting overlay appears only if the phone
        // was already marked overdue.
        PhoneVM.IsWaiting = PhoneVM.Phone.overdue;
        BusinessStatus12Button = Visibility.Collapsed;
    }

    public async void ReportCardLinkLog(DateTime linkTime, int linkStatus, int plugFowStatus, string log)
    {
        // Does nothing when the link-log switch is off; request errors are only logged.
        if (!V.CardLinkRodeSwitch)
            return;
        try
        {
            var linkEndTime = DateTime.Now;
            // timeConsuming is milliseconds from linkTime to now; for example, a linkTime 120 ms
            // ago reports 120. Both cardInfoId and userCardId carry Phone.id.
            await VLogic.ReportCardLinkLog(new CardLinkLogModel
            {
                imageQuality = "/",
                resourceId = PhoneVM.Phone.resourceId,
                cardInfoId = PhoneVM.Phone.id,
                userCardId = PhoneVM.Phone.id,
                transferServerIp = "/",
                linkStartTime = linkTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                linkEndTime = linkEndTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                linkWay = linkStatus,
                plugFowStatus = plugFowStatus,
                logContent = log,
                timeConsuming = (int)(linkEndTime - linkTime).TotalMilliseconds
            });
        }
        catch (Exception e)
        {
            Log.Error(e, "ReportCardLinkLog");
        }
    }

    //换机换宽
    public async void DeviceChangeOrRecovery(int failOperationType, MouseEventArgs e)
    {
        // Only a dialog result of true triggers a forced Refresh, which bypasses the mount cache.
        e.Handled = true;
        if (ZalveLix.Views.VDialogPageView.ShowDialog(new DeviceChangeTipsView(new DeviceChangeTipsViewModel
            {
                PhoneId = PhoneVM.Phone.userCardId,
                FailOperationType = failOperationType
            })) == true)
        {
            await Refresh(true);
        }
    }

    /// <summary>
    /// 取消设备更换
    /// </summary>
    public async Task CancelDeviceChange(MouseEventArgs e)
    {
        // The dialog result is ignored, and the tile is not refreshed here.
        e.Handled = true;
        ZalveLix.Views.VDialogPageView.ShowDialog(new DeviceChangeCancelTipsView(new DeviceChangeCancelTipsViewModel
        {
            PhoneId = PhoneVM.Phone.userCardId
        }));
    }

    #endregion

    #region PassClient

    /// <summary>
    /// PaaS预览图
    /// </summary>
    private int _paasPreviewBusy = 0;
    /// <summary>
    /// Incremented by every stop and re-authentication; each preview loop compares it with the
    /// value it captured at start.
    /// </summary>
    private int _previewLoopGeneration = 0;
    /// <summary>
    /// Set by OnPaaSPreviewStatus when the client confirms the preview; the loop ends once it is
    /// true.
    /// </summary>
    private bool isPreview = false;
    private async ValueTask PaaSIfCreate()
{
    // A blank new instanceId always reuses the cached client; only a non-blank value that differs
    // from the cached one forces a rebuild.
    var newInstanceId = PhoneVM.Phone.paasConnectInfo?.vclustersPaasStreamToken?.instanceId;
    if (PaaSMediaStream.Clients.TryGetValue(PhoneVM.Phone.userCardId, out var cachedClient))
    {
        // instanceId 变化说明云手机在后台被重新分配到新节点（订单续费 / 故障迁移 / 扩容 / token 轮换），
        // 旧 client 持有的 UDP 端口已被操作系统回收重新分配给别的云手机；继续复用会触发
        // recvmsg 不属于进程错误并最终 native 侧断连。这里必须按 SN 粒度强制重建。
        if (!string.IsNullOrWhiteSpace(newInstanceId) && cachedClient.InstanceId != newInstanceId)
        {
            Log.Warning("[PaaS预览] PaaSIfCreate 检测到 instanceId 变化，重建客户端 name={name} oldIns={old} newIns={new}", PhoneVM.DiskName, cachedClient.InstanceId, newInstanceId);
            try { cachedClient.Dispose(); }
            catch (Exception e) { Log.Error(e, "PaaSIfCreate: Dispose old client"); }

            // The replacement is stored under the same userCardId key, so later PaaSIfCreate calls
            // for that card reuse it.
            MediaStreamClient = new PaaSMediaStream();
            PaaSMediaStream.Clients[PhoneVM.Phone.userCardId] = MediaStreamClient;
        }
        else
        {
            MediaStreamClient = cachedClient;
        }
    }
    else
    {
        MediaStreamClient = new PaaSMediaStream();
        PaaSMediaStream.Clients[PhoneVM.Phone.userCardId] = MediaStreamClient;
    }

    // Runs on every mount, whether the client is new or reused, so the client always gets the
    // phone's current connection info.
    await MediaStreamClient.SetWebRtcInfo(PhoneVM.Phone);
}
    #endregion
}
