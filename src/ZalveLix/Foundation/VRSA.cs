/*
 * Signs UTF-8 content with SHA-256 and PKCS#1 v1.5 padding and returns the signature as Base64. A
 * key with a PEM header goes to ImportFromPem. Otherwise the text is Base64-decoded and tried as
 * PKCS#8 first, then as PKCS#1 if that fails. Bad Base64, key or argument errors are logged and
 * give an empty string.
 */
using System.Security.Cryptography;
using System.Text;
using Serilog;

namespace ZalveLix.Foundation;

/// <summary>RSA 签名（SHA256withRSA，私钥为 PEM 或 Base64 的 PKCS#8/PKCS#1）</summary>
public static class VRSA
{
    public static string RSASign(string privateKey, string content)
    {
        try
        {
            using var rsa = RSA.Create();
            if (privateKey.Contains("-----BEGIN"))
            {
                rsa.ImportFromPem(privateKey);
            }
            else
            {
                var key = Convert.FromBase64String(privateKey);
                try
                {
                    rsa.ImportPkcs8PrivateKey(key, out _);
                }
                catch (CryptographicException)
                {
                    rsa.ImportRSAPrivateKey(key, out _);
                }
            }
            var sign = rsa.SignData(Encoding.UTF8.GetBytes(content), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return Convert.ToBase64String(sign);
        }
        catch (Exception ex) when (ex is FormatException or CryptographicException or ArgumentException)
        {
            Log.Error(ex, "VRSA.RSASign");
            return "";
        }
    }
}
