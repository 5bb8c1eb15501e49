namespace ZalveLix.Models
{
    /// <summary>A notice shown as a pop-up.</summary>
    public class NoticePopupModel
    {
        public string title { get; set; }

        public int noticeType { get; set; }

        public string popupContent { get; set; }

        public string newPopupContent { get; set; }
    }
}
