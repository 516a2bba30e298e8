/*
 * Holds at most one loaded instrument add-in, kept as the wrapper in ActiveMafWrap, and passes
 * each host request through to it. The lifecycle runs LoadAddIn, which creates the wrapper and
 * links it back to this conduit, then PrepareConnectionMessaging and Connect, then Disconnect or
 * UnLoadAddIn. Either of those ends the lifecycle by clearing the wrapper. Methods returning plain
 * bool use ?? false, so "no add-in" looks the same as the add-in declining. Methods returning
 * bool? or reference types pass null through instead, and every out parameter gets a default
 * before the call. Dispose chains connector shutdown, Disconnect and UnLoadAddIn.
 */
using GARSALIA.Instruments.HostView;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using GARSALIA.Backplane;
using GARSALIA.Data.Metrology;
using GARSALIA.Core;

namespace GARSALIA.Instruments.Interface
{
    /// <summary>
    /// Entry point for the Host applications
    /// </summary>
    public class InstrumentConduit : IDisposable
    {
        /// <summary>
        /// Host-facing entry point; almost every call forwards to the active wrapper and returns
        /// null, false or a default when no add-in is loaded.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentConduit");
        
        /// <summary>
        /// This is the only state the conduit keeps. It is null before a successful LoadAddIn and
        /// after Disconnect or UnLoadAddIn, and every forwarding method checks it with ?. before
        /// use.
        /// </summary>
        private InstrumentMafWrapper ActiveMafWrap {get;set;}
        
        /// <summary>
        /// Reads through to the wrapper on each access, so it returns null whenever no add-in is
        /// loaded rather than keeping an earlier buffer.
        /// </summary>
        public ScanBuffer IncomingScanBuffer {get { return this.ActiveMafWrap?.IncomingScanBuffer;} }
        
        /// <summary>
        /// Returns true only when HostAddInWrapper hands back a non-null host view. On failure,
        /// ActiveMafWrap is not touched and the method returns false.
        /// </summary>
        public bool LoadAddIn(object systemAddInIdentifier)
        {
            bool retCode = false;
            // The add-in is loaded in the host's AppDomain; stronger isolation is chosen inside
            // LoadInstrumentAddIn, not here.
            MafIsolation isolationLevel = MafIsolation.InAppDomain; // leave *this* fixed at InAppDomain.  Pass InPartialTrust into LoadInstrumentAddIn if you want isolation.
            // A null host view is the only failure signal checked here; any exception thrown while
            // loading propagates to the caller.
            InstrumentConnectHostView newHostView = HostAddInWrapper.LoadInstrumentAddIn<InstrumentConnectHostView>(systemAddInIdentifier, isolationLevel);
            if (newHostView != null)
            {
                // The wrapper is created only when loading succeeded, so a null ActiveMafWrap
                // means no add-in is loaded.
                ActiveMafWrap = new InstrumentMafWrapper();
                ActiveMafWrap.AddIn = newHostView;
                // The wrapper takes its incoming ScanBuffer from this conduit, so this reference
                // must be set before events are prepared.
                ActiveMafWrap.InstConduit = this;  // need reference to this so MafWrapper can use the same object for its incoming ScanBuffer
                // Called only after both AddIn and InstConduit are assigned, so the wrapper is
                // fully populated when it prepares its events.
                ActiveMafWrap.PrepareProcessIsolationEvents();
                retCode = true;
            }
            return retCode;
        }

