namespace ZalveLix.Models
{
    /// <summary>A user's coupon.</summary>
    public class CouponModel
    {
        public int id { get; set; }

        public string couponName { get; set; }

        public int couponType { get; set; }

        public string deductionPrice { get; set; }

        public string couponValue { get; set; }

        public string useThreshold { get; set; }

        public string maxValue { get; set; }

        public string products { get; set; }

        public List<CouponProductModel> productsList { get; set; }

        public string expirationTime { get; set; }

        public string explain { get; set; }

        public int? productId { get; set; }

        public int useStatus { get; set; }

        public bool batchBuy { get; set; }
    }
}
