namespace ZalveLix.Models
{
    /// <summary>The cloud disk's capacity.</summary>
    public class CapacityModel
    {
        public string inTotal { get; set; }

        public string surplus { get; set; }

        public long surplusB { get; set; }

        public string relative { get; set; }
    }
}
