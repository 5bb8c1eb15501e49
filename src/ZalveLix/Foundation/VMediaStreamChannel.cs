/*
 * Wraps one native media stream handle as a channel object. Connect creates the stream, registers
 * this instance with VMediaLoader so native events come back through the VIChannelInvoke methods,
 * and then starts it. Disconnect and DisconnectUnlock stop the stream, delete it and unregister
 * it. Between those points, the send and setting methods forward to VMediaStream, mostly under one
 * static lock, and skip the call whenever nativePtr is 0. Incoming callbacks update IsConnected,
 * raise the public Action properties and append log text. They also turn stats JSON into a
 * WebRtcParams report, using counters kept from the previous report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ZalveLix.Media;
using ZalveLix.Models;

namespace ZalveLix.Foundation;

public sealed class VMediaStreamChannel : VIChannelInvoke, VIWebRtcInvoke
{
    /// <summary>
    /// 调用指针
    /// </summary>
    public nint nativePtr;

    public System.Action Connected { get; set; }
    public System.Action Disconnected { get; set; }
    public System.Action<int, int> FrameResolution { get; set; }
    public System.Action<int, int, int, int, int> MouseChanged { get; set; }

    public System.Action<ArraySegment<byte>, bool> DataProcessing { get; set; }

    public System.Action<int> IceConnectStatus { get; set; }

    public System.Action<WebRtcParams> WebRtcParams { get; set; }

    public System.Action<int, string> AuthResult { get; set; }

    public StringBuilder LogMessage { get; set; }
    /// <summary>
    /// Only the ICE-connected callback sets this, and the ICE-disconnected and disconnected
    /// callbacks clear it. Connect and Disconnect do not touch it.
    /// </summary>
    public bool IsConnected { get; private set; }
    public System.Action<(string localType, int localPort, string localIp, string remoteType, int remotePort, string remoteIp)> IceSelectedCandidatePairChanged { get; set; }

    public VMediaStreamChannel(CloudPhoneModel phone)
    {
        // Starts with an empty builder that OnLogMessage appends to and DisconnectUnlock clears.
        LogMessage = new();
    }

    /// <summary>
    /// 连接远程服务
    /// </summary>
    /// <param name="model">媒体流模型</param>
    /// <param name="enableAudio">开启音频</param>
    /// <returns>信令句柄</returns>
    public int Connect(WebRTCModel model, IntPtr hwnd = default, bool enableAudio = true)
    {
        // Only enableAudio comes from the caller, and showTouches follows it. Video stays false
        // and the other flags are fixed. All of them reach Start by position, so the order of
        // Start's argument list matters.
        bool enableVideo = false,
            scale = true, // 缩放
            stayAwake = true, // 保持常亮
            showTouches = enableAudio, // 显示触摸点
            screenOff = true, // 关闭屏幕
            powerOffOnClose = false; // 退出时关闭电源
        bool enableControl = true;
        // 信令服务器发来的可用数据包IceServer
        lock (LockObject)
        {
            // If CreateMediaStream is null, the handle stays 0, and every later method then
            // returns early on its nativePtr check.
            nativePtr = CreateMediaStream?.Invoke() ?? default;

            // Registering before Start lets callbacks raised while the stream starts find this
            // instance in VMediaLoader's map.
            VMediaLoader.Register(nativePtr, this);
            SetLogMessageCallback?.Invoke(nativePtr, 1, true);
            // Prelink is only switched on when the model asks for it; this method never switches
            // it off.
            if(model.IsPreLink) SetPrelinkEnable?.Invoke(nativePtr, true);
            // The ICE server data is passed together with its Length as a separate count argument.
            var result = Start?.Invoke(nativePtr, model.NatsServer, model.Room, model.VideoFmt, model.VideoFps, model.BitRate, model.Height, model.Width, enableControl, enableVideo, scale,
                          enableAudio, stayAwake, showTouches, screenOff, powerOffOnClose, model.CardWidth, model.CardHeight, model.CardDensity, model.AuthToken,hwnd, model.IceServer, model.IceServer.Length);
            // Returns -1 when Start is null and so produced no result.
            return result ?? -1;
        }
    }

    /// <summary>
    /// 断开连接
    /// 退出wpf
    /// </summary>
    public void Disconnect()
    {
        // The zero check runs before taking the lock. Stop comes before DeleteMediaStream, and the
        // map entry is removed only after deletion.
        if (nativePtr == 0) return;
        lock (LockObject)
        {
            Stop?.Invoke(nativePtr);
            DeleteMediaStream?.Invoke(nativePtr);
            VMediaLoader.Remove(nativePtr);
            nativePtr = 0;
        }
    }
    public void DisconnectUnlock()
    {
        // The log text is cleared even when no stream is open.
        LogMessage?.Clear();
        if (nativePtr == 0) return;
        // The handle is captured so the delayed deletion targets this stream even if nativePtr
        // changes in the meantime.
        var ptr = nativePtr;
        // Stop is called at once and without the lock. Deletion waits three seconds, and during
        // that time the handle stays registered, so callbacks from the stopping stream still reach
        // this channel.
        new Thread(async () =>
        {
            Stop?.Invoke(ptr);
            await Task.Delay(3000);
            lock (LockObject)
            {
                DeleteMediaStream?.Invoke(ptr);
                VMediaLoader.Remove(ptr);
                // Clears nativePtr only if it still holds the old handle, so a stream that Connect
                // created during the wait is kept.
                if (nativePtr == ptr) nativePtr = 0;
            }

        }).Start();
    }
    public void GetStats()
    {
        if (nativePtr == 0) return;
        lock (LockObject)
        {
            VMediaStream.GetStats?.Invoke(nativePtr);

        }    
    }


    /// <summary>
    /// 发送数据
    /// </summary>
    /// <param name="command">数据</param>
    public unsafe void SendData(string command)
    {
        if (nativePtr == 0) return;
        Serilog.Log.Information("SendData {0}",command);
        lock (LockObject)
        {
            // Encodes the command as UTF-8 and pins it for the native call. False marks the
            // payload as text, while the Span overload passes true.
            var buffer = (Span<byte>)Encoding.UTF8.GetBytes(command);
            fixed (byte* pBuf = &buffer.GetPinnableReference())
            {
                VMediaStream.SendData?.Invoke(nativePtr, pBuf, buffer.Length, false);
            }
        }
       
    }

    /// <summary>
    /// 发送数据
    /// </summary>
    /// <param name="command">数据</param>
    public unsafe void SendData(Span<byte> command)
    {
        if (nativePtr == 0) return;
        lock (LockObject)
        {
            // Pins the caller's bytes in place without copying them, and true marks them as
            // binary.
            fixed (byte* pBuf = &command.GetPinnableReference())
            {
                VMediaStream.SendData?.Invoke(nativePtr, pBuf, command.Length, true);
            }

        }
    }

    public unsafe void SendPhoneSize(int width, int height, int dpi)
    {
        if (nativePtr == 0) return;
        lock (LockObject)
        {
            // Builds the JSON by hand with every number quoted as a string. For example, width
            // 1080 becomes "width":"1080". The line breaks and spaces are JSON whitespace.
            string command = $"{{\r\n  \"type\": \"setSize\",     \r\n  \"width\":\"{width}\",    \r\n  \"height\":\"{height}\",   \r\n  \"density\":\"{dpi}\"         \r\n}}";

            var buffer = (Span<byte>)Encoding.UTF8.GetBytes(command);
            fixed (byte* pBuf = &buffer.GetPinnableReference())
            {
                VMediaStream.SendData?.Invoke(nativePtr, pBuf, buffer.Length, false);
            }
        }

    }
    public void SendNatsData(string command, WebRTCModel model)
    {
        if(nativePtr == 0)return;
        if(model == null) return;
        // Sends to the NATS server and room taken from the model, not through the stream handle,
        // and takes no lock. nativePtr is checked but not passed.
        VMediaStream.SendNatsData?.Invoke(model.NatsServer, model.Room,command,300);
    }


    /// <summary>
    /// 加号
    /// </summary>
    public void VolumeUp()
    {
        if (nativePtr == 0) return;
        lock (LockObject)
        {
            // Each key helper sends a single KeyCode value through SendKey. SendKeyCode below also
            // lets the caller pass the action and metadata.
            SendKey?.Invoke(nativePtr, (int)KeyCode.KEYCODE_VOLUME_UP);
        }
    }


    /// <summary>
    /// 减号
    /// </summary>
    public void VolumeDown()
    {
        if (nativePtr == 0) return;
        lock (LockObject)
        {
            SendKey?.Invoke(nativePtr, (int)KeyCode.KEYCODE_VOLUME_DOWN);
        }
    }

    /// <summary>
    /// 主屏键
    /// </summary>
    public void KeyCodeHome()
    {
        if (nativePtr == 0) return;
        lock (LockObject)
        {
            SendKey?.Invoke(nativePtr, (int)KeyCode.KEYCODE_HOME);
        }
    }

    /// <summary>
    /// 返回键
    /// </summary>
    public void KeyCodeBack()
    {
        if (nativePtr == 0) return;
        lock (LockObject)
        {
            SendKey?.Invoke(nativePtr, (int)KeyCode.KEYCODE_BACK);
        }
    }
    /// <summary>
    /// 切换
    /// </summary>
    public void KeyCodeSwitch()
    {
        if (nativePtr == 0) return;
        lock (LockObject)
        {
            SendKey?.Invoke(nativePtr, (int)KeyCode.KEYCODE_APP_SWITCH);
        }
    }

    /// <summary>
    /// 发送按键
    /// key = 3 Home
    /// key = 4 Back
    /// key = 24 Volume up
    /// key = 25 Volume down
    /// Action Down = 0 Up = 1
    /// </summary>
    /// <param name="key"></param>
    /// <param name="action"></param>
    /// <param name="metadata"></param>
    public void SendKeyCode(int key, int action, int metadata = 0)
    {
        if (nativePtr == 0) return;
        lock (LockObject)
        {
            VMediaStream.SendKeyCode?.Invoke(nativePtr, key, action, metadata);
        }
    }

    /// <summary>
    /// 设置是否智能缩放
    /// </summary>
    /// <param name="scale"></param>
    public void SetScale(bool scale)
    {
        if (nativePtr == 0) return;
        lock (LockObject)
        {
            VMediaStream.SetScale?.Invoke(nativePtr, scale);
        }
    }

    /// <summary>
    /// 设置码率
    /// </summary>
    /// <param name="bitrate"></param>
    public void SetBitRate(int bitrate)
    {
        if (nativePtr == 0) return;
        lock (LockObject)
        {
            VMediaStream.SetBitRate?.Invoke(nativePtr, bitrate);
        }
    }

    /// <summary>
    /// 设置画面旋转方向
    /// </summary>
    /// <param name="rotation"></param>
    public void SetVideoRotation(int rotation,[System.Runtime.CompilerServices.CallerMemberName] string name = null)
    {
        if (nativePtr == 0) return;
        lock (LockObject)
        {
            VMediaStream.SetVideoRotation?.Invoke(nativePtr, rotation);
        }
    }

    /// <summary>
    /// 动态设置App横竖屏显示
    /// </summary>
    /// <param name="isLandscape"></param>
    public void SetLandscapeRendering(bool isLandscape, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
    {
        if (nativePtr == 0) return;
        lock (LockObject)
        {
            VMediaStream.SetLandscapeRendering?.Invoke(nativePtr, isLandscape);
        }
    }

    public void SetPauseSendControl(bool isLandscape)
    {
        if (nativePtr == 0) return;
        lock (LockObject)
        {
            VMediaStream.SetPauseSendControl?.Invoke(nativePtr, isLandscape);
        }
    }


    /// <summary>
    /// IsConnected is set before Connected fires, so handlers already read true.
    /// </summary>
    public void OnIceConnected()
    {
        IsConnected = true;
        Connected?.Invoke();
    }

    public void OnIceDisConnected()
    {
        IsConnected = false;
        Disconnected?.Invoke();
    }

    /// <summary>
    /// Clears the flag without raising Disconnected, unlike OnIceDisConnected.
    /// </summary>
    public void OnDisConnected()
    {
        IsConnected = false;
    }
    public void OnChannelConnect()
    {
    }

    public unsafe void OnChannelData(IntPtr ptr, int length, bool binary)
    {
        // Returns before touching native memory when nothing handles the data.
        if (DataProcessing == null) return;
        // The span only views the native buffer. ToArray copies it into a managed array, which
        // stays valid after this callback returns and converts implicitly to the ArraySegment the
        // handler takes.
        Span<byte> s = new((void*)ptr, length);      
        DataProcessing?.Invoke(s.ToArray(),binary);
    }

    public void OnIceConnectStatus(int iceConnectionState)
    {
        IceConnectStatus?.Invoke(iceConnectionState);
    }

    public void OnFrameResolutionChannel(int width, int height)
    {
        FrameResolution?.Invoke(width, height);
    }

    public void OnMouseChanged(int type, int x, int y, int w, int h)
    {
        MouseChanged?.Invoke(type, x, y, w, h);
    }

    /// <summary>
    /// json 
    /// jsonDataResult: str_buf: {"timestamp":{"bytesReceived":374664,"packetsLost":-1,"jitter":0.015}} 
    /// </summary>
    /// <param name="json"></param>
    public void OnSetStatsDeliverd(string json)
    {
        // Parses the payload as a nullable JsonElement, and a null result ends the method with no
        // report. The root must be an array, and every entry needs string "type" and "id"
        // properties, because EnumerateArray, GetProperty and GetString throw otherwise.
        var jsonElement = json.AsSpan().ToArray().Json<JsonElement?>();
        if (jsonElement is null)
        {
            return;
        }
        // Any field not filled below keeps its default value in the report that is raised.
        WebRtcParams model = default;
       
        // 取transport
        Dictionary<string, WebRtcJsonModel> candidatePairDict = new();
        Dictionary<string, WebRtcJsonModel> localCandidateDict = new();
        Dictionary<string, WebRtcJsonModel> remoteCandidateDict = new();
        WebRtcJsonModel transpost = null;
        WebRtcJsonModel video = null;
        WebRtcJsonModel audio = null;
        long timestamp;
        float bytesReceived;
        int packetsReceived;
        int packetsLost;
        // Sorts entries by type. Candidate-pair, local and remote candidates are keyed by id. For
        // transport and for inbound video and audio, a later entry replaces an earlier one.
        foreach (var array in jsonElement.Value.EnumerateArray())
        {
            // 取type
            var type = array.GetProperty("type").GetString();
            var id = array.GetProperty("id").GetString();
            switch (type)
            {
                case "transport":
                    transpost = JsonExtends.Json<WebRtcJsonModel>(array);
                    break;
                case "candidate-pair":
                    var itemCandiatePair = JsonExtends.Json<WebRtcJsonModel>(array);
                    // Here continue moves on to the next array entry rather than just leaving the
                    // switch.
                    if (itemCandiatePair == null) continue;
                    candidatePairDict[id] = itemCandiatePair;
                    break;
                case "local-candidate":
                    var itemLocal = JsonExtends.Json<WebRtcJsonModel>(array);
                    if (itemLocal == null) continue;
                    localCandidateDict[id] = itemLocal;
                    break;
                case "remote-candidate":
                    var itemRemote = JsonExtends.Json<WebRtcJsonModel>(array);
                    if (itemRemote == null) continue;
                    remoteCandidateDict[id] = itemRemote;
                    break;
                case "inbound-rtp":
                    var kind = array.GetProperty("kind").ToString();
                    switch (kind)
                    {
                        case "video":
                            var itemVideo = JsonExtends.Json<WebRtcJsonModel>(array);
                            if (itemVideo == null) continue;
                            video = itemVideo;
                            break;
                        case "audio":
                            var itemAudio = JsonExtends.Json<WebRtcJsonModel>(array);
                            if (itemAudio == null) continue;
                            audio = itemAudio;
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        // Without a transport entry, the timestamp and the byte and packet counts fall back to 0,
        // and the selected pair id becomes null.
        timestamp = transpost?.timestamp ?? 0;
        bytesReceived = transpost?.bytesReceived ?? 0;
        var selectedCandidatePairId = transpost?.selectedCandidatePairId;
        packetsReceived = transpost?.packetsReceived??0;
        string localCandidateId = "";
        string remoteCandidateId = "";
        packetsLost = 0;
        // 从candidatePair获取
        foreach (var item in candidatePairDict.Values.Where(value=>value.id == selectedCandidatePairId))
        {

            // 设置往返时延
            model.CurrentRoundTripTime = (int)(item.currentRoundTripTime*1000);
            // The candidate pair whose id matches the transport's selected id supplies the
            // round-trip time, scaled by 1000 and truncated, so 0.045 becomes 45. It also supplies
            // the ids used to find the local and remote candidates below.
            localCandidateId = item.localCandidateId;
            remoteCandidateId = item.remoteCandidateId;
        }
        // 获取帧率 分辨率
        model.FramesPerSecond = video?.framesPerSecond ?? 0;
        model.FrameWidth = video?.frameWidth??0;
        model.FrameHeight = video?.frameHeight??0;
        // 传输丢包率
        packetsLost += audio?.packetsLost ?? 0;
        // Lost packets are summed across the inbound audio and video entries.
        packetsLost += video?.packetsLost ?? 0;
       
        // The loss rate covers only the span since the last report: lost over received plus lost,
        // in whole percent with integer division. For example, if the last counts were 1000
        // received and 10 lost, and the new ones are 1190 and 20, then packets = 190 + 10 = 200
        // and LostRate = 10 * 100 / 200 = 5. If there are no packets in the span, the rate is 0.
        var packets = (packetsReceived - lastPacketsReceived) + (packetsLost - lastPacketsLost);
        model.LostRate = packets == 0 ? 0 : (packetsLost - lastPacketsLost) * 100 / packets;
        lastPacketsLost = packetsLost;
        lastPacketsReceived = packetsReceived;

        
        // The first report only records a baseline, because lastReportTime starts at 0. After
        // that, PreReceive is the byte delta divided by the timestamp delta, times 1,000,000. For
        // example, 100000 more bytes over a timestamp step of 1000 gives 100 * 1000000.
        if (lastReportTime > 0)
        {
            var pass = bytesReceived - lastBytesReceived;
            var interval = timestamp - lastReportTime;
            model. PreReceive = (int)(pass / interval * 1000 * 1000); 
        }
        
        // These are stored on every report, including the first, so the next delta starts from
        // here.
        lastBytesReceived = bytesReceived;
        lastReportTime = timestamp;
       
        // 获取本地候选的type，.LocalCandidateType，ip .LocalIp PORT: .LocalPort
        var localCandidate = localCandidateDict.Values.FirstOrDefault(value=> value.id == localCandidateId);
        // If no local candidate matches, the local fields keep their defaults, and relatedAddress
        // fills LocalIceServer.
        if(localCandidate!=null)
        {
            model.LocalCandidateType = localCandidate.candidateType;
            model.LocalIp = localCandidate.ip;
            model.LocalPort = localCandidate.port;
            model.LocalIceServer = localCandidate.relatedAddress;
        }
        // 获取远程候选的type, .RemoteCandidateType, ip: .RemoteIp PORT: .RemotePort
        var remoteCandidate = remoteCandidateDict.Values.FirstOrDefault(x=> x.id == remoteCandidateId);
          if(remoteCandidate!=null)
        {
            model.RemoteCandidateType = remoteCandidate.candidateType;
            model.RemoteIp = remoteCandidate.ip;
            model.RemotePort = remoteCandidate.port;
            model.RemoteIceServer = remoteCandidate.relatedAddress;
        }

        // Raised for every report that parses, even when no transport or candidate data was found.
        WebRtcParams?.Invoke(model);
    }

    public void OnLogMessage(string message)
    {
        // Messages are appended with no separator, so the builder keeps growing until
        // DisconnectUnlock clears it.
        LogMessage?.Append(message);
    }
    public void OnIceSelectedCandidatePairChanged(string localSdp, string remoteSdp, int p1, string p2)
    {
        try
        {
            var sdpPath = "";
            var localSdpPort = 0;
            var localRule = "";
            // Drops the first six and last two characters of each candidate string and splits the
            // rest on ':'. Parts 4, 5 and 6 become path, port and rule. A string shorter than
            // eight characters, or one with fewer than seven parts, throws; the catch logs it and
            // no event is raised. A port that does not parse stays 0.
            var items = localSdp[6..^2].Split(":");
            if (items.Length > 0)
            {
                sdpPath = items[4];
                int.TryParse(items[5], out localSdpPort);
                localRule = items[6];
            }

            var remoteSdpPath = "";
            var remoteSdpPort = 0;
            var remoteRule = "";
            var itemsRemote = remoteSdp[6..^2].Split(":");
            if (itemsRemote.Length > 0)
            {
                remoteSdpPath = itemsRemote[4];
                int.TryParse(itemsRemote[5], out remoteSdpPort);
                remoteRule = itemsRemote[6];

            }
            // Tuple elements are matched by position, so sdpPath fills localType, the port fills
            // localPort and localRule fills localIp. The remote three follow the same pattern.
            IceSelectedCandidatePairChanged?.Invoke((sdpPath, localSdpPort, localRule, remoteSdpPath, remoteSdpPort, remoteRule));
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, nameof(OnIceSelectedCandidatePairChanged));
        }
    }

    /// <summary>
    /// Counters from the previous stats report. They are per instance and start at 0.
    /// </summary>
    private int lastPacketsLost;
    private int lastPacketsReceived;

    private float lastBytesReceived;
    private long lastReportTime;

    public void OnAuthResult(int code, string msg)
    {
        AuthResult?.Invoke(code, msg);
    }

    public void OnMicrophoneCameraOccupiedNotify(nint data)
    {
    }
    /// <summary>
    /// 订阅虚拟美颜摄像头
    /// </summary>
    /// <param name="microphone"></param>
    /// <param name="camera"></param>
    /// <param name="userData"></param>
    public void SubscribeVirtualMicrophoneCamera(bool microphone, bool camera, string userData)
    {
        if (nativePtr == 0) return;
        // Each flag is sent as the byte 1 or 0.
        lock (LockObject)
            VMediaStream.SubscribeVirtualMicrophoneCamera?.Invoke(nativePtr, (byte)(microphone ? 1 :0), (byte)(camera? 1: 0), userData);
    }

    /// <summary>
    /// Because the lock is static, it serializes native calls from every channel instance, not just
    /// this one. SendNatsData and the Stop call in DisconnectUnlock run outside it.
    /// </summary>
    private static readonly object LockObject = new object();
}
