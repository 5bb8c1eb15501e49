/*
 * Wrapper matching a server reply whose coupons sit under a list key.
 */
namespace ZalveLix.Models
{
    /// <summary>用户的优惠券</summary>
    public class Coupons
    {
        public List<CouponModel> list { get; set; }
    }
}
