/*
 * Connects a USB measuring arm to a host through add-in views and turns raw arm poses and scan
 * lines into host measurements. Connect chooses the arm in one of three ways: the only arm
 * present, an arm named by an id parameter, or a blocking selection dialog that
 * ApplyUIwithOkButton completes. FinishArmConnection then sets the arm-to-host rotation, restores
 * the probe or scanner tip and starts the arm data timer. Entry points such as OnProbeData,
 * OnScanData, HandleIProbeChanged and OnWeatherConditionsUpdate build Measurement objects and pass
 * them to the probing, scanning or weather view, or send position updates straight to the host
 * handlers. The interactor, last scanned point and scanner toggle flag are static and shared by
 * every instance, and scanLock guards the shared scan measurement.
 */
using System;
using System.AddIn;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.AddInView;
using System.Threading;
using GARSALIA.Logging;
using System.Collections.Generic;
using System.Windows;
using System.Threading.Tasks;
using System.Diagnostics;

namespace GARSALIA.Instruments.FaroArmAddIn
{
    /// <summary>
    /// The System.AddIn pipeline reads this attribute to list the add-in under its display name,
    /// version and description.
    /// </summary>
    [AddIn("Faro Arm", Version = "1.0.0.0",
           Publisher = "Example Metrology",
           Description = "Faro Arm Instrument Interface ")]

    public class FaroArmAddIn : InstrumentConnectAddInView
    {
        /// <summary>
        /// One static logger serves every instance; it traces the requested model ID on connect and
        /// the number of scan lines sent.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("FaroArmAddIn");
        //------------------------- members of this class
        private readonly ProbeAddInView _probing = new FaroArmProbing();
        /// <summary>
        /// These views and the probing view above are created with the instance and handed out by
        /// the Get...Interface methods; the methods below cast them back to their concrete types
        /// with as, so a cast that failed would give null.
        /// </summary>
        private readonly ScannerAddInView _scanning = new FaroArmScanning();
        private readonly ModelAddInView _modeling = new FaroArmModeling();
        private readonly WeatherStationAddInView _weather = new FaroArmWeather();
        /// <summary>
        /// One static interactor is shared by all instances, and Connect sets its parent to
        /// whichever instance connected last, so arm callbacks reach that instance.
        /// </summary>
        private static FaroUSBInteractor arm = new FaroUSBInteractor();
        /// <summary>
        /// armModel and armSerial are written only on a successful connect, and GetSystemInfo
        /// reports them.
        /// </summary>
        private string armModel;
        private string armSerial;
        public bool probeMeasureCommandActive = false;
        public bool scannerOn = false;
        /// <summary>
        /// Connect stores the requested model here because ApplyUIwithOkButton runs later, outside
        /// Connect, and still needs it to call arm.Connect.
        /// </summary>
        private string modelID;
        /// <summary>
        /// Together with firstPosIterations, this discards the first few position-only updates
        /// after start; see the trace in OnProbeData.
        /// </summary>
        private bool firstPositionReceived = false;
        private int firstPosIterations = 0;
        /// <summary>
        /// Thresholds passed to MeasurementUtilities: a position-only update reaches the host only
        /// when the pose moved more than 0.01 or rotated more than 0.1.
        /// </summary>
        private static double pos3dUpdateTolerance = 0.01;
        private static double rotationUpdateTolerance = 0.1;
        /// <summary>
        /// Reference point for point-scan spacing; it is static and protected, so all instances and
        /// subclasses share one value.
        /// </summary>
        protected static NVector lastScannedPoint = new NVector();
        private static double lastSentSec = 0;
        private static bool togglingScanner = false; // used to prevent interaction from probing UI from trying to turn the scanner on and off

        //for gathering and subsampling scan data
        private object scanLock = new object();
        /// <summary>
        /// A single Measurement is reused for every scan batch: its cloud is created once, filled,
        /// sent and then cleared, so all access goes through scanLock.
        /// </summary>
        private Measurement scannerMeas = new Measurement();
        /// <summary>
        /// Only the rotation is set, in FinishArmConnection; it rotates probe orientations in
        /// OnProbeData and the lone point added to empty scan lines.
        /// </summary>
        public NTransform NativeArmToSA = new NTransform();
        /// <summary>
        /// FinishArmConnection and the selection dialog result in ApplyUIwithOkButton set this
        /// flag; PopArmSelection returns it and GetSystemInfo checks it.
        /// </summary>
        private bool connectedOK = false;
        /// <summary>
        /// It starts as true, so the first short press differs from it and sends a SinglePt status,
        /// while a first long press matches it and sends no SpatialScan status.
        /// </summary>
        private bool lastPressWasLong = true;
        /// <summary>
        /// Reused on every OnProbeData call; it holds the latest arm pose in host orientation.
        /// </summary>
        private NTransform saT = new NTransform();
        /// <summary>
        /// Denominator for scan coverage; it starts at 480 and only grows, to the longest scan line
        /// seen so far.
        /// </summary>
        private int maxLineSize = 480;
        /// <summary>
        /// Starts unsignalled; PopArmSelection waits on it and each branch of ApplyUIwithOkButton
        /// for the selection dialog releases it.
        /// </summary>
        private readonly AutoResetEvent _selectArmWaiter = new AutoResetEvent(false);
        /// <summary>
        /// arm.Connect fills this inside ApplyUIwithOkButton, and Connect copies it into its out
        /// attributes after the dialog returns.
        /// </summary>
        private ConnectionAttributes connParamsForConnectedModel = new ConnectionAttributes();

