namespace ZalveLix.Models
{
    /// <summary>A user's coupon.</summary>
    public class CouponModel
    {
        public long id { get; set; }
    }
}
