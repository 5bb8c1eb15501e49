/*
 * Payment result of an order. Here payType and buyType are ints, while OrderModel keeps them as
 * strings.
 */
namespace ZalveLix.Models
{
    /// <summary>订单支付结果</summary>
    public class PayResultModel
    {
        public int payResult { get; set; }

        public int payType { get; set; }

        public string price { get; set; }

        public int buyType { get; set; }

        public CouponModel userCouponInfo { get; set; }
    }
}
