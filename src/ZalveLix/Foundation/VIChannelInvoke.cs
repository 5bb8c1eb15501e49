namespace ZalveLix.Foundation;

/// <summary>A receiver of the callbacks of mediastream.dll, registered with VMediaLoader under its native stream handle.</summary>
public interface VIWebRtcInvoke
{
}

/// <summary>A WebRTC stream channel: the callbacks VMediaLoader routes to it.</summary>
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
