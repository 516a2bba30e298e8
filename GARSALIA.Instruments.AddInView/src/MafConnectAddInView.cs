/*
 * Add-in base that installs process-level exception handling, chosen by an isolation level the
 * host passes in as an int. AcceptIsolationForExceptionHandling records the level once and, for
 * Preserve or Abandon, hooks AppDomain unhandled exceptions. The handler then unloads the add-in's
 * domain or kills the process, depending on that level.
 */
using System;
using System.AddIn.Pipeline;
using System.Windows.Threading;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.AddInView
{
    [AddInBase]
    public abstract class MafConnectAddInView
    {
        private MafIsolation _level;
        protected Dispatcher MainDispatcher;

        /// <summary>
        /// ALWAYS NEED TO BE ABLE TO ASK IF ADD IN RUNNING
        /// </summary>
        public bool Alive { get { return true; } }

        public void AcceptIsolationForExceptionHandling(int id)
        {
            var v = (MafIsolation)id;
            // Once a level other than NoAttempt is stored, later calls return at once; passing
            // NoAttempt stores nothing.
            if (_level != MafIsolation.NoAttempt) return;
            switch (v)
            {
                case MafIsolation.NoAttempt:
                    return;
                case MafIsolation.Preserve:
                    AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
                    break;
                case MafIsolation.Abandon:
                    AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
                    break;
            }
            // Captures the dispatcher of the calling thread, creating one if that thread has none.
            MainDispatcher = Dispatcher.CurrentDispatcher;
            _level = v;
            return;
        }

        private void CurrentOnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs dispatcherUnhandledExceptionEventArgs)
        {
            System.Diagnostics.Process.GetCurrentProcess().Kill();
            throw new Exception($"Addin has thrown unhandled Domain Exception; shutting down.");
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            // The exception is traced first; then Abandon kills the process, Preserve unloads this
            // domain, and any other level only traces.
            System.Diagnostics.Trace.WriteLine(unhandledExceptionEventArgs.ExceptionObject);
            if (_level == MafIsolation.Abandon)
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            if (_level == MafIsolation.Preserve)
                AppDomain.Unload(AppDomain.CurrentDomain);
        }

        public virtual bool EasyExceptions
        {
            get { return false; }
        }

        public virtual void ThrowException()
        {
        }

        public virtual void ThrowThreadedException()
        {
        }

        public virtual void ActivatePoison()
        {
        }
    }
}
