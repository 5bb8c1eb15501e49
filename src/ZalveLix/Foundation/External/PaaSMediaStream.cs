/*
 * Wraps the cloud phone SDK client for one cloud phone. SetWebRtcInfo caches connection details
 * from a CloudPhoneModel, Start opens the video stream into a window handle, and the command
 * methods forward keys, touches, text, app, preview and file operations to the base class using
 * the cached instanceId, controlServer, internalIp and controlToken. SDK callbacks, overridden
 * below, update State and re-raise as Action properties that consumers assign. SetWebRtcInfo must
 * finish before Start or any command: these return early, return false or return -2 while any of
 * the four cached strings is blank. Clients is a shared static registry keyed by long.
 */
#nullable disable
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using Newtonsoft.Json;
using static ZalveLix.Foundation.External.PaaSSdk;
using Serilog;

using ZalveLix.Business;
using ZalveLix.Models;

namespace ZalveLix.Foundation.External;

/// <summary>
/// PaaS流媒体客户端
/// </summary>
public class PaaSMediaStream : PaaSClient
{
    #region 类成员属性

    /// <summary>
    /// Written by Start, Stop and OnConnectionStatusChanged. IsConnected reads it, so the key-press
    /// methods only send while it is Connected.
    /// </summary>
    public PaaSMediaStreamState State { get; set; }

    #endregion

    #region 事件

    /// <summary>
    /// Raised after State changes in Start, Stop and OnConnectionStatusChanged. For connection
    /// statuses the switch does not map, it is still raised, carrying the unchanged State.
    /// </summary>
    public Action<PaaSMediaStreamState> ConnectStatus { get; set; }
    /// <summary>
    /// The remaining Action properties are null until a consumer assigns them; every raise below
    /// uses ?. or a null check, so an unassigned one is skipped.
    /// </summary>
    public Action<int, int> FrameResolutionChanged { get; set; }
    public Action<int, string> AuthResult { get; set; }
    public Action FirstFrameRendered { get; set; }
    public Action<bool> KeyboardShowOrHidden { get; set; }
    /// <summary>
    /// Raised only for code 0, with the SDK's image pointer cast to nint and the byte count.
    /// </summary>
    public Action<nint, int> PreviewResponse { get; set; }
    public Action<WebRtcParams> StreamStatus { get; set; }
    /// <summary>
    /// Receives type, x, y, width and height; the scroll values from OnMouseChanged are not passed
    /// on.
    /// </summary>
    public Action<int, int, int, int, int> MouseChanged { get; set; }
    public Action<int, string> ScreenShotStatus { get; set; }
    public Action<string> ClipboardChanged { get; set; }
    public Action<int, string, string> SubscribeAppMessage { get; set; }
    public Action<bool, int, int, int> CameraNotify { get; set; }
    public Action<string> ServerMsgNotice { get; set; }
    public Action<string, string> CustomMessage { get; set; }
    public Action<string, int, string, int> SystemRootResult { get; set; }
    public Action<string, int, string, string> GpsVariationChange { get; set; }
    /// <summary>
    /// Raised with the parsed app list only when OnGetAllAppListResponse gets code 0.
    /// </summary>
    public Action<List<AppPackageModel>> CloudPhoneAppInfoListResult { get; set; }
    /// <summary>预览状态事件：type=0=start, type=1=stop</summary>
    public Action<int, int, string> PreviewStatus { get; set; }

    #endregion

    #region 类成员方法

    /// <summary>
    /// Connection details filled by SetWebRtcInfo. The command methods read instanceId,
    /// controlServer, internalIp and controlToken. Start also reads videoToken, iceServer and
    /// videoSignalTcp. name is used only in log text.
    /// </summary>
    private string name;
    private string instanceId;
    private string internalIp;
    private string videoToken;
    private string iceServer;
    private string videoSignalTcp;
    private string controlServer;
    private string controlToken;
    /// <summary>
    /// Read-only view of the cached instance id for code in the same assembly.
    /// </summary>
    internal string InstanceId => instanceId;

