namespace ZalveLix.Models
{
    /// <summary>The payment options of a device change.</summary>
    public class DeviceChangeOrderModel
    {
        public List<string> paySupportType { get; set; }

        public int currentCount { get; set; }
    }
}
