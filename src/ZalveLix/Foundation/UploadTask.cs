using System;
using System.Collections.Generic;
using System.Threading;

namespace ZalveLix.Foundation
{
    /// <summary>
    /// 上传任务 - 管理单个文件上传的状态和进度
    /// </summary>
    public class UploadTask
    {
        /// <summary>
        /// 任务唯一标识
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件大小（字节）
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 上传地址（服务器上传模式）
        /// </summary>
        public string UploadUrl { get; set; }

        /// <summary>
        /// 待上传的字节数组（字节数组上传模式）
        /// </summary>
        public byte[] DataBytes { get; set; }

        /// <summary>
        /// 上传服务器类型
        /// </summary>
        public UploadServerType UploadServerType { get; set; }

        /// <summary>
        /// 上传数据类型
        /// </summary>
        public UploadDataType UploadDataType { get; set; }

        /// <summary>
        /// 服务器上传配置
        /// </summary>
        public FileCenterUploadOptions FileCenterOptions { get; set; }

        /// <summary>
        /// 腾讯云 COS 上传配置
        /// </summary>
        public TencentCosUploadOptions TencentCosOptions { get; set; }

        /// <summary>
        /// 已上传字节数
        /// </summary>
        public long UploadedBytes { get; set; }

        /// <summary>
        /// 进度（0-100）
        /// </summary>
        public double Progress { get; set; }

        /// <summary>
        /// 当前上传速度（字节/秒）
        /// </summary>
        public double CurrentSpeed { get; set; }

        /// <summary>
        /// 速度限制（字节/秒，0表示不限制）
        /// </summary>
        public long SpeedLimit { get; set; }

        /// <summary>
        /// 上传状态
        /// </summary>
        public UploadStatus Status { get; set; }

        /// <summary>
        /// 错误消息
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// 完成时间
        /// </summary>
        public DateTime? CompletedAt { get; set; }

        /// <summary>
        /// 取消令牌
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; set; } = new CancellationTokenSource();

        /// <summary>
        /// 额外的 HTTP 请求头（用于服务器上传）
        /// </summary>
        public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// 上传进度回调
        /// </summary>
        public Action<UploadProgressEventArgs> OnProgressChanged;

        /// <summary>
        /// 上传完成回调
        /// </summary>
        public Action<UploadCompletedEventArgs> OnCompleted;

        /// <summary>
        /// 上传错误回调
        /// </summary>
        public Action<UploadErrorEventArgs> OnError;
    }
}
