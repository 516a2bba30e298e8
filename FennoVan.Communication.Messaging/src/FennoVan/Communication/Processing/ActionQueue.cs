/*
 * Thread-safe batching queue of actions. Producers append under a lock and set a manual-reset
 * signal that a consumer can wait on through Waiter. DequeueAll takes the whole pending list in
 * one step and clears the signal, so each wake-up drains everything queued so far.
 */
using LanreFen.FennoVan.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace FennoVan.Communication.Processing
{
    public class ActionQueue : IThreadSafeQueue<Action>
    {
        private readonly Object _queueLock = new Object();
        private List<Action> _queue = new List<Action>();

        private readonly ManualResetEventSlim _resetEvent = new ManualResetEventSlim(false);

        public ActionQueue(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public WaitHandle Waiter => _resetEvent.WaitHandle;
        public bool IsEmpty
        {
            get { lock (_queueLock) { return !_queue.Any(); } }
        }

        public void Enqueue(Action task)
        {
            // A null action is dropped silently rather than queued.
            if (task != null)
            {
                lock (_queueLock)
                {
                    _queue.Add(task);
                    // The signal is set inside the lock so a concurrent DequeueAll cannot reset it
                    // between the add and the set, which would leave work queued with no signal.
                    _resetEvent.Set();
                }
            }
        }

        public void Enqueue(IEnumerable<Action> tasks)
        {
            if (tasks != null)
            {
                lock (_queueLock)
                {
                    _queue.AddRange(tasks);
                    // An empty sequence still sets the signal, so the consumer may wake to an
                    // empty batch.
                    _resetEvent.Set();
                }
            }
        }

        public List<Action> DequeueAll()
        {
            List<Action> queue;
            lock (_queueLock)
            {
                // The old list goes to the caller and a fresh one replaces it, so the caller can
                // iterate without holding the lock while producers keep adding.
                queue = _queue;
                _queue = new List<Action>();
                _resetEvent.Reset();
            }
            return queue;
        }

        public void ForceConsumption()
        {
            lock (_queueLock)
            {
                // Wakes a waiting consumer without adding work, and its next DequeueAll may return
                // an empty list.
                _resetEvent.Set();
            }
        }
    }
}
