/*
 * Describes the entries of a transfer list. HttpFileInfo holds the fields that every transfer
 * shares, and three subclasses add what each path needs. LocalFileInfo opens the local file as a
 * read stream for upload, DownloadFileInfo tracks the byte ranges of a segmented download, and
 * WebSocketFileInfo carries a WatsonWsClient and a command string. FileUplaodInfo holds the flow
 * chunk parameters plus a locally counted upload size. Live objects such as streams and socket
 * clients are kept out of Newtonsoft serialization, so a serialized entry keeps only its
 * descriptive state.
 */
using System.IO;
using System.Net.WebSockets;
using Newtonsoft.Json;
using WatsonWebsocket;

namespace ZalveLix.Common
{
    /// <summary>
    /// 传输方向
    /// </summary>
    public enum HttpFileTransferType
    {
        Upload,
        Download
    }

    /// <summary>
    /// 传输状态
    /// </summary>
    public enum HttpFileState
    {
        Waiting,
        Started,
        Processing,
        Stopping,
        Completed,
        Errored
    }

    /// <summary>
    /// 传输列表中的一个文件
    /// </summary>
    public class HttpFileInfo
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each new entry gets a fresh id
        /// unless a deserializer overwrites it.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString("N");

        public string Name { get; set; } = "";

        /// <summary>
        /// 云盘目录
        /// </summary>
        public string DirName { get; set; } = "";

        public string Href { get; set; } = "";

        /// <summary>
        /// 本地路径
        /// </summary>
        public string Path { get; set; } = "";

        /// <summary>
        /// 上传为本地文件，下载为云盘地址
        /// </summary>
        public Uri UriPath { get; set; }

        public long Size { get; set; }

        public HttpFileState State { get; set; } = HttpFileState.Waiting;

        public HttpFileTransferType TransferType { get; set; }

        /// <summary>
        /// Excluded from Newtonsoft JSON because an open stream cannot be round-tripped, so after
        /// deserialization it is null until reopened.
        /// </summary>
        [JsonIgnore]
        public Stream FileStream { get; set; }
    }

    /// <summary>
    /// 本地文件上传到云盘
    /// </summary>
    public class LocalFileInfo : HttpFileInfo
    {
        public LocalFileInfo()
        {
        }

        /// <summary>
        /// Opens the file at once through Restfile, so the file must exist and be readable or the
        /// constructor throws. Size is the length at construction time.
        /// </summary>
        public LocalFileInfo(FileInfo file, HttpFileTransferType type)
        {
            Name = file.Name;
            Path = file.FullName;
            UriPath = new Uri(file.FullName);
            Size = file.Length;
            TransferType = type;
            Restfile();
        }

        /// <summary>
        /// 已上传的分片
        /// </summary>
        public FileUplaodInfo CurrentUplaodInfo { get; set; }

        /// <summary>
        /// 重新打开文件流
        /// </summary>
        public void Restfile()
        {
            // Disposing the old stream first lets Restfile be called again to restart reading from
            // byte 0 without holding two handles. UriPath must already be set, and the
            // parameterless constructor does not set it.
            FileStream?.Dispose();
            FileStream = File.OpenRead(UriPath.LocalPath);
        }
    }

    /// <summary>
    /// 从云盘分段下载
    /// </summary>
    public class DownloadFileInfo : HttpFileInfo
    {
        /// <summary>
        /// Only the direction is preset here; names, counters and ranges start at their declared
        /// defaults.
        /// </summary>
        public DownloadFileInfo()
        {
            TransferType = HttpFileTransferType.Download;
        }

        /// <summary>
        /// 实际写入的本地文件（重名时加序号）
        /// </summary>
        public string NewName { get; set; } = "";

        /// <summary>
        /// 每段大小
        /// </summary>
        public long DownloadSize { get; set; } = 3145728;

        /// <summary>
        /// 已下载段数
        /// </summary>
        public int CurrentCount { get; set; }

        /// <summary>
        /// 文件总长度
        /// </summary>
        public long Lenght { get; set; }

        /// <summary>
        /// 下一段起点
        /// </summary>
        public long Form { get; set; }

        public long To { get; set; }
    }

    /// <summary>
    /// 云手机经业务通道把文件传到云盘
    /// </summary>
    public class WebSocketFileInfo : HttpFileInfo
    {
        /// <summary>
        /// Excluded from serialization like FileStream, since a live socket client has no
        /// meaningful JSON form.
        /// </summary>
        [JsonIgnore]
        public WatsonWsClient WS { get; set; }

        /// <summary>
        /// 发给云手机的指令
        /// </summary>
        public string Arg { get; set; } = "";
    }

    /// <summary>
    /// 云盘分片上传参数（flow 分片协议），uploadSize 为本地记录不随请求发送
    /// </summary>
    public class FileUplaodInfo
    {
        /// <summary>
        /// The lower-case names serialize exactly as written, matching the flow parameter names.
        /// </summary>
        public int flowChunkNumber { get; set; }

        public int flowChunkSize { get; set; }

        public int flowCurrentChunkSize { get; set; }

        public long flowTotalSize { get; set; }

        public string flowIdentifier { get; set; } = "";

        public string flowFilename { get; set; } = "";

        public string flowRelativePath { get; set; } = "";

        public int flowTotalChunks { get; set; }

        /// <summary>
        /// System.Text.Json skips public fields unless they are marked like this, so the attribute
        /// keeps uploadSize in its output. Newtonsoft ignores this attribute but serializes public
        /// fields by default.
        /// </summary>
        [System.Text.Json.Serialization.JsonInclude]
        public long uploadSize;
    }

    /// <summary>
    /// 业务通道同步发送
    /// </summary>
    public static class WatsonWsClientSend
    {
        /// <summary>
        /// Blocks the calling thread until SendAsync completes. A false result becomes an
        /// IOException, so callers only need to handle exceptions.
        /// </summary>
        public static void Send(this WatsonWsClient ws, string text)
        {
            if (!ws.SendAsync(text, WebSocketMessageType.Text).GetAwaiter().GetResult())
            {
                throw new IOException("websocket send failed");
            }
        }
    }
}
