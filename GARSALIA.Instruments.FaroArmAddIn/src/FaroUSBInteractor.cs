/*
 * Wraps the arm's COM driver objects to open one arm by serial number and turn its output into
 * calls on the static parent add-in. GetAvailableArms lists serial numbers, and Connect opens a
 * device handle, reads the joint count, checks the model and fills the per-joint offset and axis
 * lists that UpdateModel uses. Data then reaches the parent two ways: PositionUpdate2EventHandler
 * handles pushed position and scan events, and a 250 ms timer polls ReadDevice for end stops, the
 * back and both-button holds, joint angles, temperature and battery. faroDialogOpen is set while a
 * driver dialog is open and stops both paths from acting on buttons.
 */
#region


#region

using GARSALIA.Core;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

#endregion

#endregion

namespace GARSALIA.Instruments.FaroArmAddIn
{
    internal partial class FaroUSBInteractor
    {
        /// <summary>
        /// Joint count of the open arm, shared by all instances; Connect overwrites it from the
        /// device before anything reads it, so the default 7 holds only until a connection opens.
        /// </summary>
        public static int DOF { get; private set; } = 7;
        /// <summary>
        /// These driver objects are created lazily by GetAvailableArms or Connect and then reused,
        /// so every other method assumes they are non-null after a successful Connect.
        /// </summary>
        private FAROATLSERVERAPP5Lib.FAROConnectPoint5 faroArm = null;
        private FAROATLSERVERAPP5Lib.FAROExtendedConnectPoint faroArmExt = null;
        private FAROATLSERVERAPP5Lib.FaroDeviceManagementConnectPoint faroArmManager = null;
        private FAROARMUSB5Lib.FaroArmUsbDialogs5 faroArmUsb = null;
        /// <summary>
        /// Handler references kept so the Disconnect* methods can unhook the same delegates; each
        /// one is nulled after removal so a second disconnect does nothing.
        /// </summary>
        private FAROATLSERVERAPP5Lib._IFAROConnectPointEvents5_ReadDeviceUpdateEventHandler oldReadDeviceUpdateEvent = null;
        private FAROATLSERVERAPP5Lib._IFaroDeviceManagementConnectPointEvents_OnDeviceConnectEventHandler armConnectEvent = null;
        private FAROATLSERVERAPP5Lib._IFaroDeviceManagementConnectPointEvents_OnDeviceDisconnectEventHandler armDisconnectEvent = null;
        private FAROATLSERVERAPP5Lib._IFaroDeviceManagementConnectPointEvents_OnPropertiesChangedEventHandler propertiesChangeEvent = null;
        private FAROATLSERVERAPP5Lib._IFAROExtendedConnectPointEvents_OnUnitScaleChangedEventHandler unitScaleChangeEvent = null;
        private FAROATLSERVERAPP5Lib._IFAROExtendedConnectPointEvents_OnPositionUpdate2EventHandler positionUpdateEvent = null;
        private FAROATLSERVERAPP5Lib._IFAROExtendedConnectPointEvents_OnProbeChangedEventHandler probeChangeEvent = null;

        /// <summary>
        /// Serial numbers from the last successful GetListOfIntializedDevices call; Connect takes
        /// one of these as its sn argument.
        /// </summary>
        private string[] connectedFaroArms;
        /// <summary>
        /// Handle returned by Open; 0 means no arm is open, and Disconnect uses that test to skip
        /// teardown.
        /// </summary>
        private int deviceHandle = 0;

        /// <summary>
        /// Static model string given to Connect; the timer and ReceiveProbeData test it for "Edge"
        /// to mirror joint 6, so Connect must run before either.
        /// </summary>
        private static string modelID;

        /// <summary>
        /// Per-joint angle offsets added in UpdateModel; Connect appends one entry per joint, 6 or
        /// 7 depending on DOF, chosen by model.
        /// </summary>
        private List<double> JShift = new List<double>();
        /// <summary>
        /// Rotation axis for each joint, read in step with the joint index in UpdateModel; Connect
        /// appends 6 entries plus a seventh when DOF is at least 7.
        /// </summary>
        private List<NAngleVector.Component> rotComp = new List<NAngleVector.Component>();
        private int nFirmwareVersion = 0;
        /// <summary>
        /// Static, so the last SetParent call wins for every instance and for the static
        /// ReceiveScannerData; all paths assume it is set before events arrive.
        /// </summary>
        private static FaroArmAddIn parent;

        /// <summary>
        /// Hold thresholds in milliseconds: measure held 250 ms starts point scanning, and both
        /// buttons or the back button held 750 ms counts as a long press.
        /// </summary>
        private static int pointScanBeginButtonHoldTime = 250;
        private static int bothButtonsLongHoldTime = 750;
        private static int backButtonLongHoldTime = 750;
        /// <summary>
        /// Polling timer; its Elapsed runs on a thread-pool thread, so OnArmDataTimedEvent runs
        /// apart from the driver's event callbacks.
        /// </summary>
        private Timer armDataTimer = new Timer();
        private Stopwatch measButtonDownSW = new Stopwatch();
        /// <summary>
        /// Masked button bits seen by the previous PositionUpdate2EventHandler call; the timer
        /// keeps its own copy in timersLastButtonState so the two paths detect edges independently.
        /// </summary>
        private int lastButtonState = 0;
        private bool hasSent1ModelUpdate = false;
        /// <summary>
        /// Starting value is a sentinel far from normal readings, so the first real temperature
        /// differs by more than 0.1 and gets reported.
        /// </summary>
        private double lastTemperature = -42.0;
        private double curDiam = 6.0;
        /// <summary>
        /// Degrees a joint must move before UpdateModel pushes a new model pose.
        /// </summary>
        private static double jointAngleUpdateTolerance = 0.1;
        private string curName = "";
        private bool curValidCal = true;
        private bool scanStarted = false;
        private int curType = 0;
        /// <summary>
        /// Static so the scanner path and the probe path share the measure-button state from the
        /// latest position event.
        /// </summary>
        private static bool measButtonDown = false;
        /// <summary>
        /// Starts at 999 so the first timer tick raises it to 1000 and reads the battery at once;
        /// after that the read happens every 1000 ticks, which is 250 s at the 250 ms interval.
        /// </summary>
        private static int ctr = 999; //only read the battery once every 1000 timer ticks
        private Stopwatch backButtonDownSW = new Stopwatch();
        private Stopwatch bothButtonsDownSW = new Stopwatch();
        /// <summary>
        /// Button bits from the previous timer tick; used to find press and release edges for the
        /// back button (0x1) and both buttons (0x3).
        /// </summary>
        private int timersLastButtonState = 0;
        /// <summary>
        /// Set when a long back press has fired, so the release that follows is not also sent as a
        /// short press.
        /// </summary>
        private bool justPerformedLongBackButtonPress = false;
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("FaroUSBInteractor");

