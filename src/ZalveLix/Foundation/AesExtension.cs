using System.Security.Cryptography;
using System.Text;

namespace ZalveLix.Foundation
{
    /// <summary>AES encryption of a string (PKCS7 padding) to Base64, e.g. the preview-image token.</summary>
    public static class AesExtension
    {
        public static string AesEncrypt(this string text, byte[] key, CipherMode mode = CipherMode.CBC)
        {
            using var aes = Aes.Create();
            aes.Key = key;
            aes.Mode = mode;
            aes.Padding = PaddingMode.PKCS7;
            using var encryptor = aes.CreateEncryptor();
            var data = Encoding.UTF8.GetBytes(text ?? "");
            return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
        }
    }
}
