/*
 * Abstract add-in side of an instrument connection, combining the instrument contract with shared
 * set-up code the host calls once. AcceptIsolationForExceptionHandling starts a background STA
 * thread running a WPF dispatcher. It also hooks dispatcher and AppDomain exception handlers that
 * report to the host's connection handlers, redirects assembly resolution to a given DLL folder,
 * and loads NLog settings from there. The connection handler field is filled by derived classes
 * through RegisterConnectionEventHandler; until then, heartbeats and failure notices have no one
 * to report to. Derived classes supply connection, settings and the accessors for each instrument
 * capability.
 */
using System;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using NLog;
using NLog.Config;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;
using LogManager = NLog.LogManager;
using Process = System.Diagnostics.Process;

namespace GARSALIA.Instruments.AddInView
{
    [AddInBase]
    public abstract class InstrumentConnectAddInView
    {
        /// <summary>
        /// For HostCallback methods
        /// </summary>
        protected InstrumentConnectionHostEventHandlers _hostConnectEventHandlers;
        /// <summary>
        /// Folder searched by LoadFromHostAppFolder and for NLog.config; it is set in
        /// AcceptIsolationForExceptionHandling.
        /// </summary>
        private string _dllDirectory;
        protected string AddInBaseDirectory;

        /// <summary>
        /// Dispatcher of the background STA thread started in AcceptIsolationForExceptionHandling;
        /// it is null before that call.
        /// </summary>
        public Dispatcher MainDispatcher { get; set; }

        /// <summary>
        /// Returns true without calling the host when no connection handler is registered.
        /// Otherwise it sends the heartbeat through the handler and returns null, so a null result
        /// means the host was notified.
        /// </summary>
        public virtual bool? RequestHeartbeat()
        {
            if (_hostConnectEventHandlers == null)
                return true;
            _hostConnectEventHandlers.OnHeartbeat(true);
            return null;
        }

        /// <summary>
        /// Starts at the enum default and is assigned last in AcceptIsolationForExceptionHandling,
        /// so it also tells whether set-up has run.
        /// </summary>
        public MafIsolation IsoLevel { get; private set; }
        /// <summary>
        /// Id of the process running the dispatcher thread; it is assigned on that thread.
        /// </summary>
        public int ProcessId { get; private set; }

        /// <summary>
        /// Always need to be able to ask if add in running
        /// </summary>
        public bool Alive { get { return true; } }


        #region Required methods: ABSTRACT BELOW  - THOSE THAT NEED IMPLEMENTATION
        /// <summary>
        /// Ends the dispatcher loop started at set-up; this is skipped in unit tests and does
        /// nothing if set-up never ran.
        /// </summary>
        public void ShutdownAppSpaceDispatcher()
        {
            if (!Globals.InUnitTest)
                MainDispatcher?.InvokeShutdown();
        }

        //HOST, DONT CALL THIS
        public void AcceptIsolationForExceptionHandling(int id, string dllDir, string addInDir)
        {
            // The host passes the isolation level as an int, which is cast back to MafIsolation
            // here.
            var e = (MafIsolation)id;
            // Once a level other than NoAttempt has been stored, later calls return at once and
            // cannot start a second dispatcher thread or add the handlers again.
            if (IsoLevel != MafIsolation.NoAttempt) return;
            _dllDirectory = dllDir;
            AddInBaseDirectory = addInDir;
            var waitHandle = new AutoResetEvent(false);
            // The thread captures its own dispatcher, signals the wait handle, records the process
            // id, and then blocks in PushFrame running the dispatcher's message loop until
            // shutdown.
            var dispatcherThread = new Thread(() =>
            {
                MainDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                waitHandle.Set();
                ProcessId = Process.GetCurrentProcess().Id;
                System.Windows.Threading.Dispatcher.PushFrame(new System.Windows.Threading.DispatcherFrame());
            });
            // WPF dispatchers need an STA thread; as a background thread it does not keep the
            // process alive.
            dispatcherThread.SetApartmentState(ApartmentState.STA);
            dispatcherThread.IsBackground = true;
            dispatcherThread.Start();
            // Blocks until the new thread has published MainDispatcher, because the next line
            // subscribes to that dispatcher's UnhandledException event.
            waitHandle.WaitOne();
            MainDispatcher.UnhandledException += CurrentOnDispatcherUnhandledException;
            // With Propagate, domain-level exceptions are left to the host; every other level
            // reports them to the host as a failure needing shutdown.
            if (e != MafIsolation.Propagate)
                AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            // Assemblies that default probing cannot find are looked up in the DLL folder.
            AppDomain.CurrentDomain.AssemblyResolve += LoadFromHostAppFolder;
            IsoLevel = e;

            // Logging is reconfigured only outside unit tests, when a DLL folder was given and it
            // holds an NLog.config file.
            if (!Globals.InUnitTest && !string.IsNullOrWhiteSpace(_dllDirectory))
            {
                var nLogConfig = Path.Combine(_dllDirectory, "NLog.config");
                if (File.Exists(nLogConfig))
                {
                    LogManager.Configuration = new XmlLoggingConfiguration(nLogConfig);
                    LogManager.ReconfigExistingLoggers();
                }
            }
            return;
        }

