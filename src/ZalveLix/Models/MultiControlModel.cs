namespace ZalveLix.Models
{
    /// <summary>A synchronous group-control session.</summary>
    public class MultiControlModel
    {
        public string sessionId { get; set; }

        public List<string> links { get; set; }

        public List<long> failList { get; set; }

        public long paasMasterId { get; set; }

        public long masterId { get; set; }
    }
}
