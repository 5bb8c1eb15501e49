namespace ZalveLix.Models
{
    /// <summary>The server's maintenance notice.</summary>
    public class MaintenanceModel
    {
        public bool maintenance { get; set; }

        public string content { get; set; }
    }
}
