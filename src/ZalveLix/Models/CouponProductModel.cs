/*
 * One entry of CouponModel.productsList; mealId is text and products is a number.
 */
namespace ZalveLix.Models
{
    /// <summary>优惠券适用的商品</summary>
    public class CouponProductModel
    {
        public string mealId { get; set; }

        public int products { get; set; }
    }
}
