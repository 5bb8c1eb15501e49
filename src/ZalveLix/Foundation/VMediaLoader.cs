/*
 * Routes events from the native media layer to per-stream handlers. LoadMedia builds one
 * MediaLoader. Its constructor creates a delegate for each event kind, hands each one to the
 * matching VMediaStream setter, and then calls Init. Most callbacks carry a native stream handle
 * as their first argument. The loader looks that handle up in a concurrent map, which Register
 * fills and Remove empties, and forwards the remaining arguments to the registered object when it
 * is a VIChannelInvoke. Register and Remove do nothing until LoadMedia has run.
 */
global using static ZalveLix.Media.VMediaStream;
using ZalveLix.Media;
namespace ZalveLix.Foundation;

public static class VMediaLoader
{
    /// <summary>
    /// This stays null until LoadMedia runs, and the ?. calls make Register and Remove silent
    /// no-ops before then. A second LoadMedia call replaces it with a loader whose handle map
    /// starts empty. Handles registered with the old loader are then no longer looked up, and the
    /// setters and Init run again.
    /// </summary>
    private static MediaLoader mediaLoader;

    /// <summary>
    /// 加载媒体
    /// </summary>
    public static void LoadMedia()
    {
        mediaLoader = new();
    }

    /// <summary>
    /// 注册事件
    /// </summary>
    /// <param name="ptr"></param>
    /// <param name="action"></param>
    public static void Register(nint ptr, VIWebRtcInvoke action)
    {
        // Registration must happen before the native side raises events for ptr, otherwise those
        // events find no entry and are dropped. VMediaStreamChannel.Connect registers right after
        // creating the stream and before calling Start.
        mediaLoader?.Register(ptr, action);
    }

    /// <summary>
    /// 移除
    /// </summary>
    /// <param name="ptr"></param>
    public static void Remove(nint ptr)
    {
        // After removal, callbacks carrying ptr are ignored. Removing a handle that was never
        // registered changes nothing.
        mediaLoader?.Remove(ptr);
    }

    private class MediaLoader
    {
        /// <summary>
        /// Each callback delegate is kept in a readonly field, so it stays reachable for as long as
        /// this loader does. The setters receive these same instances, not temporaries.
        /// </summary>
        private readonly OnIceConnected onIceConnected;
        private readonly OnIceDisConnected onIceDisConnected;
        private readonly OnChannelConnect onChannelConnect;
        private readonly OnChannelData onChannelData;
        private readonly OnFrameResolutionChannel onFrameResolutionChannel;
        private readonly OnNatsData onNatsData;
        private readonly OnDisConnected onDisConnected;
        private readonly OnStatsDeliverd onSetStatsDeliverd;
        private readonly OnMouseChanged onMouseChanged;
        private readonly OnIceSelectedCandidatePairChangedDelegate onIceSelectedCandidatePairChanged;
        private readonly OnLogMessageDelegate onLogMessage;
        private readonly OnIceConnectStatusDelegate onIceConnectStatus;
        private readonly OnAuthResultDelegate onAuthResult;
        private readonly OnMicrophoneCameraOccupiedNotifyDelegate onMicrophoneCameraOccupiedNotify;

        /// <summary>
        /// 媒体句柄对应的事件
        /// nint native
        /// VIWebRtcInvoke.delegate
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentDictionary<nint, VIWebRtcInvoke> mediaHandleList = new();

        /// <summary>
        /// Creates all fourteen callback delegates first, then passes each to its setter. Every
        /// setter and Init is invoked with ?., so a setter that is null is skipped without error
        /// and its event is never wired.
        /// </summary>
        internal MediaLoader()
        {
            onIceConnected = new(OnIceConnected);
            onIceDisConnected = new(OnIceDisConnected);
            onChannelConnect = new(OnChannelConnect);
            onChannelData = new(OnChannelData);
            onFrameResolutionChannel = new(OnFrameResolutionChannel);
            onNatsData = new(OnNatsData);
            onDisConnected = new(OnDisConnected);
            onSetStatsDeliverd = new OnStatsDeliverd(OnSetStatsDeliverd);
            onMouseChanged = new(OnMouseChanged);
            onIceSelectedCandidatePairChanged = new(OnIceSelectedCandidatePairChanged);
            onLogMessage = new(OnLogMessage);
            onIceConnectStatus = new(OnIceConnectStatus);
            onAuthResult = new(OnAuthResult);
            onMicrophoneCameraOccupiedNotify = new(OnMicrophoneCameraOccupiedNotify);

            SetIceConnected?.Invoke(onIceConnected);
            SetChannelData?.Invoke(onChannelData);
            SetIceDisConnected?.Invoke(onIceDisConnected);
            SetChannelConnect?.Invoke(onChannelConnect);
            SetFrameResolutionChannel?.Invoke(onFrameResolutionChannel);
            SetNatsData?.Invoke(onNatsData);
            SetDisConnected?.Invoke(onDisConnected);
            SetStatsDeliverd?.Invoke(onSetStatsDeliverd);
            SetMouseChanged?.Invoke(onMouseChanged);
            SetIceSelectedCandidatePairChanged?.Invoke(onIceSelectedCandidatePairChanged);
            SetLogMessage?.Invoke(onLogMessage);
            SetIceConnectStatus?.Invoke(onIceConnectStatus);
            SetAuthResult?.Invoke(onAuthResult);
            SetMcOccupiedNotify?.Invoke(onMicrophoneCameraOccupiedNotify);
            // Init runs only after every callback has been handed over, so no wired event lacks
            // its handler at that point.
            Init?.Invoke();
        }

