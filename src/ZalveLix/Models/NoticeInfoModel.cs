namespace ZalveLix.Models
{
    /// <summary>An announcement or a message.</summary>
    public class NoticeInfoModel
    {
        public long id { get; set; }

        public string content { get; set; }

        public string newContent { get; set; }

        public int? aid { get; set; }

        public int? status { get; set; }
    }
}
