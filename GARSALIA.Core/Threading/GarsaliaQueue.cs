using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GARSALIA.Core
{
    /// <summary>
    /// A named, thread-safe first-in first-out queue of packets, emptied in batches by a
    /// GarsaliaQueueProcessor. While the shield is active, processors drop what they take out
    /// and nobody waits on markers.
    /// </summary>
    public class GarsaliaQueue
    {
        protected readonly object _lock = new object();
        protected readonly List<object> _items = new List<object>();
        private readonly ManualResetEvent _dataWaiting = new ManualResetEvent(false);
        private volatile bool _shieldActive;

        public GarsaliaQueue(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool ShieldActive => _shieldActive;

        public int Count
        {
            get { lock (_lock) { return _items.Count; } }
        }

        /// <summary>Signalled while packets are waiting.</summary>
        internal WaitHandle DataWaiting => _dataWaiting;

        public void ActivateShield() => _shieldActive = true;

        public void DeactivateShield() => _shieldActive = false;

        public void Enqueue(object item)
        {
            lock (_lock)
            {
                Add(item);
                _dataWaiting.Set();
            }
        }

        /// <summary>Queues each item of the sequence in order, as one step.</summary>
        public void Enqueue(IEnumerable<object> items)
        {
            if (items == null)
            {
                return;
            }
            lock (_lock)
            {
                foreach (var item in items)
                {
                    Add(item);
                }
                if (_items.Count > 0)
                {
                    _dataWaiting.Set();
                }
            }
        }

        /// <summary>Adds one item; called under the lock.</summary>
        protected virtual void Add(object item)
        {
            _items.Add(item);
        }

        /// <summary>Takes out and returns everything queued, oldest first.</summary>
        public List<object> DequeueAll()
        {
            lock (_lock)
            {
                var all = new List<object>(_items);
                _items.Clear();
                _dataWaiting.Reset();
                return all;
            }
        }

        public List<object> GetCopyOfQueueData()
        {
            lock (_lock)
            {
                return new List<object>(_items);
            }
        }

        /// <summary>
        /// Queues a marker and blocks until the processor reaches it, that is until everything
        /// queued before it has been processed. Returns at once while the shield is active.
        /// </summary>
        public void MarkQueueAndWaitForMarkerToBeProcessed()
        {
            if (ShieldActive)
            {
                return;
            }
            var marker = new QueueMarker();
            Enqueue(marker);
            marker.WaitToBeProcessed();
        }

        /// <summary>Releases every marker in a processed batch.</summary>
        public static void ProcessQueueMarkers(IEnumerable<object> data)
        {
            if (data == null)
            {
                return;
            }
            foreach (var marker in data.OfType<QueueMarker>().ToList())
            {
                marker.ProcessMarkerPacket();
            }
        }

        /// <summary>Releases the packet if it is a marker.</summary>
        public static void ProcessQueueMarker(object packet)
        {
            (packet as QueueMarker)?.ProcessMarkerPacket();
        }
    }

    /// <summary>
    /// A GarsaliaQueue that keeps only the newest waiting packet of each of the LatestOnlyTypes
    /// (and their subtypes): queuing one drops any older waiting packet of the same type.
    /// </summary>
    public class GarsaliaQueueEx : GarsaliaQueue
    {
        public GarsaliaQueueEx(string name) : base(name)
        {
        }

        public List<System.Type> LatestOnlyTypes { get; set; } = new List<System.Type>();

        protected override void Add(object item)
        {
            var type = item?.GetType();
            if (type != null && LatestOnlyTypes != null && LatestOnlyTypes.Any(t => t != null && t.IsAssignableFrom(type)))
            {
                for (int i = _items.Count - 1; i >= 0; i--)
                {
                    var older = _items[i];
                    if (older != null && older.GetType() == type)
                    {
                        _items.RemoveAt(i);
                        if (older is QueueMarker olderMarker)
                        {
                            ((QueueMarker)item).TakeOver(olderMarker);
                        }
                    }
                }
            }
            base.Add(item);
        }
    }
}
