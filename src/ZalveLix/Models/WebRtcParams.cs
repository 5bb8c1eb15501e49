/*
 * A struct, so each assignment copies it, and a changed copy does not affect the one the window
 * holds.
 */
namespace ZalveLix.Models;

/// <summary>流窗口显示的拉流统计：延迟（ms）、帧率和尺寸、丢包（%）、字节/秒和 ICE 候选对</summary>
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
