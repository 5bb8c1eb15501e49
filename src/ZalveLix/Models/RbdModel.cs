/*
 * Connection and mount data for one phone: direct addresses and ports, WebRTC flags and
 * signalling, and optional PaaS connect info.
 */
namespace ZalveLix.Models
{
    /// <summary>手机的连接（挂载）信息</summary>
    public class RbdModel
    {
        public string sn { get; set; }

        public string cardToken { get; set; }

        public string internetHttp { get; set; }

        public string internetHttps { get; set; }

        public string internetIp { get; set; }

        public string localIp { get; set; }

        public int internetBusinessPort { get; set; }

        /// <summary>
        /// A string, unlike internetBusinessPort, so callers must parse it themselves.
        /// </summary>
        public string internetVideoPort { get; set; }

        public bool isWebrtc { get; set; }

        public bool isNftables { get; set; }

        public string factory { get; set; }

        public string webrtcNetworkAnalysis { get; set; }

        public string webrtcSignalOuter { get; set; }

        public string audioVideoVersionNumber { get; set; }

        public PaasConnectInfo paasConnectInfo { get; set; }
    }
}
