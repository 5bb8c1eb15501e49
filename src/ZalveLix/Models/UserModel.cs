/*
 * Logged-in user. NativeConfig keeps copies of these keyed by phoneNumber, and those copies also
 * record how the user logged in.
 */
using ZalveLix.Foundation.Enums;

namespace ZalveLix.Models
{
    /// <summary>登录接口返回的登录用户，及客户端随之保存的信息</summary>
    public class UserModel
    {
        public string token { get; set; }

        public string username { get; set; }

        public string phoneNumber { get; set; }

        public string nextCloudIp { get; set; }

        public List<CouponModel> couponList { get; set; }

        public int status { get; set; }

        public string password2 { get; set; }

        /// <summary>
        /// Filled in by the client rather than the login response.
        /// </summary>
        public LoginMethod LoginMethod { get; set; }
    }
}
