/*
 * Runs a periodic callback on a System.Threading.Timer that fires once per arming and is re-armed
 * only after OnTimer returns, so two ticks never run at the same time. Start and Stop flip
 * _isRunning under _timerLock and arm or disarm the timer; both do nothing while the graphics
 * provider is inactive. A Stopwatch measures the time between ticks and passes it to OnTimer,
 * which subclasses override.
 */
using System.Diagnostics;
using GARSALIA;
using GARSALIA.Graphics;
using GARSALIA.Geometry;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// Subclasses override OnTimer. ID is the runtime type name, so each subclass reports its own
    /// name.
    /// </summary>
    internal class GraphicsTimerBase
    {
        public string ID { get { return this.GetType().Name; } }

        protected HOOPSGraphicsProvider _graphicsProvider;

        private int _intervalMS;

        private System.Threading.Timer _timer;
        private object _timerLock;
        private bool _isRunning;
        private System.Diagnostics.Stopwatch _sw;

        // constructor

        public GraphicsTimerBase(HOOPSGraphicsProvider graphicsProvider, int intervalMS)
        {
            _graphicsProvider = graphicsProvider;
            _intervalMS = intervalMS;

            // The timer starts disarmed because both due time and period are Infinite; nothing
            // fires until Start sets a due time.
            _timer = new System.Threading.Timer(TimerCallback, this, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            _timerLock = new object();
            _isRunning = false;
            _sw = new System.Diagnostics.Stopwatch();
        }

        // public methods

        public virtual void Start()
        {
            if (!_graphicsProvider.Active)
            {
                return;
            }
            lock (_timerLock)
            {
                if (_isRunning)
                {
                    return;
                }
                _isRunning = true;
                _sw.Start();
                // Only a due time is set and the period stays Infinite, so the timer fires once
                // and TimerCallback re-arms it.
                _timer.Change(_intervalMS, System.Threading.Timeout.Infinite);
            }
        }

        public virtual void Stop()
        {
            if (!_graphicsProvider.Active)
            {
                return;
            }
            lock (_timerLock)
            {
                if (!_isRunning)
                {
                    return;
                }
                _isRunning = false;
                _sw.Stop();
                // Disarming here stops later callbacks, and _isRunning stays false in case a
                // callback is already running.
                _timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            }
        }

        // private methods

        private void TimerCallback(object state)
        {
            if (!_graphicsProvider.Active)
            {
                return;
            }
            if (!_isRunning)
            {
                return;
            }

            // Elapsed covers the time since Start or since the last tick. Example: with a 100 ms
            // interval and an OnTimer that takes 30 ms, the restart happens after OnTimer, so the
            // next tick reports about 100 ms and not 130.
            OnTimer(_sw.Elapsed.TotalMilliseconds);
            _sw.Restart();
            // The timer is re-armed only after OnTimer has finished, which keeps ticks from
            // overlapping however long OnTimer runs.
            _timer.Change(_intervalMS, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Runs on a thread-pool thread, not on the thread that called Start.
        /// </summary>
        public virtual void OnTimer(double elapsedTimeMS)
        {
        }

    } // class GraphicsTimerBase
}
