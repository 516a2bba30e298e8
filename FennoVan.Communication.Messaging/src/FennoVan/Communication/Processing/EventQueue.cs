/*
 * Thread-safe batching queue of events. It uses the same lock-and-signal scheme as ActionQueue,
 * but DequeueAll also removes duplicates within each batch. Duplicates are judged by the events'
 * Equals and GetHashCode, and the copy queued last is the one kept.
 */
using FennoVan.Communication.Interfaces;
using FennoVan.Communication.Messaging;
using LanreFen.FennoVan.Core.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace FennoVan.Communication.Processing
{
    public class EventQueue : IThreadSafeQueue<Event>, IEventQueue
    {
        private readonly object _queueLock = new object();
        private List<Event> _queue = new List<Event>();

        private readonly ManualResetEventSlim _resetEvent = new ManualResetEventSlim(false);

        public EventQueue(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public WaitHandle Waiter => _resetEvent.WaitHandle;
        public bool IsEmpty
        {
            get { lock (_queueLock) { return !_queue.Any(); } }
        }

        public void Enqueue(Event task)
        {
            // A null event is dropped silently rather than queued.
            if (task != null)
            {
                lock (_queueLock)
                { 
                    _queue.Add(task);
                    _resetEvent.Set();
                }
            }
        }

        public void Enqueue(IEnumerable<Event> tasks)
        {
            if (tasks != null)
            {
                lock (_queueLock)
                {
                    _queue.AddRange(tasks);
                    _resetEvent.Set();
                }
            }
        }

        public virtual List<Event> DequeueAll()
        {
            List<Event> queue;
            lock (_queueLock)
            {
                queue = _queue;
                _queue = new List<Event>();
                // Resetting under the lock pairs with Set in Enqueue, so events added after this
                // swap raise the signal again.
                _resetEvent.Reset();
            }

            // A single event cannot have duplicates, so it skips the set pass. An empty batch
            // still runs through the pass and comes back empty.
            if (queue.Count == 1) return queue;

            // Reversing first makes the set meet the last queued copy of each event first. For
            // example, with A1, B, A2 where A1 equals A2, A2 is kept and A1 is dropped.
            queue.Reverse();

            var changes = new HashSet<Event>();

            for (var i = 0; i < queue.Count; i++)
            {
                var change = queue[i];

                if (!changes.Contains(change))
                {
                    changes.Add(change);
                }
            }

            queue = changes.ToList();
            queue.Reverse();

            return queue;
        }

        public void ForceConsumption()
        {
            lock (_queueLock)
            {
                _resetEvent.Set();
            }
        }
    }
}
