using System.Collections.Generic;
using System.Threading;

namespace GARSALIA.Core
{
    /// <summary>
    /// A packet put into a GarsaliaQueue so that a thread can wait until the processor has worked
    /// through everything queued before it. The processor calls ProcessMarkerPacket when it
    /// reaches the marker.
    /// </summary>
    public class QueueMarker
    {
        private readonly ManualResetEventSlim _processed = new ManualResetEventSlim(false);
        private readonly object _lock = new object();
        private List<QueueMarker> _replaced;

        public bool IsProcessed => _processed.IsSet;

        /// <summary>
        /// Releases the waiters of this marker and of any older marker it replaced in a
        /// latest-only queue. Calling it again does nothing more.
        /// </summary>
        public void ProcessMarkerPacket()
        {
            List<QueueMarker> replaced;
            lock (_lock)
            {
                replaced = _replaced;
                _replaced = null;
            }
            _processed.Set();
            replaced?.ForEach(m => m.ProcessMarkerPacket());
        }

        /// <summary>Blocks until the marker is processed or the timeout (ms, -1 = none) runs out.</summary>
        public bool WaitToBeProcessed(int millisecondsTimeout = Timeout.Infinite)
        {
            return _processed.Wait(millisecondsTimeout);
        }

        /// <summary>
        /// An older marker dropped from a latest-only queue in favour of this one is released when
        /// this one is processed, so its waiter is not left hanging.
        /// </summary>
        internal void TakeOver(QueueMarker older)
        {
            lock (_lock)
            {
                if (!_processed.IsSet)
                {
                    (_replaced ?? (_replaced = new List<QueueMarker>())).Add(older);
                    return;
                }
            }
            older.ProcessMarkerPacket();
        }
    }
}
