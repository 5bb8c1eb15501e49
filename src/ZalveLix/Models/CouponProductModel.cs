namespace ZalveLix.Models
{
    /// <summary>A product a coupon applies to.</summary>
    public class CouponProductModel
    {
        public string mealId { get; set; }

        public int products { get; set; }
    }
}
