/*
 * Offline period as sent by the server; start, end and duration all stay as the server's strings.
 */
namespace ZalveLix.Models
{
    /// <summary>计时手机的离线记录</summary>
    public class CloudPhoneOfflineRecordModel
    {
        public long id { get; set; }

        public string diskName { get; set; }

        public string startTime { get; set; }

        public string endTime { get; set; }

        public string useTime { get; set; }
    }
}
