/*
 * Positions and sizes a media channel window when it opens, using either a cached record for the
 * given id or the user's size and placement settings, and then handles its load, close, drag,
 * resize and move events. Resizing keeps the video's aspect ratio: WinSizeChanged stores the
 * ratio, and the WndProc hook rewrites each WM_SIZING rectangle to match it, leaving out the fixed
 * title bar and toolbar sizes. CreateContext installs the same hook. The hook also rebuilds the
 * IME context when the input language changes, moves the composition window, and forwards
 * clipboard text to the device. Commands go out through the media client or the websocket in
 * SendWsCommand. When multi-window control applies, they are queued on MultiWinMonitorViewModel
 * instead of being sent directly.
 */
using AngleSharp.Text;
using BY;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FFmpeg.AutoGen;
using Flurl.Http;
using Microsoft.Web.WebView2.Core;
using NAudio.Wave;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QRCoder;
using SkiaSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Foundation.AndroidTouch;
using ZalveLix.Foundation.External;
using ZalveLix.Models;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.Views;
using WatsonWebsocket;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.Input.Ime;
using Windows.Win32.UI.WindowsAndMessaging;
using Clipboard = System.Windows.Clipboard;
using Enums = ZalveLix.Foundation.Enums;
using Ime = Windows.Win32.UI.Input.Ime;
using InputMethod = System.Windows.Input.InputMethod;
using Keys = System.Windows.Forms.Keys;
using MessageBox = System.Windows.MessageBox;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Size = System.Drawing.Size;
using WPoint = System.Windows.Point;

namespace ZalveLix.ViewModels
{
    public partial class VMediaChannelViewModel : ViewModelBase
    {
        /// <summary>
        /// Static handle to this view model, so other code can reach it without a reference; only
        /// its getter is public.
        /// </summary>
        public static VMediaChannelViewModel Self { get; private set; }

        private Window clipboardView;
        private WebRTCModel webRTC;
        private VMediaStreamChannel video;
        private PaaSMediaStream mediaClient;
        private BY.VVideoRenderer renderer;
        private readonly DispatcherTimer statusTimer;
        private bool isVideoStatus;
        private VWebSocket wsClient;
        private Enums.VScreenDirection currentVideoDirection;
        private Enums.VScreenDirection currentWindowDirection;
        private bool isMouseDown;
        private bool isLoaded;
        private readonly DispatcherTimer exceptTimer;
        /// <summary>
        /// Set back to zero by every SendWsCommand call.
        /// </summary>
        TimeSpan noneOpTime = TimeSpan.FromSeconds(0);
        private DateTime lastRecordedTime = DateTime.MinValue;
        private Point? lastMousePosition = null;
        private const double DistanceThreshold = 5; // 移动距离阈值（像素）
        private bool isTime_js;
        private TimeSpan time_js;
        private bool? isTimeExit;
        public bool isReProduceText = false;
        private bool isNoneOpWindow = false;
        private bool isGetPushFlowPopup = false;
        private bool isBlow = false;
        private bool isShakeit = false;
        private bool isReload;
        /// <summary>
        /// Set by Close just before the view closes, so Closing can tell a close started in code
        /// from one started by the user.
        /// </summary>
        private bool isProgrammaticClose;

