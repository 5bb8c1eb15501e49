namespace ZalveLix.Models.VCodes
{
    /// <summary>The buyType of orders that are not phone meals.</summary>
    public enum OrderBuyType
    {
        AddedValueService = 60,
        CouponOrder = 70
    }
}
