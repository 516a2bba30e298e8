/*
 * Wraps an add-in's IConnect contract as the host-side InstrumentConnectHostView, so each view
 * method is forwarded across the add-in boundary through the ContractAccess property.
 * ContractAccess checks that the add-in still answers on every call. When it does not,
 * OnLostContract marks the adapter dead, sends one notice through the callback stored by
 * InitializeAddInToHostCommunication, clears that callback, and the call returns null, false or
 * nothing. Exceptions from the add-in become notices through the same callback instead of being
 * rethrown, and tool contracts are wrapped in their own host adapters that are handed that
 * callback. HostConnectionViewToContractHostAdapter works the other way, wrapping the host's event
 * handlers as a contract the add-in can call back into.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.Contract;
using GARSALIA.Instruments.HostView;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.HostSideAdapter
{
    /// <summary>
    /// The HostAdapter attribute lets MAF pipeline discovery use this class to turn an IConnect
    /// contract into the InstrumentConnectHostView the host works with.
    /// </summary>
    [HostAdapter]
    public class InstrumentConnectionContractToViewHostAdapter : InstrumentConnectHostView
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentConnectionContractToViewHostAdapter");

        private MafIsolation _isolationLevel;

        /// <summary>
        /// Reflects _alive, which the constructor sets true and only OnLostContract or Disconnect
        /// sets false.
        /// </summary>
        public override bool Alive => _alive;
        public override bool HeartbeatStatus
        {
            get => _heartbeatStatus;
            set => _heartbeatStatus = value;
        }

        /// <summary>
        /// Read and written only through HeartbeatStatus; no method in this class changes it.
        /// </summary>
        private bool _heartbeatStatus = false;
        /// <summary>
        /// Keeping the ContractHandle in a field holds its lifetime token on the contract for as
        /// long as this adapter lives, so the add-in side is not reclaimed while the host still
        /// uses it.
        /// </summary>
        private ContractHandle _contractHandle;

        private readonly IConnect _contract;

        private bool _alive;

        public InstrumentConnectionContractToViewHostAdapter(IConnect contract)
        {
            _contract = contract;

            _contractHandle = new ContractHandle(contract);
            _alive = true;
        }

        /// <summary>
        /// Every forwarding method goes through this getter, so each call costs one extra
        /// cross-boundary read of Alive. It yields null in three cases: no contract, Alive reported
        /// false, or the read threw. Callers use ?. on the result, so a null simply skips the call.
        /// _alive is not consulted here, so after a loss each later access tries the add-in again
        /// and may run OnLostContract again, but with the callback already cleared no second notice
        /// goes out.
        /// </summary>
        private IConnect ContractAccess
        {
            get
            {
                try
                {
                    // Reading Alive reaches the add-in, so a lost contract throws here.
                    return _contract?.Alive == false ? OnLostContract("Contract still accessible, but claims to be non-functional") : _contract;
                }
                catch (Exception ex)
                {
                    // The exception's type name and message are joined into the text handed to
                    // OnLostContract and written to the debug log.
                    return OnLostContract($"{ex.GetType()}: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Always returns null, so ContractAccess can return its result directly. The callback is
        /// invoked before it is cleared, so the app gets one lost-contact notice per callback it
        /// registered; later losses reach only the debug log.
        /// </summary>
        private IConnect OnLostContract(string txt)
        {
            logger.Debug("Lost contact - setting ALIVE to false in HostAdapter -- "+txt);
            _alive = false;
            // The notice is built with its last flag true, like the FATAL notices below, while
            // routine call failures pass false.
            _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Connectivity Lost With Add-In, discovered during attempted use{Environment.NewLine}{txt}", true));
            _actionForNoticeToApp = null;
            return null;
        }

        /// <summary>
        /// Stays null until InitializeAddInToHostCommunication stores a delegate, and is cleared
        /// again by Disconnect or a lost contract. Failures at those times are not reported to the
        /// app.
        /// </summary>
        private Action<HostViewNoticeToApp> _actionForNoticeToApp;

        public override void InitializeIsolationSafeguards(int level, string dllDir, string addInDir = "")
        {
            // The int is kept as MafIsolation and forwarded unchanged, with both directories, to
            // the add-in; addInDir defaults to an empty string.
            _isolationLevel = (MafIsolation)level;
            ContractAccess?.AcceptIsolationForExceptionHandling(level, dllDir, addInDir);
        }

        public override void ShutdownAppSpaceDispatcher()
        {
            logger.Debug("Invoking ShutdownAppSpaceDispatcher");
            ContractAccess?.ShutdownAppSpaceDispatcher();
        }

        public override void InitializeAddInToHostCommunication(Action<HostViewNoticeToApp> msgPush)
        {
            // Call this before the other methods if their failures should reach the app. The same
            // delegate is also handed to each tool adapter that a Get...Interface method creates.
            _actionForNoticeToApp = msgPush;
        }

        /// <summary>
        /// The timer is created with an Infinite period and re-armed by Heartbeat, so each next
        /// tick is scheduled only after the previous request has returned.
        /// </summary>
        private System.Threading.Timer _heartbeatTimer;

        /// <summary>
        /// Asks the add-in for a heartbeat every heartBeat milliseconds (the beat comes back through
        /// OnHeartbeat). A request that fails means the add-in is gone: the lost-contract notice is
        /// sent once and the beating stops; it also stops once the add-in is disconnected.
        /// </summary>
        public override void InitializeHeartbeat(int heartBeat)
        {
            HeartbeatMilliseconds = heartBeat;
            // Disposing any earlier timer lets this method be called again to change the interval,
            // or to stop beating by passing 0 or less.
            _heartbeatTimer?.Dispose();
            // Example: heartBeat 2000 fires once after 2000 ms and does not repeat by itself;
            // Heartbeat re-arms it. A value of 0 or a negative value leaves no timer at all.
            _heartbeatTimer = heartBeat > 0 ? new System.Threading.Timer(_ => Heartbeat(), null, heartBeat, System.Threading.Timeout.Infinite) : null;
        }

        /// <summary>
        /// Runs on a thread-pool thread. It calls _contract directly rather than through
        /// ContractAccess, so no Alive read comes before the request, and any exception from the
        /// request goes to OnLostContract.
        /// </summary>
        private void Heartbeat()
        {
            try
            {
                if (_alive)
                {
                    _contract.RequestHeartbeat();
                    // The timer is re-armed only after a successful request, so the interval runs
                    // from the end of one request to the start of the next.
                    _heartbeatTimer?.Change(HeartbeatMilliseconds, System.Threading.Timeout.Infinite);
                    return;
                }
            }
            catch (Exception ex)
            {
                OnLostContract(ex.Message);
            }
            // Reached when _alive is already false or the request threw. The timer is disposed
            // without being re-armed, so the beating stops.
            _heartbeatTimer?.Dispose();
        }

        /// <summary>
        /// Unlike most methods here, a failure both goes to the debug log and is sent as a notice
        /// with the true flag. The notice text is the stack trace, not the message.
        /// </summary>
        public override ConnectionAttributes GetConnectionParameters(string forThisModelID)
        {
            try
            {
                logger.Debug("Asking for ConnectionAttributes");
                return ContractAccess?.GetConnectionParameters(forThisModelID);
            }
            catch (Exception ex)
            {
                logger.Debug($"error getting connection parameters", ex);
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"FATAL FAILURE to provide ConnectionAttributes: {ex.StackTrace}", true));
                return null;
            }
        }

        public override System.Collections.Generic.List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID)
        {
            try
            {
                // Null comes back both when the contract is unreachable and when the add-in
                // throws, so callers cannot tell these apart from an add-in that returned null
                // itself.
                return ContractAccess?.GetDiscoverableConnectionParameters(forThisModelID);
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not execute Contract.GetDiscoverableConnectionParameters: {ex.StackTrace}", false));
                return null;
            }
        }

        public override bool Connect(ConnectionAttributes inputConnectionAttributes, out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus)
        {
            conStatus = null;
            connectedConnectionAttributes = null;
            bool retVal;
            try
            {
                // ContractAccess is null-propagated, so the result is a bool? and "== true" turns
                // both a null contract and a false reply into false. The out values were set to
                // null first because C# requires out parameters to be assigned, and the contract
                // may not be reached.
                retVal = ContractAccess?.Connect(inputConnectionAttributes,out connectedConnectionAttributes,out conStatus) == true;
            }
            catch (TypeInitializationException tie)
            {
                // For a TypeInitializationException the inner exception's stack trace is
                // preferred, since the inner exception is the one the type initializer threw; the
                // outer trace is used when there is none.
                string exMessage = tie.InnerException?.StackTrace ?? tie.StackTrace;
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"FATAL FAILURE (TypeInitializationException) to invoke Connect() on Contract; StackTrace : {exMessage}", true));
                logger.Debug($"FATAL FAILURE (TypeInitializationException) to invoke Connect() on Contract; StackTrace : {exMessage}");
                return false;
            }
            catch (Exception ex)
            {
                // Every other exception is reported the same way, with its type name added to both
                // the notice and the log line.
                string exMessage = ex.InnerException?.StackTrace ?? ex.StackTrace;
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"FATAL FAILURE ({ex.GetType()?.ToString()}) to invoke Connect() on Contract; StackTrace : {exMessage}", true));
                logger.Debug($"FATAL FAILURE({ex.GetType()?.ToString()}) to invoke Connect() on Contract; StackTrace: {exMessage}");
                return false;
            }
            return retVal;
        }

        public override bool Reinitialize()
        {
            try
            {
                return ContractAccess?.Reinitialize() == true;
            }
            catch (Exception ex)
            {
                // The false flag sets these routine call failures apart from the notices that
                // GetConnectionParameters, Connect, Disconnect and OnLostContract send with true.
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not execute Contract.Reinitialize: {ex.StackTrace}", false));
                return false;
            }
        }

        public override void RequestModelUpdate()
        {
            try
            {
                ContractAccess?.RequestModelUpdate();
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not execute Contract.RequestModelUpdate: {ex.StackTrace}", false));
            }
        }

        public override void RegisterConnectionEventHandler(InstrumentConnectionHostEventHandlers handler)
        {
            //Register host event routers add InstrumentConnection to host
            HostConnectionViewToContractHostAdapter hostView = new HostConnectionViewToContractHostAdapter(handler);
            try
            {
                // The add-in receives the wrapper as a contract and calls back through it into the
                // host's handler.
                ContractAccess?.RegisterConnectionEventHandler(hostView);
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not Register InstrumentConnectionHostEventHandlers through Contract: {ex.StackTrace}", false));
            }
        }

        public override UnitsProfile GetInstrumentUnitsProfile()
        {
            try
            {
                return ContractAccess?.GetInstrumentUnitsProfile();
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not execute Contract.GetInstrumentUnitsProfile: {ex.StackTrace}", false));
                return null;
            }
        }

        public override bool GetSystemInfo(out System.Collections.Generic.List<string> sysInfo)
        {
            // sysInfo stays null when the contract is unreachable or the call throws, so check the
            // returned bool before using it.
            sysInfo = null;
            try
            {
                return ContractAccess?.GetSystemInfo(out sysInfo) == true;
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not execute Contract.GetSystemInfo: {ex.StackTrace}", false));
                return false;
            }
        }

        public override bool SetAutomationMode(bool on)
        {
            try
            {
                return ContractAccess?.SetAutomationMode(on) == true;
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not execute Contract.SetAutomationMode: {ex.StackTrace}", false));
                return false;
            }
        }

        public override bool HasSettingsToShow(out System.Collections.Generic.List<string> settingsNames)
        {
            // As with GetSystemInfo, settingsNames is null whenever the method returns false
            // without the add-in being reached.
            settingsNames = null;
            try
            {
                return ContractAccess?.HasSettingsToShow(out settingsNames) == true;
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not execute Contract.HasSettingsToShow: {ex.StackTrace}", false));
                return false;
            }
        }

        public override bool ShowSettings(string settingsName, out InstrumentAction results)
        {
            // results is null unless the add-in was reached and assigned it.
            results = null;
            try
            {
                return ContractAccess?.ShowSettings(settingsName,out results) == true;
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not execute Contract.ShowSettings: {ex.StackTrace}", false));
                return false;
            }
        }

        public override void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK)
        {
            try
            {
                // Passes the InstrumentAction and the OK flag back to the add-in; a lost or
                // failing contract drops the call after at most one notice.
                ContractAccess?.ApplyUIwithOkButton(settings, closedWithOK);
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not execute Contract.ApplyUIwithOkButton: {ex.StackTrace}", false));
            }
        }

        public override bool HasHomeCommand()
        {
            try
            {
                return ContractAccess?.HasHomeCommand() == true;
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not execute Contract.HasHomeCommand: {ex.StackTrace}", false));
                return false;
            }
        }

        public override bool Home()
        {
            try
            {
                return ContractAccess?.Home() == true;
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not execute Contract.Home: {ex.StackTrace}", false));
                return false;
            }
        }

        /// <summary>
        /// On a normal return the adapter is marked dead and the callback is dropped, so the next
        /// heartbeat tick disposes the timer and later failures in ContractAccess are silent. An
        /// unreachable contract gives false, yet still marks the adapter dead.
        /// </summary>
        public override bool Disconnect()
        {
            try
            {
                var retVal = ContractAccess?.Disconnect() == true;
                _alive = false;
                _actionForNoticeToApp = null;
                return retVal;
            }
        catch (System.Runtime.Remoting.RemotingException)
            {
                //If disconnect has already been called and then the view binder is closed, the call here will fail with a RemotingException.
                _alive = false;
                _actionForNoticeToApp = null;
                return false;
            }
            catch (Exception ex)
            {
                // Any other exception is reported with the true flag and leaves _alive and the
                // callback unchanged.
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"FATAL FAILURE - Could not execute Contract.Disconnect: {ex.StackTrace}", true));
                return false;
            }
        }

        public override ImageTransferWrapper GetBitmap()
        {
            try
            {
                // The add-in's ImageTransferWrapper is returned as is; null means the add-in was
                // unreachable, threw, or returned none.
                return ContractAccess?.GetBitmap();
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not execute Contract.GetBitmap: {ex.StackTrace}", false));
                return null;
            }
        }

        //Tool categories
        public override ProbeHostView GetProbingInterface()
        {
            try
            {
                // A null from the add-in means it offers no probing contract, so only a non-null
                // contract is wrapped.
                var probe = ContractAccess?.GetProbingInterface();
                ProbeContractToViewHostAdapter probeCmdHost = null;
                if (probe != null)
                {
                    probeCmdHost = new ProbeContractToViewHostAdapter(probe);
                    // The wrapper is given the delegate stored at this moment. Clearing this field
                    // later through Disconnect or a lost contract does not change the reference
                    // already handed over.
                    probeCmdHost.InitializeAddInToHostCommunication(_actionForNoticeToApp);
                }
                return probeCmdHost;
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not register ProbeHostView: {ex.StackTrace}", false));
                return null;
            }
        }

        public override ScannerHostView GetScanningInterface()
        {
            try
            {
                // Same steps as GetProbingInterface: a scanning contract is wrapped only when the
                // add-in returns one.
                var scan = ContractAccess?.GetScanningInterface();
                ScannerContractToViewHostAdapter scanCmdHost = null;
                if (scan != null)
                {
                    scanCmdHost = new ScannerContractToViewHostAdapter(scan);
                    scanCmdHost.InitializeAddInToHostCommunication(_actionForNoticeToApp);
                }
                return scanCmdHost;
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not register ScannerHostView: {ex.StackTrace}", false));
                return null;
            }
        }

        public override DriveHostView GetDrivingInterface()
        {
            try
            {
                // A null driving contract gives a null view rather than an empty adapter.
                var drive = ContractAccess?.GetDrivingInterface();
                DriveContractToViewHostAdapter driveCmdHost = null;
                if (drive != null)
                {
                    driveCmdHost = new DriveContractToViewHostAdapter(drive);
                    driveCmdHost.InitializeAddInToHostCommunication(_actionForNoticeToApp);
                }
                return driveCmdHost;
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not register DriveHostView: {ex.StackTrace}", false));
                return null;
            }
        }

        public override WeatherStationHostView GetWeatherStationInterface()
        {
            try
            {
                // The weather-station adapter gets the same notice callback as the other tool
                // adapters.
                var weatherStation = ContractAccess?.GetWeatherStationInterface();
                WeatherStationContractToViewHostAdapter wsHost = null;
                if (weatherStation != null)
                {
                    wsHost = new WeatherStationContractToViewHostAdapter(weatherStation);
                    wsHost.InitializeAddInToHostCommunication(_actionForNoticeToApp);
                }
                return wsHost;
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not register WeatherStationHostView: {ex.StackTrace}", false));
                return null;
            }
        }

        public override LevelHostView GetLevelInterface()
        {
            try
            {
                // Same wrap-if-present steps for the level contract; a failure is reported as a
                // failure to register LevelHostView.
                var level = ContractAccess?.GetLevelInterface();
                LevelContractToViewHostAdapter levelCmdHost = null;
                if (level != null)
                {
                    levelCmdHost = new LevelContractToViewHostAdapter(level);
                    levelCmdHost.InitializeAddInToHostCommunication(_actionForNoticeToApp);
                }
                return levelCmdHost;
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not register LevelHostView: {ex.StackTrace}", false));
                return null;
            }
        }

        public override ModelHostView GetModelingInterface()
        {
            try
            {
                // The modeling contract is wrapped the same way as the other tool contracts.
                var modeling = ContractAccess?.GetModelingInterface();
                ModelContractToViewHostAdapter modelCmdHost = null;
                if (modeling != null)
                {
                    modelCmdHost = new ModelContractToViewHostAdapter(modeling);
                    modelCmdHost.InitializeAddInToHostCommunication(_actionForNoticeToApp);
                }
                return modelCmdHost;
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not register ModelHostView: {ex.StackTrace}", false));
                return null;
            }
        }

        public override RemoteGuiHostView GetRemoteGuiInterface()
        {
            try
            {
                // Same steps for the remote GUI contract; null when the add-in offers none.
                var remoteGui = ContractAccess?.GetRemoteGuiInterface();
                RemoteGuiContractToViewHostAdapter remoteGuiCmdHost = null;
                if (remoteGui != null)
                {
                    remoteGuiCmdHost = new RemoteGuiContractToViewHostAdapter(remoteGui);
                    remoteGuiCmdHost.InitializeAddInToHostCommunication(_actionForNoticeToApp);
                }
                return remoteGuiCmdHost;
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not register RemoteGuiHostView: {ex.StackTrace}", false));
                return null;
            }
        }

        public override System.Windows.FrameworkElement GetAddInUI()
        {
            try
            {
                INativeHandleContract contractView = ContractAccess?.GetAddInUI();
                System.Windows.FrameworkElement retVal = null;
                if (contractView != null)
                    retVal = System.AddIn.Pipeline.FrameworkElementAdapters.ContractToViewAdapter(contractView);
                return retVal;
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, $"Could not execute Contract.GetAddInUI: {ex.StackTrace}", false));
                return null;
            }
        }
    }

    /// <summary>
    /// Deriving from ContractBase lets this class cross the isolation boundary as
    /// IConnectionHostEventHandlers. Each callback from the add-in is forwarded unchanged to the
    /// host's InstrumentConnectionHostEventHandlers.
    /// </summary>
    public class HostConnectionViewToContractHostAdapter : ContractBase, IConnectionHostEventHandlers
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HostAdapters-InstrumentConnectionHostEventHandlers");
        private readonly InstrumentConnectionHostEventHandlers _view;

        public HostConnectionViewToContractHostAdapter(InstrumentConnectionHostEventHandlers view)
        {
            _view = view;
        }

        public void OnStatusChangedHandler(StatusChangedEventArgs args)
        {
            // This callback and the others without a try block let exceptions from the host
            // handler propagate back to the add-in's call.
            _view.OnStatusChangedHandler(args);
        }

        public void OnPowerSourceInfo(PowerSource ps)
        {
            _view.OnPowerSourceInfo(ps);
        }

        public void OnConnectionAttributesChanged(ConnectionAttributes attributes)
        {
            _view.OnConnectionAttributesChanged(attributes);
        }

        public void OnPopUIwithOkButton(InstrumentAction contents, string okButtonLabel)
        {
            _view.OnPopUIwithOkButton(contents, okButtonLabel);
        }

        /// <summary>
        /// OnUpdate and OnNextFeature catch host-side exceptions and log them as warnings instead
        /// of letting them travel back to the add-in.
        /// </summary>
        public void OnUpdate(Measurement data)
        {
            try
            {
                _view.OnUpdate(data);
            }
            catch (Exception ex)
            {
                logger.Warn($"HostConnectionViewToContractHostAdapter Exception thrown in OnUpdate {ex}");
            }
        }
        public void OnNextFeature()
        {
            try
            {
                _view.OnNextFeature();
            }
            catch (Exception ex)
            {
                logger.Warn($"HostConnectionViewToContractHostAdapter Exception thrown in OnNextFeature: {ex}");
            }
        }

        public void OnFailureNoticeFromAddin(string header, string body, bool requireShutdown = false)
        {
            // requireShutdown defaults to false when the caller omits it and is passed through as
            // given.
            _view.OnFailureNoticeFromAddin(header, body, requireShutdown);
        }
        public void OnHeartbeat(bool beat)
        {
            // The add-in's reply to RequestHeartbeat arrives here and goes to the host handler
            // unchanged.
            _view.OnHeartbeat(beat);
        }
    }
}