        // 输入法-------
        private HWND _defaultImeWnd;
        private HIMC _currentContext, _previousContext;
        private HwndSource _hwndSource;
        private bool _isUpdatingCompositionWindow;
        public bool isAgentInput;
        private bool isNativeInputMethod;
        /// <summary>
        /// Fixed chrome sizes in pixels. The WM_SIZING handler subtracts them before applying
        /// AspectRatio, so only the video area keeps the ratio.
        /// </summary>
        private int TitleBarHeight = 28;
        private int ToolBarWidth = 42;
        /// <summary>
        /// Width divided by height of the video area: 16/9 when the window is wider than tall,
        /// otherwise 9/16. It is set in WinSizeChanged and read by the WM_SIZING handler.
        /// </summary>
        private double AspectRatio;
        /// <summary>
        /// Native handle of the button-configuration popup. WinLocationChanged moves it along with
        /// the window.
        /// </summary>
        private HWND ButtonConfigPopupHandle;
        #region 属性
        public ZalveLix.Views.VMediaChannelView View { get; set; }
        public ClipboardViewModel ClipboardViewModel { get; private set; }
        [ObservableProperty]
        private CloudPhoneModel phone;
        [ObservableProperty]
        string title;
        [ObservableProperty]
        bool isConnect;
        [ObservableProperty]
        System.Windows.Visibility webRtcVisibility;
        [ObservableProperty]
        System.Windows.Visibility rgbVisibility;
        [ObservableProperty]
        bool isDefinitionOpenPopup;
        [ObservableProperty]
        bool isResolutionOpenPopup;
        [ObservableProperty]
        private string definition;
        [ObservableProperty]
        private List<VItemViewModel<int>> definitions;

        [ObservableProperty]
        private WebRtcParams rtcParams;
        [ObservableProperty]
        private bool showRtcParams;

        private VItemViewModel<int> definitionItem;
        private KeyMapping keyMapping;
        // 按键映射面板
        #endregion

        public bool IsForceClose { get; internal set; }
        private PhoneWindowDataModel phoneWindowData;
        public bool IsSync { get; private set; }
        private bool isKeyboard;
        private bool isRotation;
        private int rotationValue = 0;
        private int touchCount = 0;
        private ResolutionRatio resolution;
        private DispatcherTimer webRtcConnectTimer;
        private DateTime webRtcStartConnectedTime;
        private bool isWebRtcLog;
        private Stopwatch ShowStopwatch;

        private bool _isDragging;
        private WPoint _startPoint;

        bool isSwitching = false;
        private string renderQualityPath;

        private int renderQuality;
        private int authReConnectCount;
        private bool isAdjustMenu;
        /// <summary>
        /// Size thresholds for showing the safety tips: the first pair applies to portrait windows
        /// and the second to landscape windows.
        /// </summary>
        private readonly WPoint SafetyTipsXY1 = new(300, 400);
        private readonly WPoint SafetyTipsXY2 = new(600, 280);
        private string keyFileMapping => Path.Combine(V.UserDataDir, "key_mapping.json");
        /// <summary>
        /// True only when synchronize mode is on, this window is synced, and this instance is the
        /// monitor's main sync view model. In that case SendWsCommand queues commands instead of
        /// sending them.
        /// </summary>
        private bool isMultiControl => IsSynchronize && IsSync && (MultiWinMonitorViewModel.Self?.MainMediaSyncVM == this);

        /// <summary>
        /// Clears the WS_SYSMENU bit (0x80000) from the native window style, which removes the
        /// system menu and the caption buttons.
        /// </summary>
        private void RemoveWindowButtons()
        {

            HwndSource source = (HwndSource)PresentationSource.FromVisual(View);  // 获取窗口句柄
            int style = PInvoke.GetWindowLong((HWND)source.Handle, WINDOW_LONG_PTR_INDEX.GWL_STYLE);                             // 获取窗口样式

            PInvoke.SetWindowLong((HWND)source.Handle, WINDOW_LONG_PTR_INDEX.GWL_STYLE, style & ~0x80000);       // 取消窗口样式对关闭按钮的设置        
        }
        public System.Action Closed { get; set; }
        public bool IsTileMode { get; set; }

        /// <summary>
        /// Sync windows, or any window when IsPosWindow is on, reuse the size and position cached
        /// for this id. All other windows take their size and placement from the settings.
        /// </summary>
        public static void Set(Views.VMediaChannelView window, long id, bool sync = false)
        {
            if (sync || V.UserSettings.IsPosWindow)
            {
                ApplyCachedSizeAndPosition(window, id);
                return;
            }

            ApplySettingsSize(window);
            ApplySettingsPosition(window);
        }