        /// <summary>
        /// Every handler below follows the same pattern: look up the handle, then forward only if
        /// the entry is a VIChannelInvoke. An unknown handle, or an entry that implements only
        /// VIWebRtcInvoke, drops the event silently.
        /// </summary>
        private void OnMicrophoneCameraOccupiedNotify(nint ptr, nint data)
        {
            if (mediaHandleList.TryGetValue(ptr, out var value))
            {
                if (value is VIChannelInvoke channel)
                {
                    channel.OnMicrophoneCameraOccupiedNotify(data);
                }
            }
        }

        private void OnAuthResult(nint ptr, int code, string msg)
        {
            if (mediaHandleList.TryGetValue(ptr, out var value))
            {
                if (value is VIChannelInvoke channel)
                {
                    channel.OnAuthResult(code, msg);
                }
            }
        }

        private void OnIceConnectStatus(nint ptr, int iceConnectionState)
        {
            if (mediaHandleList.TryGetValue(ptr, out var value))
            {
                if (value is VIChannelInvoke channel)
                {
                    channel.OnIceConnectStatus(iceConnectionState);
                }
            }
        }

        private void OnLogMessage(nint ptr, string message)
        {
            if (mediaHandleList.TryGetValue(ptr, out var value))
            {
                if (value is VIChannelInvoke channel)
                {
                    channel.OnLogMessage(message);
                }
            }
        }

        /// <summary>
        /// Passes both candidate strings and the two trailing values through unchanged.
        /// VMediaStreamChannel does the parsing.
        /// </summary>
        private void OnIceSelectedCandidatePairChanged(nint ptr, string local, string remote, int p1, string p2)
        {
            if (mediaHandleList.TryGetValue(ptr, out var value))
            {
                if (value is VIChannelInvoke channel)
                {
                    channel.OnIceSelectedCandidatePairChanged(local, remote, p1, p2);
                }
            }
        }

        private void OnSetStatsDeliverd(nint ptr, string json)
        {
            if (mediaHandleList.TryGetValue(ptr, out var value))
            {
                if (value is VIChannelInvoke channel)
                {
                    channel.OnSetStatsDeliverd(json);
                }
            }
        }

        private void OnIceConnected(nint ptr)
        {
            if (mediaHandleList.TryGetValue(ptr, out var value))
            {
                if (value is VIChannelInvoke channel)
                {
                    channel.OnIceConnected();
                }
            }
        }

        private void OnIceDisConnected(nint ptr)
        {
            if (mediaHandleList.TryGetValue(ptr, out var value))
            {
                if (value is VIChannelInvoke channel)
                {
                    channel.OnIceDisConnected();
                }
            }
        }

        private void OnDisConnected(nint ptr)
        {
            if (mediaHandleList.TryGetValue(ptr, out var value))
            {
                if (value is VIChannelInvoke channel)
                {
                    channel.OnDisConnected();
                }
            }
        }

        private void OnChannelConnect(nint ptr)
        {
            if (mediaHandleList.TryGetValue(ptr, out var value))
            {
                if (value is VIChannelInvoke channel)
                {
                    channel.OnChannelConnect();
                }
            }
        }
        /// <summary>
        /// The pointer and length are forwarded as they arrive. Copying the bytes is left to the
        /// channel.
        /// </summary>
        private void OnChannelData(IntPtr ptr, IntPtr data, int length, bool binary)
        {
            if (mediaHandleList.TryGetValue(ptr, out var value))
            {
                if (value is VIChannelInvoke channel)
                {
                    channel.OnChannelData(data, length, binary);
                }
            }
        }

        private void OnMouseChanged(IntPtr ptr, int type, int x, int y, int w, int h)
        {
            if (mediaHandleList.TryGetValue(ptr, out var value))
            {
                if (value is VIChannelInvoke channel)
                {
                    channel.OnMouseChanged(type, x, y, w, h);
                }
            }
        }

        private void OnFrameResolutionChannel(nint ptr, int width, int height)
        {
            if (mediaHandleList.TryGetValue(ptr, out var value))
            {
                if (value is VIChannelInvoke channel)
                {
                    channel.OnFrameResolutionChannel(width, height);
                }
            }
        }

        /// <summary>
        /// NATS messages carry no stream handle, and they are ignored here.
        /// </summary>
        private void OnNatsData(string message, string room)
        {
        }


        internal void Register(nint ptr, VIWebRtcInvoke webRtcInvoke)
        {
            // TryAdd keeps the first object registered for a handle. Registering the same handle
            // again leaves the earlier object in place.
            mediaHandleList.TryAdd(ptr, webRtcInvoke);
        }
        internal void Remove(nint ptr)
        {
            mediaHandleList.TryRemove(ptr, out _);
        }
    }
}