        /// <summary>
        /// Time of the last live probe query; GetCurrentProbeDiameterAndType answers from the cur*
        /// fields for 750 ms after it.
        /// </summary>
        private DateTime lastSetTargTime;
        /// <summary>
        /// True while a modal driver dialog runs; both button paths return early, and DoArmSettings
        /// and DoScannerSettings refuse to open a second dialog.
        /// </summary>
        private bool faroDialogOpen = false;
        /// <summary>
        /// Static; cleared the first time GetBatteryVoltage fails, after which no instance polls
        /// the battery again.
        /// </summary>
        private static bool hasBattery = true;
        /// <summary>
        /// Last battery percentage sent to the parent; -1 makes the first successful read differ by
        /// more than 0.5 and get sent.
        /// </summary>
        private double batteryPctRemaining = -1;
        /// <summary>
        /// Starts true so the first timer tick with no end stop set reports "ready" once; after
        /// that a HUD message is sent only when the state flips.
        /// </summary>
        public bool endStopHit = true;

        public FaroUSBInteractor(){}

        /// <summary>
        /// Stops all three hold stopwatches before any use and stores the add-in in the static
        /// parent that every handler reports to.
        /// </summary>
        public void SetParent(FaroArmAddIn _parent)
        {
            measButtonDownSW.Stop();
            backButtonDownSW.Stop();
            bothButtonsDownSW.Stop();
            parent = _parent;
        }

