/*
 * WebRTC relay addresses, outer and inner, as ip:port strings, plus the signalling servers.
 */
namespace ZalveLix.Models
{
    /// <summary>WebRTC 中转地址和信令服务器</summary>
    public class WebRtcNetAnalysisModel
    {
        public string OutIpPort { get; set; }

        public string InnerIpPort { get; set; }

        public SignalInfoModel SignalInfo { get; set; }
    }
}
