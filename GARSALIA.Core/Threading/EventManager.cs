using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Logging;

namespace GARSALIA.Core
{
    /// <summary>
    /// Registrations of handlers per event value, shared by the event managers. A registration
    /// lasts until the token returned by Register is disposed or the manager is disposed. Handlers
    /// registered on an event value named "Any" hear every event.
    /// </summary>
    public abstract class EventManagerBase<TEnum, THandler> : IDisposable where TEnum : struct
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("EventManager");
        private readonly object _lock = new object();
        private readonly List<Registration> _registrations = new List<Registration>();
        private bool _disposed;

        /// <param name="lastEvent">The last event the owner fires (kept for reference only).</param>
        protected EventManagerBase(TEnum lastEvent)
        {
            LastEvent = lastEvent;
        }

        public TEnum LastEvent { get; }

        protected IDisposable Add(TEnum evt, THandler handler)
        {
            var registration = new Registration(this, evt, handler);
            lock (_lock)
            {
                if (!_disposed && handler != null)
                {
                    _registrations.Add(registration);
                }
            }
            return registration;
        }

        /// <summary>Handlers for the event, in registration order, taken under the lock.</summary>
        protected List<THandler> HandlersFor(TEnum evt)
        {
            lock (_lock)
            {
                return _registrations.Where(r => r.Event.Equals(evt) || r.IsAny).Select(r => r.Handler).ToList();
            }
        }

        protected static void LogFailure(TEnum evt, Exception ex)
        {
            logger.Error($"Handler for {typeof(TEnum).Name}.{evt} failed: {ex.Message}", ex);
        }

        public virtual void Dispose()
        {
            lock (_lock)
            {
                _disposed = true;
                _registrations.Clear();
            }
        }

        private void Remove(Registration registration)
        {
            lock (_lock)
            {
                _registrations.Remove(registration);
            }
        }

        private sealed class Registration : IDisposable
        {
            private EventManagerBase<TEnum, THandler> _owner;

            public Registration(EventManagerBase<TEnum, THandler> owner, TEnum evt, THandler handler)
            {
                _owner = owner;
                Event = evt;
                Handler = handler;
                IsAny = Enum.GetName(typeof(TEnum), evt) == "Any";
            }

            public TEnum Event { get; }
            public THandler Handler { get; }
            public bool IsAny { get; }

            public void Dispose()
            {
                _owner?.Remove(this);
                _owner = null;
            }
        }
    }

    /// <summary>
    /// Synchronous event hub: Fire runs the handlers of the event on the calling thread, in the
    /// order they registered. A failing handler is logged and the others still run.
    /// </summary>
    public class EventManager<TEnum> : EventManagerBase<TEnum, Action<object>> where TEnum : struct
    {
        public EventManager(TEnum lastEvent) : base(lastEvent) { }

        public IDisposable Register(TEnum evt, Action action) => Add(evt, action == null ? null : new Action<object>(_ => action()));

        public IDisposable Register(TEnum evt, Action<object> action) => Add(evt, action);

        public void Fire(TEnum evt) => Fire(evt, null);

        public void Fire(TEnum evt, object payload)
        {
            foreach (var handler in HandlersFor(evt))
            {
                try
                {
                    handler(payload);
                }
                catch (Exception ex)
                {
                    LogFailure(evt, ex);
                }
            }
        }
    }

    /// <summary>
    /// An event manager whose handlers take the payload given to Fire.
    /// </summary>
    public class EventManagerWithParameter<TEnum> : EventManager<TEnum> where TEnum : struct
    {
        public EventManagerWithParameter(TEnum lastEvent) : base(lastEvent) { }
    }

    /// <summary>
    /// Event hub with asynchronous handlers. Fire starts every handler of the event in
    /// registration order without awaiting one before starting the next, and returns a task that
    /// completes when all of them have.
    /// </summary>
    public class AsyncEventManager<TEnum> : EventManagerBase<TEnum, Func<object, Task>> where TEnum : struct
    {
        public AsyncEventManager(TEnum lastEvent) : base(lastEvent) { }

        public IDisposable Register(TEnum evt, Func<Task> action) => Add(evt, action == null ? null : new Func<object, Task>(_ => action()));

        public IDisposable Register(TEnum evt, Func<object, Task> action) => Add(evt, action);

        public IDisposable Register(TEnum evt, Action action) => Add(evt, action == null ? null : new Func<object, Task>(_ => { action(); return Task.CompletedTask; }));

        public IDisposable Register(TEnum evt, Action<object> action) => Add(evt, action == null ? null : new Func<object, Task>(p => { action(p); return Task.CompletedTask; }));

        public Task Fire(TEnum evt) => Fire(evt, null);

        public Task Fire(TEnum evt, object payload)
        {
            var tasks = new List<Task>();
            foreach (var handler in HandlersFor(evt))
            {
                tasks.Add(Run(evt, handler, payload));
            }
            return Task.WhenAll(tasks);
        }

        private static async Task Run(TEnum evt, Func<object, Task> handler, object payload)
        {
            try
            {
                await (handler(payload) ?? Task.CompletedTask);
            }
            catch (Exception ex)
            {
                LogFailure(evt, ex);
            }
        }
    }
}