    /// <summary>
    /// Each required part of paasConnectInfo is checked in turn. The first null one is logged and
    /// the method returns, leaving every cached field with its previous value. Callers should await
    /// the task before calling Start, because fields are assigned across two awaits.
    /// </summary>
    public async ValueTask SetWebRtcInfo(CloudPhoneModel phone)
    {
        if (phone.paasConnectInfo == null)
        {
            Log.Warning("[PaaS预览] SetWebRtcInfo 跳过: paasConnectInfo 为 null diskName={name}", phone.diskName);
            return;
        }

        if (phone.paasConnectInfo.vclustersPaasStreamToken == null)
        {
            Log.Warning("[PaaS预览] SetWebRtcInfo 跳过: vclustersPaasStreamToken 为 null diskName={name}", phone.diskName);
            return;
        }

        if (phone.paasConnectInfo.instanceInfo == null)
        {
            Log.Warning("[PaaS预览] SetWebRtcInfo 跳过: instanceInfo 为 null diskName={name}", phone.diskName);
            return;
        }

        if (phone.paasConnectInfo.instanceInfo.forwardServer == null)
        {
            Log.Warning("[PaaS预览] SetWebRtcInfo 跳过: forwardServer 为 null diskName={name}", phone.diskName);
            return;
        }

        if (phone.paasConnectInfo.vclustersPaasControlToken == null)
        {
            Log.Warning("[PaaS预览] SetWebRtcInfo 跳过: vclustersPaasControlToken 为 null diskName={name}", phone.diskName);
            return;
        }

        if (phone.paasConnectInfo.vclustersPaasStreamToken.signalInfo == null)
        {
            Log.Warning("[PaaS预览] SetWebRtcInfo 跳过: signalInfo 为 null diskName={name}", phone.diskName);
            return;
        }

        // Probes the publicIp of every forward server and passes 1000 as the probe limit. The
        // result's Endpoint becomes the control server.
        var fastestServer = await NetworkSpeed.GetFastestConnectionAsync(
            phone.paasConnectInfo.instanceInfo.forwardServer.Select(x => x.publicIp).ToList(), 1000);
        // The old instance id and old control server are captured only so the log at the end can
        // show what changed.
        var oldInsId = instanceId;
        name = phone.diskName;
        var oldCtrl = controlServer;
        instanceId = phone.paasConnectInfo.vclustersPaasStreamToken.instanceId;
        // If the probe returns no result, the first forward server's publicIp is used instead.
        controlServer = fastestServer?.Endpoint ?? phone.paasConnectInfo.instanceInfo.forwardServer[0].publicIp;
        internalIp = phone.paasConnectInfo.vclustersPaasStreamToken.ip;
        controlToken = phone.paasConnectInfo.vclustersPaasControlToken.token;
        // The null checks above make the ?. chain redundant. The literal "mediakit" applies only
        // when the token itself is null.
        videoToken = phone.paasConnectInfo?.vclustersPaasStreamToken?.token ?? "mediakit";
        // At this point instanceId, controlServer, internalIp and the tokens are already updated,
        // while iceServer and videoSignalTcp still hold old values until this await completes.
        iceServer = await VLogic.PaaSNetworkAnalysis(phone);
        videoSignalTcp = phone.paasConnectInfo.vclustersPaasStreamToken.signalInfo.signalTcp;
        Log.Warning("[PaaS预览] SetWebRtcInfo 更新完成 diskName={name} oldIns={old} newIns={new} oldCtrl={oldCtrl} newCtrl={newCtrl}",
            phone.diskName, oldInsId, instanceId, oldCtrl, controlServer);
    }

    /// <summary>
    /// PaaS云机状态
    /// </summary>
    /// <param name="instanceId"></param>
    /// <param name="code"></param>
    /// <param name="message"></param>
    public override void OnPreviewStarted(string instanceId, int code, string message)
    {
        // Type 0 marks start and 1 marks stop (see OnPreviewStopped). The instance id argument is
        // not forwarded.
        PreviewStatus?.Invoke(0, code, message);
    }

    public override void OnPreviewStopped(string ins, int code, string message)
    {
        PreviewStatus?.Invoke(1, code, message);
    }

