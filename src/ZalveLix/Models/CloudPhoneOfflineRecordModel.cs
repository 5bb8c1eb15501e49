namespace ZalveLix.Models
{
    /// <summary>A time-billed phone's offline record.</summary>
    public class CloudPhoneOfflineRecordModel
    {
        public long id { get; set; }

        public string diskName { get; set; }

        public string startTime { get; set; }

        public string endTime { get; set; }

        public string useTime { get; set; }
    }
}
