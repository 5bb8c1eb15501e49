namespace ZalveLix.Models;

/// <summary>Stream statistics shown in the stream window: latency (ms), frame rate and size, loss (%), bytes/s and the ICE pair.</summary>
public struct WebRtcParams
{
    public int CurrentRoundTripTime { get; set; }
    public double FramesPerSecond { get; set; }
    public int FrameWidth { get; set; }
    public int FrameHeight { get; set; }
    public int LostRate { get; set; }
    public int PreReceive { get; set; }
    public string LocalCandidateType { get; set; }
    public string LocalIp { get; set; }
    public int LocalPort { get; set; }
    public string LocalIceServer { get; set; }
    public string RemoteCandidateType { get; set; }
    public string RemoteIp { get; set; }
    public int RemotePort { get; set; }
    public string RemoteIceServer { get; set; }
}
