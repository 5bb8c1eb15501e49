namespace ZalveLix.Models
{
    /// <summary>A phone authorisation given or received.</summary>
    public class AuthRecordModel
    {
        public long id { get; set; }

        public string phoneName { get; set; }

        public int authType { get; set; }

        public string diskName { get; set; }

        public string userName { get; set; }

        public string createTime { get; set; }

        public string endTime { get; set; }
    }
}
