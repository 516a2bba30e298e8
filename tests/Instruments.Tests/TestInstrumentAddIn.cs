/*
 * A minimal instrument add-in, plus one probe and one scanner, that the pipeline discovers and
 * activates like a real add-in. Connect echoes its input and raises a connected status through the
 * registered host handler, and Disconnect raises disconnected. The probe and scanner forward their
 * events and measurements to whichever host handler was registered last, so registration must come
 * before Measure or BeginScan. Capabilities the tests do not use return null or false.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Windows;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.Tests
{
    /// <summary>
    /// A small instrument add-in, found and activated through the pipeline like any other: it connects at once,
    /// measures one point per Measure call, and streams one cloud per scan. Dead makes every heartbeat request fail.
    /// </summary>
    [AddIn("Test Instrument", Version = "1.0.0.0", Publisher = "Tests", Description = "Pipeline test add-in")]
    public class TestInstrumentAddIn : InstrumentConnectAddInView
    {
        /// <summary>
        /// Static and overwritten by every activation, so it refers to the most recently created
        /// instance; tests read it to reach the add-in behind the host view.
        /// </summary>
        public static TestInstrumentAddIn Last;

        /// <summary>
        /// Once true, RequestHeartbeat throws, which the host treats as a lost add-in.
        /// </summary>
        public bool Dead;
        /// <summary>
        /// A single probe and scanner per add-in, returned every time the matching interface is
        /// requested.
        /// </summary>
        private readonly TestProbe _probe = new TestProbe();
        private readonly TestScanner _scanner = new TestScanner();

        public TestInstrumentAddIn()
        {
            Last = this;
        }

        public override bool? RequestHeartbeat()
        {
            if (Dead)
                throw new InvalidOperationException("add-in gone");
            return base.RequestHeartbeat();
        }

        /// <summary>
        /// Echoes the requested model ID, which is how the tests get back "T-1".
        /// </summary>
        public override ConnectionAttributes GetConnectionParameters(string forThisModelID) => new ConnectionAttributes { modelID = forThisModelID };
        public override List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID) => new List<ConnectionAttributes>();

        /// <summary>
        /// Returns the input attributes unchanged and raises connected; the null-conditional call
        /// lets Connect succeed even when no handler is registered.
        /// </summary>
        public override bool Connect(ConnectionAttributes inputConnectionAttributes, out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus)
        {
            connectedConnectionAttributes = inputConnectionAttributes;
            conStatus = new StatusChangedEventArgs { instrumentName = "Test Instrument", hudStat = hudStatusType.connected };
            _hostConnectEventHandlers?.OnStatusChangedHandler(conStatus);
            return true;
        }

        public override bool Disconnect()
        {
            _hostConnectEventHandlers?.OnStatusChangedHandler(new StatusChangedEventArgs { hudStat = hudStatusType.disconnected });
            return true;
        }

        /// <summary>
        /// Replaces any earlier handler; only the latest one receives status changes.
        /// </summary>
        public override void RegisterConnectionEventHandler(InstrumentConnectionHostEventHandlers handler) => _hostConnectEventHandlers = handler;
        public override bool Reinitialize() => true;
        public override void RequestModelUpdate() { }
        public override UnitsProfile GetInstrumentUnitsProfile() => null;
        public override bool GetSystemInfo(out List<string> sysInfo) { sysInfo = new List<string>(); return true; }
        public override bool SetAutomationMode(bool on) => false;
        public override bool HasSettingsToShow(out List<string> settingsNames) { settingsNames = null; return false; }
        public override bool HasHomeCommand() => false;
        public override bool Home() => false;
        public override bool ShowSettings(string settingsName, out InstrumentAction results) { results = null; return false; }
        public override void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK) { }
        public override ImageTransferWrapper GetBitmap() => null;
        public override ProbeAddInView GetProbingInterface() => _probe;
        public override ScannerAddInView GetScanningInterface() => _scanner;
        public override DriveAddInView GetDrivingInterface() => null;
        public override WeatherStationAddInView GetWeatherStationInterface() => null;
        public override LevelAddInView GetLevelInterface() => null;
        public override RemoteGuiAddInView GetRemoteGuiInterface() => null;
        public override ModelAddInView GetModelingInterface() => null;
        public override FrameworkElement GetAddInUI() => null;
    }

    public class TestProbe : ProbeAddInView
    {
        private ProbeHostEventHandlers _host;

        /// <summary>
        /// The acquisition argument is ignored; every call sends started, one measurement with the
        /// point (1, 2, 3), then stopped.
        /// </summary>
        public override bool Measure(string acquisition)
        {
            var m = new Measurement();
            m.Add3dProbeMeas(new NVector(1, 2, 3), null);
            _host.OnPointProbingStarted();
            _host.OnMeasurement(m);
            _host.OnPointProbingStopped();
            return true;
        }

        /// <summary>
        /// Must be called before Measure, because Measure calls the handler without a null check.
        /// </summary>
        public override void RegisterProbeEventHandler(ProbeHostEventHandlers handler) => _host = handler;
        public override string GetProbeName() => "Test Probe";
        public override double GetTipRad() => 0.5;
        /// <summary>
        /// Always reports an SMR target with radius 0.5 that cannot be selected.
        /// </summary>
        public override bool GetCurrentTarget(out double radiusMM, out string name, out bool isTargetSelectable, out TargetAttributes targAtt)
        {
            radiusMM = 0.5; name = "SMR"; isTargetSelectable = false; targAtt = null;
            return true;
        }
        /// <summary>
        /// Returns false to show there is no selectable target.
        /// </summary>
        public override bool GetLastSelectedSelectableTarget(out double radiusMM, out string name, out TargetAttributes targAtt)
        {
            radiusMM = 0; name = null; targAtt = null;
            return false;
        }
        public override SelectableTargets GetSelectableTargets() => null;
        public override bool SelectTarget(string name) => false;
        public override bool CanAcceptMeasureStopMeasureCommands() => true;
        public override ProgrammableButtons GetInitialProgrammableButtons() => null;
        public override bool SetProgrammableButtons(ProgrammableButtons progButtons) => false;
        public override bool ProgrammableButtonsAreActive() => false;
        public override ProgrammableButtons GetInitialProgrammableRemoteButtons() => null;
        public override bool SetProgrammableRemoteButtons(ProgrammableButtons progButtons) => false;
        public override ActionProfiles GetAcquisitionProfiles() => null;
        public override bool SetAcquisitionProfiles(ActionProfiles acquisitionProfiles) => false;
        /// <summary>
        /// Reports "Single Point" as the current profile, the same name the probing test passes to
        /// Measure.
        /// </summary>
        public override string GetCurrentAcquisitionProfile() => "Single Point";
        public override bool SetCurrentAcquisitionProfile(string acProfileName) => false;
        /// <summary>
        /// Hands the profile back unchanged and returns false.
        /// </summary>
        public override bool InstrumentActionButtonPress(InstrumentAction profile, out InstrumentAction updatedProfile) { updatedProfile = profile; return false; }
        public override bool StopMeasure(string acquisition) => true;
        public override bool QueryPosition(out InstrumentAction pos) { pos = null; return false; }
        public override bool HasGraphicViewCameraTransform() => false;
        public override NTransform GetGraphicViewCameraTransform() => null;
    }

    public class TestScanner : ScannerAddInView
    {
        private ScannerHostEventHandlers _host;

        /// <summary>
        /// Raises started and sends one cloud of two points; the stopped event waits for EndScan.
        /// </summary>
        public override bool BeginScan()
        {
            _host.OnScanStarted();
            var cloud = new NScannedPointCloud();
            cloud.AddPoints(new[] { new NPoint(1, 2, 3), new NPoint(1, 2, 4) });
            _host.OnMeasurement(new Measurement { cloudData = cloud });
            return true;
        }

        public override bool EndScan()
        {
            _host.OnScanStopped();
            return true;
        }

        /// <summary>
        /// Must be called before BeginScan or EndScan, because both call the handler without a null
        /// check.
        /// </summary>
        public override void RegisterScannerEventHandler(ScannerHostEventHandlers handler) => _host = handler;
        public override string GetScannerName() => "Test Scanner";
        public override bool InstrumentHasScannerSwitch() => false;
        public override InstrumentAction GetGARSALIAFilterParameters() => null;
        public override bool SetGARSALIAFilterParameters(InstrumentAction lineScanFilter) => false;
        public override bool SetScanRegion(InstrumentAction region) => false;
        public override void ChangeSettings() { }
        public override bool MeasureScannerPosition() => false;
        public override bool CanAcceptBeginEndScanCommands() => true;
        public override bool HasGraphicViewCameraTransform() => false;
        public override NTransform GetGraphicViewCameraTransform() => null;
    }
}
