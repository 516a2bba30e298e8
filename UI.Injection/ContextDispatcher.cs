using System;
using System.Threading;
using System.Threading.Tasks;

namespace UI.Injection
{
    /// <summary>
    /// <see cref="IDispatcher"/> over the synchronization context of the thread that made it (the UI
    /// thread). Made where there is no such context (no UI, as under Mono without WPF), work runs on the
    /// calling thread.
    /// </summary>
    public class ContextDispatcher : IDispatcher
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public bool CheckAccess() => _context == null || SynchronizationContext.Current == _context;

        public void Invoke(Action action)
        {
            if (CheckAccess())
                action();
            else
                _context.Send(_ => action(), null);
        }

        public Task BeginInvoke(Action action) => BeginInvoke(() => { action(); return Task.CompletedTask; });

        public Task BeginInvoke(Delegate method, params object[] args) => BeginInvoke(() => method.DynamicInvoke(args));

        public Task BeginInvoke(Func<Task> action)
        {
            if (_context == null)
                return Run(action);
            var done = new TaskCompletionSource<Task>();
            _context.Post(_ => done.SetResult(Run(action)), null);
            return done.Task.Unwrap();
        }

        /// <summary>Returns once the work queued before the call has run.</summary>
        public void Wait()
        {
            if (!CheckAccess())
                _context.Send(_ => { }, null);
        }

        private static Task Run(Func<Task> action)
        {
            try
            {
                return action() ?? Task.CompletedTask;
            }
            catch (Exception e)
            {
                var failed = new TaskCompletionSource<object>();
                failed.SetException(e);
                return failed.Task;
            }
        }
    }
}
