/*
 * QR login reply as sent by the server; all three values are strings.
 */
namespace ZalveLix.Models
{
    /// <summary>扫码登录票据</summary>
    public class LoginQrCodeResultModel
    {
        public string scanAddress { get; set; }

        public string uuid { get; set; }

        public string ticket { get; set; }
    }
}