        /// <summary>
        /// Outcomes: with no add-in loaded it returns false and does nothing. On a clean unload it
        /// returns true. If the unload call fails, it attempts a kill and returns false. In every
        /// case where a wrapper existed, the wrapper is gone afterwards.
        /// </summary>
        public bool UnLoadAddIn()
        {
            bool retCode = false;
            if(ActiveMafWrap != null)
            {
                retCode = true;
                // The add-in's dispatcher is stopped before unloading so it does not keep running
                // while the add-in goes away.
                ActiveMafWrap.AddIn.ShutdownAppSpaceDispatcher();
                // LoadAddIn stores an InstrumentConnectHostView in AddIn, so this cast matches
                // what this class assigned.
                if(!HostAddInWrapper.UnLoadInstrumentAddIn( (InstrumentConnectHostView) ActiveMafWrap.AddIn))
                {
                    logger.Debug("InstrumentConduit -- UnLoadInstrumentAddIn failed.");
                    // When a normal unload fails the wrapper tries to kill the add-in, and the
                    // method still reports failure.
                    this.ActiveMafWrap.AttemptAddInKill();
                    retCode = false;
                }
                // The wrapper reference is cleared whether unloading succeeded or not, so a second
                // call returns false.
                ActiveMafWrap = null;
            }
            return retCode;
        }

        /// <summary>
        /// Uses the same InAppDomain level that LoadAddIn uses, so the safeguards match how the
        /// add-in was loaded.
        /// </summary>
        public void EstablishIsolationSafeguards(string hostAssemblyDirectory, string addInAssemblyDirectory)
        {
            // Throws if called before LoadAddIn has succeeded, because ActiveMafWrap is
            // dereferenced without a check.
            HostAddInWrapper.EstablishIsolationSafeguards(this.ActiveMafWrap.AddIn,MafIsolation.InAppDomain, hostAssemblyDirectory, addInAssemblyDirectory);
        }

        /// <summary>
        /// With no add-in loaded this returns false without touching the backplane or instrument
        /// arguments; otherwise it returns the wrapper's answer.
        /// </summary>
        public bool PrepareConnectionMessaging(Backplane.Backplane bp, Data.Metrology.Instrument toy)
        {
            return ActiveMafWrap?.PrepareConnectionMessaging(bp, toy) ?? false;
        }

        /// <summary>
        /// With no add-in loaded, the caller gets false, a null connectedConnectionAttributes and a
        /// null conStatus.
        /// </summary>
        public bool Connect(ConnectionAttributes inputConnectionAttributes, out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus)
        {
            logger.Info("Connect Called");
            // Out parameters are given defaults first because the null-conditional call may skip
            // assigning them.
            connectedConnectionAttributes = null;
            conStatus = null;
            return ActiveMafWrap?.Connect(inputConnectionAttributes, out connectedConnectionAttributes, out conStatus) ?? false;
        }

        /// <summary>
        /// Returns false when nothing is loaded. Otherwise it returns whatever the wrapper's
        /// Disconnect reports, and the wrapper is cleared even when that result is false.
        /// </summary>
        public bool Disconnect()
        {
            logger.Info("Disconnect Called");
            bool retval = false;
            if(this.ActiveMafWrap != null)
            {
                retval = this.ActiveMafWrap.Disconnect();
                // Disconnect drops the wrapper, so after it returns the add-in is no longer
                // reachable through this conduit, and a later UnLoadAddIn has nothing left to
                // unload.
                this.ActiveMafWrap = null;
            }
            return retval;
        }

        /// <summary>
        /// Null when no add-in is loaded, which is why Dispose guards the ShutDown call with ?.
        /// </summary>
        public InstrumentConnector GetInstrumentConnector()
        {
            return ActiveMafWrap?.Connector;
        }

        public ConnectionAttributes GetConnectionParams(string forThisModelID)
        {
            return ActiveMafWrap?.GetConnectionParams(forThisModelID);
        }

        public List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID)
        {
            return ActiveMafWrap?.GetDiscoverableConnectionParameters(forThisModelID);
        }

        /// <summary>
        /// sysInfo stays null when no add-in is loaded, so callers must not assume a list on a
        /// false result.
        /// </summary>
        public bool GetSystemInfo(out List<string> sysInfo)
        {
            sysInfo = null;
            return ActiveMafWrap?.GetSystemInfo(out sysInfo) ?? false;
        }

        public bool SetAutomationMode(bool on)
        {
            return ActiveMafWrap?.SetAutomationMode(on) ?? false;
        }

        public bool HasSettingsToShow(out List<string> settingsNames)
        {
            settingsNames = null;
            return ActiveMafWrap?.HasSettingsToShow(out settingsNames) ?? false;
        }

