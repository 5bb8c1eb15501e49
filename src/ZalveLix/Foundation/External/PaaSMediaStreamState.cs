/*
 * Stream connection states reported to the streaming window.
 */
namespace ZalveLix.Foundation.External;

/// <summary>PaaS 串流状态，通知给串流窗口</summary>
public enum PaaSMediaStreamState
{
    Connecting,
    Connected,
    Disconnected,
    Failed,
    Timeout,
    Disposed,
}
