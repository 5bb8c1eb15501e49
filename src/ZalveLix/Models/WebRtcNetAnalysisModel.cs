namespace ZalveLix.Models
{
    /// <summary>WebRTC relay addresses and the signal servers.</summary>
    public class WebRtcNetAnalysisModel
    {
        public string OutIpPort { get; set; }

        public string InnerIpPort { get; set; }

        public SignalInfoModel SignalInfo { get; set; }
    }
}
