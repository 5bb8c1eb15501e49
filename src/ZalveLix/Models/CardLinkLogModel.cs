namespace ZalveLix.Models
{
    /// <summary>A report of one stream connection.</summary>
    public class CardLinkLogModel
    {
        public string imageQuality { get; set; }

        public string resourceId { get; set; }

        public long cardInfoId { get; set; }

        public long userCardId { get; set; }

        public string transferServerIp { get; set; }

        public string linkStartTime { get; set; }

        public string linkEndTime { get; set; }

        public long linkWaitTime { get; set; }

        public int linkStatus { get; set; }

        public int linkType { get; set; }

        public string errorMsg { get; set; }
    }
}
