/*
 * Exposes an instrument add-in's connection view to the host as the IConnect contract, and turns
 * each sub-view the view hands out (probe, scanner, drive, weather station, level, model, remote
 * GUI, WPF UI) into its own contract adapter. Most calls forward to the view inside a try/catch
 * that logs at debug level and rethrows a plain Exception built from the message and a single
 * stack trace. Host callbacks travel the other way: RegisterConnectionEventHandler wraps the
 * host's handler contract in HostConnectionEventHandlersContractToViewAddInAdapter before passing
 * it to the view. Disconnect also shuts down the view's main dispatcher unless unit tests are
 * running.
 */
using System;
using System.Collections.Generic;
using System.AddIn.Pipeline;
using System.Windows;
using GARSALIA.Core;
using GARSALIA.Instruments.Contract;
using GARSALIA.Logging;
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.AddInSideAdapter
{
    /// <summary>
    /// AddInAdapter marks this class for the pipeline as the add-in-side adapter, and ContractBase
    /// supplies the IContract lifetime handling that the host's proxy relies on.
    /// </summary>
    [AddInAdapter]
    public class InstrumentConnectViewToContractAdapter :
        ContractBase, IConnect
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(InstrumentConnectViewToContractAdapter));
        private AddInFramework.MafIsolation _isolationLevel;
        private readonly InstrumentConnectAddInView _view;

        /// <summary>
        /// Alive and RequestHeartbeat are answered directly by the view, without the try/catch used
        /// elsewhere, so an exception from either reaches the host in its original form.
        /// </summary>
        public bool Alive { get { return _view.Alive; } }
        public bool? RequestHeartbeat()
        {
            return _view.RequestHeartbeat();
        }

        /// <summary>
        /// Let addin know how host wants it to handle exceptions, at a high level, for the current AddIn call into AddIn.
        /// The host (caller) is allowed to supply Addin path information (relative to the host) used in AppDomain or Process subfolder
        /// creation.
        /// </summary>
        public void AcceptIsolationForExceptionHandling(int level, string dllDir, string addInDir)
        {
            // The cast does no range check, so any int becomes a MafIsolation value. The view
            // still receives the raw int together with both directory strings.
            _isolationLevel = (AddInFramework.MafIsolation)level;
            _view.AcceptIsolationForExceptionHandling(level, dllDir, addInDir);
        }

        public void ShutdownAppSpaceDispatcher()
        {
            logger.Debug("ShutdownAppSpaceDispatcher called");
            _view.ShutdownAppSpaceDispatcher();
        }

        // Even MafIsolation instruments are using exceptions to communicate with host.
        // Unfortunately, these exceptions are not serializable. They are wrapped up and a null object is returned to the calling process (APPSPACE)
        // Until a fully serializable MafExceptionType is designed, cobbling together an exception object based on the inner msg and StackTrace of the caught exception
        Exception SerializableException(Exception e)
        {
            // Only the message text and one stack trace survive: the inner exception's trace when
            // there is an inner exception with a trace, otherwise the caught exception's own. For
            // example, message "Port busy" with an inner exception gives "Port busy " followed by
            // the inner trace. If that inner trace is null, ?? falls back to the outer trace. The
            // original type and the inner chain are dropped, and a null trace leaves the message
            // with one trailing space.
            return new Exception(e.Message + " " + (e.InnerException?.StackTrace ?? e.StackTrace));
        }

        /// <summary>
        /// Every contract member below dereferences the view, so it must not be null. A null view
        /// fails on the first call, not here.
        /// </summary>
        public InstrumentConnectViewToContractAdapter(
            InstrumentConnectAddInView view
            )
        {
            this._view = view;
        }

        public ConnectionAttributes GetConnectionParameters(string forThisModelID)
        {
            try
            {
                // The pattern shared by the wrapped members starts here: forward to the view, log
                // the original exception at debug level on failure, and rethrow the flattened form
                // so the host gets only the message and a trace.
                return _view.GetConnectionParameters(forThisModelID);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.GetConnectionParameters", e);
                throw SerializableException(e);
            }
        }

        public List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID)
        {
            try
            {
                // The list comes back from the view as is; a null or empty list is passed to the
                // host unchanged.
                return _view.GetDiscoverableConnectionParameters(forThisModelID);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.GetDiscoverableConnectionParameters", e);
                throw SerializableException(e);
            }
        }

        public bool Connect(ConnectionAttributes inputConnectionAttributes, out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus)
        {
            bool result = false;
            // The outputs start as null. If the view throws, the host gets the rethrown exception
            // instead of these values, so they matter only on a normal return, where the view's
            // out values replace them.
            connectedConnectionAttributes = null;
            conStatus = null;
            try
            {
                result = this._view.Connect(inputConnectionAttributes, out connectedConnectionAttributes, out conStatus);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.Connect", e);
                throw SerializableException(e);
            }
            // Reached only when the view returned normally, so result always holds the view's own
            // answer.
            return result;
        }

        public bool Reinitialize()
        {
            try
            {
                return _view.Reinitialize();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.Reinitialize", e);
                throw SerializableException(e);
            }
        }

        public void RequestModelUpdate()
        {
            try
            {
                // RequestModelUpdate returns nothing, so the rethrown exception is the host's only
                // sign of a failure.
                _view.RequestModelUpdate();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.RequestModelUpdate", e);
                throw SerializableException(e);
            }
        }

        public void RegisterConnectionEventHandler(IConnectionHostEventHandlers handlerHostObj)
        {
            try
            {
                // The host's handler contract is wrapped so the view can call plain overridable
                // methods. The wrapper also holds a lifetime token on the host contract, and a new
                // wrapper is built on each registration.
                _view.RegisterConnectionEventHandler(new HostConnectionEventHandlersContractToViewAddInAdapter(handlerHostObj));
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.RegisterConnectionEventHandler", e);
                throw SerializableException(e);
            }
        }

        public UnitsProfile GetInstrumentUnitsProfile()
        {
            try
            {
                return _view.GetInstrumentUnitsProfile();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.GetInstrumentUnitsProfile", e);
                throw SerializableException(e);
            }
        }

        public bool GetSystemInfo(out List<string> sysInfo)
        {
            // Preset to null so the out parameter is assigned before the call; a normal return
            // from the view replaces it with the view's list.
            sysInfo = null;

            try
            {
                return _view.GetSystemInfo(out sysInfo);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.GetSystemInfo", e);
                throw SerializableException(e);
            }
        }


        /// <summary>
        /// The flag goes to the view unchanged, and the boolean result is whatever the view
        /// reports.
        /// </summary>
        public bool SetAutomationMode(bool on)
        {
            try
            {
                return _view.SetAutomationMode(on);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.SetAutomationMode", e);
                throw SerializableException(e);
            }
        }

        public bool HasSettingsToShow(out List<string> settingsNames)
        {
            settingsNames = null;

            try
            {
                return _view.HasSettingsToShow(out settingsNames);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.HasSettingsToShow", e);
                throw SerializableException(e);
            }
        }

        public bool ShowSettings(string settingsName, out InstrumentAction results)
        {
            // Preset before the call, like sysInfo above. results carries the view's
            // InstrumentAction back only when ShowSettings returns normally.
            results = null;

            try
            {
                return _view.ShowSettings(settingsName, out results);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.ShowSettings", e);
                throw SerializableException(e);
            }
        }

        public void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK)
        {
            // Unlike its neighbours, this call has no try/catch, so any exception from the view
            // reaches the host in its original form, not flattened.
            this._view.ApplyUIwithOkButton(settings, closedWithOK);
        }

        public bool HasHomeCommand()
        {
            try
            {
                // HasHomeCommand and Home are forwarded on their own; this adapter does not check
                // the first before forwarding the second.
                return _view.HasHomeCommand();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.HasHomeCommand", e);
                throw SerializableException(e);
            }
        }

        public bool Home()
        {
            try
            {
                return _view.Home();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.Home", e);
                throw SerializableException(e);
            }
        }

        public bool Disconnect()
        {
            bool result = false;

            try
            {
                // result is set before the dispatcher shutdown, so a failure during shutdown still
                // returns the view's answer. A failure in _view.Disconnect itself leaves result
                // false. Neither case throws to the host.
                result = _view.Disconnect();
                // Under unit tests the view's dispatcher is left running.
                if (!Globals.InUnitTest)
                {
                    // Invoke blocks until the delegate has run on the dispatcher's own thread, so
                    // the shutdown request is issued from that thread before Disconnect returns.
                    _view.MainDispatcher.Invoke((Delegate)new Action(() => _view.MainDispatcher.InvokeShutdown()));
                }
            }
            catch
            {
                // It is possible to request disconnect without ever initializing the instrument, in which case MainDispatcher is Global::Dispatcher
                // and InvokeShutdown will throw.   Also from ProcessMonitor, try to call Disconnect after APPSPACE ASPX process has died causes
                // this to get a COMException.
            }

            return result;
        }

        public GARSALIA.Instruments.AddInFramework.ImageTransferWrapper GetBitmap()
        {
            try
            {
                // The wrapper returned by the view is passed to the host unchanged.
                return _view.GetBitmap();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.GetBitmap", e);
                throw SerializableException(e);
            }
        }

        public IProbe GetProbingInterface()
        {
            try
            {
                // If the view returns null, the host receives null and no adapter is created.
                // Otherwise each call builds a new adapter around the returned view.
                ProbeAddInView probeView = _view.GetProbingInterface();
                ProbeViewToContractAdapter probeAdapter = null;

                if (probeView != null)
                {
                    probeAdapter = new ProbeViewToContractAdapter(probeView);
                }

                return probeAdapter;
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.GetProbingInterface", e);
                throw SerializableException(e);
            }
        }

        public IScanner GetScanningInterface()
        {
            try
            {
                // Same pass-through as the probe accessor: a null scanner view gives the host
                // null, and a non-null one gets a fresh adapter on each call.
                ScannerAddInView scannerView = _view.GetScanningInterface();
                ScannerViewToContractAdapter scannerAdapter = null;
                if (scannerView != null)
                {
                    scannerAdapter = new ScannerViewToContractAdapter(scannerView);
                }
                return scannerAdapter;
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.GetScanningInterface", e);
                throw SerializableException(e);
            }
        }

        public IDrive GetDrivingInterface()
        {
            try
            {
                // The drive, weather-station, level and model accessors below follow the same null
                // pass-through and build a new adapter on each call.
                DriveAddInView driveView = _view.GetDrivingInterface();
                DriveViewToContractAdapter driveAdapter = null;
                if (driveView != null)
                {
                    driveAdapter = new DriveViewToContractAdapter(driveView);
                }
                return driveAdapter;
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.GetDrivingInterface", e);
                throw SerializableException(e);
            }
        }

        public IWeatherStation GetWeatherStationInterface()
        {
            try
            {
                WeatherStationAddInView wsView = _view.GetWeatherStationInterface();
                WeatherStationViewToContractAdapter wsAdapter = null;
                if (wsView != null)
                {
                    wsAdapter = new WeatherStationViewToContractAdapter(wsView);
                }
                return wsAdapter;
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.GetWeatherStationInterface", e);
                throw SerializableException(e);
            }
        }

        public ILevel GetLevelInterface()
        {
            try
            {
                LevelAddInView levelView = _view.GetLevelInterface();
                LevelViewToContractAdapter levelAdapter = null;
                if (levelView != null)
                {
                    levelAdapter = new LevelViewToContractAdapter(levelView);
                }
                return levelAdapter;
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.GetLevelInterface", e);
                throw SerializableException(e);
            }
        }

        public IModel GetModelingInterface()
        {
            try
            {
                ModelAddInView modelView = _view.GetModelingInterface();
                ModelViewToContractAdapter modelAdapter = null;
                if (modelView != null)
                {
                    modelAdapter = new ModelViewToContractAdapter(modelView);
                }
                return modelAdapter;
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.GetModelingInterface", e);
                throw SerializableException(e);
            }
        }

        public IRemoteGui GetRemoteGuiInterface()
        {
            try
            {
                // NOTE: this method is called from the host out-of-process , on the host's thread.  So any method on
                // the returned adapter may need an asynchronous BeginInvoke on the right dispatcher.  RemoteGui does this
                // using the _view.MainDispatcher

                RemoteGuiViewToContractAdapter remoteGuiAdapter = null;
                
                RemoteGuiAddInView remoteGuiView = _view.GetRemoteGuiInterface();
                if (remoteGuiView != null)
                {
                    // Besides the remote GUI view, the adapter receives the view's MainDispatcher
                    // as read at the moment of this call.
                    remoteGuiAdapter = new RemoteGuiViewToContractAdapter(remoteGuiView, _view.MainDispatcher);
                }

                return remoteGuiAdapter;
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.GetRemoteGuiInterface", e);
                throw SerializableException(e);
            }

        }

        public System.AddIn.Contract.INativeHandleContract GetAddInUI()
        {
            // Stays null when the view has no UI element or throws, and null is what the host then
            // receives.
            System.AddIn.Contract.INativeHandleContract remoteGuiWrapper = null;
            try
            {
                System.Windows.FrameworkElement flElem = _view.GetAddInUI();


                if (flElem != null)
                {
                    // FrameworkElementAdapters.ViewToContractAdapter turns the WPF element into a
                    // native-handle contract that can cross the isolation boundary.
                    // IMyNativeHandle wraps it so that GetHandle failures are logged and flattened
                    // like the other calls.
                    remoteGuiWrapper = new IMyNativeHandle(FrameworkElementAdapters.ViewToContractAdapter(flElem));
                }
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ViewToContract.GetAddInUI", e);
                throw SerializableException(e);
            }
            return remoteGuiWrapper;
        }
    }

    /// <summary>
    /// Wraps the native-handle contract produced for the add-in's WPF UI and forwards GetHandle.
    /// Any exception is logged at debug level and rethrown as a plain Exception holding the message
    /// and one stack trace.
    /// </summary>
    public class IMyNativeHandle : ContractBase, System.AddIn.Contract.INativeHandleContract
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(IMyNativeHandle));
        System.AddIn.Contract.INativeHandleContract _handle;

        public IMyNativeHandle(System.AddIn.Contract.INativeHandleContract handle)
        {
            this._handle = handle;
        }

        public IntPtr GetHandle()
        {
            try
            {
                return _handle.GetHandle();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in MyNativeHandle.GetHandle", e);
                throw SerializableException(e);
            }
        }

        // Even MafIsolation instruments are using exceptions to communicate with host.
        // Unfortunately, these exceptions are not serializable. They are wrapped up and a null object is returned to the calling process (APPSPACE)
        // Until a fully serializable MafExceptionType is designed, cobbling together an exception object based on the inner msg and StackTrace of the caught exception
        Exception SerializableException(Exception e)
        {
            // Same flattening as in InstrumentConnectViewToContractAdapter: the message, a space,
            // then the inner exception's trace if there is one, otherwise the caught exception's
            // own.
            return new Exception(e.Message + " " + (e.InnerException?.StackTrace ?? e.StackTrace));
        }
    }

    /// <summary>
    /// Lets the add-in view raise connection events on the host. Each override forwards its
    /// arguments unchanged to the host's contract.
    /// </summary>
    public class HostConnectionEventHandlersContractToViewAddInAdapter : InstrumentConnectionHostEventHandlers
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(HostConnectionEventHandlersContractToViewAddInAdapter));
        readonly IConnectionHostEventHandlers _contract;  // the contract will be going through a proxy

        // this is keeping the host contract alive
        private ContractHandle _handle;

        public HostConnectionEventHandlersContractToViewAddInAdapter(IConnectionHostEventHandlers contract)
        {
            _contract = contract;
            _handle = new ContractHandle(contract);
        }

        public override void OnStatusChangedHandler(StatusChangedEventArgs args)
        {
            _contract.OnStatusChangedHandler(args);
        }

        public override void OnPowerSourceInfo(PowerSource ps)
        {
            _contract.OnPowerSourceInfo(ps);
        }

        public override void OnConnectionAttributesChanged(ConnectionAttributes attributes)
        {
            _contract.OnConnectionAttributesChanged(attributes);
        }

        public override void OnPopUIwithOkButton(InstrumentAction contents, string okButtonLabel)
        {
            _contract.OnPopUIwithOkButton(contents, okButtonLabel);
        }

        public override void OnUpdate(Measurement data)
        {
            // Host-side exceptions are logged as warnings and swallowed, here and in
            // OnNextFeature, so a failing host handler does not propagate back into the add-in.
            // The other callbacks in this class let exceptions through.
            try
            {
                // data may come back null in error cases
                _contract.OnUpdate(data);
            }
            catch (Exception e)
            {
                // this is being called back from AddIn space.  It's probably a dispatcher issue in AppSpace
                // with the host.
                logger.Warn($"Caught exception in HostConnectionEventHandlersContractToViewAddInAdapter OnUpdate: {e}");
            }
        }

        public override void OnNextFeature()
        {
            try
            {
                _contract.OnNextFeature();
            }
            catch (Exception e)
            {
                logger.Warn($"Caught exception in HostConnectionEventHandlersContractToViewAddInAdapter OnNextFeature: {e}");
            }
        }

        public override void OnFailureNoticeFromAddin(string header, string body, bool requireShutdown=false)
        {
            // requireShutdown defaults to false when the add-in omits it, and the value reaches
            // the host unchanged.
            _contract.OnFailureNoticeFromAddin(header, body, requireShutdown);
        }

        public override void OnHeartbeat(bool beat)
        {
            _contract.OnHeartbeat(beat);
        }
    }
}
