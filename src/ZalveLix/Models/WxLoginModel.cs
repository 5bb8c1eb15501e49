/*
 * Third-party identity returned after WeChat or QQ login: ids, token, name, gender, authorization
 * type, icon and session.
 */
namespace ZalveLix.Models
{
    /// <summary>登录页返回的微信/QQ 身份</summary>
    public class WxLoginModel
    {
        public string uid { get; set; }

        public string openId { get; set; }

        public string unionid { get; set; }

        public string accessToken { get; set; }

        public string name { get; set; }

        public string gender { get; set; }

        public string authorizationType { get; set; }

        public string iconurl { get; set; }

        public string sessionId { get; set; }
    }
}