        public UnitsProfile GetUnitsProfile()
        {
            return ActiveMafWrap?.GetUnitsProfile();
        }

        public bool HasHomeCommand()
        {
            return ActiveMafWrap?.HasHomeCommand() ?? false;
        }

        public bool Home()
        {
            return ActiveMafWrap?.Home() ?? false;
        }

        public bool ShowSettings(string settingsName, out InstrumentAction results)
        {
            results = null;
            return ActiveMafWrap?.ShowSettings(settingsName,out results) ?? false; 
        }

        public void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK)
        {
            ActiveMafWrap?.ApplyUIwithOkButton(settings, closedWithOK);
        }

        public bool Reinitialize()
        {
            return ActiveMafWrap?.Reinitialize() ?? false;
        }

        public bool SupportsProbingInterface()
        {
            return ActiveMafWrap?.SupportsProbingInterface() ?? false;
        }

        public bool HasProbingGraphicViewCameraTransform()
        {
            return ActiveMafWrap?.HasProbingGraphicViewCameraTransform() ?? false;
        }

        public GARSALIA.Core.NTransform GetProbingGraphicViewCameraTransform()
        {
            return ActiveMafWrap?.GetProbingGraphicViewCameraTransform();
        }

        public SelectableTargets GetSelectableTargets()
        {
            return ActiveMafWrap?.GetSelectableTargets();
        }

        /// <summary>
        /// Returns a nullable result so callers can tell "no add-in" (null) apart from the add-in
        /// answering false.
        /// </summary>
        public bool? GetCurrentTarget(out double radius, out string name, out bool isTargetSelectable, out TargetAttributes targAtt)
        {
            // These defaults are what the caller sees when the result is null: radius 0, name
            // null, not selectable and targAtt null.
            radius = 0;
            name = null;
            isTargetSelectable = false;
            targAtt = null;
            return ActiveMafWrap?.GetCurrentTarget(out radius, out name, out isTargetSelectable, out targAtt);
        }

        /// <summary>
        /// Unlike GetCurrentTarget, this collapses "no add-in" into false, so the two states cannot
        /// be told apart here.
        /// </summary>
        public bool GetLastSelectedSelectableTarget(out double radiusMM, out string name, out TargetAttributes targAtt)
        {
            radiusMM = 0;
            name = null;
            targAtt = null;
            return ActiveMafWrap?.GetLastSelectedSelectableTarget(out radiusMM, out name, out targAtt) ?? false;
        }

        public void RequestModelUpdate()
        {
            ActiveMafWrap?.RequestModelUpdate();
        }

        public bool CanAcceptMeasureStopMeasureCommands()
        {
            return ActiveMafWrap?.CanAcceptMeasureStopMeasureCommands() ?? false;
        }

        public bool DoTargetSearch(InstrumentAction acq)
        {
            return ActiveMafWrap?.DoTargetSearch(acq) ?? false;
        }

        public bool CanDoTargetSearch(out InstrumentAction targetSearchParams)
        {
            targetSearchParams = null;
            return ActiveMafWrap?.CanDoTargetSearch(out targetSearchParams) ?? false;
        }

        public bool CanDriveToPoint(out InstrumentAction driveToPointParams)
        {
            driveToPointParams = null;
            return ActiveMafWrap?.CanDriveToPoint(out driveToPointParams) ?? false;
        }

        public ActionProfiles GetProbingProfiles()
        {
            return ActiveMafWrap?.GetProbingProfiles();
        }
        /// <summary>
        /// Like the other bool? methods below, a null result means no add-in was loaded, while
        /// false comes from the add-in itself.
        /// </summary>
        public bool? SetProbingProfiles(ActionProfiles acquisitionProfiles)
        {
            return ActiveMafWrap?.SetProbingProfiles(acquisitionProfiles);
        }

        public string GetCurrentProbingProfile()
        {
            return ActiveMafWrap?.GetCurrentProbingProfile();
        }

        public bool? SetCurrentProbingProfile(string acProfileName)
        {
            return ActiveMafWrap?.SetCurrentProbingProfile(acProfileName);
        }

        public ProgrammableButtons GetInitialProgrammableButtons()
        {
            return ActiveMafWrap?.GetInitialProgrammableButtons();
        }

        public bool? ProgrammableButtonsAreActive()
        {
            return ActiveMafWrap?.ProgrammableButtonsAreActive();
        }

        public bool? SetProgrammableButtons(ProgrammableButtons progButtons)
        {
            return ActiveMafWrap?.SetProgrammableButtons(progButtons);
        }

        public bool? StopMeasure(string acquisition)
        {
            return ActiveMafWrap?.StopMeasure(acquisition);
        }

        public bool? Measure(string acquisition)
        {
            return ActiveMafWrap?.Measure(acquisition);
        }

        public bool? SelectTarget(string targetName)
        {
            return ActiveMafWrap?.SelectTarget(targetName);
        }

        // GUI Stuff
        public bool SupportsGuiInterface()
        {
            return ActiveMafWrap?.SupportsGuiInterface() ?? false;
        }

        public void ActivateMainGui()
        {
            ActiveMafWrap?.ActivateMainGui();
        }

        // modeling stuff

        public bool SupportsModelingInterface() { return ActiveMafWrap?.SupportsModelingInterface() ?? false; }


        /// <summary>
        /// Does nothing when no add-in is loaded; the caller gets no signal that the model was not
        /// accepted.
        /// </summary>
        public void AcceptModelAndBuildKinematics(InstrumentModel model, string modelingDirectory, string modelId)
        {
            ActiveMafWrap?.AcceptModelAndBuildKinematics(model,modelingDirectory,modelId);
        }


        /// <summary>
        /// Returns false both when no add-in is loaded and when the add-in fails to set up its
        /// transforms.
        /// </summary>
        public bool EstablishInitialAddInTransforms(string modelingDirectory, string modelId)
        {
            return ActiveMafWrap?.EstablishInitialAddInTransforms(modelingDirectory, modelId) ?? false;
        }


        public bool IsModelingAlive()
        {
            return ActiveMafWrap?.IsModelingAlive() ?? false;
        }

        // driving stuff

        public bool SupportsDrivingInterface() { return ActiveMafWrap?.SupportsDrivingInterface() ?? false; }
        /// <summary>
        /// The driving methods from here on return bool?, except AbortDriveTo, which maps "no
        /// add-in" to false.
        /// </summary>
        public bool? IsPowerLockEnabled()
        {
            return ActiveMafWrap?.IsPowerLockEnabled();
        }

        public bool? HasPowerLock(out string powerLockName)
        {
            powerLockName = null;
            return ActiveMafWrap?.HasPowerLock(out powerLockName);
        }
        public bool? TogglePowerLock(bool val)
        {
            return ActiveMafWrap?.TogglePowerLock(val);
        }
        public bool? HasVideoDrive()
        {
            return ActiveMafWrap?.HasVideoDrive();
        }
        public bool? PopVideoDrive()
        {
            return ActiveMafWrap?.PopVideoDrive();
        }

        public bool? SetDriveParameters(InstrumentAction driveToPointParameters)
        {
            return ActiveMafWrap?.SetDriveParameters(driveToPointParameters);
        }

        public bool? SetTargetSearchParameters(InstrumentAction targetSearchParameters)
        {
            return ActiveMafWrap?.SetTargetSearchParameters(targetSearchParameters);
        }

        /// <summary>
        /// Returns plain bool, so with no add-in it reads as false; AbortTargetSearch just below
        /// returns null in the same case.
        /// </summary>
        public bool AbortDriveTo()
        {
            return ActiveMafWrap?.AbortDriveTo() ?? false;
        }

        public bool? AbortTargetSearch()
        {
            return ActiveMafWrap?.AbortTargetSearch();
        }

        public bool? PrepareForDrivenMeasurement()
        {
            return ActiveMafWrap?.PrepareForDrivenMeasurement();
        }

        public bool? DriveToPoint(InstrumentAction driveToPointParams, NVector driveToPoint)
        {
            return ActiveMafWrap?.DriveToPoint(driveToPointParams, driveToPoint);
        }

        public bool? GetLastDrivenPoint(out GARSALIA.Core.NVector lastDrivenPt)
        {
            lastDrivenPt = null;
            return ActiveMafWrap?.GetLastDrivenPoint(out lastDrivenPt);
        }

        public InstrumentAction GetDriveParameters()
        {
            return ActiveMafWrap?.GetDriveParameters();
        }

        public InstrumentAction GetTargetSearchParameters()
        {
            return ActiveMafWrap?.GetTargetSearchParameters();
        }

        public bool SupportsLevelInterface() { return ActiveMafWrap?.SupportsLevelInterface() ?? false; }

        public bool? SetLevelMeasureParameters(InstrumentAction driveToPointParameters)
        {
            return ActiveMafWrap?.SetLevelMeasureParameters(driveToPointParameters);
        }

        public bool? CanMeasureLevel(out InstrumentAction measureLevelParams)
        {
            measureLevelParams = null;
            return ActiveMafWrap?.CanMeasureLevel(out measureLevelParams);
        }

        public bool? SendsLevelChangedEvents()
        {
            return ActiveMafWrap?.SendsLevelChangedEvents();
        }

        public string GetLevelName()
        {
            return ActiveMafWrap?.GetLevelName();
        }

        public bool? LevelConnect()
        {
            return ActiveMafWrap?.LevelConnect();
        }

        /// <summary>
        /// Reports false when nothing is loaded, so a host polling liveness sees a dead level
        /// instrument rather than an error.
        /// </summary>
        public bool IsLevelAlive()
        {
            return ActiveMafWrap?.IsLevelAlive()??false;
        }

        /// <summary>
        /// MeasureLevel collapses "no add-in" into false, while the neighbouring level commands
        /// return null for that case.
        /// </summary>
        public bool MeasureLevel(InstrumentAction measureLevelParams)
        {
            return ActiveMafWrap?.MeasureLevel(measureLevelParams)??false;
        }


        public bool? AbortMeasureLevel()
        {
            return ActiveMafWrap?.AbortMeasureLevel();
        }

        public bool? CanMonitorLevel(out InstrumentAction monitorLevelParams)
        {
            monitorLevelParams = null;
            return ActiveMafWrap?.CanMonitorLevel(out monitorLevelParams);
        }

        public bool? SetLevelMonitorParameters(InstrumentAction driveToPointParameters)
        {
            return ActiveMafWrap?.SetLevelMonitorParameters(driveToPointParameters);
        }

        public bool? StartLevelMonitor(InstrumentAction monitorLevelParams)
        {
            return ActiveMafWrap?.StartLevelMonitor(monitorLevelParams);
        }

        public bool? AbortLevelMonitor()
        {
            return ActiveMafWrap?.AbortLevelMonitor();
        }

        /// <summary>
        /// The model id is passed through unchanged; with no add-in loaded the result is null
        /// whatever id is given.
        /// </summary>
        public bool? HasLevelCompensation(string forThisModelID)
        {
            return ActiveMafWrap?.HasLevelCompensation(forThisModelID);
        }
        public bool? IsLevelCompOn()
        {
            return ActiveMafWrap?.IsLevelCompOn();
        }
        public bool? ToggleLevelCompensation(bool on)
        {
            return ActiveMafWrap?.ToggleLevelCompensation(on);
        }
        public bool? ReadLevel(out double levelX, out double levelY)
        {
            // Both readings are zero when no add-in is loaded.
            levelX = levelY = 0;
            return ActiveMafWrap?.ReadLevel(out levelX, out levelY);
        }

        public bool SupportsScanningInterface() { return ActiveMafWrap?.SupportsScanningInterface() ?? false; }

        /// <summary>
        /// Returns null when no add-in is loaded, the same as when the add-in has no transform to
        /// give. HasScanningGraphicViewCameraTransform tells those apart only while an add-in is
        /// loaded.
        /// </summary>
        public GARSALIA.Core.NTransform GetScanningGraphicViewCameraTransform()
        {
            return ActiveMafWrap?.GetScanningGraphicViewCameraTransform();
        }

        public bool HasScanningGraphicViewCameraTransform()
        {
            return ActiveMafWrap?.HasScanningGraphicViewCameraTransform() ?? false;
        }

        public string GetScannerName()
        {
            return ActiveMafWrap?.GetScannerName();
        }

        public bool? MeasureScannerPosition()
        {
            return ActiveMafWrap?.MeasureScannerPosition();
        }

        public bool? CanAcceptBeginEndScanCommands()
        {
            return ActiveMafWrap?.CanAcceptBeginEndScanCommands();
        }
        public bool? InstrumentHasScannerSwitch()
        {
            return ActiveMafWrap?.InstrumentHasScannerSwitch();
        }

        public bool? SetGARSALIAFilterParameters(InstrumentAction lineScanFilter)
        {
            return ActiveMafWrap?.SetGARSALIAFilterParameters(lineScanFilter);
        }

        public InstrumentAction GetGARSALIAFilterParameters()
        {
            return ActiveMafWrap?.GetGARSALIAFilterParameters();
        }

        /// <summary>
        /// Returns false when no add-in is loaded, so a rejected region and a missing add-in look
        /// the same.
        /// </summary>
        public bool SetScanRegion(InstrumentAction region)
        {
            return ActiveMafWrap?.SetScanRegion(region) ?? false;
        }
        /// <summary>
        /// actionOut is null whenever the result comes from the no-add-in path.
        /// </summary>
        public bool InstrumentActionButtonPress(InstrumentAction actionIn, out InstrumentAction actionOut)
        {
            actionOut = null;
            return ActiveMafWrap?.InstrumentActionButtonPress(actionIn, out actionOut) ?? false;
        }

        /// <summary>
        /// Silently does nothing when no add-in is loaded.
        /// </summary>
        public void ChangeSettings()
        {
            ActiveMafWrap?.ChangeSettings();
        }

        /// <summary>
        /// BeginScan and EndScan return null when no add-in is loaded, so a scan start that never
        /// reached an instrument is not reported as false.
        /// </summary>
        public bool? BeginScan()
        {
            return ActiveMafWrap?.BeginScan();
        }

        public bool? EndScan()
        {
            return ActiveMafWrap?.EndScan();
        }

        public bool SupportsWeatherInterface() { return ActiveMafWrap?.SupportsWeatherInterface() ?? false; }

        public bool? SendsWeatherChangedEvents()
        {
            return ActiveMafWrap?.SendsWeatherChangedEvents();
        }

        /// <summary>
        /// Null means no add-in is loaded; true or false is the add-in's own answer about reading
        /// the weather.
        /// </summary>
        public bool? ReadAndUpdateWeather()
        {
            return ActiveMafWrap?.ReadAndUpdateWeather();
        }

        public bool? SetWeather(WeatherStationData weather)
        {
            return ActiveMafWrap?.SetWeather(weather);
        }

        public bool? CanAcceptSetWeatherCommand()
        {
            return ActiveMafWrap?.CanAcceptSetWeatherCommand();
        }

        public bool? WeatherConnect()
        {
            return ActiveMafWrap?.WeatherConnect();
        }

        /// <summary>
        /// Like IsLevelAlive and IsModelingAlive, this reports false when no add-in is loaded.
        /// </summary>
        public bool IsWeatherAlive()
        {
            return ActiveMafWrap?.IsWeatherAlive()??false;
        }

        /// <summary>
        /// Dispose the object.
        /// </summary>
        public void Dispose()
        {
            // Order matters: the connector is shut down first, then disconnected, which clears the
            // wrapper, so the UnLoadAddIn call that follows finds no wrapper.
            this.GetInstrumentConnector()?.ShutDown();
            this.Disconnect();
            this.UnLoadAddIn();
        }

    }
}