    public override void OnAppMessageReceived(string insId, int code, string message, string appMessage)
    {
        SubscribeAppMessage?.Invoke(code, message, appMessage);
    }

    /// <summary>
    /// Blank or whitespace-only content is ignored. Otherwise subscribers are notified first, and
    /// then the local Windows clipboard is set.
    /// </summary>
    public override void OnClipboardChanged(string insId, string content)
    {
        if (!string.IsNullOrWhiteSpace(content))
        {
            ClipboardChanged?.Invoke(content);
            // Dispatcher.Invoke runs the WPF clipboard call on the UI thread and blocks this
            // callback thread until it completes.
            Application.Current.Dispatcher.Invoke(() => { Clipboard.SetDataObject(content); });
        }
    }

    /// <summary>
    ///   订阅消息通知成功
    /// </summary>
    public override void OnTopicSubscribed(string insId, int code, string message)
    {
    }

    public override void OnAppMessageTransmitted(string insId, int code, string message)
    {
    }

    public override void OnGetAllAppListResponse(string insId, int code, string message, string appList)
    {
        // Parsing is skipped unless the code is 0 and there is a subscriber, so an unsubscribed
        // response costs nothing.
        if (code == 0 && CloudPhoneAppInfoListResult != null)
        {
            try
            {
                // A null appList is treated as "[]", and a null parse result becomes an empty
                // list, so subscribers never receive null.
                CloudPhoneAppInfoListResult?.Invoke((appList ?? "[]").Json<List<AppPackageModel>>() ?? new List<AppPackageModel>());
            } catch (Exception ex)
            {
                // Failures from either the JSON parse or the subscriber are logged together with
                // the raw payload and are not rethrown to the SDK.
                Log.Error(ex, nameof(OnGetAllAppListResponse));
                Log.Error("OnGetAllAppListResponse -> {appList}", appList);
            }
        }
    }

    /// <summary>
    /// 截图操作回调
    /// </summary>
    /// <param name="insId"></param>
    /// <param name="code"></param>
    /// <param name="message"></param>
    /// <param name="imageData"></param>
    public override void OnScreenshotTaken(string insId, int code, string message, string imageData)
    {
        // Only the code and the image data string are forwarded; the message is dropped.
        ScreenShotStatus?.Invoke(code, imageData);
    }

    public override void OnMouseChanged(int type, int x, int y, int width, int height, int hScroll, int vScroll)
    {
        MouseChanged?.Invoke(type, x, y, width, height);
    }

    public override void OnTimeoutOccurred(string insId, int code, string message)
    {
        // Logs the cached name and instanceId, not the insId argument.
        Serilog.Log.Information("{0} OnTimeoutOccurred {1} {2} {3}", name, instanceId, code, message);
    }

    public override void OnConnectionStatusChanged(CloudPhoneConnectState status, string message)
    {
        Serilog.Log.Information("{0} OnConnectionStatusChanged {1}", name, status);
        // Connection and channel successes map to Connected, disconnect or close maps to
        // Disconnected, and connection or channel failure or timeout maps to Failed. For example,
        // kChannelTimeout yields Failed rather than the Timeout state, which only Start's timer
        // sets.
        switch (status)
        {
            case CloudPhoneConnectState.kConnectionConnected:
            case CloudPhoneConnectState.kConnectionCompleted:
            case CloudPhoneConnectState.kChannelConnected:
                State = PaaSMediaStreamState.Connected;
                break;
            case CloudPhoneConnectState.kConnectionDisconnected:
            case CloudPhoneConnectState.kConnectionClosed:
                State = PaaSMediaStreamState.Disconnected;
                break;
            case CloudPhoneConnectState.kConnectionFailed:
            case CloudPhoneConnectState.kChannelFailed:
            case CloudPhoneConnectState.kChannelTimeout:
                State = PaaSMediaStreamState.Failed;
                break;
            default:
                break;
        }

        ConnectStatus?.Invoke(State);
    }