        /// <summary>
        /// A numeric WindowSize setting is taken as the width, with the height set to 16:9
        /// portrait; for example, 450 gives 450×800. Otherwise the 480 or 320 presets apply. If no
        /// setting matches, the window keeps the size it already has.
        /// </summary>
        private static void ApplySettingsSize(Views.VMediaChannelView window)
        {
            if (!string.IsNullOrWhiteSpace(V.UserSettings.WindowSize) &&
                double.TryParse(V.UserSettings.WindowSize, out var customWidth))
            {
                window.Width = customWidth;
                window.Height = customWidth * 16 / 9;
                return;
            }

            if (V.UserSettings.Is480Window)
            {
                window.Width = 480;
                window.Height = 853;
            }
            else if (V.UserSettings.Is320Window)
            {
                window.Width = 320;
                window.Height = 568;
            }
        }

        /// <summary>
        /// Overlay placement is used only when other windows are open. With just one entry in
        /// OpenedWindows, SetOverlayPosition returns without setting any location.
        /// </summary>
        private static void ApplySettingsPosition(Views.VMediaChannelView window)
        {
            if (V.UserSettings.IsOverlayWindow && V.OpenedWindows.Count > 0)
            {
                SetOverlayPosition(window);
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private static void ApplyCachedSizeAndPosition(Views.VMediaChannelView window, long id)
        {
            // The value 2 matches the ordinal of WPF's WindowState.Maximized. A maximized record
            // skips the saved bounds entirely.
            var cachedData = VSQLite.Select<PhoneWindowDataModel, long>(id);
            if (cachedData?.WindowState == 2)
            {
                window.WindowState = WindowState.Maximized;
                return;
            }

            if (cachedData != null && IsPositionValid(cachedData))
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = cachedData.X;
                window.Top = cachedData.Y;
                window.Width = cachedData.Width;
                window.Height = cachedData.Height;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        /// <summary>
        /// Checks only the saved top-left corner against the work area, not the width or height.
        /// For example, X = -10 fails, so the window opens centered instead.
        /// </summary>
        private static bool IsPositionValid(PhoneWindowDataModel data)
        {
            var screenBounds = SystemParameters.WorkArea;
            return data.X >= 0 && data.X <= screenBounds.Width && data.Y >= 0 && data.Y <= screenBounds.Height;
        }

        /// <summary>
        /// Cascades the new window 30 units right of and below the lowest window already open.
        /// </summary>
        private static void SetOverlayPosition(Views.VMediaChannelView window)
        {
            var hasOpenedWindow = V.OpenedWindows.Count > 1;
            if (!hasOpenedWindow) return;
            (double maxTop, double maxLeft) = FindTopMostWindow(window);
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = maxLeft + 30;
            window.Top = maxTop + 30;
        }

        /// <summary>
        /// Despite its name, this picks the open window whose top edge has the largest Y, which is
        /// the lowest one on screen, and returns that window's left edge too. Windows are looked up
        /// by their DiskName title; any window that is not found, or whose rectangle cannot be
        /// read, is skipped. If no window qualifies, the result is (0, 0), which places the new
        /// window at (30, 30).
        /// </summary>
        private static (double maxTop, double maxLeft) FindTopMostWindow(Views.VMediaChannelView excludeWindow)
        {
            double maxTop = 0;
            double maxLeft = 0;
            foreach (var openWindow in V.OpenedWindows.Values)
            {
                if (openWindow == excludeWindow) continue;

                if (PInvoke.GetWindowRect(PInvoke.FindWindow(null, openWindow.DiskName), out var rect))
                {
                    // A strict comparison, so on a tie the first window enumerated wins.
                    if (rect.Y > maxTop)
                    {
                        maxTop = rect.Y;
                        maxLeft = rect.X;
                    }
                }
            }

            return (maxTop, maxLeft);
        }

        // 加载控件
        public async void Loaded()
        {
            if (View == null) return;

            isLoaded = true;
            // The agent-input flag starts from the native-input-method setting.
            isAgentInput = V.UserSettings.IsNativeInputMethod;
            RemoveWindowButtons();
            GetIsNativeInputMethod(false);

            Connect();
            LoadKeyMappingState();
  
            // Awaited after Connect and key-mapping setup, so the menu is adjusted only once the
            // popup flag is known.
            isGetPushFlowPopup = await VLogic.GetPushFlowPopup();
            AdjustMenuVisibility(true);
        }
    
        public void Closing(System.ComponentModel.CancelEventArgs e)
        {
            if (isProgrammaticClose)
            {
                // A close started in code on the main sync window first tells the monitor, through
                // SyncOperate(1).
                if (MultiWinMonitorViewModel.Self?.MainMediaSyncVM == this)
                {
                    MultiWinMonitorViewModel.Self?.SyncOperate(1);
                }
            }

            if (!IsForceClose)
            {
                // Unless the close is forced, a close dialog is shown. A null result while logged
                // in cancels the close, and the programmatic flag is reset so a later close by the
                // user is not treated as one started in code.
                isTimeExit = ShowCloudStreamWindowCloseView();
                if (V.IsLogin)
                {
                    if (isTimeExit == null)
                    {
                        e.Cancel = true;
                        isProgrammaticClose = false;
                        return;
                    }
                }
            }
        }

        public void Close()
        {
            // Must be set before View.Close, because Closing runs inside that call and reads the
            // flag.
            isProgrammaticClose = true;
            View?.Close();
        }

        public void SetGlobalMute(bool mute)
        {
            // Audio playout is turned on when mute is false, and off when mute is true.
            mediaClient?.SetAudioPlayout(!mute);
        }

        public void TogglePinned()
        {
            IsPinned = !IsPinned;
            if (View != null)
                View.Topmost = IsPinned;
            PinnedIcon = IsPinned ? "/Resource/Images/pinned_on_icon.png" : "/Resource/Images/pinned_off_icon.png";
        }

        public void Minimized()
        {
            if (View == null) return;
            View.WindowState = WindowState.Minimized;
        }

        public void Maximized(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (View == null) return;
            // Marks the routed event as handled so it stops here.
            e.Handled = true;
            // Switches only between Normal and Maximized; a minimized window goes to Normal.
            View.WindowState = View.WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
        }

        public void WindowLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Dragging and double-click maximize are both disabled while button configuration is
            // active.
            if (this.IsButtonConfig) return;

            if (e.ClickCount == 2)
            {
                View.WindowState = View.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            }
            else
            {
                _isDragging = true;
                // The press point relative to the source element. WindowMove measures the drag
                // distance from it, and uses it to re-anchor a window being restored from
                // maximized.
                _startPoint = e.GetPosition(e.Source as FrameworkElement);
            }
        }

        public void WindowLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            _isDragging = false;
        }

        public void WindowMove(System.Windows.Input.MouseEventArgs e)
        {
            if (!_isDragging) return;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Vector diff = e.GetPosition(e.Source as FrameworkElement) - _startPoint;
                // A drag starts only after the pointer moves more than 5 units, so plain clicks do
                // not start a DragMove.
                if (diff.Length > 5)
                {
                    // Cleared before DragMove, because DragMove runs its own mouse loop and takes
                    // the button release.
                    _isDragging = false;
                    if (View.WindowState == WindowState.Maximized)
                    {

                        // The horizontal position of the press as a fraction of the maximized
                        // width. For example, a press at 960 on a 1920-wide window gives 0.5;
                        // after restoring to a width of 400, Left becomes mouseX − 200, so the
                        // cursor stays at the same relative spot.
                        double originalWidth = _startPoint.X / View.ActualWidth;
                        View.WindowState = WindowState.Normal;
                        WPoint mousePos = e.GetPosition(null);
                        View.Left = mousePos.X - View.Width * originalWidth;
                        View.Top = mousePos.Y - _startPoint.Y;
                        View.DragMove();
                    }
                    else
                    {
                        View.DragMove();
                    }
                }
            }
        }

