namespace ZalveLix.Models
{
    /// <summary>An order as created or listed by the server.</summary>
    public class OrderModel
    {
        public long orderId { get; set; }

        public string myOrderNum { get; set; }

        public int payType { get; set; }

        public int buyType { get; set; }

        public int finishPay { get; set; }

        public string amountPrice { get; set; }

        public string totalAmount { get; set; }

        public string closeTime { get; set; }

        public string systemTime { get; set; }

        public string finishTime { get; set; }

        public string exceptTime { get; set; }

        public string ctime { get; set; }

        public int couponType { get; set; }

        public string buyVipType { get; set; }

        public string upgradeMealType { get; set; }

        public int renewalType { get; set; }

        public string mealName { get; set; }

        public string diskName { get; set; }

        public int count { get; set; }
    }
}
