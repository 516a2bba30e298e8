/*
 * Wraps an instrument add-in loaded through System.AddIn and exposes its optional capability views
 * (modeling, probing, scanning, driving, level, weather and remote GUI) to the host.
 * PrepareConnectionMessaging must come first: it binds a backplane and builds the
 * InstrumentConnector. Connect then installs a notice callback, calls the add-in's Connect and
 * blocks on ConnectWaiter. OnConnect releases that wait after it adds the connector to the
 * backplane, fetches and registers the capability views and starts heartbeats.
 * PrepareProcessIsolationEvents turns an exit of the add-in's process into a termination packet on
 * the connector's outgoing queue. Most capability methods forward through a null-conditional call,
 * so a missing view yields null or false instead of an exception.
 */
using System;
using System.AddIn.Hosting;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using GARSALIA.Backplane;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.HostView;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.Interface {
  public class InstrumentMafWrapper {
    /// <summary>
    /// Passed to AddIn.InitializeHeartbeat in OnConnect. It is static and not readonly, so one
    /// value is shared by every wrapper.
    /// </summary>
    private static int HEARTBEAT_TIME = 1000;
    private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentMafWrapper");

    /// <summary>
    /// Copied from Connector.Units when Connect runs; Connector.Units is the add-in's units profile
    /// read in PrepareConnectionMessaging.
    /// </summary>
    public UnitsProfile UP;
    /// <summary>
    /// No-op delegates that ignore their argument.
    /// </summary>
    private static readonly Action<InstPak> _emptyAction = (InstPak _) => { };
    private static readonly Action<bool> _emptyBeat = (bool _) => { };

    /// <summary>
    /// Registered with the add-in in PrepareConnectionMessaging; it receives connection events for
    /// this wrapper.
    /// </summary>
    private HostConnectionEventHandlers connectionEventHandlers;

    /// <summary>
    /// The capability view fields stay null until EstablishEventHandlers runs. Each stays null if
    /// the add-in returns no view of that kind, and the Supports* methods report exactly that.
    /// </summary>
    private ProbeHostView probing;
    private HostProbeEventHandlers probingEventHandlers;

    private ModelHostView modeling;
    private HostModelingEventHandlers modelingEventHandlers;

    private ScannerHostView scanning;
    private HostScannerEventHandlers scanningEventHandlers;

    private RemoteGuiHostView remoteGui;

    private DriveHostView driving;
    private HostDriveEventHandlers drivingEventHandlers;

    private LevelHostView level;
    private LevelHostEventHandlers levelEventHandlers;

    private WeatherStationHostView weather;
    private HostWeatherEventHandlers weatherEventHandlers;

    /// <summary>
    /// Zero until PrepareProcessIsolationEvents runs; AttemptAddInKill uses whatever value it
    /// holds.
    /// </summary>
    public int ProcessId { get; private set; }
    public InstrumentConnectHostView AddIn { get; set; }
    public InstrumentConnector Connector { get; set; }

    private Backplane.Backplane BackPlane { get; set; }
    public InstrumentConduit InstConduit { get; set; }

    /// <summary>
    /// Yields null whenever Connector is null, that is before PrepareConnectionMessaging succeeds
    /// or after Disconnect clears it.
    /// </summary>
    public ScanBuffer IncomingScanBuffer {
      get { return Connector?.IncomingScanBuffer; }
    }

    /// <summary>
    /// Created unsignaled, so Connect blocks until OnConnect or a shutdown-required notice calls
    /// Set.
    /// </summary>
    private AutoResetEvent ConnectWaiter = new AutoResetEvent(false);

    /// <summary>
    /// Set by OnConnect only, so Connect can tell a confirmed connection from a shutdown-required
    /// notice that released the waiter instead.
    /// </summary>
    private bool connectConfirmed;

    public InstrumentMafWrapper() {
      // hold on to event handlers so that they don't get GC'd
      connectionEventHandlers = new HostConnectionEventHandlers(this);
      modelingEventHandlers = new HostModelingEventHandlers(this);
      probingEventHandlers = new HostProbeEventHandlers(this);
      scanningEventHandlers = new HostScannerEventHandlers(this);
      drivingEventHandlers = new HostDriveEventHandlers(this);
      levelEventHandlers = new HostLevelEventHandlers(this);
      weatherEventHandlers = new HostWeatherEventHandlers(this);
    }

    /// <summary>
    /// Does nothing without an add-in. For each capability it stores the view the add-in returns
    /// and registers the matching handler only when that view is non-null. The remote GUI view is
    /// stored but gets no handler. OnConnect calls this after the connector joins the backplane.
    /// </summary>
    public void EstablishEventHandlers() {
      if (AddIn == null) {
        return;
      }

      modeling = AddIn.GetModelingInterface();
      modeling?.RegisterModelEventHandler(modelingEventHandlers);

      probing = AddIn.GetProbingInterface();
      probing?.RegisterProbeEventHandler(probingEventHandlers);

      scanning = AddIn.GetScanningInterface();
      scanning?.RegisterScannerEventHandler(scanningEventHandlers);

      driving = AddIn.GetDrivingInterface();
      driving?.RegisterDriveEventHandler(drivingEventHandlers);

      level = AddIn.GetLevelInterface();
      level?.RegisterLevelEventHandler(levelEventHandlers);

      weather = AddIn.GetWeatherStationInterface();
      weather?.RegisterWeatherEventHandler(weatherEventHandlers);

      remoteGui = AddIn.GetRemoteGuiInterface();
    }

    /// <summary>
    /// Re-fetches only the scanning view and registers the same scanning handler object on it; the
    /// other views are left as they are. It requires AddIn to be set.
    /// </summary>
    public void ResetScanningInterface() {
      scanning = AddIn.GetScanningInterface();
      scanning?.RegisterScannerEventHandler(scanningEventHandlers);
    }

    /// <summary>
    /// Returns false and changes nothing when either the add-in or the backplane is null. Otherwise
    /// it stores the backplane, registers the connection handlers, and builds a Connector tied to
    /// that backplane carrying the instrument and the add-in's units profile. Connect needs this
    /// Connector, and OnConnect needs the backplane set here.
    /// </summary>
    public bool PrepareConnectionMessaging(Backplane.Backplane bp, Instrument toy) {
      bool rvBool = false;
      if (AddIn != null && bp != null) {
        BackPlane = bp;

        // prepare for connection
        AddIn.RegisterConnectionEventHandler(connectionEventHandlers);
        UnitsProfile AddinUP = AddIn.GetInstrumentUnitsProfile();
        Connector = new InstrumentConnector(BackPlane) { BuildingInstrument = toy };
        Connector.Units = AddinUP;
        rvBool = true;
      }

      return rvBool;
    }

    /// <summary>
    /// Finds the process that hosts the add-in through its AddInController. EnableRaisingEvents
    /// must be true, or Process.Exited never fires and ActualProcessOnExited is never called.
    /// </summary>
    public void PrepareProcessIsolationEvents() {
      AddInController aic = AddInController.GetAddInController(AddIn);
      ProcessId = aic.AddInEnvironment.Process.ProcessId;
      Process hp = Process.GetProcessById(ProcessId);
      hp.EnableRaisingEvents = true;
      hp.Exited += ActualProcessOnExited;
      logger.Debug("PrepareProcessIsolationEvents for ProcessID " + ProcessId.ToString());
    }

    /// <summary>
    /// Kills the process whose id was stored by PrepareProcessIsolationEvents.
    /// Process.GetProcessById throws ArgumentException if no process with that id is running. A
    /// kill raises the Exited handler hooked earlier, which queues a termination packet.
    /// </summary>
    public void AttemptAddInKill() {
      if (AddIn == null)
        return;

      logger.Info("InstrumentMafWrapper -- AttemptAddInKill Called.");

      Process p = Process.GetProcessById(ProcessId);
      p.Kill();
    }

    /// <summary>
    /// Both out values stay null when no attempt is made. The result is true only when
    /// AddIn.Connect succeeds and OnConnect then sets connectConfirmed. If the add-in's Connect
    /// fails, the method returns false at once without waiting.
    /// </summary>
    public bool Connect(ConnectionAttributes inputConnectionAttributes, out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus) {
      connectedConnectionAttributes = null;
      conStatus = null;
      bool connected = false;

      if (Connector == null) {
        logger.Error("Attempting to connect without prior call to PrepareConnectionMessaging!");
      }

      if (AddIn != null && Connector != null) {
        //**************MAF*******************
        AddIn.InitializeAddInToHostCommunication(AcceptInstrumentNotice);
        //**************MAF*******************

        // connect with instrument
        UP = Connector.Units;

        bool retVal = AddIn.Connect(inputConnectionAttributes, out connectedConnectionAttributes, out conStatus);

        if (!retVal) {
          logger.Error("AddIn.Connect Failed => " + conStatus?.generalStatusMsg);
        } else {
          logger.Info("AddIn.Connect Succeeded");

          logger.Info("ConnectWaiter for AddIn response message from connect request");
          // WaitOne has no timeout, so Connect returns only after OnConnect or a shutdown-required
          // notice calls Set. Because this is an AutoResetEvent, a Set that lands before this wait
          // is kept and consumed here, and each Set releases only one wait. Only OnConnect confirms
          // the connection; a shutdown-required notice makes Connect return false.
          ConnectWaiter.WaitOne();
          logger.Info("ConnectWaiter complete... connect response received");
          connected = connectConfirmed;
        }
      }

      return connected;
    }

    public bool Disconnect() {
      bool retValue = true;

      // A failed disconnect does not stop the unload; either failure alone makes the result false.
      if (!AddIn.Disconnect()) {
        logger.Debug("InstrumentConduit -- AddIn Disconnect failed.");
        retValue = false;
      }

      // As in InstrumentConduit.UnLoadAddIn, the add-in's dispatcher is stopped first; while it
      // runs the add-in's app domain cannot be unloaded.
      AddIn.ShutdownAppSpaceDispatcher();
      if (!HostAddInWrapper.UnLoadInstrumentAddIn(AddIn)) {
        logger.Debug("InstrumentConduit -- UnLoadInstrumentAddIn failed.");
        retValue = false;
      }

      // Clearing these makes IncomingScanBuffer null and drops later termination packets.
      // PrepareConnectionMessaging must run again before another Connect.
      Connector = null;
      BackPlane = null;

      return retValue;
    }

    /// <summary>
    /// Returns a new empty ConnectionAttributes when there is no add-in, so callers still get an
    /// object. GetUnitsProfile and GetDiscoverableConnectionParameters below follow the same
    /// pattern with an empty profile and an empty list.
    /// </summary>
    public ConnectionAttributes GetConnectionParams(string forThisModelID) {
      ConnectionAttributes retVal = new ConnectionAttributes();

      if (AddIn != null) {
        retVal = AddIn.GetConnectionParameters(forThisModelID);
      }

      return retVal;
    }

    public UnitsProfile GetUnitsProfile() {
      UnitsProfile retVal = new UnitsProfile();

      if (AddIn != null) {
        retVal = AddIn.GetInstrumentUnitsProfile();
      }

      return retVal;
    }

    public List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID) {
      List<ConnectionAttributes> retVal = new List<ConnectionAttributes>();

      if (AddIn != null) {
        retVal = AddIn.GetDiscoverableConnectionParameters(forThisModelID);
      }

      return retVal;
    }

    /// <summary>
    /// From here through RequestModelUpdate the calls go straight to AddIn with no null check, so
    /// they require a loaded add-in.
    /// </summary>
    public bool GetSystemInfo(out List<string> sysInfo) {
      return AddIn.GetSystemInfo(out sysInfo);
    }

    public bool SetAutomationMode(bool on) {
      return AddIn.SetAutomationMode(on);
    }

    public bool HasSettingsToShow(out List<string> settingsNames) {
      return AddIn.HasSettingsToShow(out settingsNames);
    }

    public bool HasHomeCommand() {
      return AddIn.HasHomeCommand();
    }

    public bool Home() {
      return AddIn.Home();
    }

    public bool ShowSettings(string settingsName, out InstrumentAction results) {
      return AddIn.ShowSettings(settingsName, out results);
    }

    public void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK) {
      AddIn.ApplyUIwithOkButton(settings, closedWithOK);
    }

    public bool Reinitialize() {
      return AddIn.Reinitialize();
    }

    public void RequestModelUpdate() {
      AddIn.RequestModelUpdate();
    }

    /// <summary>
    /// The callback installed by Connect. Ordinary notices are only logged at debug level. A
    /// shutdown-required notice is logged as a warning and sets ConnectWaiter without touching
    /// connectConfirmed, so a waiting Connect wakes and reports failure.
    /// </summary>
    private void AcceptInstrumentNotice(HostViewNoticeToApp notice) {
      logger.Debug("AcceptInstrumentNotice Called");

      if (!notice.ShutdownRequired) {
        logger.Debug("Notice from instrument - " + notice.AugmentingData);
      }

      if (notice.ShutdownRequired) {
        // This is probably a little harsh - let's break the connect first
        logger.Warn("Warning Notice From Instrument - " + notice.AugmentingData);
        ConnectWaiter.Set();
      }
    }

    /// <summary>
    /// The order matters. The connector joins the backplane before the views register their
    /// handlers. Heartbeats start once the add-in is wired up. connectConfirmed is set before Set,
    /// so the Connect thread reads true when it wakes.
    /// </summary>
    public void OnConnect() {
      logger.Info("OnConnect Called");

      BackPlane?.AddInstrumentConnection(Connector);
      EstablishEventHandlers();

      // this allows the heartbeat sent loop to start sending heartbeats
      AddIn.InitializeHeartbeat(HEARTBEAT_TIME);

      connectConfirmed = true;
      ConnectWaiter.Set();
    }

    /// <summary>
    /// Only logs; the connection is torn down in Disconnect, not here.
    /// </summary>
    public void OnDisconnect() {
      logger.Info("OnDisconnect Called");
    }

    /// <summary>
    /// Raised by Process.Exited for the hooked add-in process. It builds a termination packet with
    /// the exit code and process id. The packet is silently dropped when Connector is null or when
    /// the sender is not a Process.
    /// </summary>
    private void ActualProcessOnExited(object sender, EventArgs eventArgs) {
      logger.Info("ActualProcessOnExited Called");

      Process hp = sender as Process;
      if (hp != null) {
        InstPakAddInProcessTermination ipipt = new InstPakAddInProcessTermination {
          ExitCode = hp.ExitCode,
          ProcessId = hp.Id
        };
        Connector?.AddToOutgoingQueue(ipipt);
      }
    }

    // GUI
    public bool SupportsGuiInterface() {
      // True only after EstablishEventHandlers found a remote GUI view on the add-in.
      return remoteGui != null;
    }

    public void ActivateMainGui() {
      // Unlike the other forwarding methods, an exception thrown by the remote GUI call is logged
      // and swallowed, not passed to the caller.
      try {
        remoteGui?.ActivateMainGui();
      }
      catch (Exception ex) {
        logger.Error("ActivateMainGui -- Unable to open instrument GUI", ex);
      }
    }

    // Modeling Methods
    public bool SupportsModelingInterface() {
      // The modeling methods return null from their nullable results when the add-in has no
      // modeling view, so callers can tell an absent capability from a false answer.
      return modeling != null;
    }

    public void AcceptModelAndBuildKinematics(InstrumentModel model, string modelingDirectory, string modelId) {
      modeling?.AcceptModelAndBuildKinematics(model, modelingDirectory, modelId);
    }

    public bool? EstablishInitialAddInTransforms(string modelingDirectory, string modelId) {
      return modeling?.EstablishInitialAddInTransforms(modelingDirectory, modelId);
    }

    public bool IsModelingAlive() {
      // A missing modeling view counts as not alive, so this returns false instead of null.
      return modeling?.Alive ?? false;
    }

    // Probing Methods
    public bool SupportsProbingInterface() {
      // The probing methods below follow the same rule: with no probing view, nullable results are
      // null and reference results are null.
      return probing != null;
    }

    public ProgrammableButtons GetInitialProgrammableButtons() {
      return probing?.GetInitialProgrammableButtons();
    }

    public bool? ProgrammableButtonsAreActive() {
      return probing?.ProgrammableButtonsAreActive();
    }

    public bool? SetProgrammableButtons(ProgrammableButtons progButtons) {
      return probing?.SetProgrammableButtons(progButtons);
    }

    public bool CanAcceptMeasureStopMeasureCommands() {
      bool? canAcceptMeasCmnds = probing?.CanAcceptMeasureStopMeasureCommands();
      // GetValueOrDefault turns the null from a missing probing view into false.
      return canAcceptMeasCmnds.GetValueOrDefault();
    }

    public NTransform GetProbingGraphicViewCameraTransform() {
      NTransform rvNtran = null;

      // Asks whether a camera transform exists before fetching it. The result is null when the
      // answer is no or when there is no probing view.
      if (HasProbingGraphicViewCameraTransform()) {
        rvNtran = probing?.GetGraphicViewCameraTransform();
      }

      return rvNtran;
    }

    public bool HasProbingGraphicViewCameraTransform() {
      bool? rvBool = probing?.HasGraphicViewCameraTransform();
      return rvBool.GetValueOrDefault();
    }

    public SelectableTargets GetSelectableTargets() {
      return probing?.GetSelectableTargets();
    }

    public ActionProfiles GetProbingProfiles() {
      return probing?.GetAcquisitionProfiles();
    }

    public bool? SetProbingProfiles(ActionProfiles acquisitionProfiles) {
      return probing?.SetAcquisitionProfiles(acquisitionProfiles);
    }

    public string GetCurrentProbingProfile() {
      return probing?.GetCurrentAcquisitionProfile();
    }

    public bool? SetCurrentProbingProfile(string acProfileName) {
      return probing?.SetCurrentAcquisitionProfile(acProfileName);
    }

    public bool? InstrumentActionButtonPress(InstrumentAction actionIn, out InstrumentAction actionOut) {
      // Out parameters must be assigned before the call because ?. may skip it. With no probing
      // view, actionOut stays null and the result is null.
      actionOut = null;
      return probing?.InstrumentActionButtonPress(actionIn, out actionOut);
    }

    public bool? SelectTarget(string targetName) {
      return probing?.SelectTarget(targetName);
    }

    public bool? GetCurrentTarget(out double radius, out string name, out bool isTargetSelectable, out TargetAttributes targAtt) {
      // These defaults are what the caller sees when probing is null: radius 0.0, name null, not
      // selectable, no attributes, and a null result.
      radius = 0.0;
      name = null;
      isTargetSelectable = false;
      targAtt = null;

      return probing?.GetCurrentTarget(out radius, out name, out isTargetSelectable, out targAtt);
    }

    public bool GetLastSelectedSelectableTarget(out double radiusMM, out string name, out TargetAttributes targAtt) {
      radiusMM = 0.0;
      name = null;
      targAtt = null;
      // ?? false collapses a missing probing view into false, so this method returns a plain bool
      // with zeroed outputs.
      return probing?.GetLastSelectedSelectableTarget(out radiusMM, out name, out targAtt) ?? false;
    }

    public bool? StopMeasure(string acquisition) {
      return probing?.StopMeasure(acquisition);
    }

    public bool? Measure(string acquisition) {
      return probing?.Measure(acquisition);
    }

    // Driving Methods
    public bool SupportsDrivingInterface() {
      // The driving methods below forward to the driving view and yield null, or false for the
      // plain-bool ones, when the add-in has none.
      return driving != null;
    }

    public bool? IsPowerLockEnabled() {
      return driving?.IsPowerLockEnabled();
    }

    public bool? HasPowerLock(out string powerLockName) {
      powerLockName = null;
      return driving?.HasPowerLock(out powerLockName);
    }

    public bool? TogglePowerLock(bool lockOn) {
      return driving?.TogglePowerLock(lockOn);
    }

    public bool? HasVideoDrive() {
      return driving?.HasVideoDrive();
    }

    public bool? PopVideoDrive() {
      return driving?.PopVideoDrive();
    }

    public bool? DoTargetSearch(InstrumentAction acq) {
      return driving?.DoTargetSearch(acq);
    }

    public bool CanDoTargetSearch(out InstrumentAction targetSearchParams) {
      targetSearchParams = null;
      // With no driving view, targetSearchParams keeps its null and the method returns false.
      // CanDriveToPoint below works the same way.
      bool? anyTargSearch = driving?.CanDoTargetSearch(out targetSearchParams);
      return anyTargSearch.GetValueOrDefault();
    }

    public bool CanDriveToPoint(out InstrumentAction driveToPointParams) {
      driveToPointParams = null;
      bool? anyDrives = driving?.CanDriveToPoint(out driveToPointParams);
      return anyDrives.GetValueOrDefault();
    }

    public bool? SetDriveParameters(InstrumentAction driveToPointParameters) {
      return driving?.SetDriveParameters(driveToPointParameters);
    }

    public bool? SetTargetSearchParameters(InstrumentAction targetSearchParameters) {
      return driving?.SetTargetSearchParameters(targetSearchParameters);
    }

    public bool? AbortDriveTo() {
      return driving?.AbortDriveTo();
    }

    public bool? AbortTargetSearch() {
      return driving?.AbortTargetSearch();
    }

    public bool? PrepareForDrivenMeasurement() {
      return driving?.PrepareForDrivenMeasurement();
    }

    public bool? DriveToPoint(InstrumentAction driveToPointParams, NVector driveToPoint) {
      // Forwards the parameters and the target point unchanged; the add-in handles any unit
      // conversion or validation.
      return driving?.DriveToPoint(driveToPointParams, driveToPoint);
    }

    public bool? GetLastDrivenPoint(out NVector lastDrivenPt) {
      lastDrivenPt = null;
      return driving?.GetLastDrivenPoint(out lastDrivenPt);
    }

    public InstrumentAction GetDriveParameters() {
      return driving?.GetDriveParameters();
    }

    public InstrumentAction GetTargetSearchParameters() {
      return driving?.GetTargetSearchParameters();
    }

    // Level Methods
    public bool SupportsLevelInterface() {
      // The level methods below yield null from nullable results when there is no level view.
      return level != null;
    }

    public bool? CanMeasureLevel(out InstrumentAction measureLevelParams) {
      measureLevelParams = null;
      return level?.CanMeasureLevel(out measureLevelParams);
    }

    public bool? SetLevelMeasureParameters(InstrumentAction driveToPointParameters) {
      return level?.SetLevelMeasureParameters(driveToPointParameters);
    }

    public bool? SendsLevelChangedEvents() {
      return level?.SendsLevelChangedEvents();
    }

    public string GetLevelName() {
      return level?.GetLevelName();
    }

    public bool? LevelConnect() {
      // This calls the level view's own Connect, which is separate from the wrapper's Connect.
      return level?.Connect();
    }

    public bool IsLevelAlive() {
      // A missing level view counts as not alive.
      return level?.Alive ?? false;
    }

    public bool? AbortMeasureLevel() {
      return level?.AbortMeasureLevel();
    }

    public bool? CanMonitorLevel(out InstrumentAction monitorLevelParams) {
      monitorLevelParams = null;
      return level?.CanMonitorLevel(out monitorLevelParams);
    }

    public bool? SetLevelMonitorParameters(InstrumentAction driveToPointParameters) {
      return level?.SetLevelMonitorParameters(driveToPointParameters);
    }

    public bool? StartLevelMonitor(InstrumentAction monitorLevelParams) {
      return level?.StartLevelMonitor(monitorLevelParams);
    }

    public bool? AbortLevelMonitor() {
      return level?.AbortLevelMonitor();
    }

    public bool? HasLevelCompensation(string forThisModelID) {
      return level?.HasLevelCompensation(forThisModelID);
    }

    public bool? IsLevelCompOn() {
      return level?.IsLevelCompOn();
    }

    public bool? ToggleLevelCompensation(bool on) {
      return level?.ToggleLevelCompensation(on);
    }

    public bool? MeasureLevel(InstrumentAction measureLevelParams) {
      return level?.MeasureLevel(measureLevelParams);
    }

    public bool? ReadLevel(out double levelX, out double levelY) {
      // Both readings stay 0.0 and the result is null when there is no level view.
      levelX = levelY = 0.0;
      return level?.ReadLevel(out levelX, out levelY);
    }

    // Scanning Methods
    public bool SupportsScanningInterface() {
      // The scanning methods below yield null when there is no scanning view; SetScanRegion
      // instead returns false through ?? false.
      return scanning != null;
    }

    public string GetScannerName() {
      return scanning?.GetScannerName();
    }

    public bool? MeasureScannerPosition() {
      return scanning?.MeasureScannerPosition();
    }

    public bool? CanAcceptBeginEndScanCommands() {
      return scanning?.CanAcceptBeginEndScanCommands();
    }

    public bool? InstrumentHasScannerSwitch() {
      return scanning?.InstrumentHasScannerSwitch();
    }

    public NTransform GetScanningGraphicViewCameraTransform() {
      NTransform rvNtran = null;

      // Same pattern as the probing transform: the result is null unless the scanner reports it
      // has a camera transform.
      if (HasScanningGraphicViewCameraTransform()) {
        rvNtran = scanning?.GetGraphicViewCameraTransform();
      }

      return rvNtran;
    }

    public bool HasScanningGraphicViewCameraTransform() {
      bool? rvBool = scanning?.HasGraphicViewCameraTransform();
      return rvBool.GetValueOrDefault();
    }

    public InstrumentAction GetGARSALIAFilterParameters() {
      return scanning?.GetGARSALIAFilterParameters();
    }

    public bool? SetGARSALIAFilterParameters(InstrumentAction lineScanFilter) {
      return scanning?.SetGARSALIAFilterParameters(lineScanFilter);
    }

    public bool SetScanRegion(InstrumentAction region) {
      return scanning?.SetScanRegion(region) ?? false;
    }

    public void ChangeSettings() {
      // Does nothing when there is no scanning view.
      scanning?.ChangeSettings();
    }

    public bool? BeginScan() {
      return scanning?.BeginScan();
    }

    public bool? EndScan() {
      return scanning?.EndScan();
    }

    // Weather Methods
    public bool SupportsWeatherInterface() {
      // The weather methods below yield null from nullable results when the add-in has no weather
      // view.
      return weather != null;
    }

    public bool? SendsWeatherChangedEvents() {
      return weather?.SendsWeatherChangedEvents();
    }

    public bool? ReadAndUpdateWeather() {
      return weather?.ReadAndUpdateWeather();
    }

    public bool? SetWeather(WeatherStationData wsd) {
      return weather?.SetWeather(wsd);
    }

    public bool? CanAcceptSetWeatherCommand() {
      return weather?.CanAcceptSetWeatherCommand();
    }

    public bool? WeatherConnect() {
      // This calls the weather view's own Connect, which is separate from the wrapper's Connect.
      return weather?.Connect();
    }

    public bool IsWeatherAlive() {
      // A missing weather view counts as not alive, so the result is false rather than null.
      return weather?.Alive ?? false;
    }
  }
}
