/*
 * Settings passed to the native stream library. VIceInfo comes from the static import of
 * VMediaStream.
 */
using static ZalveLix.Media.VMediaStream;

namespace ZalveLix.Models;

/// <summary>mediastream.dll 拉取 WebRTC 流所需：信令服务器、房间、视频设置、token 和 ICE 服务器</summary>
public class WebRTCModel
{
    public bool IsPreLink { get; set; }
    public string NatsServer { get; set; }
    public string Room { get; set; }
    /// <summary>
    /// Defaults: H264 at 30 fps and 720×1280 portrait. BitRate and the card size fields default to
    /// 0.
    /// </summary>
    public string VideoFmt { get; set; } = "H264";
    public int VideoFps { get; set; } = 30;
    public int BitRate { get; set; }
    public int Width { get; set; } = 720;
    public int Height { get; set; } = 1280;
    public int CardWidth { get; set; }
    public int CardHeight { get; set; }
    public int CardDensity { get; set; }
    public string AuthToken { get; set; }
    /// <summary>
    /// An empty array rather than null when no ICE servers are given.
    /// </summary>
    public VIceInfo[] IceServer { get; set; } = [];
}
