/*
 * Encrypts the UTF-8 bytes of a string with the given key and mode, and returns the ciphertext as
 * Base64.
 */
using System.Security.Cryptography;
using System.Text;

namespace ZalveLix.Foundation
{
    /// <summary>字符串 AES 加密（PKCS7 填充）为 Base64，如预览图令牌</summary>
    public static class AesExtension
    {
        public static string AesEncrypt(this string text, byte[] key, CipherMode mode = CipherMode.CBC)
        {
            using var aes = Aes.Create();
            // The key must be 16, 24 or 32 bytes long, or setting it throws.
            aes.Key = key;
            aes.Mode = mode;
            aes.Padding = PaddingMode.PKCS7;
            using var encryptor = aes.CreateEncryptor();
            // Null is encrypted as empty text. PKCS7 always pads, so 0 to 15 bytes give one
            // 16-byte block (24 Base64 characters), and exactly 16 bytes give 32.
            var data = Encoding.UTF8.GetBytes(text ?? "");
            return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
        }
    }
}
