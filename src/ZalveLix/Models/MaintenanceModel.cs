namespace ZalveLix.Models
{
    /// <summary>The server's maintenance notice.</summary>
    public class MaintenanceModel
    {
        public bool maintenance { get; set; }

        public string content { get; set; }

        public string startTime { get; set; }

        public string endTime { get; set; }
    }
}
