using ZalveLix.Foundation.Enums;

namespace ZalveLix.Models
{
    /// <summary>The logged-in user as the login calls return it, plus what the client keeps with it.</summary>
    public class UserModel
    {
        public string token { get; set; }

        public string username { get; set; }

        public string phoneNumber { get; set; }

        public string nextCloudIp { get; set; }

        public List<CouponModel> couponList { get; set; }

        public int status { get; set; }

        public string password2 { get; set; }

        public LoginMethod LoginMethod { get; set; }
    }
}
