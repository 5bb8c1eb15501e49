namespace ZalveLix.Models
{
    /// <summary>The result of paying an order.</summary>
    public class PayResultModel
    {
        public int payResult { get; set; }

        public int payType { get; set; }

        public string price { get; set; }

        public int buyType { get; set; }

        public CouponModel userCouponInfo { get; set; }
    }
}