        //--------------------------- constructor for add-in
        public FaroArmAddIn()
        {
        }

        //--------------------------- overridden methods

        public override ConnectionAttributes GetConnectionParameters(string forThisModelID)
        {
            // no connection needed
            ConnectionAttributes attributes = new ConnectionAttributes()
            {
                modelID = forThisModelID,
                hasConnectionParameters = false,
                canDiscoverParameters = false
            };
            // The host is told there is nothing to enter and nothing to discover, because Connect
            // finds arms over USB by itself.
            return attributes;
        }

        public override List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID)
        {
            // each discoverable model/parameters combination can get connected simultaneously so it usually returns a single discoverable model of the correct type
            return new List<ConnectionAttributes>();
        }

        // Arm add-in uses USB, but no "connection parameters". So it overrides UnitsProfile
        public override UnitsProfile GetInstrumentUnitsProfile() // Base class only connects with standard add-ins
        {
            // A new profile object is built on each call, so a caller that changes it does not
            // affect later calls.
            return new UnitsProfile()
            {
                AngleUnits = UnitOfAngle.UnitType.Degree,
                LengthUnits = UnitOfLength.UnitType.Millimeter,
                TemperatureUnits = UnitOfTemperature.UnitType.Fahrenheit,
                PressureUnits = UnitOfPressure.UnitType.InchesOfMercury
            };
        }

        // ----- arm specific methods
        public bool GetEndStopHit()
        {
            // A missing interactor is reported as an end stop hit, which the measurement paths
            // treat as a reason not to record.
            return arm?.endStopHit ?? true;
        }

        public double GetLastTemperature()
        {
            // Without an interactor a fixed fallback value is returned instead of a reading.
            return arm?.GetLastTemperature() ?? -42.0;
        }

        //--------------------------- Connection must be done in overridden members with custom config manager attributes

