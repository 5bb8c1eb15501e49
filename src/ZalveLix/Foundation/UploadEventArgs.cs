using System;

namespace ZalveLix.Foundation
{
    /// <summary>
    /// 上传进度事件参数
    /// </summary>
    public class UploadProgressEventArgs : EventArgs
    {
        /// <summary>
        /// 已上传字节数
        /// </summary>
        public long BytesUploaded { get; set; }

        /// <summary>
        /// 总字节数
        /// </summary>
        public long TotalBytes { get; set; }

        /// <summary>
        /// 上传进度（0-100）
        /// </summary>
        public double Progress { get; set; }

        /// <summary>
        /// 上传速度（字节/秒）
        /// </summary>
        public double UploadSpeed { get; set; }
    }

    /// <summary>
    /// 上传完成事件参数
    /// </summary>
    public class UploadCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 上传持续时间
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// 完成时间
        /// </summary>
        public DateTime CompletedAt { get; set; }

        /// <summary>
        /// 平均上传速度（字节/秒）
        /// </summary>
        public double AverageSpeed { get; set; }

        /// <summary>
        /// API返回结果
        /// </summary>
        public ApiResult Result { get; set; }
    }

    /// <summary>
    /// 上传错误事件参数
    /// </summary>
    public class UploadErrorEventArgs : EventArgs
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 错误消息
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 异常对象
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// 已上传字节数
        /// </summary>
        public long UploadedBytes { get; set; }

        /// <summary>
        /// 总字节数
        /// </summary>
        public long TotalBytes { get; set; }
    }
}
