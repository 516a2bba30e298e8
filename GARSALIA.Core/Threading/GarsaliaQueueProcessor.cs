using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Logging;

namespace GARSALIA.Core
{
    /// <summary>
    /// Empties a GarsaliaQueue on its own thread: each cycle takes out everything queued and hands
    /// the batch, oldest first, to OnProcessData, then sleeps the cycle time (if set) so later
    /// packets gather into the next batch. Markers a subclass leaves unprocessed are released after
    /// the batch, so nobody waits on them forever.
    /// </summary>
    public abstract class GarsaliaQueueProcessor : IDisposable
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(GarsaliaQueueProcessor));

        protected readonly GarsaliaQueue queueToProcess;
        protected volatile bool _disposed;

        private readonly object _stateLock = new object();
        private readonly AutoResetEvent _wake = new AutoResetEvent(false);
        private Thread _thread;
        private volatile bool _paused;
        private volatile bool _processorShield;
        private bool _inBatch;
        private bool _sleepingPaused;
        private volatile int _cycleSleepMs;

        protected GarsaliaQueueProcessor(GarsaliaQueue queue)
        {
            queueToProcess = queue ?? throw new ArgumentNullException(nameof(queue));
        }

        /// <summary>Handles one batch of packets, oldest first.</summary>
        public abstract Task OnProcessData(List<object> data);

        /// <summary>True while this processor's shield or its queue's shield is up.</summary>
        public bool QueueShieldActive => _processorShield || queueToProcess.ShieldActive;

        public bool Paused => _paused;

        public void ActivateQueueShield() => _processorShield = true;

        public void DeactivateQueueShield() => _processorShield = false;

        /// <summary>Milliseconds to sleep after each cycle (0 = none).</summary>
        public void SetCycleSleep(int milliseconds)
        {
            _cycleSleepMs = Math.Max(0, milliseconds);
            _wake.Set();
        }

        public void StartProcessor(ThreadPriority priority = ThreadPriority.Normal, bool backgroundThread = true)
        {
            lock (_stateLock)
            {
                if (_thread != null || _disposed)
                {
                    return;
                }
                _thread = new Thread(Run)
                {
                    Name = queueToProcess.Name,
                    Priority = priority,
                    IsBackground = backgroundThread
                };
                _thread.Start();
            }
        }

        /// <summary>
        /// Stops taking batches; packets keep queuing until ResumeThread. With waitForPause the
        /// call returns only once a batch in progress has finished (not when called from the
        /// processor thread itself).
        /// </summary>
        public void PauseThread(bool waitForPause)
        {
            lock (_stateLock)
            {
                _paused = true;
                if (waitForPause && Thread.CurrentThread != _thread)
                {
                    while (_inBatch && !_disposed)
                    {
                        Monitor.Wait(_stateLock);
                    }
                }
            }
        }

        /// <summary>
        /// Lets the thread take batches again. With waitForResume the call returns only once the
        /// thread has left its paused state (not when called from the processor thread itself).
        /// </summary>
        public void ResumeThread(bool waitForResume)
        {
            lock (_stateLock)
            {
                _paused = false;
                Monitor.PulseAll(_stateLock);
                _wake.Set();
                if (waitForResume && Thread.CurrentThread != _thread)
                {
                    while (_sleepingPaused && !_disposed)
                    {
                        Monitor.Wait(_stateLock);
                    }
                }
            }
        }

        private void Run()
        {
            var handles = new[] { queueToProcess.DataWaiting, _wake };
            while (!_disposed)
            {
                lock (_stateLock)
                {
                    while (_paused && !_disposed)
                    {
                        _sleepingPaused = true;
                        Monitor.Wait(_stateLock);
                    }
                    _sleepingPaused = false;
                    Monitor.PulseAll(_stateLock);
                    if (_disposed)
                    {
                        break;
                    }
                }

                WaitHandle.WaitAny(handles);
                if (_disposed)
                {
                    break;
                }
                if (_paused)
                {
                    continue;
                }

                List<object> data;
                lock (_stateLock)
                {
                    if (_paused)
                    {
                        continue;
                    }
                    data = queueToProcess.DequeueAll();
                    _inBatch = data.Count > 0;
                }

                if (data.Count > 0)
                {
                    var markers = data.FindAll(d => d is QueueMarker);
                    try
                    {
                        OnProcessData(data).GetAwaiter().GetResult();
                    }
                    catch (Exception ex)
                    {
                        logger.Error($"Processor of queue '{queueToProcess.Name}' failed: {ex.Message}", ex);
                    }
                    finally
                    {
                        GarsaliaQueue.ProcessQueueMarkers(markers);
                        lock (_stateLock)
                        {
                            _inBatch = false;
                            Monitor.PulseAll(_stateLock);
                        }
                    }
                }

                var sleep = _cycleSleepMs;
                if (sleep > 0 && !_disposed)
                {
                    _wake.WaitOne(sleep);
                }
            }
        }

        /// <summary>
        /// Stops the thread. Waits (up to 5 s) for a batch in progress unless called from the
        /// processor thread itself.
        /// </summary>
        public virtual void Dispose()
        {
            Thread thread;
            lock (_stateLock)
            {
                if (_disposed)
                {
                    return;
                }
                _disposed = true;
                thread = _thread;
                Monitor.PulseAll(_stateLock);
            }
            _wake.Set();
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join(5000);
            }
        }
    }
}
