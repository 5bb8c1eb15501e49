/*
 * Session data for controlling several phones together: a session id, link strings, a list of
 * failed ids and two master ids.
 */
namespace ZalveLix.Models
{
    /// <summary>同步群控会话</summary>
    public class MultiControlModel
    {
        public string sessionId { get; set; }

        public List<string> links { get; set; }

        public List<long> failList { get; set; }

        public long paasMasterId { get; set; }

        public long masterId { get; set; }
    }
}
