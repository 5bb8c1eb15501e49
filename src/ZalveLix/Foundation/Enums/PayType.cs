namespace ZalveLix.Foundation.Enums;

/// <summary>支付方式（与订单 payType 编码一致：0余额 1支付宝 2微信 3银联 4星币）</summary>
public enum PayType
{
    Balance = 0,
    AliPay = 1,
    WeChat = 2,
    WeChatPay = WeChat,
    UnionPay = 3,
    BulingBuling = 4,
    StarCoin = BulingBuling,
}
