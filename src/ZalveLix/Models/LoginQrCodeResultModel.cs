namespace ZalveLix.Models
{
    /// <summary>The QR login ticket.</summary>
    public class LoginQrCodeResultModel
    {
        public string scanAddress { get; set; }

        public string uuid { get; set; }

        public string ticket { get; set; }
    }
}
