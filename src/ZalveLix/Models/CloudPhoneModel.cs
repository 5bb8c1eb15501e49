/*
 * Cloud phone record as sent by the server, plus computed properties for the UI. These cover the
 * platform, the billing type and how close the phone is to expiry, the last derived only from
 * validTime and overdue. The Order fields are plain numbers with no logic attached here.
 */
namespace ZalveLix.Models
{
    /// <summary>用户的云手机：标识、状态、剩余时间（validTime，分钟）和连接方式</summary>
    public class CloudPhoneModel
    {
        public long id { get; set; }

        public long userCardId { get; set; }

        public string sn { get; set; }

        public string cardToken { get; set; }

        public string diskName { get; set; }

        public long resourceId { get; set; }

        public int businessStatus { get; set; }

        public int resourceStatus { get; set; }

        public int opStatus { get; set; }

        public string maintenanceEndTime { get; set; }

        public string authPhone { get; set; }

        public string phoneAuthStatus { get; set; }

        public int groupId { get; set; }

        public string groupName { get; set; }

        /// <summary>
        /// Remaining minutes; the expiry helpers use 1440 per day and 60 per hour.
        /// </summary>
        public int validTime { get; set; }

        public long residueTime { get; set; }

        public string exceptTime { get; set; }

        public int userCardType { get; set; }

        public string ctime { get; set; }

        public bool overdue { get; set; }

        public string buyVipType { get; set; }

        public string buyVipTypeString { get; set; }

        public string androidVersion { get; set; }

        public string curVersionName { get; set; }

        public string freeTrial { get; set; }

        public int sourceType { get; set; }

        public int sign { get; set; }

        public string internetHttp { get; set; }

        public string internetHttps { get; set; }

        public string internetIp { get; set; }

        public string localIp { get; set; }

        public string internetVideoPort { get; set; }

        public int internetBusinessPort { get; set; }

        public bool isWebrtc { get; set; }

        public bool isNftables { get; set; }

        public string factory { get; set; }

        public string webrtcNetworkAnalysis { get; set; }

        public string webrtcSignalOuter { get; set; }

        public string audioVideoVersionNumber { get; set; }

        public PaasConnectInfo paasConnectInfo { get; set; }

        public WebRtcNetAnalysisModel WebRtcNetAnalysis { get; set; }

        public int isShowRule { get; set; }

        public int isFirstConnect { get; set; }

        public int isShowCountdown { get; set; }

        /// <summary>
        /// Typed as DateTime, not string, so the server value must parse as a date; otherwise
        /// Json&lt;T&gt; fails and returns default for the whole record.
        /// </summary>
        public DateTime userCardType1ExceptTime { get; set; }

        public int DiskNameOrderAsc { get; set; }

        public int DiskNameOrderDesc { get; set; }

        public int ValidTimeOrderAsc { get; set; }

        public int ValidTimeOrderDesc { get; set; }

        public int CreateTimeOrderAsc { get; set; }

        public int CreateTimeOrderDesc { get; set; }

        /// <summary>由 PaaS 平台提供（看 factory），经 PaaS SDK 拉流</summary>
        public bool IsPaaS => factory?.Contains("paas", StringComparison.OrdinalIgnoreCase) == true;

        /// <summary>按使用时长计费（卡类型 1），而非按天</summary>
        public bool IsTimePhone => userCardType == 1;

        public bool ExpiredLessThan1Day => ExpiredLessThan(1);

        public bool ExpiredLessThan3Day => ExpiredLessThan(3);

        public bool ExpiredLessThan7Day => ExpiredLessThan(7);

        /// <summary>
        /// Shows expired when overdue or when validTime is 0 or less. From 1440 minutes up it shows
        /// whole days, and below that whole hours, both truncated: 3000 gives 2 days, 200 gives 3
        /// hours and 45 gives 0 hours.
        /// </summary>
        public string exceptTimeStr2 => overdue || validTime <= 0 ? "已过期" : validTime >= 1440 ? $"剩{validTime / 1440}天" : $"剩{validTime / 60}小时";

        /// <summary>
        /// The threshold is days times 1440 minutes. validTime 2000 is not under 1440 for one day
        /// but is under 4320 for three days, so only the 3-day and 7-day flags are true; overdue
        /// makes all three flags true.
        /// </summary>
        bool ExpiredLessThan(int days) => overdue || validTime < days * 1440;
    }
}