        /// <summary>
        /// The RTC parameter overlay appears only while the window is active and video status is
        /// on.
        /// </summary>
        public void WinActivated()
        {
            if (!isVideoStatus) return;
            ShowRtcParams = true;
        }

        public void WinDeactivated()
        {
            if (!isVideoStatus) return;
            ShowRtcParams = false;
        }

        public void WinSizeChanged(System.Windows.SizeChangedEventArgs e)
        {
            if (View == null) return;
            // Portrait windows need a width above 300 and a height above 400 to show the safety
            // tips; landscape windows need a width above 600 and a height above 280. For example,
            // 320×568 shows them, while 300×568 hides them.
            if (View.Height > View.Width)
            {
                SafetyTipsVisibile = (View.Width <= SafetyTipsXY1.X || View.Height <= SafetyTipsXY1.Y) ?
                    System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
            else
            {
                SafetyTipsVisibile = (View.Width <= SafetyTipsXY2.X || View.Height <= SafetyTipsXY2.Y) ?
                    System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
            UpdateSwitchPopupPosition(View);

            // A square window counts as vertical and gets the 9/16 ratio.
            currentWindowDirection = e.NewSize.Width > e.NewSize.Height ? Enums.VScreenDirection.Horizontal : Enums.VScreenDirection.Vertical;

            AspectRatio = e.NewSize.Width > e.NewSize.Height ? 16.0 / 9 : 9.0 / 16;
            SaveSizeAndLocation();

            // Passes true when the window got shorter.
            AdjustMenuVisibility(e.NewSize.Height < e.PreviousSize.Height);

            // Keeps the title bar from moving above the top of the screen.
            View.Top = View.Top < 0 ? 0 : View.Top;
            if (View.WindowState == WindowState.Maximized)
            {
                // Maximized windows letterbox the video with Uniform scaling; normal windows
                // stretch it to fill, since WM_SIZING already keeps their ratio.
                RgbStretch = Stretch.Uniform;
                mediaClient?.Uniform();
                video?.SetScale(true);
            }
            else
            {
                RgbStretch = Stretch.Fill;
                mediaClient?.Fill();
                video?.SetScale(false);
            }

            WebRtcRotation2();
            VideoDirection();

            // Popup positions are updated only while video status is on.
            if (!isVideoStatus) return;
            UpdatePopupPosition(View);
        }

        public void WinLocationChanged()
        {
            SaveSizeAndLocation();
            UpdateSwitchPopupPosition(View);

            if (this.IsButtonConfig)
            {
                if (View != null && ButtonConfigPopupHandle != HWND.Null)
                {
                    // Converts the window's position to pixels with the screen zoom factor; for
                    // example, Left 100 at a zoom of 1.5 gives x = 150. The handle −2 is
                    // HWND_NOTOPMOST. AreaWidth and AreaHeight are passed without scaling.
                    var screenZoom = V.GetScreenZoomFactor(this.View);
                    PInvoke.SetWindowPos(ButtonConfigPopupHandle, new HWND(new IntPtr(-2)),
                            (int)(View.Left * screenZoom), (int)(View.Top * screenZoom), (int)this.AreaWidth, (int)this.AreaHeight, 0);
                }
            }

            if (!isVideoStatus || View == null) return;
            UpdatePopupPosition(View);

        }

        public void WindowStateChanged()
        {
            var window = View;
            if (window == null) return;
        }

        public void PanelSizeChanged(System.Windows.SizeChangedEventArgs e)
        {
            if (mediaClient != null && keyMapping != null)
            {
                // Uses the embedded media control's actual size when it exists, and the panel's
                // new size otherwise.
                var actualWidth = EmbedMediaControl?.ActualWidth ?? e.NewSize.Width;
                var actualHeight = EmbedMediaControl?.ActualHeight ?? e.NewSize.Height;

                // Zero sizes, as in a collapsed layout, are not passed to the key mapping.
                if (actualWidth > 0 && actualHeight > 0)
                {

                    keyMapping.UpdateRenderSize(actualWidth, actualHeight);
                }
            }
        }
        private void WebSocketMessageReceived(object sender, MessageReceivedEventArgs args)
        {
            // Runs on the view's dispatcher. The payload is UTF-8 JSON; a message that
            // deserializes to null is logged as an error with its raw text, and any exception
            // thrown while handling it is logged as a warning.
            View?.Dispatcher.InvokeAsync(async () =>
            {
                try
                {
                    var messageData = Encoding.UTF8.GetString(args.Data);

                    var response = JsonConvert.DeserializeObject<VVideoResponse<string>>(messageData);
                    if (response == null)
                    {
                        Serilog.Log.Error($"{Phone.diskName} {Phone.resourceId} 服务器发送消息：{messageData}");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Serilog.Log.Warning($"{Phone.diskName} {Phone.resourceId} WebSocketListenerException：{ex.Message}");
                }
            });
        }
        private void WebSocketConnectStateChanged(object sender, (bool, string) data)
        {
            Serilog.Log.Warning("{0} {1} connect state {2}", Phone.diskName, Phone.resourceId, data.Item1);
        }
        /// <summary>
        /// Every call resets noneOpTime. Under multi-control, the command text is inserted
        /// unchanged into a JSON envelope of type "fd" and queued on the monitor, so it must
        /// already be valid JSON. Otherwise it is sent on the websocket when isWs is set and a
        /// client exists. If isWs is false, nothing is sent.
        /// </summary>
        private async void SendWsCommand(string command, bool isWs = true, bool isMulti = true)
        {
            noneOpTime = TimeSpan.FromSeconds(0);
            if (isMultiControl & isMulti)
            {

                MultiWinMonitorViewModel.AddWsCommand("{\r\n    \"type\":\"fd\",\r\n    \"data\":" + command + "\r\n}");
                return;
            }
            else if (isWs)
            {
                if (wsClient == null) return;
                await wsClient.SendAsync(command);
            }

        }
        private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {

            switch ((uint)msg)
            {
                // Keeps the window's ratio while the user drags a border. The chrome is
                // subtracted, one side of the video area is fixed, and the other side is derived
                // from AspectRatio. For example, with a ratio of 9/16 and the right edge dragged
                // to a width of 402, the video width is 360, the video height is 640, and the
                // window becomes 402×668.
                case PInvoke.WM_SIZING:
                    var rect = Marshal.PtrToStructure<RECT>(lParam);

                    // Calculate the width and height of the window
                    int width = rect.right - rect.left;
                    int height = rect.bottom - rect.top;

                    // Determine which edge or corner is being resized
                    int edge = wParam.ToInt32();
                    var screenBounds = SystemParameters.WorkArea;
                    int maxScreenHeight = (int)screenBounds.Height;
                    var videoWidth = width - ToolBarWidth;
                    var videoHeight = height - TitleBarHeight;
                    int newVideoWidth, newVideoHeight;
                    // Left and right edges and all four corners use the width as the base; only
                    // the top and bottom edges use the height.
                    if (edge == 1 || edge == 2 || edge == 4 || edge == 5 || edge == 7 || edge == 8)
                    {
                        // 调整左右边或左右角时，以宽度为基准
                        newVideoWidth = videoWidth;
                        newVideoHeight = (int)(newVideoWidth / AspectRatio);
                    }
                    else
                    {
                        // 调整上下边或上下角时，以高度为基准
                        newVideoHeight = videoHeight;
                        newVideoWidth = (int)(newVideoHeight * AspectRatio);
                    }

                    // 最终的窗口大小
                    int newWindowWidth = newVideoWidth + ToolBarWidth;
                    int newWindowHeight = newVideoHeight + TitleBarHeight;

                    // 检查是否超过屏幕高度
                    if (View?.WindowState != WindowState.Maximized && newWindowHeight > maxScreenHeight)
                    {
                        newWindowHeight = maxScreenHeight;
                        newVideoHeight = newWindowHeight - TitleBarHeight;
                        newVideoWidth = (int)(newVideoHeight * AspectRatio);
                        newWindowWidth = newVideoWidth + ToolBarWidth;
                    }

                    // 根据调整的边框设置新的窗口矩形
                    switch (edge)
                    {
                        case 1: // WMSZ_LEFT
                            rect.left = rect.right - newWindowWidth;
                            rect.bottom = rect.top + newWindowHeight;
                            break;
                        case 2: // WMSZ_RIGHT
                            rect.right = rect.left + newWindowWidth;
                            rect.bottom = rect.top + newWindowHeight;
                            break;
                        case 3: // WMSZ_TOP
                            rect.top = rect.bottom - newWindowHeight;
                            rect.right = rect.left + newWindowWidth;
                            break;
                        case 4: // WMSZ_TOPLEFT
                            rect.left = rect.right - newWindowWidth;
                            rect.top = rect.bottom - newWindowHeight;
                            break;
                        case 5: // WMSZ_TOPRIGHT
                            rect.right = rect.left + newWindowWidth;
                            rect.top = rect.bottom - newWindowHeight;
                            break;
                        case 6: // WMSZ_BOTTOM
                            rect.bottom = rect.top + newWindowHeight;
                            rect.right = rect.left + newWindowWidth;
                            break;
                        case 7: // WMSZ_BOTTOMLEFT
                            rect.left = rect.right - newWindowWidth;
                            rect.bottom = rect.top + newWindowHeight;
                            break;
                        case 8: // WMSZ_BOTTOMRIGHT
                            rect.right = rect.left + newWindowWidth;
                            rect.bottom = rect.top + newWindowHeight;
                            break;
                    }

                    // Update the window's rectangle
                    Marshal.StructureToPtr(rect, lParam, true);
                    handled = true;
                    break;
                case PInvoke.WM_INPUTLANGCHANGE:
                    // The context is rebuilt only when the hook is already attached, since
                    // _hwndSource is set at that point.
                    if (_hwndSource != null)
                    {
                        // 重建输入法上下文
                        CreateContext();
                    }
                    break;
                case PInvoke.WM_IME_COMPOSITION:
                    UpdateCompositionWindow();
                    break;

                case PInvoke.WM_CLIPBOARDUPDATE:
                    // While isReProduceText is set, clipboard updates are ignored.
                    if (!isReProduceText)
                    {
                        SendClipboardDataAsync();
                    }
                    break;
            }
            // Returns zero for every message; only WM_SIZING sets handled, so all other messages
            // still reach default processing.
            return IntPtr.Zero;
        }
        private void SendClipboardDataAsync()
        {
            // Reads the clipboard on the view's dispatcher thread. Only Unicode text is forwarded;
            // other formats are ignored.
            View?.Dispatcher.InvokeAsync(() =>
            {
                IDataObject clipboard = Clipboard.GetDataObject();
                if (clipboard.GetDataPresent(DataFormats.UnicodeText))
                {
                    string text = (string)clipboard.GetData(DataFormats.UnicodeText);
                    SendClipboardData(text);
                }
            });
        }
        public void SendClipboardData(string data)
        {
            // Without multi-control, text goes through the media client when one exists; otherwise
            // it is sent as agent input or as a cutting command. Under multi-control, the
            // websocket command is queued for all windows, and the text is also pasted through
            // this window's media client and queued as Paas command 10.
            if (mediaClient != null && !isMultiControl)
            {
                mediaClient.SendToClipboardAndExecutePaste(data);
            }
            else if (isAgentInput)
                SendWsCommand(VVideoCommand.InputText(data, 1));
            else
                SendWsCommand(VVideoCommand.Cutting(data));

            if (isMultiControl)
            {
                mediaClient?.SendToClipboardAndExecutePaste(data);
                MultiWinMonitorViewModel.AddPaasCommand(10, 0, data);
            }
        }
        public bool GetAgentInput()
        {
            return isAgentInput;
        }
        public void UpdateCompositionWindow()
        {

            // The IME context is created lazily. If it still cannot be obtained, or the window
            // source is missing, nothing is done.
            if (_currentContext == IntPtr.Zero)
            {
                CreateContext();
                if (_currentContext == IntPtr.Zero)
                    return;
            }
            if (_hwndSource == null)
                return;
            SetCompositionWindow();

        }
        private unsafe void SetCompositionWindow()
        {
            if (View == null)
                return;

            var hIMC = _currentContext;
            if (_hwndSource == null)
                throw new ArgumentNullException(nameof(_hwndSource));
            // Style 0x0002 is CFS_POINT, which places the composition window at a fixed point 80
            // units above the bottom of the view; for example, a height of 853 gives y = 773.
            var compForm = new Ime.COMPOSITIONFORM
            {
                dwStyle = 0x0002,
                ptCurrentPos = new System.Drawing.Point(0, (int)View.Height - 80)
            };
            PInvoke.ImmSetCompositionWindow(hIMC, &compForm);
        }
        /// <summary>
        /// Turns the IME off and resumes it, then enables and suspends it again, so the view always
        /// ends with input enabled and suspended.
        /// </summary>
        private void RefreshInputMethodEditors()
        {
            if (View == null)
                return;

            if (InputMethod.GetIsInputMethodEnabled(View))
            {
                InputMethod.SetIsInputMethodEnabled(View, false);
            }

            if (InputMethod.GetIsInputMethodSuspended(View))
            {
                InputMethod.SetIsInputMethodSuspended(View, false);
            }
            InputMethod.SetIsInputMethodEnabled(View, true);
            InputMethod.SetIsInputMethodSuspended(View, true);
        }
        private void CreateContext([CallerMemberName] string name = null)
        {
            if (View == null)
                return;

            // Clearing first restores any earlier context and removes the hook, so WndProc is
            // never hooked twice, even when a language change triggers this call from inside
            // WndProc.
            ClearContext();
            _hwndSource = (HwndSource)PresentationSource.FromVisual(this.View);

            // 获取输入法句柄
            _defaultImeWnd = PInvoke.ImmGetDefaultIMEWnd(HWND.Null);
            if (_defaultImeWnd == IntPtr.Zero)
            {
                RefreshInputMethodEditors();
                _defaultImeWnd = PInvoke.ImmGetDefaultIMEWnd((HWND)_hwndSource.Handle);
                if (_defaultImeWnd == IntPtr.Zero)
                    _defaultImeWnd = PInvoke.ImmGetDefaultIMEWnd(PInvoke.GetForegroundWindow());

            }
            if (_defaultImeWnd == IntPtr.Zero) return;

            // 获取输入法上下文
            _currentContext = PInvoke.ImmGetContext(_defaultImeWnd);
            if (_currentContext == IntPtr.Zero)
            {
                _currentContext = PInvoke.ImmGetContext((HWND)_hwndSource.Handle);
            }
            // The returned context is kept so that ClearContext can put it back on the window.
            _previousContext = PInvoke.ImmAssociateContext((HWND)_hwndSource.Handle, _currentContext);

            // 添加自定义窗口消息处理函数
            _hwndSource.AddHook(WndProc);

            VIMENative.GetTextFrameworkThreadManager()?.SetFocus(IntPtr.Zero);
        }
        /// <summary>
        /// Undoes CreateContext: it restores the previous context, releases the current one, and
        /// unhooks WndProc. The reset fields make the next UpdateCompositionWindow create a fresh
        /// context.
        /// </summary>
        private void ClearContext()
        {
            if (_hwndSource == null) return;

            if (_previousContext != HIMC.Null)
                PInvoke.ImmAssociateContext((HWND)_hwndSource.Handle, _previousContext);

            if (_currentContext != HIMC.Null && _defaultImeWnd != HWND.Null)
                PInvoke.ImmReleaseContext(_defaultImeWnd, _currentContext);

            _currentContext = HIMC.Null;
            _defaultImeWnd = HWND.Null;

            _hwndSource.RemoveHook(WndProc);
            _hwndSource = null;
        }

    }
}
