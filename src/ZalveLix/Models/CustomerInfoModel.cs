/*
 * Contact details as sent by the server, all kept as plain strings.
 */
namespace ZalveLix.Models
{
    /// <summary>客服联系方式</summary>
    public class CustomerInfoModel
    {
        public string email { get; set; }

        public string microblog { get; set; }

        public string cusTel { get; set; }
    }
}
