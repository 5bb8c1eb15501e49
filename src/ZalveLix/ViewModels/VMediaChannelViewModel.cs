/*
 * Drives a cloud phone streaming window. It keeps the video rotation and window size in step with
 * the stream's orientation. Keyboard, IME text and on-screen button input go to whichever
 * transport exists: the pixel-stream `video`, the `mediaClient`, or business WebSocket commands,
 * with copies sent to multi-window group control. After OnConnect and ConnectSuccess,
 * `exceptTimer` runs IsCheckExceptTime for expiry and idle checks, and LoopWs keeps the business
 * WebSocket open. When a socket connects, LoopWs sends the initial commands and starts
 * ShowBillingRules, which sets the countdown fields the timer checks. GetIsNativeInputMethod swaps
 * the keyboard handlers between the native-IME mode and the hooked mode.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using BY;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Serilog;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Foundation.AndroidTouch;
using ZalveLix.Foundation.Enums;
using ZalveLix.Foundation.External;
using ZalveLix.Models;
using ZalveLix.Pages.CloudPhone;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;
using ZalveLix.WindowViews;
using WatsonWebsocket;

namespace ZalveLix.ViewModels;

public partial class VMediaChannelViewModel : ViewModelBase
{
    #region 像素流方法

    /// <summary>
    /// 像素流判断当前窗口是否应该修改长宽
    /// </summary>
    private void ScreenEvent(int screen, nint data)
    {
        // A `screen` value of 0 means a vertical video; any other value means horizontal.
        currentVideoDirection = screen is 0 ? VScreenDirection.Vertical : VScreenDirection.Horizontal;
        // In tile mode the window is always treated as vertical, so only the angle and rotation
        // are updated and the window is never resized.
        if (IsTileMode)
        {
            currentWindowDirection = VScreenDirection.Vertical;
            VideoDirection();
            WebRtcRotation2();
        }

        else
        {
            // The window is resized only in the Normal state; a maximized or minimized window
            // keeps its size and just gets a new Angle below.
            if (currentVideoDirection != currentWindowDirection && View?.WindowState is WindowState.Normal)
            {
                // Width and height swap, with the title bar and tool bar moved to the other axis
                // so the video area itself turns. Example: with 400x800, TitleBarHeight 30 and
                // ToolBarWidth 50, the new size is 820x380.
                var width = View.Height - TitleBarHeight + ToolBarWidth;
                var height = View.Width - ToolBarWidth + TitleBarHeight;
                View.Width = width;
                View.Height = height;
                // Returns without touching Angle in this call; only the size is changed here.
                return;
            }

            VideoDirection();
        }
    }

    /// <summary>
    /// 判断方向
    /// </summary>
    private void VideoDirection()
    {
        // Without a view or renderer there is nothing to rotate.
        if (View is null || renderer is null)
            return;

        Log.Information("VideoDirection {direction}", currentVideoDirection);
        Log.Information("VideoDirection {direction}", currentWindowDirection);

        // When maximized, the angle follows the video alone: 0 for vertical and -90 for
        // horizontal.
        if (View?.WindowState is WindowState.Maximized)
        {
            if (currentVideoDirection is VScreenDirection.Vertical)
                Angle = 0;
            else
                Angle = -90;
            return;
        }

        // In the Normal state the angle follows the window direction: a vertical window gives 0
        // and a horizontal one gives -90, for either video direction.
        if (currentWindowDirection is VScreenDirection.Vertical)
        {
            if (currentVideoDirection is VScreenDirection.Vertical)
                Angle = 0;
            if (currentVideoDirection is VScreenDirection.Horizontal)
                Angle = 0;
        }

        if (currentWindowDirection is VScreenDirection.Horizontal)
        {
            if (currentVideoDirection is VScreenDirection.Vertical)
                Angle = -90;
            if (currentVideoDirection is VScreenDirection.Horizontal)
                Angle = -90;
        }
    }

    #endregion

    #region 更改输入法，enter事件

    /// <summary>
    /// (添加)二次开发
    /// 是否拉起旧版输入法
    /// </summary>
    private void GetIsNativeInputMethod(bool isOpen)
    {
        // Every handler is removed first, so calling this again never attaches a handler twice;
        // removing a handler that is not attached does nothing in WPF.
        if (View is null)
            return;

        View.KeyDown -= KeyDown;
        View.KeyUp -= KeyUp;
        View.GotKeyboardFocus -= CloudStreamWindow_GotKeyboardFocus;
        View.LostKeyboardFocus -= CloudStreamWindow_LostKeyboardFocus;
        View.TextInput -= Window_TextComposition;
        View.PreviewKeyDown -= NativeInputPreviewKeyDown;

        // Read by other members to know which input mode is active.
        isNativeInputMethod = isOpen;
        if (isOpen)
        {
            //开启旧版
            _hwndSource?.RemoveHook(WndProc);

            //开启旧版
            View.GotKeyboardFocus += CloudStreamWindow_GotKeyboardFocus;
            // Focus handlers and the preview key handler are attached only in native-IME mode.
            View.LostKeyboardFocus += CloudStreamWindow_LostKeyboardFocus;
            View.PreviewKeyDown += NativeInputPreviewKeyDown;

            View.KeyDown += KeyDown;
            View.KeyUp += KeyUp;

            // In this mode the IME stays on but suspended, and composed text arrives through
            // TextInput to Window_TextComposition.
            InputMethod.SetPreferredImeState(View, InputMethodState.On);

            InputMethod.SetIsInputMethodEnabled(View, true);
            InputMethod.SetIsInputMethodSuspended(View, true);
            View.TextInput += Window_TextComposition;
        }
        else
        {
            //关闭旧版
            View.KeyDown += KeyDown;
            // In hooked mode only the raw key handlers stay attached; there is no TextInput or
            // preview handling.
            View.KeyUp += KeyUp;
            InputMethod.SetPreferredImeState(View, InputMethodState.Off);
            InputMethod.SetIsInputMethodEnabled(View, false);
            InputMethod.SetIsInputMethodSuspended(View, false);
            // The hook is removed before it is added, so WndProc is never hooked twice.
            _hwndSource?.RemoveHook(WndProc);
            // The HwndSource is fetched lazily from the view; the cast assumes the view is shown
            // in a Win32 window.
            if (_hwndSource == null)
                _hwndSource = (HwndSource)PresentationSource.FromVisual(View);

            _hwndSource.AddHook(WndProc);
            // Registers the window for clipboard-change messages, which reach WndProc through the
            // hook.
            global::Windows.Win32.PInvoke.AddClipboardFormatListener((global::Windows.Win32.Foundation.HWND)_hwndSource.Handle);
        }
    }

    #endregion

    /// <summary>
    /// Key release is sent with action 1 to both the pixel stream and the media client; KeyDown
    /// uses 0 for the press.
    /// </summary>
    private void KeyUp(object s, KeyEventArgs e)
    {
        #region 像素流使用

        video?.SendKeyCode(AndroidKeyMap.GetKeyCodeI32(e.Key), 1);

        #endregion

        #region Media方法

        mediaClient?.SendKeyCode(AndroidKeyMap.GetKeyCodeI32(e.Key, e.SystemKey), 1);

        #endregion

        #region (添加) 浏览方法

        // Release mapping reads the user setting directly, while KeyDown reads the
        // IsVirtualKeyMapping property.
        if (V.UserSettings.IsVirtualKeyMapping)
        {
            keyMapping?.HandleKeyUp(e.Key);
        }

        #endregion
    }

    private void KeyDown(object s, KeyEventArgs e)
    {
        // While buttons are being configured, keys are not forwarded at all.
        if (IsButtonConfig)
            return;

        // The pattern `is ModifierKeys.Control` matches Control alone, so Ctrl+Shift+V does not
        // paste.
        if (e.IsDown && Keyboard.Modifiers is ModifierKeys.Control && e.Key is Key.V)
        {
            // Ctrl+V事件
            SendClipboardDataAsync();
            // Marked handled so the V key itself is not also sent to the phone.
            e.Handled = true;
            return;
        }

        // 过滤掉换行
        if (isKeyboard)
            return;

        #region MediaSDK ：普通版

        // Media-client path. In multi-control the key goes directly and is mirrored by WebSocket.
        // Otherwise it goes to group control when not synced, or as a single press (action 0) when
        // synced.
        if (mediaClient is not null)
        {
            // √Ìx2ÔóÔ¬‘þ
            if (isMultiControl)
            {
                mediaClient.SendKey(AndroidKeyMap.GetKeyCodeI32(e.Key, e.SystemKey));
                SendWsCommand(VVideoCommand.KeyCode(e.Key, e.SystemKey));
            }
            else
            {
                if (!IsSync)
                    mediaClient.SendKeyGroupControl(AndroidKeyMap.GetKeyCodeI32(e.Key, e.SystemKey));
                else
                    mediaClient.SendKeyCode(AndroidKeyMap.GetKeyCodeI32(e.Key, e.SystemKey), 0);
            }
        }
        else
        {
            // Without a media client, multi-control sends the key by WebSocket and queues group
            // command 6 with the key code.
            if (isMultiControl)
            {
                SendWsCommand(VVideoCommand.KeyCode(e.Key, e.SystemKey));
                MultiWinMonitorViewModel.AddPaasCommand(6, AndroidKeyMap.GetKeyCodeI32(e.Key, e.SystemKey));
            }
            else
            {
                // Auto-repeat presses are dropped only on the pixel-stream path.
                if (e.IsRepeat)
                    return;

                video?.SendKeyCode(AndroidKeyMap.GetKeyCodeI32(e.Key), 0);
            }
        }

        #endregion

        #region (添加) 浏览方法

        // Key mapping runs after forwarding, so a mapped key is sent and mapped both.
        if (IsVirtualKeyMapping)
        {
            keyMapping?.HandleKeyDown(e.Key);
        }

        #endregion
    }

    /// <summary>
    /// Runs in the preview phase, before the IME can consume these keys. Setting Handled stops the
    /// later KeyDown route, so each key is sent once.
    /// </summary>
    private void NativeInputPreviewKeyDown(object s, KeyEventArgs e)
    {
        if (IsButtonConfig)
            return;

        #region 作用：屏蔽特殊按键 右显示 ,等（掉落）

        // Backspace, Enter and Space are forwarded here and marked handled.
        if (e.Key is Key.Back or Key.Enter or Key.Space)
        {
            if (mediaClient is not null)
            {
                // √Ìx2ÔóÔ¬‘þ
                if (isMultiControl)
                {
                    mediaClient.SendKey(AndroidKeyMap.GetKeyCodeI32(e.Key, e.SystemKey));
                    SendWsCommand(VVideoCommand.KeyCode(e.Key, e.SystemKey));
                }
                else
                {
                    if (!IsSync)
                        mediaClient.SendKeyGroupControl(AndroidKeyMap.GetKeyCodeI32(e.Key, e.SystemKey));
                    else
                        mediaClient.SendKey(AndroidKeyMap.GetKeyCodeI32(e.Key, e.SystemKey));
                }
            }
            else
            {
                // Without a media client the WebSocket command is always sent; group command 6 is
                // added only in multi-control.
                SendWsCommand(VVideoCommand.KeyCode(e.Key, e.SystemKey));
                if (isMultiControl)
                    MultiWinMonitorViewModel.AddPaasCommand(6, AndroidKeyMap.GetKeyCodeI32(e.Key, e.SystemKey));
            }

            e.Handled = true;
            return;
        }

        #endregion

        #region 作用：ctrl + V，佻视频 (添加)

        // 判断 Ctrl 的状态
        if (e.IsDown && Keyboard.Modifiers is ModifierKeys.Control && e.Key is Key.V)
        {
            // Ctrl+V事件
            SendClipboardDataAsync();
            e.Handled = true;
            return;
        }

        #endregion

        #region 作用：屏蔽右键右显示 

        // Arrow keys take the same route as Backspace, Enter and Space, after the Ctrl+V check.
        if (e.Key is Key.Up or Key.Down or Key.Left or Key.Right)
        {
            if (mediaClient is not null)
            {
                // √Ìx2ÔóÔ¬‘þ
                if (isMultiControl)
                {
                    mediaClient.SendKey(AndroidKeyMap.GetKeyCodeI32(e.Key, e.SystemKey));
                    SendWsCommand(VVideoCommand.KeyCode(e.Key, e.SystemKey));
                }
                else
                {
                    if (!IsSync)
                        mediaClient.SendKeyGroupControl(AndroidKeyMap.GetKeyCodeI32(e.Key, e.SystemKey));
                    else
                        mediaClient.SendKey(AndroidKeyMap.GetKeyCodeI32(e.Key, e.SystemKey));
                }
            }
            else
            {
                SendWsCommand(VVideoCommand.KeyCode(e.Key, e.SystemKey));
                if (isMultiControl)
                    MultiWinMonitorViewModel.AddPaasCommand(6, AndroidKeyMap.GetKeyCodeI32(e.Key, e.SystemKey));
            }

            // Handled only for arrows; other keys continue to KeyDown or the IME.
            e.Handled = true;
        }

        #endregion
    }

    /// <summary>
    /// Receives text committed by the IME in native-IME mode and forwards it as text, not as key
    /// codes.
    /// </summary>
    private void Window_TextComposition(object sender, TextCompositionEventArgs e)
    {
        if (mediaClient is not null)
        {
            // √Ìx2ÔóÔ¬‘þ
            if (isMultiControl)
            {
                mediaClient.SendText(e.Text);
                SendWsCommand(VVideoCommand.InputText(e.Text));
            }
            else
            {
                if (!IsSync)
                    mediaClient.SendText(e.Text);
                else
                    mediaClient.SendText(e.Text);
            }
        }
        else
        {
            // Without a media client the text goes by WebSocket, and in multi-control it is also
            // queued as group command 10 with the text.
            SendWsCommand(VVideoCommand.InputText(e.Text));
            if (isMultiControl)
                MultiWinMonitorViewModel.AddPaasCommand(10, 0, e.Text);
        }
    }

    #region 浏览方法

    /// <summary>
    /// (二次开发) 获取窗口缩放比例
    /// </summary>
    private void UpdatePopupPosition(Window window)
    {
        // PointToScreen returns device pixels, so dividing by the DPI scale (M11 and M22) turns
        // the position into device-independent units. Example: at 150% scaling, screen X 300
        // becomes 200, and the offset is 205.
        var source = PresentationSource.FromVisual(window);
        double scaleX = 1.0;
        double scaleY = 1.0;
        if (source != null)
        {
            scaleX = source.CompositionTarget.TransformToDevice.M11;
            scaleY = source.CompositionTarget.TransformToDevice.M22;
        }

        // 获取窗口在屏幕上的实际位置
        var windowPosition = window.PointToScreen(new Point(0, 0));

        // 减去缩小被缩放的值，记谋冻
        this.RtcParamsHorizontalOffset = windowPosition.X / scaleX + 5;
        // Fixed offsets of 5 and 28 are added to the scaled window corner.
        this.RtcParamsVerticalOffset = windowPosition.Y / scaleY + 28;
    }

    /// <summary>
    /// Only runs while the switch popup is open and the window is visible.
    /// </summary>
    private void UpdateSwitchPopupPosition(VMediaChannelView window)
    {
        if (IsSwitchPopup == false)
            return;

        if (window.IsVisible == false)
            return;

        var popup = window.SwitchPopup;
        var grid = window.xgvideo;
        var source = PresentationSource.FromVisual(grid);
        double scaleX = 1.0;
        double scaleY = 1.0;
        if (source is not null)
        {
            scaleX = source.CompositionTarget.TransformToDevice.M11;
            scaleY = source.CompositionTarget.TransformToDevice.M22;
        }

        var windowPosition = grid.PointToScreen(new Point(0, 0));
        // 减去缩小被缩放的值，记谋冻
        double windowX = windowPosition.X / scaleX;
        double windowY = windowPosition.Y / scaleY;

        // The popup is 50 narrower than the video grid and half as tall as it is wide, at least
        // 166. It is then capped at 400x195. Example: grid width 650 gives 600x300, capped to
        // 400x195; grid width 200 gives 150x166.
        var popupW = grid.ActualWidth - 50;
        var popupH = popupW * 0.5 < 166 ? 166 : popupW * 0.5;
        var popupMinW = popupW > 400 ? 400 : popupW;
        var popupMinH = popupH > 195 ? 195 : popupH;

        var targetWidth = grid.ActualWidth;
        var targetHeight = grid.ActualHeight;
        // Centres the popup over the grid. Example: grid at X 100, width 650, popup 400: 100 -
        // (400 - 650) / 2 = 225.
        popup.HorizontalOffset = windowX - (popupMinW - targetWidth) / 2;
        popup.VerticalOffset = windowY - (popupMinH - targetHeight) / 2;
        popup.Width = popupMinW;
        popup.Height = popupMinH;
    }

    /// <summary>
    /// Called on every tick of exceptTimer. Each call counts as 5 seconds, both for the countdown
    /// and for the idle counter.
    /// </summary>
    private void IsCheckExceptTime()
    {
        // While the idle window is open, no expiry or idle checks run.
        if (isNoneOpWindow) return;

        try
        {
            // 计时器
            if (Phone.IsTimePhone)
            {
                // Timed phones wait until ShowBillingRules has loaded the remaining time.
                if (!isTime_js)
                    return;

                if (Phone.isShowCountdown == 1)
                {
                    time_js -= TimeSpan.FromSeconds(5);
                    JsVisibility = Visibility.Visible;
                    // Hours come from TotalHours, so values over a day still show correctly.
                    // Example: 26h 5m 9s shows as "26:05:09".
                    JsText =
                        $"{(int)time_js.TotalHours:00}:{time_js:mm}:{time_js:ss}";
                }

                // The deadline was set in ShowBillingRules as server time plus the remaining
                // seconds.
                if (Phone.userCardType1ExceptTime <= V.ServerTime)
                {
                    Phone.residueTime = 0;
                    this.Close();
                    // The window is closed first, and the expiry dialog is queued on the UI
                    // dispatcher.
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        VDialogPageView.ShowDialog(new CloudPhoneTimeExpiredView(
                            new CloudPhoneTimeExpiredViewModel(Phone)));
                    });
                }
            }
            else
            {
                //包日及包月
                if (DateTime.TryParse(Phone.exceptTime, out var ExceptTime))
                {
                    // An unparsable exceptTime skips the expiry check. When authPhone is "1", only
                    // a notice is shown; other phones get a renew or buy prompt.
                    if (ExceptTime <= V.ServerTime && Phone.authPhone == "1")
                    {
                        this.Close();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            VDialogBox.Show(V.MainWindow,
                                "尊敬的用户，你的云手机" + Phone.diskName + "已到期，连接已断开", "系统消息",
                                MessageBoxButton.OK, new[] { "我已知悉" });
                        });
                    }
                    else if (ExceptTime <= V.ServerTime)
                    {
                        this.Close();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            // sourceType 0 offers renewal on buy page 1. sourceType 1 or 2 offers
                            // the buy page instead. If a sourceType 0 user cancels, nothing
                            // further happens.
                            if (Phone.sourceType == 0 &&
                                VDialogBox.Show(V.MainWindow,
                                    "尊敬的用户，你的云手机" + Phone.diskName + "已到期，连接已断开",
                                    "系统消息", MessageBoxButton.OKCancel, new[] { "立即续费", "取消" }))
                            {
                                BuyViewModel.ToPage = 1;
                                V.MainWindow.VM.ToBuy();
                            }
                            else if (Phone.sourceType == 1 || Phone.sourceType == 2)
                            {
                                if (VDialogBox.Show(V.MainWindow,
                                        "尊敬的用户，你的云手机" + Phone.diskName + "已到期", "系统消息",
                                        MessageBoxButton.OKCancel, new[] { "去购买", "取消" }))
                                {
                                    V.MainWindow.VM.ToBuy();
                                }
                            }
                        });
                    }
                }
            }

            //系统弹窗
            if (isGetPushFlowPopup)
            {
                // Five minutes means 60 calls of 5 seconds each.
                if (noneOpTime.TotalMinutes >= 5)
                {
                    // Set before the window is shown, so later ticks return early while it is
                    // open.
                    isNoneOpWindow = true;

                    var win = new NoneOpWindow();
                    win.Owner = View;
                    win.Closed += (s, e) =>
                    {
                        // Exiting from the idle window force-closes the stream; otherwise the idle
                        // counter restarts from zero.
                        if (win.isExit)
                        {
                            IsForceClose = true;
                            Close();
                        }
                        else
                        {
                            noneOpTime = TimeSpan.FromSeconds(0);
                            isNoneOpWindow = false;
                        }
                    };
                    win.Show();
                }
                else
                {
                    noneOpTime = noneOpTime.Add(TimeSpan.FromSeconds(5));
                }
            }
        }
        catch (Exception e)
        {
            // Errors are logged and not rethrown, so the timer keeps ticking.
            Log.Error(e, "ZalveLix");
        }
    }

    private void ExceptTimer_Tick(object sender, EventArgs e)
    {
        IsCheckExceptTime();
    }

    #endregion

    /// <summary>
    /// 重新实例化热检测 WebSocket
    /// </summary>
    private void CreateWs()
    {
        // The old client is disposed and its handlers detached, so events from a dead socket never
        // reach this view model.
        if (wsClient != null)
        {
            wsClient.Dispose();
            wsClient.MessageReceived -= OnMessageReceived;
            wsClient.ConnectionStateChanged -= WebSocketConnectStateChanged;
        }

        // With nftables the host and business port are joined; otherwise internetHttp is used as
        // the address.
        var remoteIpPort = Phone.isNftables ? Phone.internetIp + ':' + Phone.internetBusinessPort : Phone.internetHttp;
        // The card IP and token travel in the query string of the business channel URL.
        wsClient = new VWebSocket($"ws://{remoteIpPort}/businessChannel?" +
                                  $"cardIp={Phone.localIp}&token={Phone.cardToken}" +
                                  $"&type=business");
        wsClient.MessageReceived += OnMessageReceived;
        wsClient.ConnectionStateChanged += WebSocketConnectStateChanged;
    }

    private void ConnectSuccess()
    {
        // 连接成功时，解锁切换
        isSwitching = false;

        // Guarded by IsEnabled, so a running timer is not given a second Tick handler on
        // reconnection.
        if (!exceptTimer.IsEnabled)
        {
            exceptTimer.Tick += ExceptTimer_Tick;
            exceptTimer.Start();
        }

        // Started without awaiting; the loop then runs on its own.
        LoopWs();
    }

    /// <summary>
    /// Runs while the view stays loaded. Every 3 seconds it either reconnects or sends the
    /// default-input message, and it does nothing while a switch is in progress.
    /// </summary>
    private async void LoopWs()
    {
        if (View is null) return;

        while (View.IsLoaded)
        {
            try
            {
                // 如果移动端进来，不会切换
                if (!isSwitching)
                {
                    if (View.IsLoaded && wsClient?.IsConnected != true)
                    {
                        CreateWs();
                        // CreateWs has just assigned wsClient, which is why the null-forgiving
                        // operator is used here.
                        await wsClient?.ConnectAsync()!;
                        await Task.Delay(100);
                        // The 100 ms pause gives the connection state time to settle before the
                        // init commands are sent.
                        if (wsClient?.IsConnected is true)
                        {
                            WsConnectSuccessSendInit();
                        }

                        // After a reconnect attempt the loop restarts at once, skipping the
                        // 3-second wait.
                        continue;
                    }

                    // This payload is sent exactly as written on every cycle.
                    await wsClient.SendAsync("{\"type\":\"defualtInput\"}");
                }

                await Task.Delay(3000);
            }
            catch (Exception e)
            {
                Log.Error(e, nameof(LoopWs));
            }
        }
    }

    /// <summary>
    /// Sends the setup a fresh connection needs: input method, billing check, picture quality,
    /// focus, screen size request and the hidden-apps command.
    /// </summary>
    private void WsConnectSuccessSendInit()
    {
        // 用户设置 英文输入法  或 支持 中文
        SendWsCommand(VVideoCommand.InputMethod((uint)(V.UserSettings.IsNativeInputMethod ? 1 : 2)));
        // Group-control IME commands are used only when a media client exists and sync is off;
        // otherwise group command 8 (native) or 9 is queued.
        if (mediaClient != null && !IsSync)
        {
            if (V.UserSettings.IsNativeInputMethod)
                mediaClient.OpenNativeInputMethodGroupControl();
            else
                mediaClient.CloseNativeInputMethodGroupControl();
        }
        else
        {
            MultiWinMonitorViewModel.AddPaasCommand(
                V.UserSettings.IsNativeInputMethod ? 8 : 9);
        }

        // Not awaited, so the setup below runs without waiting for the HTTP calls.
        ShowBillingRules();


        //动态显示片（速度测试）
        WsDefinition(phoneWindowData?.RenderQuality ?? 5);

        // 如果重启，延迟这里不能肝
        View?.Activate();

        // Requests the phone screen size from the server.
        wsClient?.SendAsync(VVideoCommand.GetPhoneSize);

        #region 程序第一次进来不会锁帧，中间切换显示不显示手机外下有分辨率状态栏

        SendWsCommand(VVideoCommand.ShowHiddenApps);

        #endregion
    }

    /// <summary>
    /// Does anything only for timed phones.
    /// </summary>
    private async void ShowBillingRules()
    {
        if (Phone.IsTimePhone)
        {
            #region 它说这里用柬促

            try
            {
                // Counts 0 to 3, so it makes up to four start-time calls and stops on the first
                // success. An exception abandons the remaining tries silently.
                for (int count = 0; count <= 3; count++)
                {
                    var ry = await Http.GetAsync<ApiResult>(
                        $"{ApiUri.UpStartTime}?" +
                        $"userCardId={Phone.id}",
                        V.AuthorizationHeader);

                    if (ry.IsSuccess || count >= 3) break;
                }
            }
            catch
            {
            }

            #endregion

            // The remaining time comes back in seconds in "data". This call has no catch, so a
            // failure ends the method.
            var conuteTime = await Http.GetAsync<ApiResult>(
                $"{ApiUri.GetResidueTime}?" +
                $"userCardId={Phone.id}",
                V.AuthorizationHeader);

            time_js = TimeSpan.FromSeconds(conuteTime.As<int>("data"));
            isTime_js = true;
            // Sets the absolute deadline that IsCheckExceptTime compares with V.ServerTime.
            Phone.userCardType1ExceptTime = V.ServerTime.AddTicks(time_js.Ticks);
            // The flags are cleared before each dialog, so the billing rules and app
            // recommendation show only once per phone object.
            if (Phone.isShowRule == 1)
            {
                Phone.isShowRule = 0;
                VDialogPageView.ShowDialog(View,
                    new BillingRulesView(new() { Time = time_js }));
            }

            if (Phone.isFirstConnect == 1)
            {
                Phone.isFirstConnect = 0;
                VDialogPageView.ShowDialog(View,
                    new AppRecommendView(new AppRecommendViewModel(Phone, wsClient)));
            }
        }
    }

    /// <summary>
    /// Returns true, allowing the close, unless a timed phone still has time left and the socket is
    /// connected. Then it returns the dialog's result, read after ShowDialog returns, which may be
    /// null.
    /// </summary>
    private bool? ShowCloudStreamWindowCloseView()
    {
        if (Phone.IsTimePhone && Phone.residueTime != 0)
        {
            if (wsClient?.IsConnected == true)
            {
                var vm = new CloudStreamWindowCloseViewModel(Phone);
                VDialogPageView.ShowDialog(View, new CloudStreamWindowCloseView(vm));
                return vm.Result;
            }
        }

        return true;
    }

    public void BitRate(int bit)
    {
        // Level 3 and above gives 720x1280 at 30 fps, level 2 gives 540x960 at 25, and level 1
        // gives 360x640 at 20. Zero or negative keeps 720x1280 but turns auto mode on.
        var (width, height, frameRate, videoBit, auto) = bit switch
        {
            >= 3 => (720, 1280, 30, 3500, false),
            2 => (540, 960, 25, 1500, false),
            1 => (360, 640, 20, 1000, false),
            _ => (720, 1280, 30, 3500, true)
        };

        // The JSON is built by string interpolation; "enable" carries auto's Json() form inside
        // quotes.
        video?.SendData($@"{{
    ""type"":""bitrateMode"",
    ""enable"":""{auto.Json()}"", 
    ""bitrate"":{videoBit}
}}");
        video?.SendData($@"{{
    ""type"":""setVideoSize"",
    ""width"":""{width}"", 
    ""height"":""{height}"", 
    ""framerate"":{frameRate}
}}");

        // The media client uses its own quality codes: level 3 → 2, 2 → 3, 1 → 4, and any other
        // level → 1.
        mediaClient?.SetPictureQuality(width, height, frameRate,
            bit == 3 ? 2 : bit == 2 ? 3 : bit == 1 ? 4 : 1,
            auto);
    }

    #region 按钮方法

    /// <summary>
    /// Routing order: a WebRTC phone outside multi-control uses the pixel stream. A PaaS phone uses
    /// the media client, mirrored by WebSocket in multi-control, or as a group keycode when not
    /// synced. Any other phone uses a WebSocket command, plus group command 0 when synced.
    /// </summary>
    public void Home(MouseButtonEventArgs e)
    {
        e.Handled = true;
        if (Phone.isWebrtc && !isMultiControl)
        {
            video?.KeyCodeHome();
            return;
        }

        if (Phone.IsPaaS)
        {
            if (isMultiControl)
            {
                mediaClient?.Home();
                SendWsCommand(VVideoCommand.Home);
            }
            else
            {
                if (!IsSync)
                    mediaClient?.SendKeyGroupControl((int)KeyCode.KEYCODE_HOME);
                else
                    mediaClient?.Home();
            }
        }
        else
        {
            SendWsCommand(VVideoCommand.Home);
            if (IsSync)
                MultiWinMonitorViewModel.AddPaasCommand(0);
        }
    }

    /// <summary>
    /// Same routing as Home; group command 1 when synced.
    /// </summary>
    public void Back(MouseButtonEventArgs e)
    {
        e.Handled = true;
        if (Phone.isWebrtc && !isMultiControl)
        {
            video?.KeyCodeBack();
            return;
        }

        if (Phone.IsPaaS)
        {
            if (isMultiControl)
            {
                mediaClient?.Back();
                SendWsCommand(VVideoCommand.Back);
            }
            else
            {
                if (!IsSync)
                    mediaClient?.SendKeyGroupControl((int)KeyCode.KEYCODE_BACK);
                else
                    mediaClient?.Back();
            }
        }
        else
        {
            SendWsCommand(VVideoCommand.Back);
            if (IsSync)
                MultiWinMonitorViewModel.AddPaasCommand(1);
        }
    }

    /// <summary>
    /// Same routing as Home, using the app-switch key; group command 2 when synced.
    /// </summary>
    public void Switch(MouseButtonEventArgs e)
    {
        e.Handled = true;
        if (Phone.isWebrtc && !isMultiControl)
        {
            video?.KeyCodeSwitch();
            return;
        }

        if (Phone.IsPaaS)
        {
            if (isMultiControl)
            {
                mediaClient?.Switch();
                SendWsCommand(VVideoCommand.Switch);
            }
            else
            {
                if (!IsSync)
                    mediaClient?.SendKeyGroupControl((int)KeyCode.KEYCODE_APP_SWITCH);
                else
                    mediaClient?.Switch();
            }
        }
        else
        {
            SendWsCommand(VVideoCommand.Switch);
            if (IsSync)
                MultiWinMonitorViewModel.AddPaasCommand(2);
        }
    }

    /// <summary>
    /// Same routing as Home; group command 3 when synced.
    /// </summary>
    public void VolumeUp(MouseButtonEventArgs e)
    {
        e.Handled = true;
        if (Phone.isWebrtc && !isMultiControl)
        {
            video?.VolumeUp();
            return;
        }

        if (Phone.IsPaaS)
        {
            if (isMultiControl)
            {
                mediaClient?.VolumeUp();
                SendWsCommand(VVideoCommand.VolumeUp);
            }
            else
            {
                if (!IsSync)
                    mediaClient?.SendKeyGroupControl((int)KeyCode.KEYCODE_VOLUME_UP);
                else
                    mediaClient?.VolumeUp();
            }
        }
        else
        {
            SendWsCommand(VVideoCommand.VolumeUp);
            if (IsSync)
                MultiWinMonitorViewModel.AddPaasCommand(3);
        }
    }

    /// <summary>
    /// Same routing as Home; group command 4 when synced.
    /// </summary>
    public void VolumeDown(MouseButtonEventArgs e)
    {
        e.Handled = true;
        if (Phone.isWebrtc && !isMultiControl)
        {
            video?.VolumeDown();
            return;
        }

        if (Phone.IsPaaS)
        {
            if (isMultiControl)
            {
                mediaClient?.VolumeDown();
                SendWsCommand(VVideoCommand.VolumeDown);
            }
            else
            {
                if (!IsSync)
                    mediaClient?.SendKeyGroupControl((int)KeyCode.KEYCODE_VOLUME_DOWN);
                else
                    mediaClient?.VolumeDown();
            }
        }
        else
        {
            SendWsCommand(VVideoCommand.VolumeDown);
            if (IsSync)
                MultiWinMonitorViewModel.AddPaasCommand(4);
        }
    }

    #endregion

    /// <summary>
    /// Stores the whole phone as JSON under its id, with a timestamp formatted in the invariant
    /// culture.
    /// </summary>
    private async void SaveConnectInfo()
    {
        await VSQLite.InsertAsync(new CloudPhoneMountModel2()
        {
            //这一块同MyCloudPhoneViewModel里的ApiResult.As()
            id = Phone.id,
            model = Phone.Json(),
            update_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
        });
    }

    private void OnConnect()
    {
        // IsConnect makes this run once per connection; later calls return early.
        if (View is null || IsConnect)
            return;

        IsConnect = true;
        // Activation is sent through the view's dispatcher so it runs on the UI thread.
        View.Dispatcher.InvokeAsync(() =>
        {
            // 体短移动端百强的 Mini 流
            ActivateUnlessMinimized(IsMini);
        });

        SaveConnectInfo();
    }

    /// <summary>
    /// Pauses or resumes control input on both transports; whichever one is null is skipped.
    /// </summary>
    public void SetPauseSendControl(bool pause)
    {
        video?.SetPauseSendControl(pause);
        mediaClient?.SetPauseSendControl(pause);
    }
}
