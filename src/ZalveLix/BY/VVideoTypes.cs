using FFmpeg.AutoGen;

namespace BY
{
    /// <summary>Result and status codes of the direct WebSocket video stream.</summary>
    public enum VVideoCode
    {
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

    /// <summary>State of the card-token verification on the video socket.</summary>
    public enum VVideoVerifyStatus
    {
        NotVerify,
        Success,
        Failed,
        TimeOut,
    }

    /// <summary>Kind of a message on the video socket: H.264 (00 00 00 01), audio (FF) or a command frame.</summary>
    public enum VVideoMessageType
    {
        VideoID,
        AudioID,
        UnKnowID,
    }

    /// <summary>A scaler and the frame it converts into, kept per frame size.</summary>
    public unsafe struct SwsContextEx
    {
        public SwsContext* Context;
        public AVFrame* frame;
    }
}