        /// <summary>
        /// Creates each missing driver object in turn and stops at the first that fails, sending a
        /// HUD error that points at a missing driver. Returns true with the serial list only when
        /// the manager reports devices and the list has at least one entry; an empty list and a
        /// failed query give the same "no arms" message.
        /// </summary>
        public bool GetAvailableArms(out string[] availableArms)
        {
            availableArms = null;

            if (faroArm == null)
            {
                try
                {
                    faroArm = new FAROATLSERVERAPP5Lib.FAROConnectPoint5Class();
                }
                catch (Exception e)
                {
                    logger.Debug("ERROR in FaroArm Connect: " + e.Message);
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "ERROR in FaroArm Connect: " + Environment.NewLine +
                        "Is the FaroArm Driver Installed?");
                    return false;
                }
            }
            if (faroArmExt == null)
            {
                try
                {
                    faroArmExt = new FAROATLSERVERAPP5Lib.FAROExtendedConnectPointClass();
                }
                catch (Exception e)
                {
                    logger.Debug("ERROR in FaroArm Connect: " + e.Message);
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "ERROR in FaroArm Connect: " + Environment.NewLine +
                        "Is the FaroArm Driver Installed?");
                    return false;
                }
            }
            if (faroArmManager == null)
            {
                try
                {
                    faroArmManager = new FAROATLSERVERAPP5Lib.FaroDeviceManagementConnectPointClass();
                }
                catch (Exception e)
                {
                    logger.Debug("ERROR in FaroArm Connect: " + e.Message);
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "ERROR in FaroArm Connect: " + Environment.NewLine +
                        "Is the FaroArm Driver Installed?");
                    return false;
                }
            }

            // The manager fills a COM VARIANT; it is cast to string[] here, so a non-array result
            // would throw instead of returning false.
            object serialNums = null;
            if (faroArmManager.GetListOfIntializedDevices(ref serialNums))
            {
                connectedFaroArms = (string[])serialNums;
            }
            else
            {
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Connection Failed. No arms were detected. " +
                    "Is an arm connected and on?", false);
                return false;
            }

            // A query can succeed and still return null or an empty array, so both are checked
            // before the list is handed back.
            if (connectedFaroArms != null && connectedFaroArms.Length > 0)
            {
                availableArms = connectedFaroArms;
                return true;
            }
            
            parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Connection Failed. No arms were detected. " +
                "Is an arm connected and on?", false);
            return false;
        }

        /// <summary>
        /// Opens the arm and fills JShift and rotComp for the model. Any exception from the driver
        /// calls is caught, logged and reported as a driver problem, and the method returns false.
        /// It returns true early, without filling the joint lists, when the serial-derived model is
        /// not part of _modelID; the caller then reads the detected model from
        /// connectedConnectionAttributes.modelID.
        /// </summary>
        public bool Connect(string sn, string _modelID, out ConnectionAttributes connectedConnectionAttributes)
        {
            connectedConnectionAttributes = new ConnectionAttributes();
            try
            {
                connectedConnectionAttributes.modelID = _modelID;
                modelID = _modelID;
                if (faroArm == null)
                {
                    faroArm = new FAROATLSERVERAPP5Lib.FAROConnectPoint5Class();
                }
                if (faroArmExt == null)
                {
                    faroArmExt = new FAROATLSERVERAPP5Lib.FAROExtendedConnectPointClass();
                }
                if (faroArmManager == null)
                {
                    faroArmManager = new FAROATLSERVERAPP5Lib.FaroDeviceManagementConnectPointClass();
                }

                // Open returns 0 on failure; that case returns false without hooking events or
                // setting any joint data.
                deviceHandle = faroArm.Open(sn);

                var modelStr = "not found";

                if (deviceHandle != 0)
                {
                    var tempPar = new IDStringConnectionParameter("Serial #", sn);
                    connectedConnectionAttributes.parameters.Add(tempPar);
                    faroArm.SetUnitScale(deviceHandle, 25.4);
                    // DOF is read from the arm before the model lookup below uses it.
                    DOF = faroArm.GetNumberOfJoints(deviceHandle);
                    // Example: serial "W..." with 7 joints gives "Faro_QuantumSM_7dof"; with 6
                    // joints, "Faro_QuantumSM_6dof".
                    modelStr = GetArmModelFromSerial(sn);
                    faroArm.EnableReferenceDlg(deviceHandle, 2);

                    int nBuild = 0;
                    faroArm.GetFirmwareVersion(deviceHandle, ref nBuild, ref nFirmwareVersion);
                    ConnectToFaroArmEvents();
                    ConnectToManagerEvents();
                } 
                else
                {
                    return false;
                }

                // An unknown first letter gives an empty modelStr, and string.Contains("") is
                // always true, so such arms go on to the generic zero-offset branch.
                if (!modelID.Contains(modelStr))
                {
                    connectedConnectionAttributes.modelID = modelStr;
                    return true;
                }

                // Order matters: a model string holding both "QuantumSM" and another key takes the
                // first branch matched. Each branch adds six offsets and a seventh only when DOF
                // is above 6, keeping JShift.Count equal to DOF for 6- and 7-joint arms.
                if (modelID.Contains("QuantumSM"))
                {
                    #region QuantumSM
                    JShift.Add(90.0);
                    JShift.Add(45.0);
                    JShift.Add(0.0);
                    JShift.Add(65.0);
                    JShift.Add(0.0);
                    JShift.Add(70.0);
                    if (DOF > 6)
                    {
                        JShift.Add(0.0);
                    }
                    #endregion
                }
                else if (modelID.Contains("Edge"))
                {
                    #region Edge
                    JShift.Add(0.0);
                    JShift.Add(18.0);
                    JShift.Add(0.0);
                    JShift.Add(160.0);
                    JShift.Add(-10.0);
                    JShift.Add(-150.0);
                    if (DOF > 6)
                    {
                        JShift.Add(0.0);
                    }
                    #endregion
                }
                else if (modelID.Contains("Platinum_8")) // 8ft Platinum
                {
                    #region Platinum 8
                    JShift.Add(90.0);
                    JShift.Add(45.0);
                    JShift.Add(0.0);
                    JShift.Add(65.0);
                    JShift.Add(0.0);
                    JShift.Add(54.0);
                    if (DOF > 6)
                    {
                        JShift.Add(0.0);
                    }
                    #endregion
                }
                else if (modelID.Contains("Platinum_6")) // 6 ft Platinum
                {
                    #region Platinum 6
                    JShift.Add(90.0);
                    JShift.Add(45.0);
                    JShift.Add(0.0);
                    JShift.Add(61.0);
                    JShift.Add(-10.0);
                    JShift.Add(54.0);
                    if (DOF > 6)
                    {
                        JShift.Add(0.0);
                    }
                    #endregion
                }
                else
                {
                    // Models without their own table get DOF zero offsets, so UpdateModel uses the
                    // raw (sign-flipped) angles.
                    for (int i = 0; i < DOF; i++)
                        JShift.Add(0.0);
                }

                logger.Info("JShift size = " + JShift.Count.ToString());

                // Only QuantumSM uses X for the fifth joint axis; every other model rotates about
                // Z there.
                if (modelID.Contains("QuantumSM"))
                {
                    #region QuantumSM
                    rotComp.Add(NAngleVector.Component.Z);
                    rotComp.Add(NAngleVector.Component.Y);
                    rotComp.Add(NAngleVector.Component.Z);
                    rotComp.Add(NAngleVector.Component.Y);
                    rotComp.Add(NAngleVector.Component.X);
                    rotComp.Add(NAngleVector.Component.Y);
                    if (DOF >= 7)
                    {
                        rotComp.Add(NAngleVector.Component.Z);
                    }
                    #endregion
                }
                else
                {
                    rotComp.Add(NAngleVector.Component.Z);
                    rotComp.Add(NAngleVector.Component.Y);
                    rotComp.Add(NAngleVector.Component.Z);
                    rotComp.Add(NAngleVector.Component.Y);
                    rotComp.Add(NAngleVector.Component.Z);
                    rotComp.Add(NAngleVector.Component.Y);
                    if (DOF >= 7)
                    {
                        rotComp.Add(NAngleVector.Component.Z);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in FaroArm Connect: " + e.Message);
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "ERROR in FaroArm Connect: " + Environment.NewLine +
                    "Is the FaroArm Driver Installed?");
                return false;
            }
        }

        //Translates the first letter of the serial number to the arm type.
        public string GetArmModelFromSerial(string sn)
        {
            // Throws IndexOutOfRangeException on an empty serial. An unknown letter returns an
            // empty string. Several letters map to the same Platinum_8 name.
            var firstLetter = sn[0];
            string name = "";
            if (firstLetter == 'F')
            {
                name = "Faro_Gage";
            }
            else if (firstLetter == 'Q')
            {
                name = "Faro_Quantum";
            }
            else if (firstLetter == 'E')
            {
                name = "Faro_Edge";
            }
            else if (firstLetter == 'P')
            {
                name = "Faro_Platinum_6";
            }
            else if (firstLetter == 'U')
            {
                name = "Faro_Fusion";
            }
            else if (firstLetter == 'R')
            {
                name = "Faro_Platinum_8";
            }
            else if (firstLetter == 'N')
            {
                name = "Faro_Platinum_8";
            }
            else if (firstLetter == 'C')
            {
                name = "Faro_Platinum_8";
            }
            else if (firstLetter == 'W')
            {
                // Depends on DOF, so it gives the right QuantumSM variant only after Connect has
                // read the joint count.
                if (DOF == 7)
                {
                    name = "Faro_QuantumSM_7dof";
                }
                else
                {
                    name = "Faro_QuantumSM_6dof";
                }
            }
           
            return name;
        }

        /// <summary>
        /// Safe to call more than once: the handle test skips teardown once deviceHandle is 0, and
        /// it always returns true.
        /// </summary>
        public bool Disconnect()
        {
            if (deviceHandle != 0)
            {
                DisconnectFromManagerEvents();
                DisconnectFromFaroArmEvents();

                if (faroArm != null)
                {
                    faroArm.Close(deviceHandle);
                }
                deviceHandle = 0;
            }
            return true;
        }

        #region Connect and Disconnect from Events

        /// <summary>
        /// Disconnect from the events exposed in faroArmManager
        /// </summary>
        private void DisconnectFromManagerEvents()
        {
            // Each handler is removed only if it was stored, so calling this before the events
            // were hooked does nothing.
            if (armConnectEvent != null)
            {
                faroArmManager.OnDeviceConnect -= armConnectEvent;
                armConnectEvent = null;
            }
            if (armDisconnectEvent != null)
            {
                faroArmManager.OnDeviceDisconnect -= armDisconnectEvent;
                armDisconnectEvent = null;
            }
            if (propertiesChangeEvent != null)
            {
                faroArmManager.OnPropertiesChanged -= propertiesChangeEvent;
                propertiesChangeEvent = null;
            }
        }

        /// <summary>
        /// Disconnect from the events exposed in faroArmExt
        /// </summary>
        private void DisconnectFromFaroArmEvents()
        {
            // Removes the extended-interface handlers and the older ReadDeviceUpdate handler from
            // faroArm, nulling each so a repeat call is a no-op.
            if (positionUpdateEvent != null)
            {
                faroArmExt.OnPositionUpdate2 -= positionUpdateEvent;
                positionUpdateEvent = null;
            }
            if (unitScaleChangeEvent != null)
            {
                faroArmExt.OnUnitScaleChanged -= unitScaleChangeEvent;
                unitScaleChangeEvent = null;
            }
            if (probeChangeEvent != null)
            {
                faroArmExt.OnProbeChanged -= probeChangeEvent;
                probeChangeEvent = null;
            }
            if (oldReadDeviceUpdateEvent != null)
            {
                faroArm.ReadDeviceUpdate -= oldReadDeviceUpdateEvent;
                oldReadDeviceUpdateEvent = null;
            }
        }
        #endregion


        #region Events interface connection functions
        public void OnDeviceConnectEventHandler(ref string serialNumber, int handle, int connectType)
        {
        }

        /// <summary>
        /// A disconnect from the device manager closes the handle and unhooks events at once, then
        /// sends an information HUD status.
        /// </summary>
        public void OnDeviceDisconnectEventHandler(ref string serialNumber, int handle, int connectType)
        {
            Disconnect();
            parent.SendHUDStatusMsg(hudStatusType.information);
        }

        /// <summary>
        /// Event handler for properties changed
        /// </summary>
        public void OnPropertiesChangedEventHandler(Boolean showErrorDialogs, Boolean showInfoDialogs,
            Boolean showArmStatusDialogs, Boolean showTrayIcon)
        {
        }

        public void OnUnitScaleChangedEventHandler(ref double unitScale)
        {
        }

        public double GetLastTemperature()
        {
            return lastTemperature;
        }

        /// <summary>
        /// Driver callback for each position sample. It turns the measure (0x2) and third (0x4)
        /// button bits into probe, point-scan, datum and scan start/stop calls on the parent. In
        /// scanner mode it also forwards the sampled line. Points go to OnProbeData with axes
        /// reordered as (X, -Z, Y).
        /// </summary>
        public void PositionUpdate2EventHandler(object arrayX, object arrayY, object arrayZ, double lfX, double lfY, double lfZ,
            double lfA, double lfB, double lfC, int nButtons, double temperature, int timestamp)
        {
            if (faroDialogOpen)
                return;

            // Keeps only the low three button bits; for example 0x0A becomes 0x02, which counts as
            // measure down. Pressing two buttons together gives a value other than 0x02, so
            // measButtonDown stays false.
            nButtons = nButtons & 0x00000001 | nButtons & 0x00000002 | nButtons & 0x00000004;
            measButtonDown = nButtons == 0x00000002;

            // Runs on every sample while the scanner is on, before the button edge logic, so scan
            // data is sent whether or not measure is pressed.
            if (parent.scannerOn)
            {
                var track = new NScanLine();
                NPoint tempPt = new NPoint();

                NTransform T = new NTransform();
                NVector V = new NVector(lfX, lfY, lfZ);
                NAngleVector A = new NAngleVector(lfA, lfB, lfC);
                T.SetZXZEulerRotation(A);

                NTransform WTi = new NTransform();
                WTi.MultiplyRot(parent.NativeArmToSA, T);
                WTi.SetTranslation(V);

                // The three COM arrays are assumed to be double[] of equal length; arrayX's length
                // drives the loop.
                double[] arrayXsamp = (double[])arrayX;
                double[] arrayYsamp = (double[])arrayY;
                double[] arrayZsamp = (double[])arrayZ;

                for (int i = 0; i < arrayXsamp.Length; i++)
                {
                    tempPt.x = arrayXsamp[i];
                    tempPt.y = arrayYsamp[i];
                    tempPt.z = arrayZsamp[i];

                    track.points.Add(parent.NativeArmToSA.MultiplyRot(tempPt));
                }

                parent.OnScanData(track, WTi, measButtonDown);
            }

            // The branches are exclusive and checked in order: measure press edge, measure release
            // to no buttons, point-scan hold, 0x4 press edge, then a plain streaming update when
            // no probe command is pending.
            if (lastButtonState != 0x00000002 && measButtonDown)
            {
                //Measurement begin
                if (parent.scannerOn)
                {
                    if (!scanStarted)
                    {
                        scanStarted = true;
                        parent.ScanStarted();
                    }
                }
                else
                {
                    parent.SendProbingStarted();
                    parent.OnProbeData(lfX, -lfZ, lfY, lfA, lfB, lfC, false, false);
                    measButtonDownSW.Restart();  //This is for point scanning hold
                }
            }
            else if (lastButtonState == 0x00000002 && nButtons == 0x00000000)
            { //Measure release 
                if (!parent.scannerOn)
                {
                    parent.SendProbingStopped();
                    parent.SendOnPointScanStopped();
                }
                else
                {
                    parent.ScanStopped();
                    scanStarted = false;
                }
            }
            else if (measButtonDown && (measButtonDownSW.ElapsedMilliseconds >= pointScanBeginButtonHoldTime) && !parent.scannerOn) //Point Scanning  
            {
                // Fires on every sample while measure stays held past 250 ms. Stop keeps the
                // elapsed time, so later samples still match this branch until the next press
                // restarts the stopwatch.
                parent.OnProbeData(lfX, -lfZ, lfY, lfA, lfB, lfC, true, false);
                measButtonDownSW.Stop();
            }
            else if (lastButtonState != 0x00000004 && nButtons == 0x00000004)
            { //Take Datum reading
                // The 0x4 press edge takes one ordinary probe point, and only in probe mode.
                if (!parent.scannerOn)
                {
                    parent.OnProbeData(lfX, -lfZ, lfY, lfA, lfB, lfC, false, false);
                }
            }
            else if (!parent.probeMeasureCommandActive)
            {
                // The final flag marks this as a live tracking update, not a taken point; it is
                // skipped while a measure command is pending.
                parent.OnProbeData(lfX, -lfZ, lfY, lfA, lfB, lfC, false, true);
            }
            // A pending measure command takes exactly one point from the next sample in probe mode
            // and then clears itself. This runs after the branch chain, so the same sample may
            // also have sent a point above.
            if (parent.probeMeasureCommandActive && !parent.scannerOn)
            {
                parent.OnProbeData(lfX, -lfZ, lfY, lfA, lfB, lfC, false, false);
                parent.probeMeasureCommandActive = false;
            }
            // Saved after all edge checks so the next sample compares against this one.
            lastButtonState = nButtons;
        }

        /// <summary>
        /// Driver callback when the attached probe changes. Status 1 and 4 count as a valid change
        /// and pass the radius to the parent; for example, a boxed diameter of 6.0 gives 3.0. The
        /// other status values only raise HUD errors.
        /// </summary>
        public void OnProbeChangedEventHandler(bool iprobesEnabled, 
            object status, object statusFlags, object positionX, object positionY, object positionZ, object diameter, object error, 
            object maxError, object temperature, object temperatureCoefficient, object debounce, object calibrationTimeDate, 
            object newProbeType, object newProbeName, object eulerA, object eulerB, object eulerC, object minAuxPortAssertTimeFilter)
        {
            bool probeChanged = false;
            // Status arrives boxed; a non-int value gets the same "Unknown status" error as an
            // unknown code.
            if (status is int)
            {
                switch ((int)status)
                {
                    case 0:
                        break;
                    case 1:
                        probeChanged = true;
                        break;
                    case 2:
                        parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "iProbe Not Calibrated!");
                        break;
                    case 3:
                        parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "iProbe attached, but not valid.");
                        break;
                    case 4:
                        probeChanged = true;
                        break;
                    case 5:
                        parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "iProbe attached, Sensor with error.");
                        break;
                    default:
                        parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "iProbe with Unknown status.");
                        break;
                }
            }
            else
            {
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "iProbe with Unknown status.");
            }
            if (probeChanged)
            {
                // The unboxing cast needs diameter to be a boxed double; any other boxed type
                // throws here.
                parent.HandleIProbeChanged(probeChanged, (double)diameter / 2);
            }
        }
        #endregion

        #region API 5.4 FAROExtendedConnectPointA complement functions

        /// <summary>
        /// Maps the driver's connection code to a label: 0 is "USB", 1 is "Bluetooth", anything
        /// else "Unknown".
        /// </summary>
        private string GetConnectionType()
        {
            var type = 0;
            faroArmExt.GetConnectionType(deviceHandle, ref type);
            if (type == 0)
            {
                return "USB";
            }
            if (1 == type)
            {
                return "Bluetooth";
            }
            return "Unknown";
        }

        /// <summary>
        /// Returns only the run-time text; the cycle count from the same call is dropped.
        /// </summary>
        private string GetArmHours()
        {
            string strHours = "";
            int nCycles = 0;
            faroArmExt.GetDeviceRunTime(deviceHandle, out strHours, out nCycles);
            return strHours;
        }

        public bool IsIProbeCapable()
        {
            return faroArmExt.IsIProbeCapable(deviceHandle);
        }

        public bool GetUseIProbes()
        {
            try
            {
                return faroArmExt.GetUseIProbes(deviceHandle);
            }
            catch (Exception e)
            {
                logger.Debug("Exception in GetUseIProbes: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Success means the read-back state matches the request, not just that the set call
        /// returned; an exception in either step gives false.
        /// </summary>
        public bool SetUseIProbes(bool on)
        {
            try
            {
                faroArmExt.SetUseIProbes(deviceHandle, on);
                return this.GetUseIProbes() == on;
            }
            catch (Exception e)
            {
                logger.Debug("Exception in SetUseIProbes: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns false only when the driver query fails. Codes 1 and 4 pass silently and others
        /// post a warning or error, but any status that was read returns true.
        /// </summary>
        public bool GetIProbeStatus(out int nStatus)
        {
            nStatus = 0;
            var statusFlags = 0;
            if (!faroArmExt.GetIProbeStatus(deviceHandle, ref nStatus, ref statusFlags, true))
            {
                return false;
            }
            switch (nStatus)
            {
                case 0:
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "iProbe Not attached.");
                    break;

                case 2:
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "iProbe Not Calibrated!");
                    break;
                case 3:
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "iProbe attached, but not valid.");
                    break;

                case 5:
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "iProbe attached, Sensor with error.");
                    break;
                case 1:
                    break;
                case 4:
                    break;
                default:
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "iProbe with Unknown status.");
                    break;
            }
            return true;
        }

        public void UpdateProbeInformation()
        {
        }

        /// <summary>
        /// Fills type, name and validCal and returns the diameter. Calls made within 750 ms of the
        /// last live query reuse the cached cur* values; for example, two calls 500 ms apart hit
        /// the driver once. Scanner mode always reports type 2, name "Probe" and diameter 0.
        /// Otherwise the iProbe or the standard probe is queried, depending on whether iProbes are
        /// supported and enabled.
        /// </summary>
        public double GetCurrentProbeDiameterAndType(ref int type, ref string name, ref bool validCal)
        {
            // Uses local wall-clock time, so a clock change can shorten or lengthen the cache
            // window.
            TimeSpan ts = DateTime.Now - lastSetTargTime;
            if (ts.TotalMilliseconds < 750)
            {
                type = curType;
                name = curName;
                validCal = curValidCal;
                return curDiam;
            }

            // GetScannerEnabled is a driver round trip, so it runs only once the cache has missed.
            if (GetScannerEnabled())
            {
                type = 2;
                name = "Probe";
                var X = 0.0;
                var Y = 0.0;
                var Z = 0.0;
                double SA = 0.0, SB = 0.0, SC = 0.0, AA = 0.0, AB = 0.0, AC = 0.0, BA = 0.0;
                var validData = 0;
                if (faroArm.GetLineScannerTransformation(deviceHandle, ref X, ref Y, ref Z, ref SA, ref SB, ref SC, ref AA, ref AB, ref AC, ref BA, ref validData) > 0)
                {
                    if (validData <= 0)
                    {
                        validCal = false;
                    }
                    else
                    {
                        validCal = true;
                    }
                }
                validCal = true;
                curDiam = 0;
                curType = type;
                curName = name;
                curValidCal = validCal;
                lastSetTargTime = DateTime.Now;
                return 0;
            }
            double diameter = -1.0;
            string statusText;
            double positionX;
            double positionY;
            double positionZ;
            double error;
            double maxError;
            double temperature;
            double temperatureCoefficient;
            int debounce;
            FAROATLSERVERAPP5Lib.ProbeType newProbeType = default(FAROATLSERVERAPP5Lib.ProbeType);
            double eulerA;
            int minAuxPortAssertTimeFilter;

            // The two GetProbe calls use the same overload slots. In the iProbe branch the last
            // four refs are read as temperature values, filter and angle; in the standard branch
            // they are length, angle, travel position and another value. Calibration is judged
            // differently in each branch.
            if (faroArmExt.IsIProbeCapable(deviceHandle) && faroArmExt.GetUseIProbes(deviceHandle))
            {
                statusText = "unknown";
                positionX = 0.0;
                positionY = 0.0;
                positionZ = 0.0;
                error = 0.0;
                maxError = 0.0;
                temperature = 0.0;
                temperatureCoefficient = 0.0;
                debounce = 0;
                eulerA = 0.0;
                minAuxPortAssertTimeFilter = 0;
                if (faroArm.GetProbe(deviceHandle, ref statusText, ref positionX, ref positionY, ref positionZ,
                    ref diameter, ref error, ref maxError, ref debounce, ref newProbeType, ref temperature, ref temperatureCoefficient,
                    ref minAuxPortAssertTimeFilter, ref eulerA) > 0)
                {
                    type = (int)newProbeType;
                    name = "iProbe";
                    if (minAuxPortAssertTimeFilter <= 0)
                    {
                        validCal = false;
                    }
                    else
                    {
                        validCal = true;
                    }
                }
            }
            else
            {
                statusText = "unknown";
                positionX = 0.0;
                positionY = 0.0;
                positionZ = 0.0;
                error = 0.0;
                maxError = 0.0;
                debounce = 0;
                double len = 0.0;
                double ang = 0.0;
                int travelPos = 0;
                double eff = 0.0;
                if (faroArm.GetProbe(deviceHandle, ref statusText, ref positionX, ref positionY, ref positionZ,
                    ref diameter, ref error, ref maxError, ref debounce, ref newProbeType, ref len, ref ang, ref travelPos, ref eff) > 0)
                {
                    type = (int)newProbeType;
                    name = "Probe";
                    // && binds tighter than ||, so calibration is invalid when travelPos is not
                    // positive, or when both error values are exactly zero.
                    if (travelPos <= 0 || error == 0.0 && maxError == 0.0)
                    {
                        validCal = false;
                    }
                    else
                    {
                        validCal = true;
                    }
                }
            }
            // When GetProbe fails, diameter stays -1.0 and type, name and validCal keep the values
            // the caller passed in; that is still cached for 750 ms.
            curDiam = diameter;
            curType = type;
            curName = name;
            curValidCal = validCal;
            lastSetTargTime = DateTime.Now;
            return diameter;
        }

        /// <summary>
        /// Keeps reopening the probe-selection dialog until it returns 0 or 1. Codes 11, 12 and
        /// 1011 run the hole, sphere or plane calibration dialog first; any other code just reopens
        /// the selection. Afterwards the result is read back through
        /// GetCurrentProbeDiameterAndType, so a call inside the 750 ms window returns the cached
        /// probe.
        /// </summary>
        public double SelectProbeAndCal(ref int selectedType, ref bool validCal)
        {
            double newDiameter = 0.0;
            string newName = null;
            bool doneSelecting = false;
            if (faroArmUsb == null)
            {
                faroArmUsb = new FAROARMUSB5Lib.FaroArmUsbDialogs5Class();
            }
            // Set before the loop and cleared after, so both button paths ignore input for the
            // whole selection and calibration session.
            faroDialogOpen = true;
            do
            {
                //Where newDiameter is the IN where if it's already selected and diameter is 0.0 it will return radius and if diameter is not 0.0 it will return Diameter
                //newName is the name in the drop down list of selected probe
                switch (faroArmUsb.Probes(deviceHandle, 0, null, null, null, 1.0, ref newDiameter, ref newName))
                {
                    // 0 and 1 fall through to the same exit.
                    case 0://Do nothing This returns when they hit OK 
                    case 1: //Do Nothing This also returns when they hit OK
                        doneSelecting = true;
                        break;
                    case 11:
                        faroArmUsb.HoleCalibration(deviceHandle, 1, 0, null, null);
                        break;
                    case 12:
                        faroArmUsb.SphereCalibration(deviceHandle, 0, 0, null, null);
                        break;
                    case 1011:
                        faroArmUsb.PlaneCalibration(deviceHandle, 0, 0, null, null);
                        break;
                }
            } while (!doneSelecting);

            // Only the selected type and calibration flag go back to the caller; the name is read
            // into a local and dropped.
            faroDialogOpen = false;
            var dummyName = "";
            return GetCurrentProbeDiameterAndType(ref selectedType, ref dummyName, ref validCal);
        }

        /// <summary>
        /// The modal dialog call blocks this thread; faroDialogOpen stays true until it returns,
        /// and a second request while a dialog is open gets false.
        /// </summary>
        public bool DoArmSettings()
        {
            if (faroDialogOpen)
                return false;

            if (faroArmUsb == null)
            {
                faroArmUsb = new FAROARMUSB5Lib.FaroArmUsbDialogs5Class();
            }

            faroDialogOpen = true;
            faroArmUsb.HardwareConfig(deviceHandle, 0, 0);
            faroDialogOpen = false;
            return true;
        }

        public bool DoArmTemperatureStabilityPlot()
        {
            if (faroArmUsb == null)
            {
                faroArmUsb = new FAROARMUSB5Lib.FaroArmUsbDialogs5Class();
            }

            faroDialogOpen = true;
            faroArmUsb.Temperature(deviceHandle, 0);
            faroDialogOpen = false;
            return true;
        }

        public bool DoArmDiagnostics()
        {
            if (faroArmUsb == null)
            {
                faroArmUsb = new FAROARMUSB5Lib.FaroArmUsbDialogs5Class();
            }
            faroDialogOpen = true;
            faroArmUsb.Diagnostics(deviceHandle, 0, 0, 1.0);
            faroDialogOpen = false;
            return true;
        }
        #endregion

        #region Timer event
        /// <summary>
        /// Each call adds another Elapsed subscription. Stop only disables the timer, so Start
        /// after Stop would run OnArmDataTimedEvent once per subscription per tick.
        /// </summary>
        public void StartArmDataTimer()
        {
            armDataTimer.Elapsed += OnArmDataTimedEvent;
            armDataTimer.Interval = 250;
            armDataTimer.Enabled = true;
        }

        public void StopArmDataTimer()
        {
            armDataTimer.Enabled = false;
        }

        /// <summary>
        /// GetScannerEnabled...SetScannerEnabled
        /// </summary>
        public bool GetScannerEnabled()
        {
            var enabled = 0;
            var result = false;
            OnArmThread(() => result = faroArm.GetLineScannerEnabled(deviceHandle, ref enabled) > 0);
            return result && enabled >= 1;
        }

        /// <summary>
        /// Sends the setting, blocks for 1500 ms, then reads the state back; the return value
        /// reflects the read-back, not the set call.
        /// </summary>
        public bool SetScannerEnabled(bool enabled)
        {
            var setEnabled = (int)(enabled ? 1 : 0);
            var result = false;
            OnArmThread(() => result = faroArm.SetLineScannerEnabled(deviceHandle, setEnabled) > 0);
            InsertDelay(1500);
            return this.GetScannerEnabled() == enabled;
        }
        /// <summary>
        /// GetScannerMaxPtsPerLine...DoScannerSettings
        /// </summary>
        public bool GetScannerMaxPtsPerLine(out int ptsPerLine)
        {
            // Defaults to 480 before the query, so a failed query returns false with 480 still in
            // the out value.
            ptsPerLine = 480;
            FAROATLSERVERAPP5Lib.LaserLineScannerSystemInfo scannerSysInfo = new FAROATLSERVERAPP5Lib.LaserLineScannerSystemInfo();
            if (faroArm.GetCameraSystemInfo(deviceHandle, ref scannerSysInfo) <= 0)
            {
                return false;
            }
            // Only the low byte of the device revision is used; for example, revision 0x0103 gives
            // 3, which selects 640 points. Unlisted values return false.
            switch (scannerSysInfo.lDeviceRevision & 0xFF)
            {
                case -1:
                    return false;

                case 1:
                    ptsPerLine = 480;
                    break;

                case 2:
                case 3:
                case 4:
                case 5:
                    ptsPerLine = 640;
                    break;

                case 6:
                    ptsPerLine = 2048;
                    break;

                default:
                    return false;
            }
            return true;
        }

        public bool DoScannerSettings()
        {
            if (faroDialogOpen)
                return false;

            if (faroArmUsb == null)
            {
                faroArmUsb = new FAROARMUSB5Lib.FaroArmUsbDialogs5Class();
            }

            faroDialogOpen = true;
            faroArmUsb.ScannerControl(deviceHandle, 0, String.Empty);
            faroDialogOpen = false;
            endStopHit = !endStopHit;
            return true;
        }

        #region Scanner Event
        /// <summary>
        /// Static callback for scanner frames. It builds the scanner pose from a ZXZ Euler rotation
        /// rotated into the parent's frame plus the raw translation, rotates each point by
        /// NativeArmToSA, and passes the line to the parent.
        /// </summary>
        public static void ReceiveScannerData([MarshalAs(UnmanagedType.LPArray, SizeConst = 2000 * 3)] double[] pArray, int arraySize,
            double X, double Y, double Z, double A, double B, double C, bool isMeasurement)
        {
            var track = new NScanLine();
            NPoint tempPt = new NPoint();

            NTransform T = new NTransform();
            NVector V = new NVector(X, Y, Z);
            NAngleVector Angle = new NAngleVector(A, B, C);
            T.SetZXZEulerRotation(Angle);

            NTransform WTi = new NTransform();
            WTi.MultiplyRot(parent.NativeArmToSA, T);
            WTi.SetTranslation(V);

            // pArray is packed as x,y,z triplets: the two inner increments plus the loop's own
            // step move i by 3. For example, arraySize 2 reads indices 0-2 and then 3-5.
            for (int i = 0; i < arraySize * 3; i++)
            {
                tempPt.x = pArray[i++];
                tempPt.y = pArray[i++];
                tempPt.z = pArray[i];

                track.points.Add(parent.NativeArmToSA.MultiplyRot(tempPt));
            }
            parent.OnScanData(track, WTi, isMeasurement); //Send it with the probe point, and translation
        }

        public static void ReceiveScanStatus(int scanStatus)
        {
        }

        #endregion
        #endregion

        /// <summary>
        /// Poses the parent's arm model from raw joint angles, changing the caller's list in place.
        /// After the first push it skips updates unless the utilities report movement beyond
        /// jointAngleUpdateTolerance. The list needs at least DOF entries and JShift needs DOF
        /// offsets, or the indexing throws.
        /// </summary>
        public void UpdateModel(List<double> jointAngles)
        {
            var faroArmModeling = parent.GetModelingInterface() as FaroArmModeling;
            if (faroArmModeling == null)
                return;

            IList<NTransform> links = faroArmModeling.GetLinkTransforms();

            // hasSent1ModelUpdate forces the first call through, so the model is posed once even
            // if the arm never moves.
            if (!MeasurementUtilities.MovedJointsBeyondTolerance(jointAngles, jointAngleUpdateTolerance) && hasSent1ModelUpdate)
            {
                return;
            }

            // The second, fourth and sixth joints are sign-flipped before the per-model offsets
            // are added; for example, a raw 10.0 on the second joint of an Edge arm becomes -10.0
            // + 18.0 = 8.0.
            jointAngles[1] = -jointAngles[1];
            jointAngles[3] = -jointAngles[3];
            jointAngles[5] = -jointAngles[5];

            for (int i = 0; i < DOF; i++)
            {
                jointAngles[i] += JShift[i];
            }
            // Joint j drives links[j + 2] about rotComp[j]; links 0 and 1 are never changed here.
            // The seventh joint is applied only when seven angles were supplied.
            if (jointAngles.Count >= 6 && links.Count >= 8)
            {
                int i = 2;
                int j = 0;
                links[i++].SetRotationComponent(rotComp[j], jointAngles[j++]);

                links[i++].SetRotationComponent(rotComp[j], jointAngles[j++]);

                links[i++].SetRotationComponent(rotComp[j], jointAngles[j++]);

                links[i++].SetRotationComponent(rotComp[j], jointAngles[j++]);

                links[i++].SetRotationComponent(rotComp[j], jointAngles[j++]);

                links[i++].SetRotationComponent(rotComp[j], jointAngles[j++]);
                
                if (jointAngles.Count >= 7)
                {
                    links[i++].SetRotationComponent(rotComp[j], jointAngles[j++]);
                }
                faroArmModeling.UpdateAndPushModelTransforms();
                hasSent1ModelUpdate = true;
            }
        }


        /// <summary>
        /// Wraps the button number and hit type (1 is a long hold, 0 a short release, as the timer
        /// uses them) and forwards them to the probing interface. Nothing happens if that interface
        /// is not FaroArmProbing.
        /// </summary>
        public void OnButtonEvent(int buttonNum, int hitType)
        {
            var butEv = new ProgrammableButton(buttonNum, hitType);
            (parent.GetProbingInterface() as FaroArmProbing)?.OnButtonEvent(butEv);
        }

        /// <summary>
        /// Blocks the calling thread for ms milliseconds by waiting on an event that a one-shot
        /// timer sets; the timer runs on another thread, so the wait does not deadlock.
        /// </summary>
        private void InsertDelay(int ms)
        {
            var waiter = new AutoResetEvent(false);
            var scanDelay = new Timer(ms);
            scanDelay.Elapsed += (sender, args) => { waiter.Set(); };
            scanDelay.Start();
            waiter.WaitOne();
            scanDelay.Dispose();
        }

        /// <summary>
        /// Runs every 250 ms and does nothing unless ReadDevice returns exactly 1. Steps in order:
        /// end-stop ready state, then (unless a dialog is open) back and both-button holds, then
        /// the model pose, a temperature change, and a battery check every 1000 ticks. The early
        /// return for an open dialog skips the model, temperature and battery steps as well.
        /// </summary>
        private void OnArmDataTimedEvent(object sender, ElapsedEventArgs e)
        {
            var readJointsAsc = 0.0; //These are just all blank pointers we will throw away.
            var readLamda1 = 0.0;
            var readLamda2 = 0.0;
            double outX = 0.0, outY = 0.0, outZ = 0.0, temperature = 0.0;
            double joint1 = 0.0, joint2 = 0.0, joint3 = 0.0, joint4 = 0.0, joint5 = 0.0, joint6 = 0.0, joint7 = 0.0;
            var timestamp = 0;
            var endStops = 0;
            var buttons = 0;
            var errors = 0;
            var waiting = 0;

            // Only the joint, temperature, end-stop and button outputs are used; the other out
            // values are discarded.
            if (faroArm.ReadDevice(deviceHandle, ref readLamda1, ref readLamda2, ref readJointsAsc, ref outX, ref outY,
                    ref outZ, ref joint1, ref joint2, ref joint3, ref joint4, ref joint5,
                    ref joint6, ref joint7, ref temperature, ref timestamp, ref endStops, ref buttons,
                    ref errors, ref waiting) != 1)
            {
                return;
            }
            bool stopPressed = false;
            bool endStop1Pressed = (endStops & 0x00000002) != 0;
            bool endStop2Pressed = (endStops & 0x00000004) != 0;
            bool endStop3Pressed = (endStops & 0x00000008) != 0;
            bool endStop4Pressed = (endStops & 0x00000010) != 0;
            bool endStop5Pressed = (endStops & 0x00000020) != 0;
            bool endStop6Pressed = (endStops & 0x00000040) != 0;
            bool endStop7Pressed = (endStops & 0x00000080) != 0;

            if (endStop1Pressed)
            {
                stopPressed = true;
            }
            if (endStop2Pressed)
            {
                stopPressed = true;
            }
            if (endStop3Pressed)
            {
                stopPressed = true;
            }
            if (endStop4Pressed)
            {
                stopPressed = true;
            }
            if (endStop5Pressed)
            {
                stopPressed = true;
            }
            if (endStop6Pressed)
            {
                stopPressed = true;
            }
            if (endStop7Pressed)
            {
                stopPressed = true;
            }
            
            // Any end-stop bit from 0x02 to 0x80 marks the arm as not ready; bit 0x01 is not
            // checked. HUD messages go out only when the state changes.
            if (stopPressed)
            {
                if (!endStopHit)
                {
                    logger.Info("  NOT READY ");
                    endStopHit = true;
                    parent.SendHUDStatusMsg(hudStatusType.notReady);
                }
            }
            else
            {
                if (endStopHit)
                {
                    logger.Info("  READY ");
                    endStopHit = false;
                    parent.SendHUDStatusMsg(hudStatusType.ready);
                }
            }

            //Get the buttons
            if (faroDialogOpen)
                return;

            // Masks to the low three button bits, as the position event does; the back button is
            // 0x1 and both buttons together are 0x3.
            buttons = buttons & 0x00000001 | buttons & 0x00000002 | buttons & 0x00000004;
            // Only one branch runs per tick. A press edge restarts the matching stopwatch, a hold
            // of at least 750 ms fires once and resets it, and a release either resets it or, for
            // the back button, sends a short press.
            if (timersLastButtonState != 0x00000001 && buttons == 0x00000001)
            {
                backButtonDownSW.Restart();
            }
            else if (timersLastButtonState != 0x00000003 && buttons == 0x00000003)
            {
                bothButtonsDownSW.Restart();
            }
            else if (timersLastButtonState == 0x00000003 && buttons == 0x00000003 && bothButtonsDownSW.ElapsedMilliseconds >= bothButtonsLongHoldTime)
            {
                // Reset sets the elapsed time to zero and stops the stopwatch, so holding longer
                // will not toggle the scanner again until a new press edge restarts it.
                bothButtonsDownSW.Reset();
                //SWITCH SCANNER ON/OFF
                if (parent.scannerOn)
                {
                    parent.SwitchScannerOff();
                }
                else
                {
                    parent.SwitchScannerOn();
                }
            }
            else if (timersLastButtonState == 0x00000001 && buttons == 0x00000001 && backButtonDownSW.ElapsedMilliseconds >= backButtonLongHoldTime)
            {
                backButtonDownSW.Reset();
                //Long press for back button
                OnButtonEvent(1, 1);
                // Makes the coming release skip the short-press event.
                justPerformedLongBackButtonPress = true;
            }
            else if (timersLastButtonState == 0x00000003 && buttons != 0x00000003)
            {
                bothButtonsDownSW.Reset();
            }
            else if (timersLastButtonState == 0x00000001 && buttons != 0x00000001)
            {
                if (!justPerformedLongBackButtonPress)
                {
                    //It was a short press release
                    OnButtonEvent(1, 0);
                }
                else
                {
                    justPerformedLongBackButtonPress = false;//Do nothing because we already performed it
                }
                backButtonDownSW.Reset();
            }

            // Updated on every tick that reaches this point, including when no branch matched.
            timersLastButtonState = buttons;

            //Update the models too
            var jointAngles = new List<double>();
            jointAngles.Add(joint1);
            jointAngles.Add(joint2);
            jointAngles.Add(joint3);
            jointAngles.Add(joint4);
            jointAngles.Add(joint5);

            // Edge arms report joint 6 with the opposite sign from the model, so it is negated
            // here before UpdateModel adds its own flips and offsets.
            if (modelID.Contains("Edge"))
            {
                jointAngles.Add(-joint6);
            }
            else
            {
                jointAngles.Add(joint6);
            }
            if (DOF >= 7)
            {
                jointAngles.Add(joint7);
            }
            UpdateModel(jointAngles);

            // Reports only changes above 0.1, so slow drift produces no event until the change
            // builds past that.
            if (Math.Abs(temperature - lastTemperature) > 0.1)
            {
                lastTemperature = temperature;
                parent.OnWeatherConditionsUpdate(temperature);
            }

            //Check battery every few minutes 
            double batteryVoltage = 0.0;
            double batteryCurrent = 0.0;
            double batteryPct = 0.0;
            if (hasBattery)
            {
                // ctr and hasBattery are static, so all instances share one battery schedule.
                ctr++;
                if (ctr >= 1000)
                {
                    if (faroArm.GetBatteryVoltage(deviceHandle, ref batteryVoltage, ref batteryCurrent, ref batteryPct) >= 1)
                    {
                        var battery = new PowerObject("Power", PowerType.Battery, batteryPct);
                        // Firmware 700 and later: voltage of at least 17.0 reports no battery
                        // (null), otherwise current above 0.1 marks charging. Older firmware:
                        // voltage of at least 10.5 means charging when current is below -0.1 and
                        // no battery otherwise. Below 10.5 the battery is reported as discharging.
                        if (nFirmwareVersion >= 700)
                        {
                            if (batteryVoltage >= 17.0)
                            {
                                battery = null;
                            }
                            else if (batteryCurrent > 0.1)
                            {
                                battery.SetChargingStateOn();
                            }
                        }
                        else
                        {
                            if (batteryVoltage >= 10.5)
                            {
                                if (batteryCurrent < -0.1)
                                {
                                    battery.SetChargingStateOn();
                                }
                                else
                                {
                                    battery = null;
                                }
                            }
                        }
                        
                        // Sent only when the percentage moves more than 0.5 from the last value
                        // sent; when battery was set to null, the PowerSource wraps null.
                        if (Math.Abs(batteryPctRemaining - batteryPct) > 0.5)
                        {
                            batteryPctRemaining = batteryPct;
                            var onBatt = new PowerSource(battery);
                            parent.SendPowerSourceInfo(onBatt);
                        }
                    }
                    else //We cannot read battery return values
                    {
                        // One failed read stops battery polling for the rest of the process, since
                        // hasBattery is never set back to true.
                        hasBattery = false;
                    }
                    ctr = 0;//Reset it after battery check
                }
            }
        }
        
        /// <summary>
        /// Pushed probe sample that repeats the timer's model and temperature steps: the same Edge
        /// joint 6 flip, the seventh joint only when DOF is at least 7, and the same 0.1
        /// temperature threshold. The position, end-stop, button and error arguments are not used.
        /// </summary>
        public void ReceiveProbeData(double lfX, double lfY, double lfZ, double lfA, double lfB, double lfC, double lfE1, double lfE2, double lfE3, double lfE4, double lfE5, double lfE6, double lfE7, double lfTemperature, long lTimeStamp, int nEndStops, int nButtons, int nErrors, int nWaiting)
        {
            var jointAngles = new List<double>();
            jointAngles.Add(lfE1);
            jointAngles.Add(lfE2);
            jointAngles.Add(lfE3);
            jointAngles.Add(lfE4);
            jointAngles.Add(lfE5);
            if (modelID.Contains("Edge"))
            {
                jointAngles.Add(-lfE6);
                //The Edge arm joint 6 angles is mirrored from models
            }
            else
            {
                jointAngles.Add(lfE6);
            }
            if (DOF >= 7)
            {
                jointAngles.Add(lfE7);
            }
            UpdateModel(jointAngles);

            if (Math.Abs(lfTemperature - lastTemperature) > 0.1)
            {
                lastTemperature = lfTemperature;
                parent.OnWeatherConditionsUpdate(lfTemperature);
            }
        }
    }
}
