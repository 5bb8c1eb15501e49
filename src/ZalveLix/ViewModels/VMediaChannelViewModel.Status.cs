/*
 * Handles the media channel's connection lifecycle and device messages: it reacts to stream
 * errors, state changes, first-frame and rotation events, and a successful connect by updating
 * visibility, loading, timers, scaling and input settings. Device messages arrive on a websocket
 * and are handled on a worker task. Binary frames carry a screenshot that is validated and written
 * to a temp file. Text frames are JSON whose "type" picks a handler. Anything that touches the
 * view is marshalled back through View.Dispatcher, because these callbacks can run off the UI
 * thread.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Reflection.Metadata;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using NAudio.Wave;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Enums;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Foundation.External;
using ZalveLix.Models;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.Views;
using ZalveLix.WindowViews;
using Windows.Win32;
using WatsonWebsocket;
using IDataObject = System.Windows.IDataObject;
using Keyboard = System.Windows.Input.Keyboard;

namespace ZalveLix.ViewModels;

public partial class VMediaChannelViewModel : ViewModelBase
{
    /// <summary>
    /// Shows the error overlay, drops the connect timer and pushes a round-trip time of 999 to the
    /// latency display so it reads as a failed link.
    /// </summary>
    void OnError(object sender, EventArgs e)
    {
        ErrorVisibility = Visibility.Visible;
        webRtcConnectTimer.Stop();
        webRtcConnectTimer = null;
        RtcParams = new WebRtcParams
        {
            CurrentRoundTripTime = 999
        };
        WebRtcLatencyState(RtcParams);
        // If the view is not loaded, this returns before the toast, the link log report and the
        // clearing of LogMessage.
        if (!View.IsLoaded)
        {
            return;
        }
        View.Dispatcher.InvokeAsync(() =>
        {
            VToastBox.Show2(View, "[5052]网络异常,请稍后尝试", 60, 170, 2000, VToastState.Warning);
        });
        // Reports the failed link with the outbound address (empty if no analysis exists) and the
        // connect start time, then clears the accumulated log so the next attempt starts fresh.
        this.ReportCardLinkLog((this.WebRtcNetAnalysis?.OutIpPort ?? ""), this.webRtcStartConnectedTime, 0, 2, this.video.LogMessage?.ToString() ?? "");
        this.video.LogMessage = null;
    }

    private void StateError()
    {
        VToastBox.Show2(View, "[5051]网络异常,请稍后尝试", 60, 170, 2000, VToastState.Warning);
    }

    /// <summary>
    /// Only Disconnected and Failed lead to teardown; Connecting, Connected and any other state are
    /// ignored.
    /// </summary>
    private void OnMediaStreamStateNotification(PaaSMediaStreamState state)
    {
        if (state != PaaSMediaStreamState.Connecting && state != PaaSMediaStreamState.Connected)
        {
            if (state != PaaSMediaStreamState.Disconnected && state != PaaSMediaStreamState.Failed)
                return;
            OnMediaStreamDisconnected();
        }
    }

    /// <summary>
    /// Polls the stream status on each timer tick; it does nothing when no media client exists.
    /// </summary>
    void OnTimeout(object sender, EventArgs e)
    {
        this.mediaClient?.GetStreamStatus();
    }

    void OnRendered(WriteableBitmap render)
    {
        Writeable = render;
    }

    /// <summary>
    /// Raised outside the UI thread, so all handling is queued on the dispatcher.
    /// </summary>
    private void OnScreenStatusCode(BY.VVideoCode code, string status)
    {
        View.Dispatcher.InvokeAsync(() =>
        {
            if (code == BY.VVideoCode.ScreenDirChanged)
            {
                // The status text carries the new screen direction as an integer, which
                // ScreenEvent receives.
                this.ScreenEvent(status.ToInt32(), 0);
            }
            else
            {
                // Only FirstFrame ends the loading state; codes other than these two are dropped.
                if (code != BY.VVideoCode.FirstFrame)
                    return;
                this.IsLoading = false;
            }
        });
    }

    /// <summary>
    /// Runs once the stream is up: it makes the embedded video window visible, marks the client
    /// Connected and records the time to first display from ShowStopwatch.
    /// </summary>
    void OnConnected()
    {
        if (EmbedMediaControl != null)
            PInvoke.ShowWindow((Windows.Win32.Foundation.HWND)EmbedMediaControl.Handle, Windows.Win32.UI.WindowsAndMessaging.SHOW_WINDOW_CMD.SW_SHOW);
        this.mediaClient?.Let(it => it.State = PaaSMediaStreamState.Connected);
        this.isReload = false;
        this.ShowStopwatch.Stop();
        this.OneFrameTime = this.ShowStopwatch.Elapsed;
        this.webRtcConnectTimer?.Stop();
        this.webRtcConnectTimer = null;
        this.WebRtcVisibility = Visibility.Visible;
        this.IsLoading = false;

        // A maximized window keeps the aspect ratio (Uniform and scale on); otherwise the video
        // fills the area.
        if (this.View.WindowState == WindowState.Maximized)
        {
            this.mediaClient?.Uniform();
            this.video?.SetScale(true);
        }
        else
        {
            this.mediaClient?.Fill();
            this.video?.SetScale(false);
        }

        // PaaS phones are driven through mediaClient and the others through video, but both start
        // statusTimer after ConnectSuccess.
        if (Phone.IsPaaS)
        {
            if (V.UserSettings.IsNativeInputMethod)
                this.mediaClient?.OpenNativeInputMethod();
            else
                this.mediaClient?.CloseNativeInputMethod();

            mediaClient?.GetStreamStatus();
            mediaClient?.SubscribeVirtualMicrophoneCamera(false, true, V.DeviceId ?? "");
            ShowApplicationAsync();

            ConnectSuccess();
            statusTimer.Start();
        }
        else
        {
            ConnectSuccess();

            statusTimer.Start();
            this.video?.GetStats();
            this.video?.SubscribeVirtualMicrophoneCamera(false, true, V.DeviceId ?? "");
            if (this.video != null)
            {
                this.video.LogMessage = null;
                // Applies the selected definition's bitrate, or 0 when nothing is selected.
                this.BitRate(this.definitionItem?.Value ?? 0);
            }

            // Under multi-control, sending control is always paused; otherwise it follows the
            // virtual key mapping setting.
            if (!this.isMultiControl)
            {
                this.video?.SetPauseSendControl(V.UserSettings.IsVirtualKeyMapping);
            }
            else
            {
                this.video?.SetPauseSendControl(true);
            }
        }

        this.View?.Focus();
    }

    /// <summary>
    /// Rotation is 0 when window and video directions match and 270 when they differ. For example,
    /// a vertical window with horizontal video gives 270. The value is stored in rotationValue and
    /// sent to both clients. Any other window direction changes nothing.
    /// </summary>
    void RotationByControl()
    {
        if (currentWindowDirection == VScreenDirection.Vertical)
        {
            if (this.currentVideoDirection == VScreenDirection.Vertical)
            {
                this.mediaClient?.ScreenOrientation(this.rotationValue = 0);
                this.video?.SetVideoRotation(this.rotationValue = 0, "WebRtcRotation2");
            }
            else
            {
                this.mediaClient?.ScreenOrientation(this.rotationValue = 270);
                this.video?.SetVideoRotation(this.rotationValue = 270, "WebRtcRotation2");
            }
        }
        else if (this.currentWindowDirection == VScreenDirection.Horizontal)
        {
            if (this.currentVideoDirection == VScreenDirection.Horizontal)
            {
                this.mediaClient?.ScreenOrientation(this.rotationValue = 0);
                this.video?.SetVideoRotation(this.rotationValue = 0, "WebRtcRotation2");
            }
            else
            {
                this.mediaClient?.ScreenOrientation(this.rotationValue = 270);
                this.video?.SetVideoRotation(this.rotationValue = 270, "WebRtcRotation2");
            }
        }
    }

    /// <summary>
    /// Both predicates match a list item to this channel by phone id alone.
    /// </summary>
    private bool IsSamePhone(PhoneItemViewModel x)
    {
        return x.Phone.id == this.Phone.id;
    }

    private bool IsSamePhoneItem(PhoneItemViewModel x)
    {
        return x.Phone.id == this.Phone.id;
    }

    /// <summary>
    /// Clears the clipboard view state so the next open builds a new view and view model.
    /// </summary>
    private void OnClipboardViewUnloaded(object sender, RoutedEventArgs e)
    {
        isReProduceText = false;
        this.ClipboardViewModel = null;
        clipboardView = null;
    }

    #region 订阅websocket消息

    /// <summary>
    /// Runs on a worker task, so the websocket thread is never blocked by parsing or file writing.
    /// </summary>
    private void OnMessageReceived(object? sender, MessageReceivedEventArgs args)
    {
        Task.Run(() =>
        {
            if (args.MessageType != WebSocketMessageType.Text)
            {
                //是字节流
                if (args.Data.Count <= 2)
                {
                    return;
                }

                // The first, last and second bytes must match fixed marker values.
                if (args.Data.First() != 0x68 || args.Data.Last() != 0x16)
                    return;

                if (args.Data[1] != 0x0a)
                {
                    return;
                }

                //协议校验
                if (Encoding.UTF8.GetString(args.Data.Slice(2, 6)) != "213212")
                {
                    return;
                }

                // Bytes 8 to 11 hold the payload length. They are reversed before conversion, so
                // on a little-endian host they are read as big-endian.
                var length = BitConverter.ToInt32(args.Data.Slice(8, 4).Reverse().ToArray());
                // The payload runs from index 12 up to the two trailing bytes. A 114-byte frame
                // gives 100 payload bytes, and the header length must equal 100.
                var bytes = args.Data.Slice(12, args.Data.Count - 2 - 12);
                if (length != bytes.Count)
                {
                    return;
                }

                //保存截图到临时文件夹
                var path = V.FileRename(Path.Combine(Path.GetTempPath(), "cutscreen/" + this.Phone.diskName + ".png"));
                Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cutscreen"));
                using var fs = new FileStream(path, FileMode.OpenOrCreate);
                fs.Write(bytes);
                View?.Dispatcher.InvokeAsync(() =>
                {
                    VToastBox.Show2(View, "截图成功", 60, 170, 2000, VToastState.Success);
                });
            }
            else
            {
                var message = Encoding.UTF8.GetString(args.Data);
                // Blank or non-JSON text is ignored.
                if (string.IsNullOrWhiteSpace(message) || !message.IsValidJson())
                    return;
                var doc = V.ParseElement(message);
                var type = V.As<string>(doc, "type");
                switch (type)
                {
                    // Records that the device keyboard is shown and switches to native input only
                    // if it is not already active.
                    case "keyboardFeedbackBean":
                        this.isKeyboard = true;
                        if (this.isNativeInputMethod)
                            return;
                        View?.Dispatcher.InvokeAsync(() =>
                        {
                            this.GetIsNativeInputMethod(true);
                            this.CreateContext("WebSocketMessageReceived");
                        });
                        break;
                    // Mirror of the previous case: the context is cleared only when native input
                    // was active.
                    case "KeyboardHidden":
                        this.isKeyboard = false;

                        if (!this.isNativeInputMethod)
                            return;
                        View?.Dispatcher.InvokeAsync(() =>
                        {
                            this.ClearContext();
                            this.GetIsNativeInputMethod(false);
                        });
                        break;
                    // Case order matters: forwarded messages sent by the current user are
                    // discarded first, so their size changes are never applied.
                    case "forwardMsg" when V.As<string>(doc, "data.userName") == V.User.username:
                        return;
                    case "forwardMsg" when V.As<string>(doc, "data.code") == "phoneSizeChange":
                        SetProportion(doc);
                        break;
                    // Size replies are applied only when their status is 0.
                    case "getPhoneSize" when VStatic.As<int>(doc, "data.status") == 0:
                        SetProportion(doc);
                        break;
                    case "reProduceText":
                    {
                        this.isReProduceText = true;
                        var text = VStatic.As<string>(doc, "data.text");
                        View?.Dispatcher.InvokeAsync(() => Clipboard.SetDataObject(text));
                        // The flag stays set for about 1500 ms after the device text is copied to
                        // the clipboard.
                        VTimer.Timerout(1500, _ =>
                        {
                            this.isReProduceText = false;
                        });
                        break;
                    }
                    case "downAdnInstallRep":
                    {
                        var msg = V.As<string>(doc, "data.msg");
                        this.View?.Dispatcher.InvokeAsync(() =>
                        {
                            VToastBox.Show2(View, msg, 60, 170, 2000, VToastState.Success);
                        });
                        return;
                    }
                    // Acts only when the agent-input setting actually changes, then resets the
                    // input context to match it.
                    case "defualtInput":
                    {
                        var isAgentInput = V.As<bool>(doc, "data.isAgentInput");
                        if (isAgentInput == this.isAgentInput)
                            return;
                        this.isAgentInput = isAgentInput;
                        View?.Dispatcher.InvokeAsync(() =>
                        {
                            this.ClearContext();
                            this.GetIsNativeInputMethod(isAgentInput);
                        });
                        break;
                    }
                    case "exitPhone":
                        View?.Dispatcher.InvokeAsync(Close);
                        break;
                }
            }
        });

        // Stores the resolution in portrait order. For example, width 1920 and height 1080 become
        // width 1080 and height 1920.
        void SetProportion(JsonElement elm)
        {
            var width = VStatic.As<int>(elm, "data.width");
            var height = VStatic.As<int>(elm, "data.height");
            if (width > height)
                (width, height) = (height, width);

            resolution = new ResolutionRatio(0, width, height, 0);
        }
    }

    #endregion
}
