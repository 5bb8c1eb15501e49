/*
 * Upload task states, the kinds of upload server, and whether a task's data comes from a file or a
 * byte array.
 */
namespace ZalveLix.Foundation
{
    /// <summary>上传任务状态</summary>
    public enum UploadStatus
    {
        Queued,
        InProgress,
        Paused,
        Completed,
        Failed,
        Cancelled
    }

    /// <summary>上传服务器类型: 分块 Content-Range 上传、文件中心分块表单上传、腾讯云 COS</summary>
    public enum UploadServerType
    {
        Standard,
        FileCenter,
        TencentCos
    }

    /// <summary>上传数据类型: 文件或字节数组</summary>
    public enum UploadDataType
    {
        File,
        Bytes
    }
}
