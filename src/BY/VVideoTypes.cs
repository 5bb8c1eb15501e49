using FFmpeg.AutoGen;

namespace BY
{
    /// <summary>WebSocket 直连视频流的结果与状态码</summary>
    public enum VVideoCode
    {
        /// <summary>
        /// Implicit values 0 to 9 follow declaration order, so inserting a member shifts every
        /// later one. The doorbell codes stay pinned.
        /// </summary>
        Success,
        Errors,
        VerifyFailed,
        NetConnect,
        NetDisconnect,
        Heartbeat,
        CameraStatus,
        ScreenDirChanged,
        ScreenStatus,
        FirstFrame,
        DisDoorbellBeingCalled = 2001,
        DisDoorbellConnect = 2002,
        DisDoorbellHangup = 2003,
    }

    /// <summary>视频连接上云手机令牌校验状态</summary>
    public enum VVideoVerifyStatus
    {
        /// <summary>
        /// NotVerify is 0, so a default-initialized field reads as not yet verified.
        /// </summary>
        NotVerify,
        Success,
        Failed,
        TimeOut,
    }

    /// <summary>视频连接上的消息类型：H.264（00 00 00 01）、音频（FF）或指令帧</summary>
    public enum VVideoMessageType
    {
        VideoID,
        AudioID,
        UnKnowID,
    }

    /// <summary>缩放器及其输出帧，按画面尺寸保留</summary>
    public unsafe struct SwsContextEx
    {
        public SwsContext* Context;
        public AVFrame* frame;
    }
}
