using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ZalveLix.Business;
using ZalveLix.Foundation;
using ZalveLix.Foundation.AndroidTouch;
using ZalveLix.Models;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;

namespace ZalveLix.ViewModels;

public partial class VMediaChannelViewModel
{
    public VMediaChannelViewModel(CloudPhoneModel phone)
    {
        Phone = phone;
        Title = phone.diskName;
        // statusTimer drives OnStatsTimerTick on the WebRTC path and OnTimeout on the PaaS path,
        // once per second.
        statusTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        exceptTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
        ShowStopwatch = new Stopwatch();
        // Keyed by phone id. It is null on first open, so renderQuality falls back to 0.
        phoneWindowData = VSQLite.Select<PhoneWindowDataModel, long>(phone.id);
        renderQuality = phoneWindowData?.RenderQuality ?? 0;
        Definitions =
        [
            new() { Name = "自动", Value = 0 },
            new() { Name = "高清", Value = 3 },
            new() { Name = "标清", Value = 2 },
            new() { Name = "流畅", Value = 1 }
        ];
        // TryAdd leaves any existing entry for this id in place. OnExternalPhoneSwitched removes
        // the entry under the old id before the phone changes.
        V.OpenedVM.TryAdd(phone.id, this);
    }

    private bool IsMini => View?.WindowState == WindowState.Minimized;

    /// <summary>
    /// 首帧到达：窗口不在最小化时置前
    /// </summary>
    private void ActivateUnlessMinimized(bool isMini)
    {
        if (!isMini)
            View?.Activate();
    }

    /// <summary>
    /// 多端同控主窗口
    /// </summary>
    public void UpdateIsSync()
    {
        // Sync is on only when both flags are true.
        IsSync = IsSynchronize && IsMainSynchronize;
    }

    partial void OnIsMainSynchronizeChanged(bool value) => UpdateIsSync();

    private void SetDefinitionItem(VItemViewModel<int> item)
    {
        if (IsCurrentRenderQuality(item))
            definitionItem = item;
    }

    partial void OnDefinitionChanged(string value)
    {
        var item = Definitions?.FirstOrDefault(x => x.Name == value);
        // Connect assigns Definition from the already chosen definitionItem, so this early return
        // keeps the initial selection from resending bitrate and saving again.
        if (item == null || item == definitionItem)
            return;

        // Assigned before UnselectOtherDefinition runs, so the new item keeps IsSelected.
        definitionItem = item;
        item.IsSelected = true;
        Definitions.ForEach(UnselectOtherDefinition);
        renderQuality = item.Value;
        BitRate(item.Value);
        WsDefinition(item.Value);
        SaveSizeAndLocation();
    }

    private void SaveSizeAndLocation()
    {
        // Calls made before the view exists and is loaded are dropped, not queued.
        if (View == null || !isLoaded)
            return;

        phoneWindowData ??= new PhoneWindowDataModel { Id = Phone.id };
        // The casts truncate, so a Left of 120.7 is stored as 120.
        phoneWindowData.X = (int)View.Left;
        phoneWindowData.Y = (int)View.Top;
        phoneWindowData.Width = (int)View.Width;
        phoneWindowData.Height = (int)View.Height;
        phoneWindowData.WindowState = (int)View.WindowState;
        phoneWindowData.RenderQuality = renderQuality;
        VSQLite.Insert(phoneWindowData);
    }

