/*
 * Disk capacity as sent by the server; only surplusB is numeric and the other values stay text.
 */
namespace ZalveLix.Models
{
    /// <summary>云盘容量</summary>
    public class CapacityModel
    {
        public string inTotal { get; set; }

        public string surplus { get; set; }

        public long surplusB { get; set; }

        public string relative { get; set; }
    }
}
