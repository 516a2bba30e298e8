/*
 * Connects a host measuring application to a measuring arm through the RDS API and turns the arm's
 * callbacks into the host's measurement, scan-line and status types. Connect starts rds and blocks
 * for up to 10 seconds until the arm reports a connection. It then sets canSendData, which lets
 * the position and scanner callbacks pass data to the probing, scanning, modeling and weather
 * views or straight to the host handlers. OnProbeUpdate stores each pose in scanTransform, which
 * later line and area scanner packets copy as their frame, and it writes joint angles into the
 * kinematic model's link transforms. Measured scan lines collect in the shared scannerMeas under
 * scanLock and are sent and cleared per packet or by a flush. OnProbeTipChanged uses the probe
 * type to decide whether presses are point measurements or scanner data, and it switches the model
 * ID between its RSS and plain 7-axis variants.
 */
using System.Collections.Generic;
using System.Windows;
using System.AddIn;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using Romer.RDS_API;
using System;
using GARSALIA.Logging;
using GARSALIA.Instruments.HexagonRomerAbsoluteAddIn.Properties;
using System.Linq;
using GARSALIA.Instruments.AddInFramework;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace GARSALIA.Instruments.HexagonRomerAbsoluteAddIn
{
    /// <summary>
    /// Registers the class for System.AddIn discovery, with the display name, version, publisher
    /// and description that the host lists for this instrument.
    /// </summary>
    [AddInAttribute("Hexagon Arm",
    Version = "1.0.0.0",
    Publisher = "Sample Metrology Co",
    Description = "Hexagon Arm Instrument Interface ")]

    public class HexagonRomerAbsoluteAddIn : InstrumentConnectAddInView
    {
        //*****************************************************************************
        // PRIVATE MEMBER CLASSES
        //*****************************************************************************
        private readonly ProbeAddInView _probing = new HexagonRDSProbing();
        /// <summary>
        /// Together with _probing above, these four views are created with the add-in and returned
        /// by the Get...Interface methods. Connect gives each one a back-reference through
        /// SetParent. The casts to their concrete types elsewhere succeed as long as these
        /// initializers keep those types.
        /// </summary>
        private readonly ScannerAddInView _scanning = new HexagonRDSScanning();
        private readonly ModelAddInView _modeling = new HexagonRDSModeling();
        private readonly WeatherStationAddInView _weather = new HexagonRDSWeather();
        /// <summary>
        /// The three tolerances are static, so every instance shares them. OnProbeUpdate and
        /// OnScannerData pass them to MeasurementUtilities to decide whether a change in pose or
        /// joints is large enough to forward.
        /// </summary>
        static double jointAngleUpdateTolerance = 0.1; // 0.0 for all model updates.
        static double pos3dUpdateTolerance = 0.01; // 0 forces updates on each movement.
        static double rotationUpdateTolerance = 0.1; // 0 for all rotations. units: system (degrees)
        private int dof = 6;
        /// <summary>
        /// playArmSounds starts off and the "Toggle Arm Sounds" setting flips it. Every
        /// RDS_PlaySound call in this class is skipped while it is false.
        /// </summary>
        private bool playArmSounds = false;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HexagonRomerAbsoluteAddIn");
        
        //********************************
        // RDS members
        public static CancellationTokenSource connectionReceivedTokenSource = new CancellationTokenSource();
        public static CancellationTokenSource connectionWaitTokenSource = new CancellationTokenSource();
        /// <summary>
        /// rds stays null until Connect creates it. RequestModelUpdate, ShowSettings, GetProbeName,
        /// UpdateWeather and others call it without a null check, so they expect Connect to have
        /// run first.
        /// </summary>
        rdsAPI rds;
        /// <summary>
        /// Holds the model ID the host was last given. It starts as the ID passed to Connect, and
        /// RequestModelUpdate and OnProbeTipChanged may later swap it between the RSS and plain
        /// 7-axis IDs.
        /// </summary>
        private string armModel;
        /// <summary>
        /// Becomes true only after Connect sees a connected arm. Until then OnProbeUpdate,
        /// OnScannerData and OnAreaScannerData drop everything, and OnProbeTipChanged pauses 750
        /// ms.
        /// </summary>
        bool canSendData = false;
        /// <summary>
        /// Guards scannerMeas, which the RDS scanner callbacks fill and SendScanData empties from a
        /// thread-pool task.
        /// </summary>
        private Object scanLock = new Object();
        /// <summary>
        /// A single accumulator reused for every scanner packet: lines are appended, the whole
        /// object goes to the scanning view, then its cloud is cleared. OnProbeTipChanged may set
        /// cloudData to null, and the packet handlers recreate it when needed.
        /// </summary>
        private Measurement scannerMeas = new Measurement();
        /// <summary>
        /// Static, and updated by both long and short presses in OnProbeMeas. The spacing check for
        /// a long-press scan therefore measures from the last accepted point of either kind.
        /// </summary>
        protected static NVector lastScannedPoint = new NVector();
        public bool probeMeasureCommandActive = false;
        /// <summary>
        /// Follows the probe type given to OnProbeTipChanged: true for the RS2, RS3, RS4 and RSS
        /// types, false for all others. While it is true, OnProbeMeas ignores button measurements.
        /// Pose updates then reach the host only when rds.forceProbeUpdateWhileScanning is set, and
        /// they go through the scanning view.
        /// </summary>
        public bool scannerOn = false;
        /// <summary>
        /// SendScanStarted sets this flag and SendScanStopped clears it. Measurement packets that
        /// arrive while it is false are logged and discarded rather than sent.
        /// </summary>
        bool scanning = false;
        
        /// <summary>
        /// While scanSendDelay is nonzero, the packet handlers keep appending lines to scannerMeas
        /// without sending or clearing them.
        /// </summary>
        int scanSendDelay = 0;
        
        /// <summary>
        /// The latest probe pose, rewritten on every OnProbeUpdate call. Each scan line copies it
        /// as its scanner frame, so the frame is only as fresh as the last position callback.
        /// </summary>
        NTransform scanTransform = new NTransform();

        /// <summary>
        /// Starts at the enum's default value. OnProbeTipChanged compares each new type against it
        /// to decide whether the scanning view must be told of a switch.
        /// </summary>
        public Romer.RDS_API.cRDS_API.eProbeType currentProbeType;

        /// <summary>
        /// Remembers the kind of the previous measure press. Because it starts true, a first short
        /// press announces SinglePt, while a first long press announces nothing and does not call
        /// OnPointScanStarted.
        /// </summary>
        private bool lastPressWasLong = true;
        /// <summary>
        /// Time of the last beep, as seconds within the current minute plus milliseconds, for
        /// example 42.375. Beeps must be more than 0.05 s apart from it, and resetting it to 0 lets
        /// the next beep through.
        /// </summary>
        private static double lastSentSec = 0;
        /// <summary>
        /// These two bound the coverage tone in OnScannerData: the tone scales with the number of
        /// points in a line measured against maxLineSize, and any result below minFreq is raised to
        /// minFreq.
        /// </summary>
        private double maxFreq = 3400.0;
        private double minFreq = 200.0;
        /// <summary>
        /// These start at 500 and 5000 and only ever grow, to the largest line or tile seen. The
        /// coverage percentage computed from maxLineSize therefore never exceeds 100.
        /// </summary>
        private int maxLineSize = 500;
        private int maxTileSize = 5000;

        /// <summary>
        /// Forces the first model push in OnProbeUpdate even when no joint has moved beyond
        /// tolerance. After that, the tolerance check can suppress pushes.
        /// </summary>
        private bool hasSent1ModelUpdate = false;

        /// <summary>
        /// Connect subscribes OnScannerData to this event. isMeasurement separates points taken
        /// while measuring from preview points that are only used for display.
        /// </summary>
        public delegate void OnScannerDataCallback(Romer.RDS_API.cRDS_API.sRDSScannerHeader scannerHeader, Romer.RDS_API.cRDS_API.sRDSScannerPoint[] scannerPoint, bool isMeasurement);
        public event OnScannerDataCallback ScanDataHandler;

        /// <summary>
        /// Connect subscribes OnProbeUpdate, so raising this event with an arm position feeds the
        /// pose and joint-angle update path.
        /// </summary>
        public delegate void OnProbeUpdateCallback(cRDS_API.sRDSPosition armPos);
        public event OnProbeUpdateCallback ProbeUpdateHandler;

        //*****************************************************************************
        // PUBLIC METHODS
        //*****************************************************************************

        public bool IsScanning()
        {
            return scanning;
        }

        public void SetDOF(int _dof)
        {
            dof = _dof;
        }

        /// <summary>
        /// Connect needs nothing beyond the model ID, so the host gets attributes that only echo
        /// that ID and flag nothing to enter or discover.
        /// </summary>
        public override ConnectionAttributes GetConnectionParameters(string forThisModelID)
        {
            return new ConnectionAttributes { modelID = forThisModelID, hasConnectionParameters = false, canDiscoverParameters = false };
        }

        public override List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID)
        {
            // Empty, to match canDiscoverParameters = false in GetConnectionParameters.
            return new List<ConnectionAttributes>();
        }

        public override UnitsProfile GetInstrumentUnitsProfile()
        {
            // Tells the host which units the values from this add-in use: degrees, millimetres,
            // Fahrenheit and pascals.
            return new UnitsProfile()
            {
                AngleUnits = UnitOfAngle.UnitType.Degree,
                LengthUnits = UnitOfLength.UnitType.Millimeter,
                TemperatureUnits = UnitOfTemperature.UnitType.Fahrenheit,
                PressureUnits = UnitOfPressure.UnitType.Pascal
            };
        }

        //****************************************
        // Asynchronous way to wait for connection
        async Task<bool> CheckForConnected(CancellationToken ct)
        {
            // Polls every 10 ms, first until Connect has assigned rds and then until the arm
            // reports connectedToArm. It returns false at once if RDS is configured for a tracker.
            // When the token is cancelled, the loop ends and the final expression reports the
            // state at that moment.
            try
            {
                while (rds == null)
                    await Task.Delay(10, ct);
                while (!rds.connectedToArm)
                {
                    if (rds.rdsConfiguredForTracker)
                        return false;
                    await Task.Delay(10, ct);
                }
            }
            catch (OperationCanceledException e)
            {
                logger.Info("CheckForConnected Cancelled... " + e.Message);
            }
            catch (Exception e)
            {
                logger.Error("CheckForConnected Exception..." + e.Message);
            }
            // True only for a connected arm that is not in tracker configuration. After a
            // cancellation this still reads the live flags.
            return rds.connectedToArm && !rds.rdsConfiguredForTracker;
        }
        /// <summary>
        /// Blocks the calling thread while the poll task runs. Task.Wait returns whether the task
        /// finished within 10000 ms, not whether the arm connected. It throws
        /// OperationCanceledException when ConnectionEventReceived cancels the received token.
        /// Either way the caller gets rds.connectedToArm, which is also what Connect checks.
        /// </summary>
        bool WaitForConnected()
        {
            try
            {
                // The wait lasts at most 10 seconds, and ConnectionEventReceived can cancel it
                // sooner. The poll loop is cancelled once the wait gives up.
                return CheckForConnected(connectionWaitTokenSource.Token).Wait(10000, connectionReceivedTokenSource.Token);
            }
            catch (OperationCanceledException e)
            {
                logger.Info("WaitForConnected Cancelled... " + e.Message);
            }
            catch (Exception e)
            {
                logger.Error("WaitForConnected Exception..." + e.Message);
            }
            finally
            {
                // Cancelling the wait token stops the poll loop after a timeout or an early
                // return, so no task keeps polling once Connect moves on.
                connectionWaitTokenSource.Cancel();
            }
            return rds.connectedToArm;
        }

        /// <summary>
        /// This cancels both token sources; Connect makes fresh ones before each connection.
        /// </summary>
        internal static void ConnectionEventReceived(rdsAPI caller)
        {
            logger.Info("Hex Arm ConnectionEventReceived");
            // Cancelling a source that is already cancelled has no further effect, so a repeated
            // event, or a timeout after an event, changes nothing.
            if (connectionWaitTokenSource != null)
                connectionWaitTokenSource.Cancel();
            if (connectionReceivedTokenSource != null)
                connectionReceivedTokenSource.Cancel();
        }

        /// <summary>
        /// Has the signature of a System.Timers.Timer Elapsed handler. A timeout is treated like a
        /// connection event, so WaitForConnected stops waiting and Connect decides from
        /// rds.connectedToArm.
        /// </summary>
        private void ConnectionTimeout(Object rdsApi, System.Timers.ElapsedEventArgs arg)
        {
            logger.Error("Hex Arm ConnectionTimeout");
            ConnectionEventReceived(rds);
        }


        /// <summary>
        /// Runs in this order: fresh token sources, views linked to this instance, event handlers
        /// attached, rds created and started, then a blocking wait of up to 10 s. The modeling view
        /// gets its parent before rds exists; the other views get theirs after Start. A connected
        /// arm returns true even when RDS is set for a tracker, after the error message and control
        /// panel are shown.
        /// </summary>
        public override bool Connect(ConnectionAttributes inputConnectionAttributes, out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus)
        {
            conStatus = new StatusChangedEventArgs();
            connectedConnectionAttributes = null;
            // New sources are made every time, because an earlier attempt or event will have
            // cancelled the old ones and a cancellation cannot be undone.
            connectionReceivedTokenSource = new CancellationTokenSource();
            connectionWaitTokenSource = new CancellationTokenSource();
            (_modeling as HexagonRDSModeling).SetParent(this);
            ScanDataHandler += OnScannerData;
            ProbeUpdateHandler += OnProbeUpdate;

            rds = new rdsAPI(this);
            // Ticks count 100-nanosecond units, so dividing by 1e7 gives seconds. The difference
            // after the wait is logged as the connection time, for example 3.2 sec.
            double startSec = DateTime.Now.Ticks / (1e7);
            // The Start result is only logged. Success is judged later from rds.connectedToArm.
            int result = (int)rds.Start();
            logger.Info(string.Format("rds.Start() returned {0}", result));

            (_probing as HexagonRDSProbing).SetParent(this);
            (_scanning as HexagonRDSScanning).SetParent(this);
            (_weather as HexagonRDSWeather).SetParent(this);

            // The return value is ignored. The blocking wait only decides when rds.connectedToArm
            // is read.
            WaitForConnected();

            double secFromStart = DateTime.Now.Ticks / (1e7) - startSec;

            if (rds.connectedToArm)
            {
                logger.Info(String.Format("RDS connected after {0} sec", secFromStart));
                connectedConnectionAttributes = new ConnectionAttributes(inputConnectionAttributes);
                armModel = inputConnectionAttributes.modelID;
                // So far we accepted what was passed in
                SendHUDStatusMsg(hudStatusType.connected);
                conStatus.hudStat = hudStatusType.connected;
                // From here on, the position and scanner callbacks forward data instead of
                // dropping it.
                canSendData = true;
                // In tracker configuration Connect still returns true. It shows the error and
                // opens the stages section of the control panel instead of requesting temperature
                // and battery information.
                if (rds.rdsConfiguredForTracker)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error,
                        "RDS is configured for Tracker. Set it to Arm in RDS Control Panel, close Control Panel, let RDS finish, and then reconnect.");
                    rds.DisplaySettings(cRDS_API.eRDSControlPanelSection.stages);
                }
                else
                {
                    // Temperature and battery information is requested only when the connected arm
                    // is not in tracker configuration.
                    rds.SendInitialTemperatureInfoAfterConnection();
                    rds.SendInitialBatteryStatusAfterConnection();
                }
                return true;
            }
                
            logger.Info(String.Format("RDS Connection Failed  after {0} sec", secFromStart));
            // On failure, the tracker case shows the same guidance as above. Any other failure
            // also puts the hint into conStatus.generalStatusMsg for the caller.
            if (rds.rdsConfiguredForTracker)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error,
                    "RDS is configured for Tracker. Set it to Arm in RDS Control Panel, close Control Panel, let RDS finish, and then reconnect.");
                rds.DisplaySettings(cRDS_API.eRDSControlPanelSection.stages);
            }
            else
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "RDS connection failed. Is the arm on and connected to the pc?");
                conStatus.generalStatusMsg = "RDS connection failed. Is the arm on and connected to the pc?";
            }
            return false;
        }
        
        public override bool Disconnect()
        {
            logger.Info("RDS AddIn Disconnect called.");
            // Returns true in every case. The null-conditional calls skip rds when Connect never
            // ran.
            rds?.Disconnect();
            rds?.Dispose();
            return true;
        }

        public override bool Reinitialize()
        {
            return false;
        }

        public override void RequestModelUpdate()
        {
            // Sleeps 750 ms on the calling thread before reading the probe type. An RSS probe
            // switches the model ID to the _RSS variant; any other probe switches back only if the
            // current ID is that variant. Otherwise the host hears nothing.
            InsertDelay(750);
            if (rds.GetProbeType() == cRDS_API.eProbeType.RDS_PROBE_TYPE_RSS)
            {
                ConnectionAttributes connectionAttrib = new ConnectionAttributes();
                connectionAttrib.modelID = "Romer_Absolute_8x25_7Axis_RSS";
                connectionAttrib.modelFileName = _modeling.GetModelFileName();
                armModel = connectionAttrib.modelID;
                // The host learns of the new ID and model file through the connection-attributes
                // callback. armModel keeps the ID for later comparisons and for GetSystemInfo.
                _hostConnectEventHandlers.OnConnectionAttributesChanged(connectionAttrib);
            }
            else if (armModel == "Romer_Absolute_8x25_7Axis_RSS")
            {
                ConnectionAttributes connectionAttrib = new ConnectionAttributes();
                connectionAttrib.modelID = "Romer_Absolute_8x25_7Axis";
                connectionAttrib.modelFileName = _modeling.GetModelFileName();
                armModel = connectionAttrib.modelID;
                _hostConnectEventHandlers.OnConnectionAttributesChanged(connectionAttrib);
            }
        }


        public override bool GetSystemInfo(out List<string> sysInfo)
        {
            // If rds is null, the lifted comparison null == false is false, so the method succeeds
            // and returns armModel, which is null before a successful Connect. Only an rds that
            // reports no arm connection yields false and a null list.
            if (rds?.connectedToArm == false)
            {
                sysInfo = null;
                return false;
            }
            sysInfo = new List<string>();
            sysInfo.Add(armModel);
            return true;
        }

        //****************************************************************
        // SET AUTOMATION MODE
        //****************************************************************
        public override bool SetAutomationMode(bool on)
        {
            return false;
        }

        public override bool HasSettingsToShow(out List<string> settingsNames)
        {
            // These names must match exactly the strings ShowSettings compares against.
            settingsNames = new List<string>();
            settingsNames.Add("RDS Control Panel");
            settingsNames.Add("Run Alignment");
            settingsNames.Add("Run Probe Check");
            settingsNames.Add("Toggle Arm Sounds");
            return true;
        }

        public override bool ShowSettings(String settingsName, out InstrumentAction results)
        {
            // Dispatches on the exact setting name. The first three names open RDS dialogs or
            // routines through rds, and the last only flips playArmSounds. results is always null,
            // and an unknown name returns false.
            results = null;
            if (settingsName == "RDS Control Panel")
            {
                rds.ShowSettings();
                return true;
            }

            if (settingsName == "Run Alignment")
            {
                rds.RunAlignment();
                return true;
            }

            if (settingsName == "Run Probe Check")
            {
                rds.RunProbeCheck();
                return true;
            }

            if (settingsName == "Toggle Arm Sounds")
            {
                playArmSounds = !playArmSounds;
                return true;
            }
            return false;
        }

        public bool SetGARSALIAFilterParameters()
        {
            // Opens the setup section of the RDS control panel and always returns true.
            rds.DisplaySettings(cRDS_API.eRDSControlPanelSection.setup);
            return true;
        }

        public override void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK)
        {
        }

        //****************************************************************
        // Home
        //****************************************************************
        public override bool HasHomeCommand()
        {
            // No homing is offered: HasHomeCommand and Home both return false.
            return false;
        }

        public override bool Home()
        {
            return false;
        }
        
        public bool ThisArmHasATemperatureSensor()
        {
            // Forwards to rds, so Connect must have run first.
            return rds.ThisArmHasATemperatureSensor();
        }

        //*****************************************************************************
        // UTILITY METHODS
        //*****************************************************************************

        public void SendGeneralStatusMsg(string msg)
        {
            // Each Send... helper builds a fresh StatusChangedEventArgs holding only the fields it
            // sets. It does nothing when no host handler has been registered through
            // RegisterConnectionEventHandler.
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs args = new StatusChangedEventArgs();
                args.generalStatusMsg = msg;
                _hostConnectEventHandlers.OnStatusChangedHandler(args);
            }
        }

        // Special case where we need to change the instrument name we have when we are already connected
        public void SendInstrumentName(string name)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs args = new StatusChangedEventArgs();
                args.instrumentName = name;
                _hostConnectEventHandlers.OnStatusChangedHandler(args);
            }
        }
        public void SendMeasurementStatusMsg(string msg)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs args = new StatusChangedEventArgs();
                args.measStatusMsg = msg;
                logger.Debug("Sending MEASURE status msg: " + msg);
                _hostConnectEventHandlers.OnStatusChangedHandler(args);
            }
        }
        public void SendAcChangedStatusMsg(InstrumentAction.AcType acquisition)
        {
            // Reports a change of acquisition mode. The HUD status marks the change, and the
            // mode's enum name, for example SpatialScan, travels in measStatusMsg.
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs args = new StatusChangedEventArgs();
                args.hudStat = hudStatusType.acquisitionProfileChanged;
                args.measStatusMsg = acquisition.ToString();
                logger.Debug("Sending MEASURE status msg: " + args.measStatusMsg);
                _hostConnectEventHandlers.OnStatusChangedHandler(args);
            }
        }
        public void SendHUDStatusMsg(hudStatusType hudStatus)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs args = new StatusChangedEventArgs();
                args.hudStat = hudStatus;
                _hostConnectEventHandlers.OnStatusChangedHandler(args);
            }
        }
        public void SendHUDStatusMsgwGenStatStrg(hudStatusType hudStatus, string genStat)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs args = new StatusChangedEventArgs();
                args.hudStat = hudStatus;
                args.generalStatusMsg = genStat;
                _hostConnectEventHandlers.OnStatusChangedHandler(args);
            }
        }
        public void SetPowerSourceInfo(byte batteryLevel)
        {
            // Turns the arm's battery byte into a PowerSource for the host. 0xf1 sends a source
            // with a null power object, 0xf0 marks charging at level 100, and 0 to 100 sets that
            // level, so 57 gives level 57. Any other value keeps the constructor's battery object
            // at 100. This calls the host handler without a null check, so a handler must already
            // be registered.
            int charge = (int)batteryLevel;
            PowerObject o = new PowerObject("Power", PowerType.Battery, 100);
            if (charge == 0xf1)
            {
                o = null;
            }
            else if (charge == 0xf0)
            {
                o.SetChargingStateOn();
                o.SetPowerLevel(100);
            }
            else if (charge >= 0 && charge <= 100) // 0 to 100 percent indicates normal battery operation
            {
                o.SetType(PowerType.Battery);
                o.SetPowerLevel(charge);
            }
            PowerSource s = new PowerSource(o);
            _hostConnectEventHandlers.OnPowerSourceInfo(s);
        }
        
        public bool IsEncoderOverLimit()
        {
            // Reports false before Connect instead of reading a null rds.
            if (rds == null)
                return false;
            return rds.encoderOverLimit;
        }
        
        //*********************************
        // Setup for Connectivity and UI
        public override void RegisterConnectionEventHandler(InstrumentConnectionHostEventHandlers handler)
        {
            // The Send... helpers report through this handler and do nothing until it is set.
            _hostConnectEventHandlers = handler;
        }

        public override ImageTransferWrapper GetBitmap()
        {
            return new ImageTransferWrapper(Resources.romer_absolute_arm);
        }

        public ProgrammableButton GetMeasureButton()
        {
            // Falls back to a new, unconfigured ProgrammableButton when the probing view or its
            // button table is missing. Otherwise it looks up the button bound to the
            // "Measure/Stop" function.
            ProgrammableButton button = new ProgrammableButton();
            HexagonRDSProbing hiProb = _probing as HexagonRDSProbing;
            if (hiProb == null) return button;
            if (hiProb.programmableButtons == null) return button;
            return hiProb.programmableButtons.GetButtonAssociatedWithFunctionName("Measure/Stop");
        }

        public string GetProbeName()
        {
            return rds.GetProbeName();
        }
        public double GetProbeDiameter()
        {
            return rds.GetProbeDiameter();
        }

        public void OnButtonEvent(ProgrammableButton button)
        {
            HexagonRDSProbing hiProb = (_probing as HexagonRDSProbing);
            HexagonRDSScanning hiScan = (_scanning as HexagonRDSScanning);
            // Buttons 1 and 3 both go to the probing view, which tells them apart by the button
            // passed in, and they beep when sounds are on. Button 2 and any other number are
            // ignored. A null probing view returns before any sound plays.
            switch (button.buttonNum)
            {
                case 1:
                    // Measurement button
                    if (hiProb == null) return;
                    hiProb.OnButtonEvent(button);
                    if (playArmSounds)
                        rds.RDS_PlaySound(900, 25, 100, cRDS_API.eRDSPlaySoundPriority.RDS_PLAYSOUND_NOT_QUEUED);
                    break;
                case 2:
                    // quiet mode - no action
                    break;
                case 3:
                    // Get Probe Info
                    if (hiProb == null) return;
                    hiProb.OnButtonEvent(button);
                    if (playArmSounds)
                        rds.RDS_PlaySound(900, 25, 100, cRDS_API.eRDSPlaySoundPriority.RDS_PLAYSOUND_NOT_QUEUED);
                    break;
            }
        }
        public void SendScanStarted()
        {
            // Sets scanning to true after notifying the scanning view. OnScannerData and
            // OnAreaScannerData forward measurement packets only while this flag holds.
            HexagonRDSScanning iScan = (_scanning as HexagonRDSScanning);
            logger.Debug("\\n77777777777777777777777Scan STARTED\\n");
            if (iScan != null)
                iScan.OnScanStarted();
            scanning = true;
        }

        public void SendScanStopped()
        {
            // Clears scanning first so packets arriving during shutdown are dropped. It then
            // discards buffered lines and resets lastSentSec, so the 0.05 s spacing does not hold
            // back the next beep.
            HexagonRDSScanning iScan = (_scanning as HexagonRDSScanning);
            scanning = false;
            scannerMeas?.cloudData?.Clear();
            logger.Debug("\\n77777777777777777777777Scan STOPPED\\n");
            if (iScan != null)
                iScan.OnScanStopped();
            lastSentSec = 0;
        }

        public override ProbeAddInView GetProbingInterface()
        {
            return _probing;
        }

        public void OnProbeTipChanged(double radiusMM, string name, cRDS_API.eProbeType type)
        {
            // A new probe has been selected.
            // pass this information to the probing object
            // also let the app know about the tip
            HexagonRDSProbing iProb = (_probing as HexagonRDSProbing);
            HexagonRDSScanning iScan = (_scanning as HexagonRDSScanning);
            if (iProb == null) return;

            // newType is true when the type differs from the last one seen. Scanner on and off
            // notices go out only then, so repeated reports of the same probe do not repeat them.
            bool newType = !currentProbeType.Equals(type);
            currentProbeType = type;

            TargetAttributes ta = new TargetAttributes();
            ta.targType = targetType.tt_probe_default;

            // RS2, RS3 and RS4 map to the line-scanner target type and RSS to the default
            // reflector target. Every other type keeps the default probe target and turns
            // scannerOn off. All four scanner types set scannerOn and log the same trace line.
            switch (type)
            {
                case cRDS_API.eProbeType.RDS_PROBE_TYPE_RS2:
                    // scanner is on
                    scannerOn = true;
                    ta.targType = targetType.tt_lineScanner_hexarmscanner;
                    if (iScan != null && newType)
                    {
                        iScan.OnScannerSwitchedOn();
                        logger.Trace("RDS sound guide enabled = " + cRDS_API.eRDSSetting.RDS_SETTING_HUD_P2P_DIST_GUIDE.ToString() +
                            " max scan pts " + 10000.ToString());
                    }
                    break;
                case cRDS_API.eProbeType.RDS_PROBE_TYPE_RS3:
                    // scanner is on
                    scannerOn = true;
                    ta.targType = targetType.tt_lineScanner_hexarmscanner;
                    if (iScan != null && newType)
                    {
                        iScan.OnScannerSwitchedOn();
                        logger.Trace("RDS sound guide enabled = " + cRDS_API.eRDSSetting.RDS_SETTING_HUD_P2P_DIST_GUIDE.ToString() +
                            " max scan pts " + 10000.ToString());
                    }
                    break;
                case cRDS_API.eProbeType.RDS_PROBE_TYPE_RS4:
                    scannerOn = true;
                    ta.targType = targetType.tt_lineScanner_hexarmscanner;
                    if (iScan != null && newType)
                    {
                        iScan.OnScannerSwitchedOn();
                        logger.Trace("RDS sound guide enabled = " + cRDS_API.eRDSSetting.RDS_SETTING_HUD_P2P_DIST_GUIDE.ToString() +
                            " max scan pts " + 10000.ToString());
                    }
                    break;
                case cRDS_API.eProbeType.RDS_PROBE_TYPE_RSS:
                    scannerOn = true;
                    ta.targType = targetType.tt_reflector_default;
                    if (iScan != null && newType)
                    {
                        iScan.OnScannerSwitchedOn();
                        logger.Trace("RDS sound guide enabled = " + cRDS_API.eRDSSetting.RDS_SETTING_HUD_P2P_DIST_GUIDE.ToString() +
                            " max scan pts " + 10000.ToString());
                    }
                    break;
                default:
                    scannerOn = false;
                    if (iScan != null && newType)
                    {
                        iScan.OnScannerSwitchedOff();
                    }
                    break;
            }
            // Lines left in the accumulator from an earlier scanner session are dropped when a
            // scanner becomes active. The next packet recreates the cloud.
            if (scannerOn && scannerMeas.cloudData != null)
            {
                logger.Debug("LEFTOVERS: " + scannerMeas.cloudData.Lines.Count + "lines \n");
                scannerMeas.cloudData = null;
            }
            // Before Connect has enabled data, this pauses 750 ms on the calling thread before the
            // host is told about the model.
            if (!canSendData)
                InsertDelay(750);
            // The same model-ID switch as RequestModelUpdate, without its unconditional delay. The
            // RSS type selects the _RSS model, and leaving it selects the plain 7-axis ID again.
            if (type == cRDS_API.eProbeType.RDS_PROBE_TYPE_RSS)
            {
                ConnectionAttributes connectionAttrib = new ConnectionAttributes();
                connectionAttrib.modelID = "Romer_Absolute_8x25_7Axis_RSS";
                connectionAttrib.modelFileName = _modeling.GetModelFileName();
                armModel = connectionAttrib.modelID;
                _hostConnectEventHandlers.OnConnectionAttributesChanged(connectionAttrib);
            }
            else if (armModel == "Romer_Absolute_8x25_7Axis_RSS")
            {
                ConnectionAttributes connectionAttrib = new ConnectionAttributes();
                connectionAttrib.modelID = "Romer_Absolute_8x25_7Axis";
                connectionAttrib.modelFileName = _modeling.GetModelFileName();
                armModel = connectionAttrib.modelID;
                _hostConnectEventHandlers.OnConnectionAttributesChanged(connectionAttrib);
            }

            // The tip radius, name and chosen target type reach the probing view last, after any
            // model ID change.
            iProb.OnTipChange(radiusMM, name, false, ta);
        }

        public void SendOnPointScanStopped()
        {
            // Ends a spatial point scan. It runs only when the last press was long and no scanner
            // is on; it then tells the probing view and the HUD and resets the beep timer.
            if (!lastPressWasLong || scannerOn) return;
            (_probing as HexagonRDSProbing)?.OnPointScanStopped();
            SendHUDStatusMsg(hudStatusType.measureStopped);
            lastSentSec = 0;
        }

        public void SendProbingStarted()
        {
            (_probing as HexagonRDSProbing)?.OnProbingStarted();
        }

        public void SendProbingStopped()
        {
            (_probing as HexagonRDSProbing)?.OnProbingStopped();
        }

        public void OnProbeMeas(cRDS_API.sRDSPosition armPos, bool longPress)
        {
            // If our scanner is on, the measurement button will control scanning, so discard these events.
            // Note: It was discovered that releasing the measure button while scanning on an RS4 will cause it go into an "SFP" mode.
            // In that mode the press/release events are way too fast for scanning and get interpreted as probe measurements.
            // Therefore drop probe measurement events when scanning is on.
            probeMeasureCommandActive = false;
            if (scannerOn)
            {
                logger.Debug("OnProbeMeas received while scanning");
                return;
            }
            HexagonRDSProbing iProb = (_probing as HexagonRDSProbing);
            if (iProb == null) return;

            // An acquisition change is announced only when the press kind differs from the last
            // one, so a run of long presses reports SpatialScan once.
            if (lastPressWasLong != longPress)
            {
                lastPressWasLong = longPress;
                // We want to indcate whether a discrete measurement is being made, or a 
                // a spatial scan is happening
                if (longPress)
                {
                    iProb.OnPointScanStarted();
                    SendAcChangedStatusMsg(InstrumentAction.AcType.SpatialScan);
                }
                else
                    SendAcChangedStatusMsg(InstrumentAction.AcType.SinglePt);
            }
            SendHUDStatusMsg(hudStatusType.measuring);

            Measurement m = new Measurement();
            NTransform pos = new NTransform();
            // The probe frame uses ArmMatrixX as given but negates ArmMatrixY and ArmMatrixZ
            // before setting them as axes. OnProbeUpdate builds the pose the same way.
            NVector xyz = new NVector(armPos.ProbeXYZ[0], armPos.ProbeXYZ[1], armPos.ProbeXYZ[2]);
            NUnitVector X = new NUnitVector(armPos.ArmMatrixX[0], armPos.ArmMatrixX[1], armPos.ArmMatrixX[2]);
            NUnitVector Y = new NUnitVector(-armPos.ArmMatrixY[0], -armPos.ArmMatrixY[1], -armPos.ArmMatrixY[2]);
            NUnitVector Z = new NUnitVector(-armPos.ArmMatrixZ[0], -armPos.ArmMatrixZ[1], -armPos.ArmMatrixZ[2]);
            pos.SetAxes(X, Y, Z);  // orientation of probe
            pos.SetTranslation(xyz);
            // compute an approach vector?  Arm spec claims to use an approach vector but how would it determine it?  its manipulating the arm.
            NUnitVector approach = MeasurementUtilities.GetApproachVector(xyz, 4);

            // A long press is a distance-based scan. The step defaults to 3 and is replaced by the
            // "Increment" parameter of the "Spatial Scan" profile when that profile exists and is
            // a SpatialScan action.
            if (longPress)
            {
                // For longpress, get the scan increment parameter from custom profiles
                double inc = 3;
                var actionProfiles = iProb.GetAcquisitionProfiles();
                var scanAction = actionProfiles.GetActionByName("Spatial Scan");
                if (scanAction != null && scanAction.ActionType == InstrumentAction.AcType.SpatialScan)
                {
                    var incParam = scanAction.GetParameterByName("Increment") as ActionParamDoubleWithRange;
                    inc = incParam.value;
                }
                // For longpress, ignore this measurement unless the probe has moved far enough from the last one
                if ((xyz - lastScannedPoint).Length() < inc)
                    return;
                // With an increment of 3 and a reference point at (0,0,0), a point at (2,2,0) is
                // 2.83 away and is dropped. A point at (3,1,0) is 3.16 away, so it is accepted and
                // becomes the new reference.
                lastScannedPoint = xyz.MakeCopy();

                // This is a distance-based scan
                m.Add6dProbeMeas(pos, approach, DateTime.Now);
                m.info.Add("Hexagon Arm  Measurement, Scan Increment = " + inc);
                iProb.OnMeasurement(m);

                // Play a sound
                double dt;
                // dt is seconds within the minute, so 14 s and 380 ms give 14.38. A beep plays
                // only when dt differs from the last beep by more than 0.05, so 14.40 stays silent
                // after 14.38. When the minute rolls over, for example from 59.99 to 0.02, the
                // difference is large and a beep plays.
                double sec = DateTime.Now.Second;
                double ms = DateTime.Now.Millisecond;
                dt = sec + ms / 1000;
                if (Math.Abs((dt - lastSentSec)) > 0.05)
                {
                    lastSentSec = dt;
                    if (playArmSounds)
                    rds.RDS_PlaySound(1200, 1, 100, cRDS_API.eRDSPlaySoundPriority.RDS_PLAYSOUND_FORCED_NOW);
                }

                // Update the model
                HexagonRDSModeling hiMod = (_modeling as HexagonRDSModeling);
                if (hiMod == null)
                {
                    logger.Error("Modeling is null in OnProbeMeas and I need it!!!");
                    return;
                }
                // Long presses push the arm model on every accepted point with no joint tolerance
                // check, whereas OnProbeUpdate filters by jointAngleUpdateTolerance.
                IList<NTransform> link = hiMod.GetLinkTransforms();

                var hexJointAngles = new List<double>();
                // The last element of armPos.Angles is left out, and each angle is divided by
                // NumConst.DtoR. The index writes below need at least five entries, so Angles must
                // hold six or more values.
                for (int ja = 0; ja < armPos.Angles.Length - 1; ja++)
                    hexJointAngles.Add(armPos.Angles[ja] / NumConst.DtoR);
                // adjust the joints to conform to Hex expectations
                hexJointAngles[0] += 180;
                // As an example of the offsets, raw values 10, 0, x, -30 and 20 become 190, 90, x,
                // 60 and -20. With a seventh entry, 5 and 30 become -5 and 60.
                hexJointAngles[1] = hexJointAngles[1] + 90;
                hexJointAngles[3] = hexJointAngles[3] + 90;
                hexJointAngles[4] = -hexJointAngles[4];
                if (hexJointAngles.Count >= 7)
                {
                    hexJointAngles[5] = -hexJointAngles[5];
                    hexJointAngles[6] = 90 - hexJointAngles[6];
                }
                // The joint rotations go into link transforms starting at index 2, switching yaw
                // and pitch in turn. The seventh link is set only when the arm reports a seventh
                // joint, as in OnProbeUpdate.
                if (hexJointAngles.Count >= 6 && link.Count >= 8)
                {
                    // Links 0 and 1 are not touched here, so six angles land in links 2 to 7 and a
                    // seventh in link 8.
                    int l = 2;
                    int j = 0;
                    link[l++].SetRotationComponent(NAngleVector.Component.yaw, hexJointAngles[j++]);
                    link[l++].SetRotationComponent(NAngleVector.Component.pitch, hexJointAngles[j++]);
                    link[l++].SetRotationComponent(NAngleVector.Component.yaw, hexJointAngles[j++]);
                    link[l++].SetRotationComponent(NAngleVector.Component.pitch, hexJointAngles[j++]);
                    link[l++].SetRotationComponent(NAngleVector.Component.yaw, hexJointAngles[j++]);
                    link[l++].SetRotationComponent(NAngleVector.Component.pitch, hexJointAngles[j++]);
                    if (hexJointAngles.Count >= 7)
                        link[l++].SetRotationComponent(NAngleVector.Component.yaw, hexJointAngles[j++]);
                    hiMod.UpdateAndPushModelTransforms();
                }
            }
            else
            {
                // A short press also resets lastScannedPoint, so a following long-press scan
                // measures its spacing from this point.
                lastScannedPoint = xyz.MakeCopy();

                // This is a discrete measurement
                m.Add6dProbeMeas(pos, approach, DateTime.Now);
                m.info.Add("Hexagon Arm Discrete Measurement");
                iProb.OnMeasurement(m);
                if (playArmSounds)
                    rds.RDS_PlaySound(1200, 15, 100, cRDS_API.eRDSPlaySoundPriority.RDS_PLAYSOUND_NOT_QUEUED);

                // A discrete press ends at once, so measureStopped follows each single point. Long
                // presses end through SendOnPointScanStopped instead.
                SendHUDStatusMsg(hudStatusType.measureStopped);
            }
        }

        public void OnProbeUpdate(cRDS_API.sRDSPosition armPos)
        {
            HexagonRDSProbing iProb = (_probing as HexagonRDSProbing);
            // Runs for every position report once Connect has enabled data. It stores the pose for
            // later scan lines and forwards it when it has moved or turned enough. It then updates
            // the arm model's link transforms when the joints have moved enough.
            if (iProb == null || !canSendData) return;

            // Convert the passed in position data to a Measurement
            Measurement m = new Measurement();

            NTransform pos = new NTransform();
            NVector XYZ = new NVector(armPos.ProbeXYZ[0], armPos.ProbeXYZ[1], armPos.ProbeXYZ[2]);
            XYZ.LengthXY();
            NUnitVector Xprob = new NUnitVector(armPos.ArmMatrixX[0], armPos.ArmMatrixX[1], armPos.ArmMatrixX[2]);
            NUnitVector Yprob = new NUnitVector(-armPos.ArmMatrixY[0], -armPos.ArmMatrixY[1], -armPos.ArmMatrixY[2]);
            NUnitVector Zprob = new NUnitVector(-armPos.ArmMatrixZ[0], -armPos.ArmMatrixZ[1], -armPos.ArmMatrixZ[2]);
            pos.SetAxes(Xprob, Yprob, Zprob);  // orientation of probe
            pos.SetTranslation(XYZ);
            // Stored before any filtering, so scan lines always use the newest pose even when no
            // update is sent.
            scanTransform = pos;

            // Send probe pose
            if ((!scannerOn) || rds.forceProbeUpdateWhileScanning)
            {
                // Poses are forwarded when no scanner is on, or when a scanner is on and rds asks
                // for forced updates. MeasurementUtilities decides from the translation and
                // rotation tolerances.
                if (MeasurementUtilities.Moved3dBeyondTolerance(XYZ, pos3dUpdateTolerance)
                    || MeasurementUtilities.RotatedBeyondTolerance(scanTransform.GetRotation(), rotationUpdateTolerance))
                {
                    // Fake a scan line for position updates when hexagon scanners are on so that the internal scan transform can be updated.
                    if (rds.forceProbeUpdateWhileScanning && scannerOn)
                    {
                        HexagonRDSScanning iScan = (_scanning as HexagonRDSScanning);
                        if (iScan != null && canSendData)
                        {
                            // The pose travels as a one-point line whose frame is a copy of the
                            // pose and whose single point is the pose's translation.
                            NScanLine tmpLine = new NScanLine();
                            tmpLine.scannerFrame = scanTransform.MakeCopy();
                            tmpLine.points.Add(new NPoint(scanTransform.GetTranslation()));
                            Measurement scanMeas = new Measurement();
                            scanMeas.cloudData = new NScannedPointCloud();
                            scanMeas.cloudData.AddScanLine(tmpLine);
                            iScan.OnUpdate(scanMeas);
                        }
                    }
                    else
                    {
                        DateTime now = DateTime.Now;
                        NUnitVector approach = MeasurementUtilities.GetApproachVector(XYZ, 4);

                        m.Add6dProbeMeas(pos, approach, now);
                        m.info.Add("Hexagon Arm Position Update");
                        // Without a scanner, the pose goes straight to the host's OnUpdate, not
                        // through the probing view, and is tagged as a position update.
                        _hostConnectEventHandlers.OnUpdate(m);
                    }
                }
            }

            // Send updates to the model
            HexagonRDSModeling hiMod = (_modeling as HexagonRDSModeling);
            IList<NTransform> link = hiMod.GetLinkTransforms();

            var hexJointAngles = new List<double>();
            for (int ja = 0; ja < armPos.Angles.Length - 1; ja++)
                hexJointAngles.Add(armPos.Angles[ja] / NumConst.DtoR);
            // adjust the joints to conform to Hex expectations
            hexJointAngles[0] += 180;
            hexJointAngles[1] = hexJointAngles[1] + 90;
            hexJointAngles[3] = hexJointAngles[3] + 90;
            hexJointAngles[4] = -hexJointAngles[4];
            if (hexJointAngles.Count >= 7)
            {
                hexJointAngles[5] = -hexJointAngles[5];
                hexJointAngles[6] = 90 - hexJointAngles[6];
            }
            // Skips the model push when no joint moved beyond jointAngleUpdateTolerance, but only
            // after one push has happened, so the model is drawn once even if the arm never moves.
            if (!MeasurementUtilities.MovedJointsBeyondTolerance(hexJointAngles, jointAngleUpdateTolerance)
                && hasSent1ModelUpdate)
                return;

            if (hexJointAngles.Count >= 6 && link.Count >= 8)
            {
                int l = 2;
                int j = 0;
                link[l++].SetRotationComponent(NAngleVector.Component.yaw, hexJointAngles[j++]);
                link[l++].SetRotationComponent(NAngleVector.Component.pitch, hexJointAngles[j++]);
                link[l++].SetRotationComponent(NAngleVector.Component.yaw, hexJointAngles[j++]);
                link[l++].SetRotationComponent(NAngleVector.Component.pitch, hexJointAngles[j++]);
                link[l++].SetRotationComponent(NAngleVector.Component.yaw, hexJointAngles[j++]);
                link[l++].SetRotationComponent(NAngleVector.Component.pitch, hexJointAngles[j++]);
                if (hexJointAngles.Count >= 7)
                {
                    link[l++].SetRotationComponent(NAngleVector.Component.yaw, hexJointAngles[j++]);
                }

                hiMod.UpdateAndPushModelTransforms();
                // Set only after an actual push. If the angle or link counts fall short, the
                // forced first update is tried again on the next call.
                hasSent1ModelUpdate = true;
            }
        }

        public void OnInvalidArmProbeData(sRDSArmMainInfo data)
        {
        }

        public override ScannerAddInView GetScanningInterface()
        {
            return _scanning;
        }

        public void OnScannerData(cRDS_API.sRDSScannerHeader scannerHeader, cRDS_API.sRDSScannerPoint[] scannerPoints, bool isMeasurement)
        {
            // Turns one line-scanner packet into an NScanLine framed by the latest probe pose.
            // Measurement packets are appended to scannerMeas under scanLock; while scanning with
            // no send delay, they are sent with a coverage figure and then cleared. Preview
            // packets go straight to the scanning view's OnUpdate when the frame has moved or
            // turned beyond tolerance.
            if (scannerPoints == null)
            {
                logger.Debug("NULL SCANNER DATA!");
                return;
            }

            HexagonRDSScanning iScan = (_scanning as HexagonRDSScanning);
            if (iScan == null || !canSendData) return;
            NScanLine scan = new NScanLine();
            scan.scannerFrame = scanTransform.MakeCopy();  // orientation of probe
            // Only the SystemXYZ field of each point is used.
            for (int i = 0; i < scannerPoints.Length; ++i)
            {
                scan.points.Add(new NPoint(scannerPoints[i].SystemXYZ[0],
                                            scannerPoints[i].SystemXYZ[1],
                                            scannerPoints[i].SystemXYZ[2]));
            }

            if (isMeasurement)
            {
                lock (scanLock)
                {
                    if (scannerMeas.cloudData == null)
                    {
                        scannerMeas.cloudData = new NScannedPointCloud();
                    }
                    scannerMeas.cloudData.AddScanLine(scan);
                    // With a zero send delay, every packet is flushed at once, whether sent or
                    // dropped, so scannerMeas never carries lines into the next packet.
                    if (scanSendDelay == 0)
                    {
                        if (scanning)
                        {
                            // Determine the percentage coverage
                            if (scannerPoints.Length > maxLineSize)
                                maxLineSize = scannerPoints.Length;

                            // Generate sound for measurement coverage
                            double dt;
                            double sec = DateTime.Now.Second;
                            double ms = DateTime.Now.Millisecond;
                            dt = sec + ms / 1000;
                            if (Math.Abs((dt - lastSentSec)) > 0.05)
                            {
                                lastSentSec = dt;
                                // With maxLineSize at 500, a 250-point line gives 250 × 3400 / 500
                                // = 1700 and 50% coverage. A 20-point line gives 136, which is
                                // raised to 200. A 600-point line first raises maxLineSize to 600,
                                // giving 3400 and 100%.
                                double freq = scannerPoints.Length * (maxFreq / maxLineSize);
                                if (freq < minFreq)
                                    freq = (int)minFreq;
                                if (playArmSounds)
                                    rds.RDS_PlaySound((uint)freq, 1, 100, cRDS_API.eRDSPlaySoundPriority.RDS_PLAYSOUND_FORCED_NOW);
                            }
                            if (scannerMeas.scanInfo == null)
                                scannerMeas.scanInfo = new ScanInfo();
                            scannerMeas.scanInfo.pctCoverage = scannerPoints.Length * 100.0 / maxLineSize;
                            iScan.OnData(scannerMeas);
                        }
                        else
                        {
                            logger.Debug(" Scan packet after trigger released: " + scannerMeas.cloudData.Lines?.ToString() + " lines dropped.");
                        }
                        // Clear data for next set
                        scannerMeas.cloudData.Clear();
                    }
                }
            }
            else
            {
                // Preview packets skip the accumulator. A fresh Measurement carries the single
                // line, so buffered measurement lines are left untouched.
                if (MeasurementUtilities.Moved3dBeyondTolerance(scan.scannerFrame.GetTranslation(), pos3dUpdateTolerance)
                    || MeasurementUtilities.RotatedBeyondTolerance(scan.scannerFrame.GetRotation(), rotationUpdateTolerance))
                {
                    Measurement scanMeas = new Measurement();
                    scanMeas.cloudData = new NScannedPointCloud();
                    scanMeas.cloudData.AddScanLine(scan);
                    iScan.OnUpdate(scanMeas);
                }
            }
        }

        private void OnScanTimer(Object sender, EventArgs e)
        {
            // A timer-style tick handler that starts the flush and returns without awaiting it.
            // ProcessScanData is the part that awaits SendScanData.
            ProcessScanData();
        }

        private async void ProcessScanData()
        {
            await SendScanData();
        }

        //*******************************
        // SendScanData
        private async Task SendScanData()
        {
            // The flush runs on a thread-pool task. The HasData check is outside the lock, while
            // the send and the clear are inside it, so a packet handler cannot append between
            // sending and clearing.
            HexagonRDSScanning iScan = (_scanning as HexagonRDSScanning);
            if (iScan == null) return;

            await Task.Run(() =>
            {
                if (scannerMeas.cloudData != null && scannerMeas.cloudData.HasData())
                {
                    lock (scanLock)
                    {
                        logger.Debug("SendScanData sending " + scannerMeas.cloudData.Lines.Count + " lines");
                        iScan.OnData(scannerMeas);
                        scannerMeas.cloudData.Clear();
                    }
                }
            });
        }

        public void SendAndClearScanData()
        {
            // Sends whatever lines are buffered, once, then clears them. With no scanning view or
            // no data, it does nothing and leaves the buffer as it is.
            if (scannerMeas.cloudData != null  && scannerMeas.cloudData.HasData())
            {
                HexagonRDSScanning iScan = (_scanning as HexagonRDSScanning);
                if (iScan != null)
                {
                    logger.Debug("SENDANDCLEAR sending " + scannerMeas.cloudData.Lines.Count + " scan lines");
                    iScan.OnData(scannerMeas);
                    scannerMeas.cloudData.Clear();
                }
            }
        }

        public void OnAreaScannerData(cRDS_API.sRDSTileHeader tileHeader, cRDS_API.sRDSTilePoint[] tilePoints, bool isMeasurement)
        {
            // Handles area-scanner tiles, whose points arrive column by column. The point at
            // column x, row y sits at index x × Height + y, so with Height 4, column 2, row 1 is
            // index 9. Each column becomes one scan line framed by the latest probe pose, and
            // points with a Z of 10000 or more are left out.
            if (tilePoints == null)
            {
                logger.Debug("NULL SCANNER DATA!");
                return;
            }

            HexagonRDSScanning iScan = (_scanning as HexagonRDSScanning);
            if (iScan == null || !canSendData) return;
            // Area Scan scanner values are specified

            // Create 2 scan lines to build arrangement of tile points coming from background
            // Columns must be put into lines for use with NPointCloud

            // Need to add Area Scan data as a complete package but but fill in columns form individual transfers
            // Only a Measurement will be sent upstream
            if (isMeasurement)
            {
                // Measurement tiles are appended to the shared accumulator before the lock is
                // taken. Only the sending and clearing happen under scanLock.
                if (scannerMeas.cloudData == null)
                {
                    scannerMeas.cloudData = new NScannedPointCloud();
                }
                for (int x = 0; x < tileHeader.Width; x++)
                {
                    NScanLine scan = new NScanLine();
                    scan.scannerFrame = scanTransform.MakeCopy();  // orientation of probe;
                    for (int y = 0; y < tileHeader.Height; y++)
                    {
                        // should not be adding points with Z == 10000
                        // these are holes to rays like a hole in a piece of cheese
                        // was causing exceptions in the appfx measurement plotting
                        if (tilePoints[x * tileHeader.Height + y].SystemXYZ[2] < 10000)
                            scan.points.Add(new NPoint(tilePoints[x * tileHeader.Height + y].SystemXYZ[0],
                                                        tilePoints[x * tileHeader.Height + y].SystemXYZ[1],
                                                        tilePoints[x * tileHeader.Height + y].SystemXYZ[2]));
                    }
                    scannerMeas.cloudData.AddScanLine(scan);
                }

                lock (scanLock)
                {
                    if (scanSendDelay == 0)
                    {
                        if (scanning)
                        {
                            // Determine the percentage coverage
                            if (tilePoints.Length > maxTileSize)
                                maxTileSize = tilePoints.Length;

                            // The tile is sent as one patch tagged with its frame number and the
                            // current time. isPatch is reset to null afterwards so line packets
                            // sent later through the same object do not carry it.
                            scannerMeas.isPatch = true;
                            if (scannerMeas.scanInfo == null)
                                scannerMeas.scanInfo = new ScanInfo();
                            scannerMeas.scanInfo.id = (int)tileHeader.FrameNumber;
                            scannerMeas.scanInfo.timeStamp = DateTime.Now;

                            iScan.OnData(scannerMeas);
                            scannerMeas.isPatch = null;
                        }
                        else
                        {
                            logger.Debug(" Area Scan packet after trigger released: " + scannerMeas.cloudData.Lines?.ToString() + " lines dropped.");
                        }

                        // Clear data for next set
                        scannerMeas.cloudData.Clear();
                    }
                }
            }
            else
            {
                // send only 4 corners so RDS_Scanning knows the extent of the image to be rendered
                Measurement scanMeas = new Measurement();
                scanMeas.cloudData = new NScannedPointCloud();
                scanMeas.isPatch = true;
                // Preview tiles send an outline: the first and last columns in full, and for each
                // inner column only rows 0, 1, Height-2 and Height-1, for example rows 0, 1, 98
                // and 99 when Height is 100. An edge column is kept if it has any valid point, an
                // inner column needs at least two, and the result goes to OnUpdate, not OnData.
                for (int x = 0; x < tileHeader.Width; x++)
                {
                    NScanLine scan = new NScanLine();
                    scan.scannerFrame = scanTransform.MakeCopy();  // orientation of probe;

                    if (x == 0 || x == (tileHeader.Width - 1))
                    {
                        for (int y = 0; y < tileHeader.Height; y++)
                        {
                            if (tilePoints[x * tileHeader.Height + y].SystemXYZ[2] < 10000)
                                scan.points.Add(new NPoint(tilePoints[x * tileHeader.Height + y].SystemXYZ[0],
                                                        tilePoints[x * tileHeader.Height + y].SystemXYZ[1],
                                                        tilePoints[x * tileHeader.Height + y].SystemXYZ[2]));
                        }
                        if (scan.points.Count > 0)
                            scanMeas.cloudData.AddScanLine(scan);
                    }
                    else
                    {
                        if (tilePoints[x * tileHeader.Height].SystemXYZ[2] < 10000)
                            scan.points.Add(new NPoint(tilePoints[x * tileHeader.Height].SystemXYZ[0],
                                                        tilePoints[x * tileHeader.Height].SystemXYZ[1],
                                                        tilePoints[x * tileHeader.Height].SystemXYZ[2]));

                        if (tilePoints[x * tileHeader.Height + 1].SystemXYZ[2] < 10000)
                            scan.points.Add(new NPoint(tilePoints[x * tileHeader.Height + 1].SystemXYZ[0],
                                                        tilePoints[x * tileHeader.Height + 1].SystemXYZ[1],
                                                        tilePoints[x * tileHeader.Height + 1].SystemXYZ[2]));

                        if (tilePoints[x * tileHeader.Height + tileHeader.Height - 2].SystemXYZ[2] < 10000)
                            scan.points.Add(new NPoint(tilePoints[x * tileHeader.Height + tileHeader.Height - 2].SystemXYZ[0],
                                                        tilePoints[x * tileHeader.Height + tileHeader.Height - 2].SystemXYZ[1],
                                                        tilePoints[x * tileHeader.Height + tileHeader.Height - 2].SystemXYZ[2]));

                        if (tilePoints[x * tileHeader.Height + tileHeader.Height - 1].SystemXYZ[2] < 10000)
                            scan.points.Add(new NPoint(tilePoints[x * tileHeader.Height + tileHeader.Height - 1].SystemXYZ[0],
                                                        tilePoints[x * tileHeader.Height + tileHeader.Height - 1].SystemXYZ[1],
                                                        tilePoints[x * tileHeader.Height + tileHeader.Height - 1].SystemXYZ[2]));

                        if (scan.points.Count >= 2)
                            scanMeas.cloudData.AddScanLine(scan);
                    }
                }
                iScan.OnUpdate(scanMeas);
            }
        }

        //******************************************************
        // Driving interface

        public override DriveAddInView GetDrivingInterface()
        {
            // Driving is not offered, and neither are the level, remote GUI or add-in UI
            // interfaces below; all these getters return null.
            return null;
        }

        //******************************************************
        // Weather interface

        public void UpdateWeather()
        {
          // Asks rds to send the temperature again, as Connect does after a successful connection.
          rds.SendInitialTemperatureInfoAfterConnection();
        }

        public void OnWeatherConditionsUpdate(string sourceOrStatus, WeatherStationValue temperature)
        {
            HexagonRDSWeather iWeath = (_weather as HexagonRDSWeather);

            if (iWeath != null)
            {
                // A null temperature is passed on as null to the weather view. Otherwise the data
                // is marked as an internal source named by sourceOrStatus and carries only the
                // temperature, with pressure, humidity and part temperature left null.
                if (temperature == null)
                {
                    iWeath.OnWeatherConditionsChanged(null);
                    return;
                }
                WeatherStationData data = new WeatherStationData();
                data.sourceType = WeatherStationData.weatherSourceType.st_internal;
                data.sourceName = sourceOrStatus;
                data.temperature = temperature;
                data.pressure = null;
                data.humidity = null;
                data.partTemperature = null;

                iWeath.OnWeatherConditionsChanged(data);
            }
        }

        //******************************************************
        // Weather Station interface
        public override WeatherStationAddInView GetWeatherStationInterface()
        {
            return _weather;
        }

        //******************************************************
        // Level interface

        public override LevelAddInView GetLevelInterface()
        {
            return null;
        }

        //******************************************************
        // Remote GUI interface
        public override RemoteGuiAddInView GetRemoteGuiInterface()
        {
            return null;
        }

        //******************************************************
        // Kinematic modeling interface
        public override ModelAddInView GetModelingInterface()
        {
            return _modeling;
        }

        //******************************************************
        // AddIn user interface
        public override FrameworkElement GetAddInUI()
        {
            return null;
        }

        // INSERT DELAY
        public void InsertDelay(int ms)
        {
            // Blocks the calling thread for about ms milliseconds: a System.Timers.Timer fires on
            // a pool thread and sets the event this thread waits on. The timer is disposed after
            // the first signal, which stops its repeating Elapsed events. RequestModelUpdate and
            // OnProbeTipChanged call this with 750.
            AutoResetEvent waiter = new AutoResetEvent(false);
            System.Timers.Timer stall = new System.Timers.Timer(ms);

            stall.Elapsed += (sender, args) =>
            {
                waiter.Set();
            };

            stall.Start();
            waiter.WaitOne();
            stall.Dispose();
        }
    }
}
