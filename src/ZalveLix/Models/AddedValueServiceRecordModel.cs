namespace ZalveLix.Models
{
    /// <summary>A use of a value-added service.</summary>
    public class AddedValueServiceRecordModel
    {
        public long id { get; set; }

        public string diskName { get; set; }

        public string serviceName { get; set; }

        public string ctime { get; set; }

        public bool IsChecked { get; set; }
    }
}
