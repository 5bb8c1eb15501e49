/*
 * Coupon as sent by the server. maxValue is decimal, and with AllowReadingFromString in the shared
 * options it also reads quoted numbers such as "5.00". The other money fields stay strings, and
 * productId stays null when it is missing.
 */
namespace ZalveLix.Models
{
    /// <summary>用户的一张优惠券</summary>
    public class CouponModel
    {
        public int id { get; set; }

        public string couponName { get; set; }

        public int couponType { get; set; }

        public string deductionPrice { get; set; }

        public string couponValue { get; set; }

        public string useThreshold { get; set; }

        public decimal maxValue { get; set; }

        public string products { get; set; }

        public List<CouponProductModel> productsList { get; set; }

        public string expirationTime { get; set; }

        public string explain { get; set; }

        public int? productId { get; set; }

        public int useStatus { get; set; }

        public int batchBuy { get; set; }

        public string DisplayName { get; set; }

        public string discount { get; set; }

        public string validatyType { get; set; }

        public int validDays { get; set; }

        public string validEndTime { get; set; }
    }
}
