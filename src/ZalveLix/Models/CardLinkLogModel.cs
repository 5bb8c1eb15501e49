/*
 * Connection report built and sent as JSON. The shared options set no naming policy, so each
 * property name goes out exactly as declared and must match the key the server expects.
 */
namespace ZalveLix.Models
{
    /// <summary>一次拉流连接的上报</summary>
    public class CardLinkLogModel
    {
        public string imageQuality { get; set; }

        public long resourceId { get; set; }

        public long cardInfoId { get; set; }

        public long userCardId { get; set; }

        public string transferServerIp { get; set; }

        public string linkStartTime { get; set; }

        public string linkEndTime { get; set; }

        public int linkWay { get; set; }

        public int plugFowStatus { get; set; }

        public string logContent { get; set; }

        public int timeConsuming { get; set; }
    }
}
