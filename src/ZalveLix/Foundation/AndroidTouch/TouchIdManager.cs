/*
 * Hands out touch IDs from 1 to MAX_ID and tracks the ones in use, under one lock so concurrent
 * callers never receive the same ID. Allocation goes round-robin from where the last allocation
 * stopped, skipping IDs still active. Release and Reset return IDs to the pool.
 */
using System;
using System.Collections.Generic;

namespace ZalveLix.Foundation.AndroidTouch
{
    public static class TouchIdManager
    {
        private static readonly object _lockObject = new object();
        private static readonly HashSet<int> _activeIds = new HashSet<int>();
        /// <summary>
        /// Next candidate ID. It wraps from MAX_ID back to 1.
        /// </summary>
        private static int _nextId = 1;
        private const int MAX_ID = 9;

        public static int Allocate()
        {
            lock (_lockObject)
            {
                // The search checks each ID at most once. If _nextId is 3 and IDs 3 and 4 are
                // active, it hands out 5 and leaves _nextId at 6. A full circle back to startId
                // means every ID is in use.
                int startId = _nextId;
                do
                {
                    if (!_activeIds.Contains(_nextId))
                    {
                        int allocatedId = _nextId;
                        _activeIds.Add(allocatedId);
                        _nextId++;
                        if (_nextId > MAX_ID)
                        {
                            _nextId = 1;
                        }
                        return allocatedId;
                    }
                    _nextId++;
                    if (_nextId > MAX_ID)
                    {
                        _nextId = 1;
                    }
                }
                while (_nextId != startId);

                throw new InvalidOperationException("No available touch ID (max 10 touches)");
            }
        }

        /// <summary>
        /// Releasing an ID that is not active does nothing, because HashSet.Remove only returns
        /// false.
        /// </summary>
        public static void Release(int id)
        {
            lock (_lockObject)
            {
                _activeIds.Remove(id);
            }
        }

        public static void Reset()
        {
            lock (_lockObject)
            {
                _activeIds.Clear();
                _nextId = 1;
            }
        }
    }
}
