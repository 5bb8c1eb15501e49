using static ZalveLix.Media.VMediaStream;

namespace ZalveLix.Models;

/// <summary>What mediastream.dll needs to pull a WebRTC stream: signalling server, room, video settings, token and ICE servers.</summary>
public class WebRTCModel
{
    public bool IsPreLink { get; set; }
    public string NatsServer { get; set; }
    public string Room { get; set; }
    public string VideoFmt { get; set; } = "H264";
    public int VideoFps { get; set; } = 30;
    public int BitRate { get; set; }
    public int Width { get; set; } = 720;
    public int Height { get; set; } = 1280;
    public int CardWidth { get; set; }
    public int CardHeight { get; set; }
    public int CardDensity { get; set; }
    public string AuthToken { get; set; }
    public VIceInfo[] IceServer { get; set; } = [];
}
