/*
 * Hands out six-digit numeric string IDs and takes them back for reuse. VUniqueIdGenerator first
 * reuses released IDs from a queue. Otherwise it draws random numbers until one is not in use,
 * marks the ID as used and, for a nonzero timeout, starts a DispatcherTimer that releases it
 * later. VUniqueId carries the string and its UTF-8 bytes, and disposing it passes it to
 * V.UniqueId.ReleaseId. An ID goes back to the queue only while it is still marked used, so
 * repeated releases do not queue it twice.
 */
using System.Collections.Concurrent;
using System.Text;
using System.Windows.Threading;

namespace ZalveLix.Foundation
{
    public struct VUniqueId : IDisposable, IEquatable<VUniqueId>
    {
        private string _id;
        private string Id
        {
            readonly get => _id;
            set => _id = value;
        }
        public readonly byte[] DataArray;
        public VUniqueId(string id)
        {
            _id = id;
            // DataArray is computed once here; a six-digit ID yields 6 bytes.
            DataArray = Encoding.UTF8.GetBytes(_id);
        }

        public static implicit operator string(VUniqueId uid) => uid.Id;
        public static bool operator ==(VUniqueId uid, string value) => uid.Id == value;
        public static bool operator !=(VUniqueId uid, string value) => !(uid == value);
        public override string ToString() => Id;
        public override int GetHashCode() => Id.GetHashCode();
        public void Dispose()
        {
            V.UniqueId.ReleaseId(this);
        }
        /// <summary>
        /// Equality and hashing use only the ID string, so two instances built from "123456" are
        /// equal and hash alike.
        /// </summary>
        public bool Equals(VUniqueId other) => Id == other.Id;
        public override bool Equals(object? obj)
        {
            if (obj is VUniqueId unique)
            {
                return Equals(unique);
            }
            return false;
        }
    }

    public class VUniqueIdGenerator
    {
        /// <summary>
        /// Used as a concurrent set of issued IDs; the byte value is ignored.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte> usedIds = new();
        private readonly ConcurrentQueue<string> availableIds = new();
        /// <summary>
        /// Maps each ID to the timer that will auto-release it, so a tick can tell whether its own
        /// timer is still the current one.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> releaseTimers = new();
        private readonly Random random = new();
        public VUniqueId GetId(TimeSpan timeout)
        {
            // Released IDs are reused first, oldest first, before any new random ID is drawn.
            if (!availableIds.TryDequeue(out var id))
            {
                // 生成新6位数字ID（100000-999999）
                do
                {
                    // The upper bound of Next is exclusive, so IDs run from 100000 to 999999; a
                    // draw that is already in use is retried.
                    id = random.Next(100000, 1_000_000).ToString();
                } while (usedIds.ContainsKey(id)); // 检查重叠
            }
            usedIds.TryAdd(id, 0);
            // A zero timeout, which is what GetId() passes, means the ID stays used until it is
            // released explicitly.
            if (timeout != TimeSpan.Zero)
            {
                ReleaseAfter(id, timeout);
            }
            return new VUniqueId(id);
        }

        private void ReleaseAfter(string id, TimeSpan timeout)
        {
            var dt = new DispatcherTimer
            {
                Interval = timeout
            };
            // Storing the timer replaces any earlier timer entry for the same ID.
            releaseTimers[id] = dt;
            dt.Tick += (_, _) =>
            {
                // The key-and-value removal succeeds only if this timer is still stored. Example:
                // an ID is released by hand and then reissued with a new timer. The old timer's
                // tick finds a different value and leaves the new issue alone.
                if (releaseTimers.TryRemove(new KeyValuePair<string, object>(id, dt)))
                {
                    ReleaseId(id);
                }
                // Stopping after the first tick makes each timer fire at most once.
                dt.Stop();
                dt = null;
            };
            dt.Start();
        }


        public VUniqueId GetId()
        {
            return GetId(TimeSpan.Zero);
        }

        public void ReleaseId(VUniqueId id)
        {
            // TryRemove fails for an ID that is not in use, so releasing twice does nothing the
            // second time.
            if (usedIds.TryRemove(id, out _))
            {
                releaseTimers.TryRemove(id, out _);
                availableIds.Enqueue(id);
            }
        }

        private void ReleaseId(string id)
        {
            if (usedIds.TryRemove(id, out _))
            {
                releaseTimers.TryRemove(id, out _);
                availableIds.Enqueue(id);
            }
        }
    }
}