    /// <summary>
    /// Only five values are forwarded. latency becomes CurrentRoundTripTime and bitrate becomes
    /// PreReceive, while packetLoss and jitter are discarded.
    /// </summary>
    public override void OnStreamStats(int videoWidth, int videoHeight, float frameRate, int bitrate, int packetLoss,
        int latency, int jitter)
    {
        StreamStatus?.Invoke(new WebRtcParams()
        {
            CurrentRoundTripTime = latency,
            FrameWidth = videoWidth,
            FrameHeight = videoHeight,
            FramesPerSecond = frameRate,
            PreReceive = bitrate
        });
    }

    public override void OnShakeCompleted(string insId, int code, string message)
    {
        Serilog.Log.Information("OnShakeCompleted code {0} message {1}", code, message);
    }

    /// <summary>
    /// Transfer progress, including downloads started by DownloadFile, is only logged here and
    /// raises no event.
    /// </summary>
    public override void OnFileTransferProgress(long taskId, string filePath, int code, int progress, byte isUpload)
    {
        Serilog.Log.Information("OnFileTransferProgress {0} {1} {2} {3} {4}", taskId, filePath, code, progress,
            isUpload);
    }

    public override void OnFrameResolutionChanged(int width, int height)
    {
        FrameResolutionChanged?.Invoke(width, height);
    }

    public override void OnFirstFrameRendered()
    {
        FirstFrameRendered?.Invoke();
    }

    public override void OnAuthResult(int result, string msg)
    {
        AuthResult?.Invoke(result, msg);
    }

    /// <summary>
    /// Left empty, so the action value is ignored.
    /// </summary>
    public override void OnRealKeyboardStatus(int action)
    {
    }

    /// <summary>
    /// The float value is ignored; only the fact that the keyboard was shown is reported.
    /// </summary>
    public override void OnRealKeyboardWindowShow(float value)
    {
        KeyboardShowOrHidden?.Invoke(true);
    }

    public override void OnRealKeyboardWindowHidden()
    {
        KeyboardShowOrHidden?.Invoke(false);
    }

    public override unsafe void OnPreviewResponse(string insId, int code, string message, byte* imageData,
        int imageSize)
    {
        // Failed previews, and previews with no subscriber, are dropped silently.
        if (code == 0 && PreviewResponse != null)
        {
            PreviewResponse.Invoke((nint)imageData, imageSize);
        }
    }

    /// <summary>
    /// 相机通知回调
    /// </summary>
    public override void OnCameraNotify(bool enable, int width, int height, int fps)
    {
        Log.Information("OnCameraNotify enable={0} {1}x{2}@{3}", enable, width, height, fps);
        CameraNotify?.Invoke(enable, width, height, fps);
    }

    /// <summary>
    /// 服务器消息通知回调
    /// </summary>
    public override void OnServerMsgNotice(string data)
    {
        Log.Information("OnServerMsgNotice {0}", data);
        ServerMsgNotice?.Invoke(data);
    }

    /// <summary>
    /// 自定义消息回调
    /// </summary>
    public override void OnCustomMessage(string pusher, string userData)
    {
        Serilog.Log.Information("OnCustomMessage pusher={0} userData={1}", pusher, userData);
        CustomMessage?.Invoke(pusher, userData);
    }

    /// <summary>
    /// 获取系统权限状态回调
    /// </summary>
    public override void OnGetSystemRootResponse(string instanceId, int code, string message, int root)
    {
        Serilog.Log.Information("OnGetSystemRootResponse code={0} root={1} {2}", code, root, message);
        SystemRootResult?.Invoke(instanceId, code, message, root);
    }

    /// <summary>
    /// GPS变化回调
    /// </summary>
    public override void OnGpsVariationChange(string instanceId, int code, string longitude, string latitude)
    {
        GpsVariationChange?.Invoke(instanceId, code, longitude, latitude);
    }

    /// <summary>
    /// Logs an error on every call while not Connected, so each ignored key press leaves a log
    /// entry.
    /// </summary>
    public bool IsConnected()
    {
        if (State != PaaSMediaStreamState.Connected)
        {
            Serilog.Log.Error("{0} MediaStream State {1}", name, State);
            return false;
        }

        return true;
    }

