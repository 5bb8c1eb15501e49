/*
 * A star coin record for list display. Of its properties, only m_isSelected raises change
 * notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZalveLix.Models
{
    /// <summary>星币记录（获得、使用或购买），列表中可选</summary>
    public class VRecord : ObservableObject
    {
        /// <summary>
        /// Backing field; assign through m_isSelected so that bound views are notified.
        /// </summary>
        bool isSelected;

        public long id { get; set; }

        public int Num { get; set; }

        public string orderType { get; set; }

        public string content { get; set; }

        public string singleCoins { get; set; }

        public string ctime { get; set; }

        public string time { get; set; }

        public string totalStarCoin { get; set; }

        public string totalAmount { get; set; }

        public string finishPayStatus { get; set; }

        public string stringPayType { get; set; }

        public string myOrderNum { get; set; }

        public string payType { get; set; }

        public long closeTime { get; set; }

        public long SystemTime { get; set; }

        public string couponRemark { get; set; }

        public string finishPay { get; set; }

        public string buyTime { get; set; }

        /// <summary>
        /// SetProperty raises PropertyChanged only when the new value differs. Every other property
        /// is a plain auto-property, so later changes to them do not refresh bindings.
        /// </summary>
        public bool m_isSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
    }
}
