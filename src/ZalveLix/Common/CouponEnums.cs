/*
 * Numeric codes for coupons, order creation and payment-page reports. CouponTypeZK and Discount
 * are aliases of 折扣, so all three compare equal.
 */
namespace ZalveLix.Common;

/// <summary>优惠券类型（couponType：1满减券 2折扣券）</summary>
public enum CouponType
{
    满减 = 1,
    折扣 = 2,
    CouponTypeZK = 折扣,
    Discount = 折扣,
}

/// <summary>优惠券状态（useStatus：0不可用）</summary>
public enum CouponDataType
{
    CouponDataTypeExpired = 0,
}

/// <summary>云手机订单创建类型</summary>
public enum CreateType
{
    购买套餐 = 1,
    绑定手机 = 2,
    绑定手机免费购买到期时间 = 3,
}

/// <summary>支付页埋点的业务编号</summary>
public enum VOneservice
{
    CoinBuy = 21,
}