    /// <summary>
    /// The key-press methods from here down to GetStreamStatus check only IsConnected. They pass no
    /// cached connection fields and rely on the stream opened by Start.
    /// </summary>
    public void Home()
    {
        if (!IsConnected())
        {
            return;
        }

        SendKey((int)KeyCode.KEYCODE_HOME);
    }

    public void Back()
    {
        if (!IsConnected())
        {
            return;
        }

        SendKey((int)KeyCode.KEYCODE_BACK);
    }

    public void Switch()
    {
        if (!IsConnected())
        {
            return;
        }

        SendKey((int)KeyCode.KEYCODE_APP_SWITCH);
    }

    public void VolumeUp()
    {
        if (!IsConnected())
        {
            return;
        }

        SendKey((int)KeyCode.KEYCODE_VOLUME_UP);
    }

    public void VolumeDown()
    {
        if (!IsConnected())
        {
            return;
        }

        SendKey((int)KeyCode.KEYCODE_VOLUME_DOWN);
    }

    /// <summary>
    /// Maps the WPF Key to an Android key code through AndroidKeyMap, then goes through the int
    /// overload, which checks IsConnected again.
    /// </summary>
    public void SendKeyCode(Key key, int action)
    {
        if (!IsConnected())
        {
            return;
        }

        SendKeyCode(AndroidKeyMap.GetKeyCode(key), action);
    }

    public void SendKeyCode(int key, int action)
    {
        if (!IsConnected())
        {
            return;
        }

        // Resolves to the base three-argument SendKeyCode, passing 0 as the third value.
        SendKeyCode(key, action, 0);
    }

    public void InputBack()
    {
        if (!IsConnected())
        {
            return;
        }

        // Sends KEYCODE_DEL, the Android delete key, to erase one character in the cloud phone's
        // input.
        SendKey((int)KeyCode.KEYCODE_DEL);
    }

    public void GetStreamStatus()
    {
        if (!IsConnected())
        {
            return;
        }

        GetStats();
    }

    /// <summary>
    /// Requires the four cached fields but not a Connected State, so it can run without an open
    /// video stream.
    /// </summary>
    public void ScreenShot()
    {
        if (string.IsNullOrWhiteSpace(instanceId))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            return;
        }

