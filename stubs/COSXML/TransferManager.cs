// 替代 Tencent.QCloud.Cos.Sdk 包（包源不提供）：上传任务和传输管理器，
// 用一次签名的 PUT Object 请求发送文件，按分片报告进度
using System.IO;
using System.Net;
using System.Net.Http;
using COSXML.Callback;

namespace COSXML.Transfer
{
    public class TransferConfig
    {
        public long DivisionForUpload { get; set; } = 5 * 1024 * 1024;
        public long SliceSizeForUpload { get; set; } = 1024 * 1024;
    }

    public class COSXMLUploadTask
    {
        public OnProgressCallback progressCallback;

        internal string Bucket { get; }
        internal string Key { get; }
        internal string SrcPath { get; private set; }

        public COSXMLUploadTask(string bucket, string key)
        {
            Bucket = bucket;
            Key = key;
        }

        public void SetSrcPath(string srcPath) => SrcPath = srcPath;

        public class UploadTaskResult
        {
            public int httpCode { get; set; }
            public string httpMessage { get; set; }
            public string eTag { get; set; }
            public string Key { get; set; }
        }
    }

    public class TransferManager
    {
        private readonly CosXmlServer _server;
        private readonly TransferConfig _config;

        public TransferManager(CosXmlServer cosXmlServer, TransferConfig transferConfig)
        {
            _server = cosXmlServer;
            _config = transferConfig;
        }

        /// <summary>
        /// The whole file always goes up in one signed PUT, so DivisionForUpload is never read. The
        /// COS SDK switches to a multipart upload once a file is larger than that size.
        /// </summary>
        public async Task<COSXMLUploadTask.UploadTaskResult> UploadAsync(COSXMLUploadTask task)
        {
            using var file = File.OpenRead(task.SrcPath);
            using var request = new HttpRequestMessage(HttpMethod.Put, _server.ObjectUri(task.Bucket, task.Key))
            {
                Content = new SliceContent(file, (int)Math.Max(1, _config.SliceSizeForUpload), task.progressCallback)
            };
            _server.Sign(request, task.Key);
            using var response = await _server.Client.SendAsync(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                // Failure surfaces here as HttpRequestException. The COS SDK reports server errors
                // with its own CosServerException instead.
                throw new HttpRequestException($"COS PUT {task.Key}: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
            }
            return new COSXMLUploadTask.UploadTaskResult
            {
                httpCode = (int)response.StatusCode,
                httpMessage = response.ReasonPhrase,
                eTag = response.Headers.ETag?.Tag,
                Key = task.Key
            };
        }

        private sealed class SliceContent : HttpContent
        {
            private readonly Stream _source;
            private readonly int _slice;
            private readonly OnProgressCallback _progress;

            public SliceContent(Stream source, int slice, OnProgressCallback progress)
            {
                _source = source;
                _slice = slice;
                _progress = progress;
            }

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                var buffer = new byte[Math.Min(_slice, 4 * 1024 * 1024)];
                long sent = 0;
                int read;
                while ((read = await _source.ReadAsync(buffer)) > 0)
                {
                    await stream.WriteAsync(buffer.AsMemory(0, read));
                    sent += read;
                    _progress?.Invoke(sent, _source.Length);
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                length = _source.Length;
                return true;
            }
        }
    }
}
