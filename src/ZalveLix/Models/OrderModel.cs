/*
 * One order as the server returns it, reused as a row in several kinds of purchase records. Most
 * amounts, times and codes are kept as strings exactly as sent. Nothing in this class parses or
 * checks them, so each caller reads only the fields its own record type fills.
 */
namespace ZalveLix.Models
{
    /// <summary>服务器创建的订单，或订单记录中的一行（各类记录的 VO）</summary>
    public class OrderModel
    {
        public long id { get; set; }

        public string orderId { get; set; }

        public string orderNum { get; set; }

        public string myOrderNum { get; set; }

        /// <summary>0 余额, 1 支付宝, 2 微信, 3 银联, 4 星币, 5 激活码（有的记录发名称）</summary>
        public string payType { get; set; }

        /// <summary>1 跳转支付宝, 2 扫码支付</summary>
        public int aliClientPayType { get; set; }

        /// <summary>0 充值, 1 购买, 2 续费, 80 套餐升级（云盘记录发名称）</summary>
        public string buyType { get; set; }

        /// <summary>0 未完成, 1 成功, 2 支付中, 3 失败, 4 已失效</summary>
        public int finishPay { get; set; }

        public int renewalType { get; set; }

        public string amountPrice { get; set; }

        public string totalAmount { get; set; }

        public string totalPrice { get; set; }

        public string totalPriceValue { get; set; }

        public string totalStarCoin { get; set; }

        public string starCoin { get; set; }

        public int giveStarNum { get; set; }

        public string quantity { get; set; }

        /// <summary>1970 年起的秒数，同 systemTime</summary>
        public long closeTime { get; set; }

        /// <summary>
        /// Nullable, so a missing value reads as null; closeTime, by contrast, stays 0 when absent.
        /// </summary>
        public long? systemTime { get; set; }

        public string createTime { get; set; }

        public string ctime { get; set; }

        public string finishTime { get; set; }

        public string exceptTime { get; set; }

        public string expireTime { get; set; }

        public string termOfValidity { get; set; }

        public string validTime { get; set; }

        public string description { get; set; }

        public string mealDescription { get; set; }

        public string buyVipType { get; set; }

        public string upgradeMealType { get; set; }

        public string androidVersion { get; set; }

        public string activationCode { get; set; }

        public string preferentialContent { get; set; }

        /// <summary>手机记录为 2 折扣券，其他为 4 折扣券</summary>
        public int couponType { get; set; }

        public string couponValue { get; set; }

        public string couponRemark { get; set; }

        public string renewRbdDay { get; set; }

        public string renewRbdMoney { get; set; }

        public string cloudSize { get; set; }

        public string bSize { get; set; }

        public string singleStar { get; set; }

        public string singleMoney { get; set; }

        /// <summary>1 按天, 2 按次</summary>
        public string chargeType { get; set; }

        public string chargeDay { get; set; }

        public string chargeTimes { get; set; }

        public string addedServiceName { get; set; }

        /// <summary>
        /// finishPayString, payTypeStr and couponTypeString are text the server sends for display,
        /// next to the numeric or coded fields above.
        /// </summary>
        public string finishPayString { get; set; }

        public string payTypeStr { get; set; }

        public string couponTypeString { get; set; }
    }
}
