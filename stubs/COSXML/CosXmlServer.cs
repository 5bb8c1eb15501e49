// 替代 Tencent.QCloud.Cos.Sdk 包（包源不提供）：COS 客户端配置、
// 凭据提供者和 ZalveLix 上传所用的请求签名（COS XML 签名，HMAC-SHA1）
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using COSXML.Auth;

namespace COSXML
{
    public class CosXmlConfig
    {
        public string Region { get; private set; }
        public int ConnectionTimeoutMs { get; private set; } = 45000;
        public int ReadWriteTimeoutMs { get; private set; } = 45000;

        public class Builder
        {
            private readonly CosXmlConfig _config = new();

            public Builder SetRegion(string region)
            {
                _config.Region = region;
                return this;
            }

            public Builder SetConnectionTimeoutMs(int ms)
            {
                _config.ConnectionTimeoutMs = ms;
                return this;
            }

            public Builder SetReadWriteTimeoutMs(int ms)
            {
                _config.ReadWriteTimeoutMs = ms;
                return this;
            }

            public CosXmlConfig Build() => _config;
        }
    }

    public class CosXmlServer
    {
        internal CosXmlConfig Config { get; }
        internal QCloudCredentialProvider Credentials { get; }
        internal HttpClient Client { get; }

        public CosXmlServer(CosXmlConfig config, QCloudCredentialProvider qcloudCredentailProvider)
        {
            Config = config;
            Credentials = qcloudCredentailProvider;
            Client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromMilliseconds(config.ConnectionTimeoutMs) })
            {
                // The stub sets no overall request timeout and only stores ReadWriteTimeoutMs
                // without applying it, whereas the SDK applies its read/write timeout to its HTTP
                // transfers.
                Timeout = Timeout.InfiniteTimeSpan
            };
        }

        internal Uri ObjectUri(string bucket, string key) =>
            new($"https://{bucket}.cos.{Config.Region}.myqcloud.com/{Uri.EscapeDataString(key.TrimStart('/')).Replace("%2F", "/")}");

        /// <summary>按 COS XML 方式对请求签名（签 Host 头）</summary>
        internal void Sign(HttpRequestMessage request, string key)
        {
            var start = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var keyTime = $"{start};{start + Credentials.KeyDurationSecond}";
            var host = request.RequestUri!.Host;
            var httpString = $"{request.Method.Method.ToLowerInvariant()}\n/{key.TrimStart('/')}\n\nhost={Uri.EscapeDataString(host)}\n";
            var stringToSign = $"sha1\n{keyTime}\n{Hex(SHA1.HashData(Encoding.UTF8.GetBytes(httpString)))}\n";
            var signKey = Hex(HMACSHA1.HashData(Encoding.UTF8.GetBytes(Credentials.SecretKey), Encoding.UTF8.GetBytes(keyTime)));
            var signature = Hex(HMACSHA1.HashData(Encoding.UTF8.GetBytes(signKey), Encoding.UTF8.GetBytes(stringToSign)));
            request.Headers.TryAddWithoutValidation("Authorization",
                $"q-sign-algorithm=sha1&q-ak={Credentials.SecretId}&q-sign-time={keyTime}&q-key-time={keyTime}&q-header-list=host&q-url-param-list=&q-signature={signature}");
        }

        private static string Hex(byte[] bytes) => Convert.ToHexStringLower(bytes);
    }
}

namespace COSXML.Auth
{
    public abstract class QCloudCredentialProvider
    {
        internal string SecretId { get; init; }
        internal string SecretKey { get; init; }
        internal long KeyDurationSecond { get; init; }
    }

    public class DefaultQCloudCredentialProvider : QCloudCredentialProvider
    {
        public DefaultQCloudCredentialProvider(string secretId, string secretKey, long keyDurationSecond)
        {
            SecretId = secretId;
            SecretKey = secretKey;
            KeyDurationSecond = keyDurationSecond;
        }
    }
}

namespace COSXML.Callback
{
    public delegate void OnProgressCallback(long completed, long total);
}
