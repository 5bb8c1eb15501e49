/*
 * Row in table cloud_phone_mount2 keyed by id; model and update_date are stored as plain text.
 */
namespace ZalveLix.Models
{
    /// <summary>缓存的手机挂载（连接）信息</summary>
    [System.ComponentModel.DataAnnotations.Schema.Table("cloud_phone_mount2")]
    public class CloudPhoneMountModel2
    {
        [System.ComponentModel.DataAnnotations.Key]
        public long id { get; set; }

        public string model { get; set; }

        public string update_date { get; set; }
    }
}
