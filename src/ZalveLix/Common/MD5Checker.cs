/*
 * Hashes a stream from its current position to the end, then seeks back there when it can. A
 * non-seekable stream is left consumed.
 */
using System.IO;
using System.Security.Cryptography;

namespace ZalveLix.Common
{
    /// <summary>文件 MD5 计算, 计算后流回到原位置以便接着上传</summary>
    public static class MD5Checker
    {
        public static async Task<string> GetMD5(Stream stream)
        {
            var position = stream.CanSeek ? stream.Position : 0;
            var hash = await MD5.HashDataAsync(stream);
            if (stream.CanSeek)
            {
                stream.Seek(position, SeekOrigin.Begin);
            }
            // The 16-byte digest becomes 32 lower-case hex characters.
            return Convert.ToHexStringLower(hash);
        }
    }
}
