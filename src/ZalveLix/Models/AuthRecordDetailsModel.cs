/*
 * Authorization details as sent by the server; validTime is nullable, so a missing value stays
 * null instead of becoming 0.
 */
namespace ZalveLix.Models
{
    /// <summary>一条授权的详情</summary>
    public class AuthRecordDetailsModel
    {
        public string phoneName { get; set; }

        public string authCode { get; set; }

        public string subUser { get; set; }

        public int authority { get; set; }

        public int authStatus { get; set; }

        public string exceptTime { get; set; }

        public int? validTime { get; set; }
    }
}
