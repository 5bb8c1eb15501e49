/*
 * Keeps one process-wide snapshot of the first active Ethernet or Wi-Fi interface that has IPv4,
 * created lazily on first use of Instance. A background loop refreshes it every second, and each
 * public read also refreshes it when the snapshot is more than a second old. Each refresh builds a
 * new NetworkState and swaps the reference. An interlocked flag lets only one refresh run, so
 * callers that lose that race return the previous snapshot.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
namespace ZalveLix.Foundation
{
    public sealed class VHighPerformanceNetworkInfo
    {
        private static readonly Lazy<VHighPerformanceNetworkInfo> _instance =
            new(() => new VHighPerformanceNetworkInfo());

        /// <summary>
        /// Volatile so readers see the latest swapped-in state; this class never changes a state
        /// after publishing it.
        /// </summary>
        private volatile NetworkState _currentState;
        /// <summary>
        /// Stopwatch timestamp of the last successful refresh, which ShouldUpdate compares against.
        /// </summary>
        private long _lastUpdateTicks;
        private const int CACHE_EXPIRY_MS = 1000;
        /// <summary>
        /// 0 when idle, 1 while a refresh runs.
        /// </summary>
        private int _isUpdating;

        public static VHighPerformanceNetworkInfo Instance => _instance.Value;

        private VHighPerformanceNetworkInfo()
        {
            _currentState = new NetworkState { Timestamp = DateTimeOffset.UtcNow };
            UpdateNetworkState();
            StartBackgroundUpdate();
        }

        private void UpdateNetworkState()
        {
            // Does not wait: a concurrent caller returns at once and reads the older state.
            if (Interlocked.CompareExchange(ref _isUpdating, 1, 0) != 0) return;
            try
            {
                var newState = new NetworkState { Timestamp = DateTimeOffset.UtcNow };

                var interfaces = NetworkInterface.GetAllNetworkInterfaces();
                // Takes the first match in enumeration order; loopback, tunnel and other interface
                // types are skipped.
                var activeInterface = interfaces.FirstOrDefault(ni =>
                    ni.OperationalStatus == OperationalStatus.Up &&
                    (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                     ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) &&
                    ni.Supports(NetworkInterfaceComponent.IPv4) &&
                    ni.GetIPProperties().GetIPv4Properties() != null);

                // With no match the defaults stay (false, null, 0) and still replace the old
                // state, so a disconnect is reported.
                if (activeInterface != null)
                {
                    newState.IsEthernet = activeInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet;
                    newState.IsWiFi = activeInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211;
                    newState.ActiveInterfaceName = activeInterface.Name;
                    newState.Speed = activeInterface.Speed;
                }

                _currentState = newState;
                // If the interface query throws, the old state and timestamp stay and the
                // exception reaches the caller.
                _lastUpdateTicks = Stopwatch.GetTimestamp();
            }
            finally
            {
                // Releases the flag even on failure so later refreshes can run.
                Interlocked.Exchange(ref _isUpdating, 0);
            }
        }

        [SuppressMessage("?", "S1226")]
        private void StartBackgroundUpdate()
        {
            // Runs for the life of the process; the one-second delay matches the expiry, so reads
            // usually find a fresh snapshot.
            Task.Factory.StartNew(async () =>
            {
                while (true)
                {
                    await Task.Delay(CACHE_EXPIRY_MS);
                    UpdateNetworkState();
                }
            }, TaskCreationOptions.LongRunning);
        }

        private bool ShouldUpdate()
        {
            // Converts milliseconds to ticks, multiplying before dividing to keep precision: with
            // Frequency 10,000,000, 10,000,000 × 1000 / 1000 gives a threshold of 10,000,000
            // ticks, or one second.
            return Stopwatch.GetTimestamp() - _lastUpdateTicks >
                   Stopwatch.Frequency * CACHE_EXPIRY_MS / 1000L;
        }

        public bool IsEthernet
        {
            get
            {
                if (ShouldUpdate()) UpdateNetworkState();
                return _currentState.IsEthernet;
            }
        }

        public bool IsWiFi
        {
            get
            {
                if (ShouldUpdate()) UpdateNetworkState();
                return _currentState.IsWiFi;
            }
        }

        public string? ActiveInterfaceName
        {
            get
            {
                if (ShouldUpdate()) UpdateNetworkState();
                return _currentState.ActiveInterfaceName;
            }
        }

        /// <summary>
        /// One snapshot keeps its fields consistent; separate property reads may come from
        /// different refreshes.
        /// </summary>
        public NetworkState GetCurrentState()
        {
            if (ShouldUpdate()) UpdateNetworkState();
            return _currentState;
        }

        /// <summary>
        /// Ignores the snapshot's age, but still does nothing if a refresh is already running.
        /// </summary>
        public void ForceUpdate()
        {
            UpdateNetworkState();
        }

        public class NetworkState
        {
            public bool IsEthernet { get; internal set; }
            public bool IsWiFi { get; internal set; }
            public string? ActiveInterfaceName { get; internal set; }
            public long Speed { get; internal set; }
            public DateTimeOffset Timestamp { get; internal set; }
        }
    }
}
