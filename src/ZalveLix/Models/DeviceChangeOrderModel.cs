/*
 * Reply listing the accepted payment types as strings, together with a current count.
 */
namespace ZalveLix.Models
{
    /// <summary>更换设备的支付选项</summary>
    public class DeviceChangeOrderModel
    {
        public List<string> paySupportType { get; set; }

        public int currentCount { get; set; }
    }
}
