namespace ZalveLix.Models
{
    /// <summary>How to reach a PaaS phone: stream and control tokens and the forward servers.</summary>
    public class PaasConnectInfo
    {
        public PaasToken vclustersPaasStreamToken { get; set; }

        public PaasToken vclustersPaasControlToken { get; set; }

        public PaasInstanceInfo instanceInfo { get; set; }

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
            public List<ForwardServer> forwardServer { get; set; }
        }

        public class ForwardServer
        {
            public string publicIp { get; set; }
        }
    }

    /// <summary>The signal servers of a WebRTC relay.</summary>
    public class SignalInfoModel
    {
        public List<string> MasterAddress { get; set; }
    }
}
