namespace ZalveLix.Models
{
    /// <summary>A cached mount (connection info) of a phone.</summary>
    [System.ComponentModel.DataAnnotations.Schema.Table("cloud_phone_mount2")]
    public class CloudPhoneMountModel2
    {
        [System.ComponentModel.DataAnnotations.Key]
        public long id { get; set; }

        public string model { get; set; }

        public string update_date { get; set; }
    }
}
