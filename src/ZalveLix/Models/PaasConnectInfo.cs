/*
 * The nested types mirror the nesting of the server's JSON for connecting to a PaaS phone. The
 * stream token and the control token share one shape. Forward servers come as a list, in which
 * each entry carries only a public IP.
 */
namespace ZalveLix.Models
{
    /// <summary>连接 PaaS 手机所需：拉流和控制 token 以及转发服务器</summary>
    public class PaasConnectInfo
    {
        public PaasToken vclustersPaasStreamToken { get; set; }

        public PaasToken vclustersPaasControlToken { get; set; }

        public PaasInstanceInfo instanceInfo { get; set; }

        /// <summary>
        /// Shape shared by the stream token and the control token: instance, IP, token string and
        /// signal info.
        /// </summary>
        public class PaasToken
        {
            public string instanceId { get; set; }

            public string ip { get; set; }

            public string token { get; set; }

            public PaasSignalInfo signalInfo { get; set; }
        }

        public class PaasSignalInfo
        {
            public string signalTcp { get; set; }
        }

        public class PaasInstanceInfo
        {
            /// <summary>
            /// May be null or empty when the server sends none; readers should check before
            /// indexing.
            /// </summary>
            public List<ForwardServer> forwardServer { get; set; }
        }

        public class ForwardServer
        {
            public string publicIp { get; set; }
        }
    }

    /// <summary>WebRTC 中转的信令服务器</summary>
    public class SignalInfoModel
    {
        /// <summary>
        /// The signalling server addresses are kept as a list of strings.
        /// </summary>
        public List<string> MasterAddress { get; set; }
    }
}
