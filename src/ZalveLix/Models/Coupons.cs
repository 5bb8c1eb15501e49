namespace ZalveLix.Models
{
    /// <summary>The user's coupons.</summary>
    public class Coupons
    {
        public List<CouponModel> list { get; set; }
    }
}
