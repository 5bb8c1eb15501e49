namespace ZalveLix.Foundation.External;

/// <summary>
/// CloudPhone SDK 的 C# 封装
/// 基于 CloudPhoneToolbox64.dll 的 P/Invoke 调用
/// </summary>
public unsafe partial class PaaSSdk
{
    /// <summary>
    /// CloudPhone 异常基类
    /// </summary>
    public class CloudPhoneException : Exception
    {
        public CloudPhoneException(string message) : base(message)
        {
        }

        /// <summary>
        /// Use this overload when wrapping a caught exception, so the original failure and its
        /// stack trace stay reachable through InnerException.
        /// </summary>
        public CloudPhoneException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// CloudPhone 连接异常
    /// </summary>
    public class CloudPhoneConnectionException : CloudPhoneException
    {
        /// <summary>
        /// Derives from CloudPhoneException, so a catch of the base type also receives this one.
        /// Catch it first where connection failures need their own handling.
        /// </summary>
        public CloudPhoneConnectionException(string message) : base(message)
        {
        }

        public CloudPhoneConnectionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// CloudPhone 视频流异常
    /// </summary>
    public class CloudPhoneStreamException : CloudPhoneException
    {
        public CloudPhoneStreamException(string message) : base(message)
        {
        }

        public CloudPhoneStreamException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
