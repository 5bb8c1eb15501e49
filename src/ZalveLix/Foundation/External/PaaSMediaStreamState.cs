namespace ZalveLix.Foundation.External;

/// <summary>State of a PaaS stream, as reported to the stream window.</summary>
public enum PaaSMediaStreamState
{
    Connecting,
    Connected,
    Disconnected,
    Failed,
    Timeout,
    Disposed,
}
