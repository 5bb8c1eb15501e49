/*
 * Values 60 and 70 sit beside the buyType codes listed on OrderModel.
 */
namespace ZalveLix.Models.VCodes
{
    /// <summary>非云手机套餐订单的 buyType</summary>
    public enum OrderBuyType
    {
        AddedValueService = 60,
        CouponOrder = 70
    }
}