        /// <summary>
        /// Turns the requested display name into a file name and loads it from the DLL folder, so a
        /// name such as Foo, Culture=neutral becomes Foo.dll. Returning null when the file is
        /// absent lets the runtime carry on with its usual resolution failure.
        /// </summary>
        private Assembly LoadFromHostAppFolder(object sender, ResolveEventArgs args)
        {
            var assemblyName = new AssemblyName(args.Name).Name + ".dll";
            // due to issue with internal dll caching we have to use special local path
            var dllPath = Path.Combine(_dllDirectory, assemblyName);
            return !File.Exists(dllPath) ? null : Assembly.LoadFrom(dllPath);
        }

        /// <summary>
        /// Marks each dispatcher exception as handled so the dispatcher thread keeps running. It
        /// then sends the host a notice with the inner exception's stack trace, or the outer one
        /// when there is no inner exception.
        /// </summary>
        protected void CurrentOnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs dispatcherUnhandledExceptionEventArgs)
        {
            dispatcherUnhandledExceptionEventArgs.Handled = true;
            _hostConnectEventHandlers?.OnFailureNoticeFromAddin("DISPATCHER EXCEPTION NOTICE: Marked as Handled, process will attempt to continue",
                dispatcherUnhandledExceptionEventArgs.Exception.InnerException?.StackTrace ?? dispatcherUnhandledExceptionEventArgs.Exception.StackTrace);
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            // Fallback text sent when ExceptionObject is not an Exception; the failed cast is
            // caught below, so the report is still sent.
            string exSt = "This domain has suffered an Unhandled Exception, and must shut down.";
            try
            {
                var e = (Exception)unhandledExceptionEventArgs.ExceptionObject;
                exSt = ((Exception)unhandledExceptionEventArgs.ExceptionObject).InnerException?.StackTrace 
                       ?? e.StackTrace;
            }
            catch (Exception) {}
            // Passes requireShutdown as true; nothing is sent when no connection handler is
            // registered.
            _hostConnectEventHandlers?.OnFailureNoticeFromAddin(
                "PROCESS FAILURE NOTICE", exSt, true);
        }

        public abstract ConnectionAttributes GetConnectionParameters(string forThisModelID);

        public abstract List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID);

        public abstract bool Connect(ConnectionAttributes inputConnectionAttributes, out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus);

        public abstract bool Reinitialize();

        public abstract void RequestModelUpdate();

        /// <summary>
        /// Base class must be C# facing UI, during construction you supply required events;
        /// otherwise we run a pretty serious risk of losing events that were fired on/before Connect().
        /// </summary>
        /// <param name="handler"></param>
        public abstract void RegisterConnectionEventHandler(InstrumentConnectionHostEventHandlers handler);

        public abstract UnitsProfile GetInstrumentUnitsProfile();

        public abstract bool GetSystemInfo(out List<string> sysInfo);

        public abstract bool SetAutomationMode(bool on);

        public abstract bool HasSettingsToShow(out List<string> settingsNames);

        public abstract bool HasHomeCommand();

        public abstract bool Home();

        public abstract bool ShowSettings(string settingsName, out InstrumentAction results);

        public abstract void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK);

        public abstract bool Disconnect();

        public abstract ImageTransferWrapper GetBitmap();

        public abstract ProbeAddInView GetProbingInterface();

        public abstract ScannerAddInView GetScanningInterface();

        public abstract DriveAddInView GetDrivingInterface();

        public abstract WeatherStationAddInView GetWeatherStationInterface();

        public abstract LevelAddInView GetLevelInterface();

        public abstract RemoteGuiAddInView GetRemoteGuiInterface();

        public abstract ModelAddInView GetModelingInterface();

        public abstract FrameworkElement GetAddInUI();

        #endregion Required methods: ABSTRACT ABOVE  - THOSE THAT NEED IMPLEMENTATION
    }
}