    /// <summary>
    /// VDI上报连接日志
    /// </summary>
    private async void ReportCardLinkLog(string transferServerIp, DateTime linkTime, int linkWay, int plugFowStatus, string log)
    {
        // When the switch is off, nothing is reported at all.
        if (!V.CardLinkRodeSwitch)
            return;
        try
        {
            var linkEndTime = DateTime.Now;
            // This is async void, so any failure is caught and logged here and never reaches
            // Connect or OnError. Empty values are sent as "/". timeConsuming example: start
            // 10:00:00.000 and end 10:00:10.250 give 10250.
            await VLogic.ReportCardLinkLog(new CardLinkLogModel
            {
                imageQuality = Definition ?? "/",
                resourceId = Phone.resourceId,
                cardInfoId = Phone.id,
                userCardId = Phone.id,
                transferServerIp = string.IsNullOrEmpty(transferServerIp) ? "/" : transferServerIp,
                linkStartTime = linkTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                linkEndTime = linkEndTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                linkWay = linkWay,
                plugFowStatus = plugFowStatus,
                logContent = log,
                timeConsuming = (int)(linkEndTime - linkTime).TotalMilliseconds
            });
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, nameof(ReportCardLinkLog));
        }
    }

    private static double CalculateTotalHeight(UIElementCollection children)
    {
        double total = 0;
        // Every child must be a FrameworkElement, or the cast throws.
        foreach (FrameworkElement item in children)
            total += item.ActualHeight + item.Margin.Top + item.Margin.Bottom;
        return total;
    }

    /// <summary>
    /// Items move back from the front of the overflow menu and it stops at the first item that does
    /// not fit, so their order is kept. Example: available 300, menu 260, item 40 gives 300, which
    /// is not over 300, so the item moves back.
    /// </summary>
    private void MoveItemsBackToMenu(double availableHeight)
    {
        while (View.MoreMenuContainer.Children.Count > 0)
        {
            var item = (FrameworkElement)View.MoreMenuContainer.Children[0];
            if (CalculateTotalHeight(View.MenuContainer.Children) + item.ActualHeight > availableHeight)
                break;
            View.MoreMenuContainer.Children.Remove(item);
            item.Margin = new Thickness(0);
            View.MenuContainer.Children.Add(item);
        }
    }

    private void CloudStreamWindow_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // This is also true when View is null, so the input context is cleared then as well.
        if (View?.IsKeyboardFocused != true)
            ClearContext();
    }

    /// <summary>
    /// 窗口卸载时释放按键映射和输入法上下文
    /// </summary>
    private void RemoveSelf()
    {
        keyMapping?.Clear();
        keyMapping = null;
        ClearContext();
    }

    private void LoadKeyMappingState()
    {
        IsVirtualKeyMapping = V.UserSettings.IsVirtualKeyMapping;
    }

    /// <summary>
    /// 打开按键映射时按保存的映射建立 KeyMapping（PaaS 多点触控；WebRTC/直连经业务通道）
    /// </summary>
    partial void OnIsVirtualKeyMappingChanged(bool value)
    {
        V.UserSettings.IsVirtualKeyMapping = value;
        V.UserSettings.Save();
        // In multi-control mode the pause state is left alone here.
        if (!isMultiControl)
            video?.SetPauseSendControl(value);
        // The old mapping is cleared before any early return, so turning it off or having a
        // missing or empty file leaves no mapping.
        keyMapping?.Clear();
        keyMapping = null;
        if (!value || !File.Exists(keyFileMapping))
            return;

        var models = File.ReadAllText(keyFileMapping).Json<List<KeyMappingModel>>();
        if (models == null || models.Count == 0)
            return;

        keyMapping = new KeyMapping((action, x, y, width, height, id) =>
        {
            // PaaS sends touches as they are. The other paths convert them to phone coordinates
            // first.
            if (mediaClient != null)
            {
                mediaClient.SendMultiTouchGroupControl(action, x, y, width, height, id);
                return true;
            }

            // WebRTC / 直连：同鼠标触控，换算成手机坐标经业务通道发送
            var point = Phone.isWebrtc
                ? GetWebRtcToAndroidPoint(x, y, width, height)
                : RbgToAndroidPoint(new Point(x, y), resolution.width, resolution.heigh, width, height, currentVideoDirection, currentWindowDirection);
            // The count goes up before DOWN is sent and down after UP is sent, so both carry the
            // count including this touch. For one finger, DOWN and UP each carry 1, then it
            // returns to 0.
            if (action == KeyTouch.ACTION_DOWN)
                Interlocked.Increment(ref touchCount);
            SendWsCommand(action switch
            {
                KeyTouch.ACTION_DOWN => VVideoCommand.MouseDown(point, id, touchCount),
                KeyTouch.ACTION_UP => VVideoCommand.MouseUp(point, id, touchCount),
                _ => VVideoCommand.MouseMove(point, id, touchCount)
            });
            if (action == KeyTouch.ACTION_UP)
                Interlocked.Decrement(ref touchCount);
            return true;
        });
        keyMapping.LoadFromModelsWithKeyInfo(models);
    }

    public void OpenClipboard()
    {
        // Only one clipboard window exists; a second open just brings it to the front.
        if (clipboardView != null)
        {
            clipboardView.Activate();
            return;
        }

        isReProduceText = true;
        ClipboardViewModel = new ClipboardViewModel(this);
        var page = new ClipboardView(ClipboardViewModel);
        page.Unloaded += OnClipboardViewUnloaded;
        clipboardView = VDialogPageView.ShowWindow(page);
    }

    private void OnPaaSClipboardChanged(string text)
    {
        isReProduceText = true;
        // For 1.5 s after a PaaS clipboard change the flag stays set, the same window as the
        // websocket reProduceText case.
        VTimer.Timerout(1500, _ => isReProduceText = false);
    }

    public void ScreenShot()
    {
        if (mediaClient != null)
            mediaClient.ScreenShot();
        else
            SendWsCommand(VVideoCommand.CaptureScreen(), isMulti: false);
    }
}
