namespace ZalveLix.Models
{
    /// <summary>Customer-service contacts.</summary>
    public class CustomerInfoModel
    {
        public string email { get; set; }

        public string microblog { get; set; }

        public string cusTel { get; set; }
    }
}
