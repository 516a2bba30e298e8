using System;
using System.Threading.Tasks;

namespace UI.Injection
{
    /// <summary>
    /// Runs work on the UI thread: Invoke waits for it, BeginInvoke queues it and gives a task that ends
    /// when it has run, Wait lets the work already queued run, CheckAccess tells whether the caller is on
    /// the UI thread.
    /// </summary>
    public interface IDispatcher
    {
        void Invoke(Action action);
        Task BeginInvoke(Action action);
        Task BeginInvoke(Func<Task> action);
        Task BeginInvoke(Delegate method, params object[] args);
        void Wait();
        bool CheckAccess();
    }
}
