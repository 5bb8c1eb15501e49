/*
 * A named group on the phone wall, with the order in which it is displayed.
 */
namespace ZalveLix.Models
{
    /// <summary>云手机墙上的分组</summary>
    public class PhoneGroupModel
    {
        public int id { get; set; }

        public string groupName { get; set; }

        public int DisplayOrder { get; set; }
    }
}
