/*
 * Uploads local files to a Tencent Cloud COS bucket. Both constructors build the same setup: a
 * region config with fixed timeouts, a credential provider from the secret id, secret key and
 * duration, the COS server, and a TransferManager with multipart settings. UploadFileAsync checks
 * that the local file exists and builds an upload task for the stored bucket and the given object
 * path. It can forward progress, then awaits the transfer manager. The bucket, server and transfer
 * manager are set once in the constructor and shared by every upload made through the instance.
 */
namespace ZalveLix.Foundation
{
    using COSXML;
    using COSXML.Auth;
    using COSXML.Transfer;
    using System;
    using System.IO;
    using System.Threading.Tasks;

    /// <summary>
    /// 腾讯云COS上传辅助类
    /// </summary>
    public class VTencentCos
    {
        /// <summary>
        /// All three fields are assigned only in the constructors, so a single instance keeps
        /// targeting one bucket and one region.
        /// </summary>
        private readonly CosXmlServer _cosXmlServer;
        private readonly string _bucket;
        private readonly TransferManager _transferManager;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="secretId">云API密钥 SecretId</param>
        /// <param name="secretKey">云API密钥 SecretKey</param>
        /// <param name="region">COS地域</param>
        /// <param name="bucket">存储桶名称，格式：BucketName-APPID</param>
        /// <param name="durationSeconds">临时密钥有效期，单位秒</param>
        public VTencentCos(string secretId, string secretKey, string region, string bucket, long durationSeconds = 1800)
        {
            // This overload does not validate its arguments, so null or empty values reach the SDK
            // unchanged, unlike the options overload below.
            _bucket = bucket;
            // 创建COS配置
            var cosXmlConfig = new CosXmlConfig.Builder()
                            .SetRegion(region)
                            .SetConnectionTimeoutMs(60000)  // 连接超时，单位毫秒
                            .SetReadWriteTimeoutMs(40000)   // 读写超时，单位毫秒
                            .Build();

            // 创建临时密钥提供者
            QCloudCredentialProvider cosCredentialProvider = new DefaultQCloudCredentialProvider(
                secretId,
                secretKey,
                durationSeconds
            );

            // 创建COS服务实例
            _cosXmlServer = new CosXmlServer(cosXmlConfig, cosCredentialProvider);

            // 创建传输管理器
            var transferConfig = new TransferConfig();
            // 20971520 is 20 × 1024 × 1024; the transfer manager switches to multipart upload for
            // files past this size.
            transferConfig.DivisionForUpload = 20971520; // 分块上传阈值，20MB
            // 2097152 is 2 × 1024 × 1024, so a 50 MB file sent in parts is split into 25 slices.
            transferConfig.SliceSizeForUpload = 2097152; // 分块大小，2MB
            _transferManager = new TransferManager(_cosXmlServer, transferConfig);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="options">上传到腾讯云的参数</param>
        /// <exception cref="ArgumentNullException"></exception>
        public VTencentCos(TencentCosUploadOptions options)
        {
            // The checks run in the order SecretId, SecretKey, Region, Bucket, so only the first
            // empty value is reported, and its parameter name is the property name, e.g.
            // "SecretId". DurationSeconds is not checked, and a null options object fails on this
            // first access.
            if (string.IsNullOrEmpty(options.SecretId))
            {
                throw new ArgumentNullException(nameof(options.SecretId));
            }

            if (string.IsNullOrEmpty(options.SecretKey))
            {
                throw new ArgumentNullException(nameof(options.SecretKey));
            }

            if (string.IsNullOrEmpty(options.Region))
            {
                throw new ArgumentNullException(nameof(options.Region));
            }

            if (string.IsNullOrEmpty(options.Bucket))
            {
                throw new ArgumentNullException(nameof(options.Bucket));
            }

            _bucket = options.Bucket;
            // 创建COS配置
            var cosXmlConfig = new CosXmlConfig.Builder()
                            .SetRegion(options.Region)
                            .SetConnectionTimeoutMs(60000)  // 连接超时，单位毫秒
                            .SetReadWriteTimeoutMs(40000)   // 读写超时，单位毫秒
                            .Build();

            // 创建临时密钥提供者
            QCloudCredentialProvider cosCredentialProvider = new DefaultQCloudCredentialProvider(
                options.SecretId,
                options.SecretKey,
                options.DurationSeconds
            );

            // 创建COS服务实例
            _cosXmlServer = new CosXmlServer(cosXmlConfig, cosCredentialProvider);

            // 创建传输管理器
            var transferConfig = new TransferConfig();
            transferConfig.DivisionForUpload = 20971520; // 分块上传阈值，20MB
            transferConfig.SliceSizeForUpload = 2097152; // 分块大小，2MB
            _transferManager = new TransferManager(_cosXmlServer, transferConfig);
        }

        /// <summary>
        /// 上传文件到腾讯云COS
        /// </summary>
        /// <param name="localFilePath">本地文件路径</param>
        /// <param name="cosPath">COS存储路径</param>
        /// <param name="progressCallback">上传进度回调</param>
        /// <returns>上传结果</returns>
        public async ValueTask<COSXMLUploadTask.UploadTaskResult> UploadFileAsync(string localFilePath, string cosPath, Action<long, long>? progressCallback = null)
        {
            // The file is checked before any task is created, so a bad path surfaces as
            // FileNotFoundException with the path attached instead of as an SDK error during
            // transfer.
            if (!File.Exists(localFilePath))
            {
                throw new FileNotFoundException("要上传的文件不存在", localFilePath);
            }

            // 创建上传请求
            var uploadTask = new COSXMLUploadTask(_bucket, cosPath);
            uploadTask.SetSrcPath(localFilePath);

            // 设置进度回调
            if (progressCallback != null)
            {
                // The SDK's (completed, total) byte counts are passed through unchanged. When no
                // callback is given, the task's progress hook is left unset.
                uploadTask.progressCallback = (completed, total) =>
                {
                    progressCallback(completed, total);
                };
            }

            // 执行上传
            return await _transferManager.UploadAsync(uploadTask);
        }
    }
}
