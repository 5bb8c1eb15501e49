/*
 * Authorization record as sent by the server; the create and end times stay as the server's
 * strings and are not parsed to dates.
 */
namespace ZalveLix.Models
{
    /// <summary>授予或收到的手机授权</summary>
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
