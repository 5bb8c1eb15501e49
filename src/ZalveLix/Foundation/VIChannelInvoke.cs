/*
 * Defines the callback contracts for native streaming: an empty marker interface for any receiver,
 * plus the events a WebRTC channel receives. These cover ICE and channel connection changes, data,
 * frame size and cursor updates, stats JSON, log lines, auth results and device-occupied notices.
 */
namespace ZalveLix.Foundation;

/// <summary>mediastream.dll 回调的接收方，按原生流句柄注册到 VMediaLoader</summary>
public interface VIWebRtcInvoke
{
}

/// <summary>WebRTC 串流通道：VMediaLoader 转给它的回调</summary>
public interface VIChannelInvoke : VIWebRtcInvoke
{
    void OnIceConnected();
    void OnIceDisConnected();
    void OnDisConnected();
    void OnChannelConnect();
    void OnChannelData(IntPtr ptr, int length, bool binary);
    void OnFrameResolutionChannel(int width, int height);
    void OnMouseChanged(int type, int x, int y, int w, int h);
    void OnSetStatsDeliverd(string json);
    void OnLogMessage(string message);
    void OnIceSelectedCandidatePairChanged(string localSdp, string remoteSdp, int p1, string p2);
    void OnIceConnectStatus(int iceConnectionState);
    void OnAuthResult(int code, string msg);
    void OnMicrophoneCameraOccupiedNotify(nint data);
}
