/*
 * Notice shown as a popup: title, numeric notice type, and old and new popup content.
 */
namespace ZalveLix.Models
{
    /// <summary>以弹窗显示的公告</summary>
    public class NoticePopupModel
    {
        public string title { get; set; }

        public int noticeType { get; set; }

        public string popupContent { get; set; }

        public string newPopupContent { get; set; }
    }
}