        public override bool Connect(ConnectionAttributes inputConnectionAttributes, out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus)
        {
            logger.Debug("ConnectionAttributes modelID = " + inputConnectionAttributes.modelID);
            modelID = inputConnectionAttributes.modelID; // we will need this when selecting and connecting with the FAR SDK

            // The out values start as failure values, so every early return leaves the connected
            // attributes null and the status disconnected; only the cancelled-dialog path at the
            // end reports an error instead.
            connectedConnectionAttributes = null;
            conStatus = new StatusChangedEventArgs();
            conStatus.hudStat = hudStatusType.disconnected;
            // The interactor and the views are pointed back at this instance before any arm call,
            // so their callbacks and status messages reach it.
            arm.SetParent(this);
            (_probing as FaroArmProbing)?.SetParent(this);
            (_scanning as FaroArmScanning)?.SetParent(this);
            (_modeling as FaroArmModeling)?.SetParent(this);

            String[] armSerials;
            // If listing arms fails, Connect returns false without sending a HUD message.
            if (!arm.GetAvailableArms(out armSerials))
                return false;
            if (armSerials == null || armSerials.Length == 0)
            {
                conStatus.hudStat = hudStatusType.disconnected;
                SendHUDStatusMsgwGenStatStrg(hudStatusType.disconnected, "Connection Failed. No arms were detected. Is an arm connected and on?");
                return false;
            }

            // With one arm, the model check is a substring test: a requested model ID "ModelX-8"
            // accepts a found model "ModelX", but a found "ModelY" is rejected with a message
            // naming both.
            if (armSerials.Length == 1)
            { // careful, only one of the available arms may match the currently selected modelID
                string foundModel = arm.GetArmModelFromSerial(armSerials[0]);
                if (!modelID.Contains(foundModel))
                {
                    conStatus.hudStat = hudStatusType.disconnected;
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.disconnected, "Found arm is a " + foundModel + ". You added a " + modelID + ". Add correct arm model.");
                    return false;
                }
                if (!arm.Connect(armSerials[0], modelID, out connectedConnectionAttributes))
                {
                    conStatus.hudStat = hudStatusType.disconnected;
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.disconnected, "Connection Failed. Is the arm on and connected? If so, is the Faro USB driver" +
                        " installed and does it acknowledge the arm?");
                    return false;
                }
                // The field stores the requested model ID, not the model string the arm reported.
                armModel = modelID;
                armSerial = armSerials[0];
                conStatus.hudStat = hudStatusType.connected;
                // FinishArmConnection always returns true, so reaching this point means Connect
                // succeeded.
                return FinishArmConnection();
            }

            // if ConnectionAttributes have an id parameter naming one of the found arms, connect to that arm
            if (inputConnectionAttributes?.parameters != null && inputConnectionAttributes.parameters.Count > 0)
            {
                // Only the first parameter is checked, and it must be an
                // IDStringConnectionParameter with a non-empty id. Each serial is tested as a
                // substring of that id in list order, the first hit is connected without a model
                // check, and if none match the code falls through to the dialog.
                if (inputConnectionAttributes.parameters[0] is IDStringConnectionParameter urlParam && !String.IsNullOrEmpty(urlParam.id))
                {
                    for (int i = 0; i < armSerials.Length; i++)
                    {
                        if (urlParam.id.Contains(armSerials[i]))
                        {
                            // If the named arm fails to connect, Connect returns at once and does
                            // not try the other arms.
                            if (! arm.Connect(armSerials[i], modelID, out connectedConnectionAttributes))
                            {
                                conStatus.hudStat = hudStatusType.disconnected;
                                SendHUDStatusMsgwGenStatStrg(hudStatusType.disconnected, "Connection Failed. Could not connect to arm s/n " + armSerials[i]);
                                return false;
                            }
                            armModel = modelID;
                            armSerial = armSerials[i];
                             conStatus.hudStat = hudStatusType.connected;
                            return FinishArmConnection();
                        }
                    }
                }
            }

            // if it made it here, there is more than one arm with possibly more than one model that matches
            // Present the selection UI and let user select arm, then connect to the selected arm s/n
            string goodArmsFound = null; // list of arms found that match selected model
            string badArmsFound = null; // list of arms found that do not match selected model
            // Both lists grow with += starting from null; C# concatenation treats null as empty,
            // so a list still null after the loop means no arm fell into that group.
            for (int armIndex = 0; armIndex < armSerials.Length; armIndex++)
            {
                // This local variable hides the armModel field, which is not changed here.
                string armModel = arm.GetArmModelFromSerial(armSerials[armIndex]);
                if (modelID.Contains(armModel))
                {
                    goodArmsFound += "Model " + armModel + ", Serial " + armSerials[armIndex] + Environment.NewLine;
                }
                else
                {
                    badArmsFound += "Model " + armModel + ", Serial " + armSerials[armIndex] + Environment.NewLine;
                }
            }
            // No arm matches the requested model, so the user is told which models are attached
            // and Connect fails.
            if (goodArmsFound == null)
            { // no arms match the selected model
                if (badArmsFound == null)
                { // no arms found at all
                    return false;
                }
                conStatus.hudStat = hudStatusType.disconnected;
                SendHUDStatusMsgwGenStatStrg(hudStatusType.disconnected, "Your selected arm is a " + modelID + ". Arms found connected to pc: "
                    + Environment.NewLine + badArmsFound + "Add correct arm model and try again.");
                return false;
            }
            // Arms of other models only produce a warning; the matching arms are still offered for
            // selection.
            if (badArmsFound != null)
            { // some arms found but are not of the selected model
                SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "Following arms connected to pc, but do not match your selected model:" +
                    Environment.NewLine + badArmsFound);
            }
            // Build a selection list of the matching arms and let the user pick one
            InstrumentAction selectArm = new InstrumentAction(InstrumentAction.AcType.Custom);
            selectArm.name = "Select Faro Arm";
            // The list starts with the first detected serial as its value, and AddMode's second
            // argument is true only for the first serial whose model matches.
            ActionParamStringList serialList = new ActionParamStringList("Arm Serial #", armSerials[0]);
            bool isFirstMatch = true;
            for (int armIndex = 0; armIndex < armSerials.Length; armIndex++)
            {
                string listedModel = arm.GetArmModelFromSerial(armSerials[armIndex]);
                if (modelID.Contains(listedModel))
                {
                    serialList.AddMode(armSerials[armIndex], isFirstMatch);
                    isFirstMatch = false;
                }
            }
            selectArm.parameters.Add(serialList);
            // PopArmSelection blocks until ApplyUIwithOkButton has handled the dialog; on OK that
            // method has already connected the chosen arm.
            if (PopArmSelection(selectArm))
            {
                connectedConnectionAttributes = new ConnectionAttributes(connParamsForConnectedModel);
                conStatus.hudStat = hudStatusType.connected;
                return FinishArmConnection();
            }
            // A cancelled or failed selection reports error status rather than disconnected.
            connectedConnectionAttributes = null;
            conStatus.hudStat = hudStatusType.error;
            return false;
        }

        /// <summary>
        /// Every successful connect path ends here. It marks the add-in connected, sets the
        /// arm-to-host rotation, restores the current tip, reports ready and only then starts the
        /// arm data timer, so arm data flows only after the host has seen ready.
        /// </summary>
        private bool FinishArmConnection()
        {
            connectedOK = true;
            // The arm-to-host rotation is fixed at these angles; it is applied by
            // premultiplication in OnProbeData.
            NAngleVector armToSARot00 = new NAngleVector(90, 0, 0);
            NativeArmToSA.SetRotation(armToSARot00);
            SendHUDStatusMsg(hudStatusType.connected);
            // These defaults are only placeholders, because GetCurrentTarget overwrites all four
            // through its out parameters.
            double currProbeRad = 6.0;
            string desse = "";
            bool vCal = true;
            TargetAttributes fat = new TargetAttributes();
            FaroArmProbing p = _probing as FaroArmProbing;

            p.GetCurrentTarget(out currProbeRad, out desse, out vCal, out fat);
            // A scanner tip is restored through SwitchScannerOn, which reports the tip change
            // itself and stops and restarts the data timer.
            if (fat.IsScanner() == true)
            {
                SwitchScannerOn();
            }
            else
            {
                p.OnTipChange(currProbeRad, desse, vCal, fat);
            }

            SendHUDStatusMsg(hudStatusType.ready);
            arm.StartArmDataTimer();
            return true;
        }

        /// <summary>
        /// The Send helpers that build StatusChangedEventArgs do nothing while this handler is
        /// null, so no status reaches the host before registration.
        /// </summary>
        public override void RegisterConnectionEventHandler(InstrumentConnectionHostEventHandlers handler)
        {
            _hostConnectEventHandlers = handler;
        }


        // ----- methods exposed to probing and scanning classes
        public double GetCurrentProbeDiameterAndType(ref int type, ref String name, ref bool validCal)
        {
            // Pass-through to the shared interactor: the ref arguments carry the probe type, name
            // and calibration state back, and the interactor's return value is passed on
            // unchanged.
            return arm.GetCurrentProbeDiameterAndType(ref type, ref name, ref validCal);
        }
        public double SelectProbeAndCal(ref int selectedType, ref bool validCal)
        {
            return arm.SelectProbeAndCal(ref selectedType, ref validCal);
        }
        public bool IsIProbeCapable()
        {
            return arm.IsIProbeCapable();
        }
        public bool GetUseIProbes()
        {
            return arm.GetUseIProbes();
        }
        public bool SetUseIProbes(bool on)
        {
            return arm.SetUseIProbes(on);
        }
        // if a Faro IProbe not plugged in when turned on, then status not ok, 
        // so we'll register an error and set type back to a Standard Probe
        public bool GetIProbeStatus(out int nStatus)
        {
            return arm.GetIProbeStatus(out nStatus);
        }
        /// <summary>
        /// With statusOK true, the tip becomes a 6D iProbe of the given radius. With statusOK
        /// false, the current target is reloaded instead: a scanner target goes through
        /// SwitchScannerOn, and any other target is reported under the name "Probe".
        /// </summary>
        public void HandleIProbeChanged(bool statusOK, double probeRadMM)
        {
            String desse = "iProbe";
            TargetAttributes ta = new TargetAttributes();
            ta.targType = targetType.tt_6D_iprobe;
            FaroArmProbing p = _probing as FaroArmProbing;
            if (statusOK == false)
            {
                bool vCal = true;
                // This overwrites the probeRadMM argument with the current target's radius, so the
                // radius passed in is not used on this path.
                p.GetCurrentTarget(out probeRadMM, out desse, out vCal, out ta);
                desse = "Probe";
                if (ta.IsScanner() == true)
                {
                    ta.targType = targetType.tt_linescanner_faroarmscanner;
                    SwitchScannerOn();
                    return;  // SwitchScannerOn already updated the tip
                }
            }
            // The calibration flag is always reported as valid, whatever GetCurrentTarget
            // returned.
            p.OnTipChange(probeRadMM, desse, true, ta);
        }

        /// <summary>
        /// Converts one arm pose into host orientation and handles it in one of three modes:
        /// longPress records a spaced point scan, updateOnly sends a position preview to the host,
        /// and otherwise a single discrete point is recorded.
        /// </summary>
        public void OnProbeData(Double x, Double y, Double z, Double A, Double B, Double C, bool longPress, bool updateOnly)
        {
            FaroArmProbing p = _probing as FaroArmProbing;
            if (p == null)
            {
                return;
            }

            // Send acquisition status updates when from discrete to continuous scan
            if (lastPressWasLong != longPress)
            {
                lastPressWasLong = longPress;
                if (longPress)
                {
                    p.OnPointScanStarted();
                    SendAcChangedStatusMsg(InstrumentAction.AcType.SpatialScan);
                }
                else
                {
                    SendAcChangedStatusMsg(InstrumentAction.AcType.SinglePt);
                }
            }

            Measurement meas = new Measurement();

            NTransform nat = new NTransform();
            NVector pos = new NVector(x, y, z);
            NAngleVector ang = new NAngleVector(A, B, C);
            // The orientation is read as ZXZ Euler angles and premultiplied by NativeArmToSA; the
            // translation is then set from the arm position as given, without rotating it.
            nat.SetZXZEulerRotation(ang);
            saT.MultiplyRot(NativeArmToSA, nat);
            saT.SetTranslation(pos);



            // The approach direction is derived from the position alone, not from the orientation.
            var approachDir = MeasurementUtilities.GetApproachVector(pos);
            if (longPress)
            {
                SendHUDStatusMsg(hudStatusType.measuring);
                // The default spacing of 3 is replaced by the "Increment" parameter when the
                // "Spatial Scan" profile exists and is a SpatialScan action.
                double scanInc = 3;
                var action = p.GetAcquisitionProfiles().GetActionByName("Spatial Scan");
                if (action != null && action.ActionType == InstrumentAction.AcType.SpatialScan)
                {
                    scanInc = (action.GetParameterByName("Increment") as ActionParamDoubleWithRange).value;
                }

                // Points are spaced by straight-line distance: with an increment of 3 and the last
                // point at (0,0,0), a move to (2,2,0) is 2.83 away and is skipped, while (3,0,0)
                // is 3 away and is recorded.
                if ((pos - lastScannedPoint).Length() >= scanInc && arm.endStopHit == false)
                {
                    // The copy becomes the new spacing reference, so the next point is measured
                    // from here.
                    lastScannedPoint = pos.MakeCopy();
                    DateTime now = DateTime.Now;
                    meas.Add6dProbeMeas(saT, approachDir, now);
                    meas.info.Add("Faro Arm  Measurement, Scan Increment = " + scanInc.ToString());
                    p.OnMeasurement(meas);
                    double currSec = DateTime.Now.Second + DateTime.Now.Millisecond / 1000.0;
                    if (Math.Abs(currSec - lastSentSec) > 0.05)
                    {
                        lastSentSec = currSec;
                    }
                }
                else
                {
                    // A point that is too close, or an end stop hit, ends the call without a
                    // measurement; the measuring status already sent is left as it is.
                    return;
                }
            }
            else if (updateOnly)
            {
                // The return values of these two calls are not used. The counter reaches 4 on the
                // fourth update, which exceeds 3, so the first four position-only updates are
                // dropped and the fifth is the first one judged against the tolerances.
                if (firstPositionReceived == false)
                { // the first 6D data has a strange position in it, so ignore the first few positions
                    MeasurementUtilities.Moved3dBeyondTolerance(saT.GetTranslation(), pos3dUpdateTolerance);
                    MeasurementUtilities.RotatedBeyondTolerance(saT.GetRotation(), rotationUpdateTolerance);
                    firstPosIterations++;
                    if (firstPosIterations > 3)
                    {
                        firstPosIterations = 0;
                        firstPositionReceived = true;
                    }
                    return;
                }
                
                // Only a move or rotation beyond tolerance is forwarded, and it goes to the host's
                // OnUpdate, not to the probing view's OnMeasurement.
                if (MeasurementUtilities.Moved3dBeyondTolerance(saT.GetTranslation(), pos3dUpdateTolerance) ||
                    MeasurementUtilities.RotatedBeyondTolerance(saT.GetRotation(), rotationUpdateTolerance))
                {
                    DateTime now = DateTime.Now;
                    meas.Add6dProbeMeas(saT, approachDir, now);
                    meas.info.Add("Faro Arm Position Update");
                    _hostConnectEventHandlers.OnUpdate(meas);
                }
            }
            else
            {
                // A discrete point is wrapped in measuring and measureStopped statuses; with the
                // end stop hit it is dropped silently.
                if (arm.endStopHit == false)
                {
                    SendHUDStatusMsg(hudStatusType.measuring);
                    DateTime now = DateTime.Now;
                    meas.Add6dProbeMeas(saT, approachDir, now);
                    meas.info.Add("Faro Arm Discrete Measurement");
                    p.OnMeasurement(meas);
                    SendHUDStatusMsg(hudStatusType.measureStopped);
                }
            }
        }

        /// <summary>
        /// Acts only after a long press. lastPressWasLong is left as it is, so the next short press
        /// in OnProbeData still sends a SinglePt status change.
        /// </summary>
        public void SendOnPointScanStopped()
        {
            if (lastPressWasLong == false)
            {
                return;
            }

            FaroArmProbing p = _probing as FaroArmProbing;
            if (p != null)
            {
                p.OnPointScanStopped();
            }
            SendHUDStatusMsg(hudStatusType.measureStopped);
            lastSentSec = 0;
        }

        public void SendProbingStarted()
        {
            (_probing as FaroArmProbing)?.OnProbingStarted();
        }
        public void SendProbingStopped()
        {
            (_probing as FaroArmProbing)?.OnProbingStopped();
        }

        // arm specific methods not overridden from base classes
        public bool SwitchScannerOn()
        {
            // The static flag makes a second toggle, from any instance, return false while one is
            // in progress; every return after the flag is set clears it again.
            if (togglingScanner == true)
            {
                return false;
            }
            togglingScanner = true;

            // The arm data timer is stopped for the whole toggle and restarted on each exit path
            // below.
            arm.StopArmDataTimer();
            if (arm.GetScannerEnabled() == false)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Enabling Scanner");
                // A failed enable call is accepted when the scanner reads as enabled afterwards;
                // only a scanner that still reads disabled aborts the switch.
                if (arm.SetScannerEnabled(true) == false)
                {
                    if (arm.GetScannerEnabled() == false)
                    {
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.disconnected, 
                            "Scanner is not enabled. Check scanner connection and operation. And click on Probe icon to use Faro UI for probe selection.");
                        arm.StartArmDataTimer();
                        togglingScanner = false;
                        return false;
                    }
                }
                SendHUDStatusMsg(hudStatusType.ready);
            }
            // After enabling, the scanning view is notified and the tip becomes the line scanner
            // with radius 0 and valid calibration.
            scannerOn = true;
            (_scanning as FaroArmScanning).OnScannerSwitchedOn();
            FaroArmProbing p = _probing as FaroArmProbing;
            TargetAttributes ta = new TargetAttributes();
            ta.targType = targetType.tt_linescanner_faroarmscanner;
            p.OnTipChange(0, "Probe", true, ta);
            arm.StartArmDataTimer();
            togglingScanner = false;
            return true;
        }

        public bool SwitchScannerOff()
        {
            // Uses the same static re-entry guard as SwitchScannerOn.
            if (togglingScanner == true)
            {
                return false;
            }
            togglingScanner = true;

            arm.StopArmDataTimer();
            if (arm.GetScannerEnabled() == true)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Disabling Scanner");
                // Unlike SwitchScannerOn, a failed disable is not checked again; it aborts the
                // switch at once.
                if (arm.SetScannerEnabled(false) == false)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.disconnected,
                        "Could not disable scanner. Click on Scanner icon to use Faro UI for probe selection.");
                    arm.StartArmDataTimer();
                    togglingScanner = false;
                    return false;
                }
                SendHUDStatusMsg(hudStatusType.ready);
            }

            (_scanning as FaroArmScanning).OnScannerSwitchedOff();
            scannerOn = false;
            FaroArmProbing p = _probing as FaroArmProbing;
            String desse = "";
            double rad = 0.0;
            bool vr = true;
            TargetAttributes ta = new TargetAttributes();
            // The current target's radius and type are kept, but the tip is reported under the
            // name "Probe" with calibration marked valid.
            p.GetCurrentTarget(out rad, out desse, out vr, out ta);
            p.OnTipChange(rad, "Probe", true, ta);
            arm.StartArmDataTimer();
            togglingScanner = false;
            return true;
        }


        public bool DoScannerSettings()
        {
            return arm.DoScannerSettings();
        }
        public void ScanStarted()
        {
            (_scanning as FaroArmScanning).OnScanStarted();
        }
        public void ScanStopped()
        {
            (_scanning as FaroArmScanning).OnScanStopped();
        }
        /// <summary>
        /// Measurement lines go to the scanning view one at a time with a coverage figure. Other
        /// lines become position previews, sent only when the scanner frame moved or rotated beyond
        /// tolerance. Both paths need an end stop that is not hit to record a measurement.
        /// </summary>
        public void OnScanData(NScanLine line, NTransform scanXform, bool isMeasurement)
        {
            // The frame is stored on the caller's line object before either branch, so the
            // tolerance checks and the views see it.
            line.scannerFrame = scanXform;
            FaroArmScanning s = _scanning as FaroArmScanning;
            if (isMeasurement == true && arm.endStopHit == false)
            {
                lock (scanLock)
                {
                    if (scannerMeas.cloudData == null)
                    {
                        scannerMeas.cloudData = new NScannedPointCloud();
                    }

                    // Coverage is this line's point count over the longest line seen: with the
                    // maximum at 480, a 240-point line gives 50; a 600-point line raises the
                    // maximum to 600 and gives 100.
                    if (line.points.Count > maxLineSize)
                    {
                        maxLineSize = line.points.Count;
                    }

                    if (scannerMeas.scanInfo == null)
                    {
                        scannerMeas.scanInfo = new ScanInfo();
                    }

                    scannerMeas.scanInfo.pctCoverage = line.points.Count * 100.0 / maxLineSize;
                    scannerMeas.cloudData.AddScanLine(line);
                    s.OnData(scannerMeas);
                    // The cloud is cleared right after sending, so each OnData call carries only
                    // the line just added.
                    scannerMeas.cloudData.Clear();
                }
            }
            else
            {
                if (MeasurementUtilities.Moved3dBeyondTolerance(line.scannerFrame.GetTranslation(), pos3dUpdateTolerance) ||
                    MeasurementUtilities.RotatedBeyondTolerance(line.scannerFrame.GetRotation(), rotationUpdateTolerance))
                {
                    Measurement meas = new Measurement();
                    meas.cloudData = new NScannedPointCloud();
                    // add single point to cloud data
                    if (line.points.Count <= 0)
                    {
                        // An empty preview line gets one point at the scanner frame's origin,
                        // rotated by NativeArmToSA, so the host still has a position to show.
                        NPoint newPt = new NPoint(line.scannerFrame.GetTranslation());
                        // the single point is the scanner frame's translation
                        line.points.Add(NativeArmToSA.MultiplyRot(newPt));
                    }
                    meas.cloudData.AddScanLine(line);
                    s.OnUpdate(meas);
                }
            }
        }

        /// <summary>
        /// Timer callback that starts the asynchronous send and returns without waiting for it.
        /// </summary>
        private void OnScanTimer(Object sender, EventArgs e)
        {
            ProcessScanData();
        }

        async private void ProcessScanData()
        {
            await SendScanData();
        }

        /// <summary>
        /// The send runs on a thread-pool task. It returns early when the scanning view cannot be
        /// cast, and it sends nothing when no cloud exists or the cloud is empty.
        /// </summary>
        async private Task SendScanData()
        {
            FaroArmScanning iScan = _scanning as FaroArmScanning;
            if (iScan == null)
            {
                return;
            }

            await Task.Run(() =>
            {
                if (scannerMeas.cloudData != null && scannerMeas.cloudData.HasData())
                { // "if" added because we found that if the user starts scanning from the Faro Arm UI, the cloudData is null
                    // Sending and clearing happen under scanLock, so OnScanData cannot add a line
                    // between the send and the clear.
                    lock (scanLock)
                    {
                        logger.Debug("SendScanData sending " + scannerMeas.cloudData.Lines.Count + " lines");

                        iScan.OnData(scannerMeas);
                        scannerMeas.cloudData.Clear();
                    }

                }
            }
            );
        }

        /// <summary>
        /// Sends any buffered scan lines on the calling thread and then empties the cloud; with no
        /// cloud or no data it does nothing.
        /// </summary>
        public void SendAndClearScanData()
        {
            if (scannerMeas.cloudData == null || !scannerMeas.cloudData.HasData())
            {
                return;
            }

            FaroArmScanning iScan = _scanning as FaroArmScanning;
            if (iScan != null)
            {
                logger.Debug("SENDANDCLEAR sending " + scannerMeas.cloudData.Lines.Count + " scan lines");
                iScan.OnData(scannerMeas);
                scannerMeas.cloudData.Clear();
            }
        }
        public override bool Reinitialize()
        {
            // Always reports that reinitialisation did nothing.
            return false;
        }

        public override void RequestModelUpdate()
        {
        }

        //  The FaroArmAddIn class has "sysInfo" property reflecting the current connection state
        public override bool GetSystemInfo(out List<string> sysInfo)
        {
            // Before a successful connect, sysInfo is null and the method returns false; after
            // one, it lists the model ID and then the serial.
            if (connectedOK == false)
            {
                sysInfo = null;
                return false;
            }
            sysInfo = new List<string>();
            sysInfo.Add(armModel);
            sysInfo.Add("S/N " + armSerial);
            return true;
        }

        //  FaroArmAddIn overrides this method to always return false
        public override bool SetAutomationMode(bool on)
        {
            return false;
        }

        //  The FaroArmAddIn class has custom settings pages available.
        public override bool HasSettingsToShow(out List<string> settingsNames)
        {
            // These names must match the strings ShowSettings compares exactly, or ShowSettings
            // returns false.
            settingsNames = new List<String>();
            settingsNames.Add("Show Button Functions");
            settingsNames.Add("Edit Arm Settings");
            settingsNames.Add("Temperature Stability");
            settingsNames.Add("Diagnostics");

            return true;
        }

        //  Shows the button help text or opens the Faro dialog for the chosen setting.
        public override bool ShowSettings(string settingsName, out InstrumentAction results)
        {
            results = null;
            // Names are compared with ordinal string equality; each known name either shows the
            // button help text as a HUD message or opens the matching interactor dialog, and
            // results is always left null.
            if (settingsName == "Show Button Functions")
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.information,
                    "BUTTON FUNCTIONS" + Environment.NewLine + "-Front or Trigger or Green-"
                    + Environment.NewLine + "   Probing:"
                    + Environment.NewLine + "     Short click - Measure Single Pt."
                    + Environment.NewLine + "     Hold - Scan Pts." + Environment.NewLine + "   Scanning:" + Environment.NewLine + "     Hold to Scan, Release to Pause"
                    + Environment.NewLine + "- Back or Red -"
                    + Environment.NewLine + "     Short click - Next Feature" + Environment.NewLine + "     Hold - Delete Last Pt or Scan Pass"
                    + Environment.NewLine + "- Both Buttons -"
                    + Environment.NewLine + "     Hold - Toggle Probing<>Scanning");
                return true;
            }
            if (settingsName == "Edit Arm Settings")
            {
                arm.DoArmSettings();
                return true;
            }
            if (settingsName == "Temperature Stability")
            {
                arm.DoArmTemperatureStabilityPlot();
                return true;
            }
            if (settingsName == "Diagnostics")
            {
                arm.DoArmDiagnostics();
                return true;
            }
            return false;  // invalid settings name
        }

        // pops the arm selection dialog on the host and waits until ApplyUIwithOkButton has handled it
        public bool PopArmSelection(InstrumentAction selectArm)
        {
            // Reset clears any signal left over from an earlier dialog, so the wait below cannot
            // be released early.
            _selectArmWaiter.Reset();
            _hostConnectEventHandlers.OnPopUIwithOkButton(selectArm, "Select Faro Arm");
            // The wait has no timeout, so ApplyUIwithOkButton must run on a different thread from
            // the one blocked here.
            _selectArmWaiter.WaitOne();
            selectArm.TraceOut();
            // connectedOK holds the outcome that ApplyUIwithOkButton wrote before releasing the
            // wait.
            return connectedOK;
        }

        public override void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK)
        {
            // Only the arm selection dialog is handled; results from any other dialog are ignored.
            if (settings.name == "Select Faro Arm")
            { // implement the action provided from the UI dialog that chose this
                // Cancelling the dialog marks the connection as failed and releases the waiting
                // Connect.
                if (closedWithOK == false)
                {
                    connectedOK = false;
                    _selectArmWaiter.Set();
                    return;
                }
                // If the "Arm Serial #" parameter is missing, is not a string list, or has no
                // selection, the result is null and the else branch fails the connection.
                ActionParamString armSerialParam = (settings.GetParameterByName("Arm Serial #") as ActionParamStringList)?.GetSelected();
                if (armSerialParam != null)
                {
                    try
                    { // must use the UI's arm s/n selected by the user, possibly not the default
                        // The chosen serial is connected here, on the thread applying the dialog,
                        // using the model ID that Connect stored.
                        connectedOK = arm.Connect(armSerialParam.value, modelID, out connParamsForConnectedModel);
                        _selectArmWaiter.Set();
                        if (connectedOK)
                        {
                            armModel = modelID;
                            armSerial = armSerialParam.value;
                        }
                    }
                    catch (Exception)
                    {
                        // An exception from the connect attempt is reported on the HUD and still
                        // releases the waiter, so Connect does not stay blocked.
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.disconnected, "Select Faro Arm Exception");
                        connectedOK = false;
                        _selectArmWaiter.Set();
                    }
                }
                else
                {
                    connectedOK = false;
                    _selectArmWaiter.Set();
                }
            }
        }

        //  FaroArmAddIn overrides base method and indicates no "Home" command.
        public override bool HasHomeCommand()
        {
            return false;
        }

        //  FaroArmAddIn overrides base method and does nothing, because there is no home command.
        public override bool Home()
        {
            return false;
        }

        public override bool Disconnect()
        {
            return true;  // The host calls Reinitialize() after Disconnect(); a failure here would block it.
        }

        //  FaroArmAddIn overrides this method to send an image of the arm.
        public override ImageTransferWrapper GetBitmap()
        { //implementation contains manually embedded image
            return new ImageTransferWrapper(Properties.Resources.faro_platinum_arm);
        }

        public override ProbeAddInView GetProbingInterface()
        {
            return _probing as ProbeAddInView;
        }

        public override ScannerAddInView GetScanningInterface()
        {
            return _scanning as ScannerAddInView;
        }

        public override DriveAddInView GetDrivingInterface()
        {
            return null;  // not applicable to Faro Arm
        }

        public override WeatherStationAddInView GetWeatherStationInterface()
        {
            return _weather;
        }

        /// <summary>
        /// The arm temperature is reported as an external weather source with only temperature
        /// filled in; pressure, humidity and part temperature are left null. Nothing is sent if the
        /// weather view cannot be cast.
        /// </summary>
        public void OnWeatherConditionsUpdate(double temperature)
        {
            FaroArmWeather f = _weather as FaroArmWeather;
            if (f != null)
            {
                WeatherStationData wsData = new WeatherStationData()
                {
                    sourceType = WeatherStationData.weatherSourceType.st_external,
                    sourceName = "Faro Arm Internal Temperature",
                    temperature = { Value = temperature },
                    pressure = null,
                    humidity = null,
                    partTemperature = null
                };

                f.OnWeatherConditionsChanged(wsData);
            }
        }

        public override LevelAddInView GetLevelInterface()
        {
            return null;  // Faro Arm is not a tilt sensor
        }

        public override RemoteGuiAddInView GetRemoteGuiInterface()
        {
            return null;  // Faro Arm does not have C# UI for remote operation
        }

        public override ModelAddInView GetModelingInterface()
        {
            return _modeling as ModelAddInView;
        }

        public override FrameworkElement GetAddInUI()
        {
            return null;  // the Faro driver's own UI is used for probe data acquisition
        }

        // ----- event senders
        public void SendAcChangedStatusMsg(InstrumentAction.AcType acquisition)
        {
            // The HUD state is always measuring, and the acquisition type's enum name is sent as
            // the measurement status text.
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs eventArgs = new StatusChangedEventArgs();
                eventArgs.hudStat = hudStatusType.measuring;
                eventArgs.measStatusMsg = acquisition.ToString();
                logger.Debug("Sending MEASURE status msg: " + eventArgs.measStatusMsg);
                _hostConnectEventHandlers.OnStatusChangedHandler(eventArgs);
            }
        }

        public void SendHUDStatusMsgwGenStatStrg(hudStatusType hudStatus, String genStat, bool preserveStatusState = false)
        {
            if (_hostConnectEventHandlers != null)
            {
                // Sends a HUD state together with a general text message, for example connection
                // failures and scanner toggle notices.
                StatusChangedEventArgs eventArgs = new StatusChangedEventArgs();
                eventArgs.hudStat = hudStatus;
                eventArgs.generalStatusMsg = genStat;
                _hostConnectEventHandlers.OnStatusChangedHandler(eventArgs);
            }
        }

        public void SendHUDStatusMsg(hudStatusType hudStatus)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs eventArgs = new StatusChangedEventArgs();
                eventArgs.hudStat = hudStatus;
                _hostConnectEventHandlers.OnStatusChangedHandler(eventArgs);
            }
        }
        public void SendHUDStatusMsgwDbl(hudStatusType hudStatus, double value)
        {
            if (_hostConnectEventHandlers != null)
            {
                // Sends a HUD state with a numeric value in value1.
                StatusChangedEventArgs eventArgs = new StatusChangedEventArgs();
                eventArgs.hudStat = hudStatus;
                eventArgs.value1 = value;
                _hostConnectEventHandlers.OnStatusChangedHandler(eventArgs);
            }
        }

        public void SendPowerSourceInfo( PowerSource ps )
        {
            _hostConnectEventHandlers.OnPowerSourceInfo(ps);
        }

    }

    /// <summary>
    /// Modeling view that keeps a reference to the owning add-in, set by Connect, and names the
    /// model file for the arm.
    /// </summary>
    internal class FaroArmModeling : InstrumentModelingAddInViewWrapper
    {
        private FaroArmAddIn parent = null;

        public FaroArmModeling() : base() { }
        public void SetParent(FaroArmAddIn _parent)
        {
            parent = _parent;
        }

        public override string GetModelFileName()
        {
            // The same fixed file name is returned on every call, whatever arm model is connected.
            return "FaroArmAddIn.lst";
        }
    }
}
