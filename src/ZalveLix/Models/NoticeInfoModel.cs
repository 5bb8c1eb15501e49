/*
 * One notice or message: numeric id, old and new content, and an optional aid and status.
 */
namespace ZalveLix.Models
{
    /// <summary>公告或消息</summary>
    public class NoticeInfoModel
    {
        public long id { get; set; }

        public string content { get; set; }

        public string newContent { get; set; }

        public int? aid { get; set; }

        public int? status { get; set; }
    }
}