        Serilog.Log.Information("{0} MediaStream ScreenShot1", name);
        // The two log lines bracket the SDK call so that a hang or exception inside it shows up in
        // the log. The value 100 is passed as the last argument.
        ScreenShot(instanceId, controlServer, internalIp, controlToken, 100);
        Serilog.Log.Information("{0} MediaStream ScreenShot2", name);
    }

    /// <summary>
    /// 下载文件
    /// </summary>
    /// <param name="cloudPhoneFilename"></param>
    /// <param name="name"></param>
    public void DownloadFile(string cloudPhoneFilename, string name)
    {
        if (string.IsNullOrWhiteSpace(instanceId))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            return;
        }

        // Files land in a cutscreen folder under the user temp directory, created on first use.
        var filePath = Path.Combine(System.IO.Path.GetTempPath(), "cutscreen");
        // The proposed path is temp\cutscreen\<name>.png, for example temp\cutscreen\a.png for
        // name "a". V.FileRename decides the final path, and only its file name part is passed to
        // the SDK.
        var pictureFilePath = V.FileRename(Path.Combine(System.IO.Path.GetTempPath(), "cutscreen/" + name + ".png"));

        if (!Directory.Exists(filePath))
            Directory.CreateDirectory(filePath);

        // The folder is passed with a trailing backslash and the file name separately. 100 * 1000
        // is the first argument.
        DownloadFileEx(100 * 1000, cloudPhoneFilename, filePath + "\\",
            internalIp, controlServer, controlToken, System.IO.Path.GetFileName(pictureFilePath));
        Serilog.Log.Information("{0} MediaStream DownloadFile", cloudPhoneFilename);
    }

    /// <summary>
    /// Unlike ScreenShot, Shake and Blow require both a Connected State and the four cached fields.
    /// Both pass 5 as the last argument.
    /// </summary>
    public void Shake()
    {
        if (!IsConnected())
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(instanceId))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            return;
        }

        Shake(instanceId, controlServer, internalIp, controlToken, 5);
    }

    public void Blow()
    {
        if (!IsConnected())
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(instanceId))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            return;
        }

        Blow(instanceId, controlServer, internalIp, controlToken, 5);
    }

    /// <summary>
    /// 打开原生输入法
    /// </summary>
    public void OpenNativeInputMethod()
    {
        // Passes 1 to open and, in CloseNativeInputMethod, 2 to close. Neither checks the
        // connection or the cached fields.
        SwitchKeyboardPassthrough(1);
    }

    /// <summary>
    /// 关闭原生输入法
    /// </summary>
    public void CloseNativeInputMethod()
    {
        SwitchKeyboardPassthrough(2);
    }

    /// <summary>
    /// 输入文字
    /// </summary>
    /// <param name="text"></param>
    public void SendText(string text)
    {
        // Null or whitespace-only text is dropped before reaching the SDK.
        if (string.IsNullOrWhiteSpace(text))
            return;

        SendKeyboardPassthroughValue(text);
    }

    /// <summary>
    /// ScreenOrientation, CardSize and VideoSize forward their arguments unchanged, with no
    /// connection check. VideoSize defaults fps to 60.
    /// </summary>
    public void ScreenOrientation(int orientation)
    {
        SetScreenOrientation(orientation);
    }

    public void CardSize(int cardWidth, int cardHeight, int cardDensity)
    {
        SetCardSize(cardWidth, cardHeight, cardDensity);
    }

    public void VideoSize(int videoWidth, int videoHeight, int fps = 60)
    {
        SetVideoSize(videoWidth, videoHeight, fps);
    }

    /// <summary>
    /// Unlike the other field-gated methods, each blank field here is logged as a warning before
    /// returning, so a dropped preview request is visible in the log. ms defaults to 1.
    /// </summary>
    public void StartPreview(int w, int h, int q, int ms = 1)
    {
        if (string.IsNullOrWhiteSpace(instanceId))
        {
            Log.Warning("[PaaS预览] StartPreview 静默丢弃: instanceId 为空");
            return;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            Log.Warning("[PaaS预览] StartPreview 静默丢弃: controlServer 为空");
            return;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            Log.Warning("[PaaS预览] StartPreview 静默丢弃: internalIp 为空");
            return;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            Log.Warning("[PaaS预览] StartPreview 静默丢弃: controlToken 为空");
            return;
        }

        Log.Warning("[PaaS预览] StartPreview 调用SDK instanceId={0} server={1}",
                    instanceId, controlServer);
        PreviewImageStart(instanceId, controlServer, internalIp, controlToken, w, h, q, ms);
    }

    /// <summary>
    /// Stopping requires the same four fields as starting. If SetWebRtcInfo never filled them, the
    /// call does nothing.
    /// </summary>
    public void StopPreview()
    {
        if (string.IsNullOrWhiteSpace(instanceId))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            return;
        }

        PreviewImageStop(instanceId, controlServer, internalIp, controlToken);
    }

    /// <summary>
    /// Returns -2 if connection details are missing, -3 if the two-second watchdog fires during
    /// StartStream, -1 on an exception, and otherwise the SDK code. Negative SDK codes also set
    /// State to Failed.
    /// </summary>
    public int Start(nint hwnd)
    {
        if (string.IsNullOrWhiteSpace(this.instanceId) ||
            string.IsNullOrWhiteSpace(this.controlServer) ||
            string.IsNullOrWhiteSpace(this.internalIp) ||
            string.IsNullOrWhiteSpace(this.controlToken))
        {
            // State becomes Failed here without raising ConnectStatus, unlike the other failure
            // paths.
            State = PaaSMediaStreamState.Failed;
            return -2;
        }

        Timer tim = null;
        try
        {
            State = PaaSMediaStreamState.Connecting;
            ConnectStatus?.Invoke(State);

            // A one-shot timer, with period Timeout.InfiniteTimeSpan, that fires on a pool thread
            // if StartStream has not returned within two seconds. It sets Timeout, notifies, and
            // calls Dispose.
            tim = new Timer((_) =>
            {
                State = PaaSMediaStreamState.Timeout;
                ConnectStatus?.Invoke(State);
                Dispose();
            }, null, TimeSpan.FromSeconds(2), Timeout.InfiniteTimeSpan);
            // The stream is requested as H264 at a fixed 720 by 1280 and 30 fps. The ICE address
            // is built from the iceServer fetched in SetWebRtcInfo.
            var code = StartStream(
                videoSignalTcp,
                new IceAddressInfo(iceServer, string.Empty, 1),
                instanceId,
                StreamFormat.H264,
                720,
                1280,
                30,
                1,
                0, 0, 0,
                videoToken,
                hwnd,
                controlServer,
                internalIp,
                controlToken);

            // Detects that the watchdog fired while StartStream was blocking and reports -3
            // instead of the SDK code.
            if (this.State == PaaSMediaStreamState.Timeout)
            {
                return -3;
            }

            // The watchdog is disposed only after a timely return, so it cannot fire later and
            // dispose a working stream.
            tim.Dispose();
            if (code < 0)
            {
                State = PaaSMediaStreamState.Failed;
                ConnectStatus?.Invoke(State);
            }

            // A non-negative code leaves State as last set, usually Connecting, until
            // OnConnectionStatusChanged reports Connected or a failure.
            return code;
        }
        catch (Exception exception)
        {
            Serilog.Log.Error(exception, "XPaaSMediaStream.Start");
            State = PaaSMediaStreamState.Failed;
            ConnectStatus?.Invoke(State);
            tim?.Dispose();
            return -1;
        }
    }

    /// <summary>
    /// Fill passes false to SetScale and Uniform passes true.
    /// </summary>
    public void Fill()
    {
        SetScale(false);
    }

    public void Uniform()
    {
        SetScale(true);
    }

    /// <summary>
    /// The Disposed guard makes repeated calls a no-op after the first. Any later key press fails
    /// IsConnected until a new Start sets a different State.
    /// </summary>
    public void Stop()
    {
        if (this.State == PaaSMediaStreamState.Disposed)
        {
            return;
        }

        DisconnectStream();
        this.State = PaaSMediaStreamState.Disposed;
        ConnectStatus?.Invoke(State);
    }
    /// <summary>
    /// 发送群控指令
    /// </summary>
    /// <param name="keyCode">指令代码</param>
    public void SendKeyGroupControl(int keyCode)
    {
        if (string.IsNullOrWhiteSpace(this.instanceId))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(this.controlServer))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(this.internalIp))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(this.controlToken))
        {
            return;
        }

        SendKeyGroupControl(instanceId, controlServer, internalIp, controlToken, keyCode);
    }
    /// <summary>
    /// 发送群控指令
    /// </summary>
    /// <param name="action">0 按下 1:抬起 2:移动</param>
    /// <param name="x">x坐标</param>
    /// <param name="y">y坐标</param>
    /// <param name="width">相对x坐标</param>
    /// <param name="height">相对y坐标</param>
    public void SendMultiTouchGroupControl(int action, int x, int y, int width, int height, int id)
    {
        if (string.IsNullOrWhiteSpace(instanceId))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            return;
        }

        // base. selects the SDK overload that takes connection details, avoiding a call back into
        // this method.
        base.SendMultiTouchGroupControl(instanceId, controlServer, internalIp, controlToken, action, x, y, width,
            height, id);
    }
    /// <summary>
    /// 打开原生输入法 群控
    /// </summary>
    public void OpenNativeInputMethodGroupControl()
    {
        if (string.IsNullOrWhiteSpace(this.instanceId))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(this.controlServer))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(this.internalIp))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(this.controlToken))
        {
            return;
        }

        // Opening passes 1, and CloseNativeInputMethodGroupControl below passes 0.
        base.SwitchKeyboardPassthrough(instanceId, controlServer, internalIp, controlToken, 1);
    }
    /// <summary>
    /// 关闭原生输入法 群控
    /// </summary>
    public void CloseNativeInputMethodGroupControl()
    {
        if (string.IsNullOrWhiteSpace(this.instanceId))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(this.controlServer))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(this.internalIp))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(this.controlToken))
        {
            return;
        }

        SwitchKeyboardPassthrough(instanceId, controlServer, internalIp, controlToken, 0);
    }
    /// <summary>
    /// 设置云端剪切板，并执行粘贴 群控
    /// </summary>
    public void SendToClipboardAndExecutePaste(string text)
    {
        if (string.IsNullOrWhiteSpace(this.instanceId))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(this.controlServer))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(this.internalIp))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(this.controlToken))
        {
            return;
        }

        // Unlike SendText, this method and the other ForControl senders below do not reject blank
        // text.
        SendToClipboardAndExecutePaste(instanceId, controlServer, internalIp, controlToken, text);
    }

    /// <summary>
    /// 输入框文本 设置到云机剪贴板（不执行粘贴）
    /// </summary>
    public void SendClipBoardForControl(string text)
    {
        if (string.IsNullOrWhiteSpace(instanceId))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            return;
        }

        // Sets the cloud clipboard only, passing 0 as the last argument. No paste is performed.
        ClipBoard(instanceId, controlServer, internalIp, controlToken, text, 0);
    }

    public void SendTextForControl(string text)
    {
        if (string.IsNullOrWhiteSpace(instanceId))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            return;
        }

        // Sends text using the cached connection details, passing 0 as the last argument, and
        // works without a Connected State.
        SendText(instanceId, controlServer, internalIp, controlToken, text, 0);
    }

    public void GetAllAppList()
    {
        if (string.IsNullOrWhiteSpace(instanceId))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            return;
        }

        // Any reply arrives through OnGetAllAppListResponse and is delivered through
        // CloudPhoneAppInfoListResult.
        GetAllAppList(instanceId, controlServer, internalIp, controlToken);
    }

    public bool AppStart(string packageName)
    {
        if (string.IsNullOrWhiteSpace(instanceId))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            return false;
        }

        // Returns false when a cached field is blank, as well as when the SDK returns false, so
        // callers cannot tell the two apart. The value 10 is passed as the last argument, as in
        // AppStop, AppUninstall and DisplayApp.
        return StartApp(instanceId, controlServer, internalIp, controlToken, packageName, 10);
    }

    public bool AppStop(string packageName)
    {
        if (string.IsNullOrWhiteSpace(instanceId))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            return false;
        }

        return StopApp(instanceId, controlServer, internalIp, controlToken, packageName, 10);
    }

    public bool AppUninstall(string packageName)
    {
        if (string.IsNullOrWhiteSpace(instanceId))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            return false;
        }

        return UninstallApp(instanceId, controlServer, internalIp, controlToken, packageName, 10);
    }

    public bool SubscribeTopicMessageTransmission()
    {
        if (string.IsNullOrWhiteSpace(instanceId))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            return false;
        }

        // Subscription results for this method and the clipboard subscription come back through
        // OnTopicSubscribed, which is empty here.
        return SubscribeTopicMessageTransmission(instanceId, controlServer, internalIp, controlToken);
    }

    public bool SubscribeTopicClipboardTransmission()
    {
        if (string.IsNullOrWhiteSpace(instanceId))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            return false;
        }

        return SubscribeTopicClipboardTransmission(instanceId, controlServer, internalIp, controlToken);
    }

    public bool DisplayApp(List<string> packageNames)
    {
        if (string.IsNullOrWhiteSpace(instanceId))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            return false;
        }

        return DisplayApp(instanceId, controlServer, internalIp, controlToken, packageNames, 10);
    }

    public bool AppMessageTransmission(string packageName, string message)
    {
        if (string.IsNullOrWhiteSpace(instanceId))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(controlServer))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(internalIp))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(controlToken))
        {
            return false;
        }

        // Results for transmitted messages arrive in OnAppMessageTransmitted, which is empty, and
        // incoming app messages are raised through SubscribeAppMessage.
        return AppMessageTransmission(instanceId, controlServer, internalIp, controlToken, packageName, message);
    }

    #endregion

    /// <summary>
    /// One dictionary shared by every instance in the process, keyed by long. Nothing in this class
    /// adds or removes entries.
    /// </summary>
    public static readonly ConcurrentDictionary<long, PaaSMediaStream> Clients = new ConcurrentDictionary<long, PaaSMediaStream>();
}
