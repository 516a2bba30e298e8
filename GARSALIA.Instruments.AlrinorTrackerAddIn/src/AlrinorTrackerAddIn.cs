/*
 * Connects the host application to an LMF laser tracker and acts as the hub through which the
 * probing, driving, weather, level, modeling and scanning views report. Connect opens a real or
 * simulated tracker and checks that its product number matches the requested model. It then
 * subscribes to the tracker's events and works through the startup preconditions: laser warm-up,
 * initialization and low battery. LMF events become HUD status messages and Measurement objects
 * sent through the host handlers, and live target positions drive both the graphic model and a
 * stability flag. Background loops poll the measurement status so that a point measurement
 * restarts once the target has moved and held still. Switching to a line scanner disconnects LMF
 * and switching back reconnects with SavedConnectionAttributes, while
 * isSwitchingBetweenLMFandScanning mutes the event handlers in between.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Media;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LMF.Tracker;
using LMF.Tracker.BasicTypes.BoolValue;
using LMF.Tracker.BasicTypes.Collections;
using LMF.Tracker.BasicTypes.DoubleValue;
using LMF.Tracker.BasicTypes.EnumTypes;
using LMF.Tracker.Enums;
using LMF.Tracker.ErrorHandling;
using LMF.Tracker.Inclination;
using LMF.Tracker.MeasurementResults;
using LMF.Tracker.MeasurementStatus;
using LMF.Tracker.Measurements;
using LMF.Tracker.Measurements.Profiles;
using LMF.Tracker.Meteo;
using LMF.Tracker.OVC;
using LMF.Tracker.Targets;
using LMF.Tracker.Targets.Probes.ActiveProbes;
using LMF.Tracker.Targets.Probes.ActiveProbes.TMacs;
using LMF.Tracker.Targets.Probes.ActiveProbes.TProbes;
using LMF.Tracker.Targets.Probes.ActiveProbes.Tips;
using LMF.Tracker.Targets.Probes.PassiveProbes;
using LMF.Tracker.Targets.Probes.PassiveProbes.BProbes;
using LMF.Tracker.Targets.Reflectors;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.AddInView;
using TrackerPilot.WizardRemoteControl;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.AlrinorTrackerAddIn
{
    /// <summary>
    /// Derived from InstrumentAddInView, this class sends commands to the 
    /// AddInAdapter, which passes them along to the AddIn.
    /// </summary>
    [AddIn("Alrinor AT930-960", Version = "1.0.0.0", Publisher = "Example Metrology Software", Description = "Alrinor AT930/960 Tracker Instrument Interface ")]
    public class AlrinorTrackerAddIn : InstrumentConnectAddInView
    {
        #region member data

        /// <summary>
        /// Shared by every instance because it is static, so log lines from all connected trackers
        /// go to the same "AlrinorTrackerAddIn" logger.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AlrinorTrackerAddIn");
        
        /// <summary>
        /// Threshold for TargetsOnTargetPositionChanged: a live position update is forwarded to the
        /// host only when Moved3dBeyondTolerance reports movement beyond this distance, in the same
        /// length units as the positions (millimetres after Connect sets the units). Smaller
        /// movements are dropped.
        /// </summary>
        private static double pos3dUpdateTolerance = 0.0127;
        /// <summary>
        /// Compared against the raw rotation values of 6D position updates. For a 6D target, either
        /// this rotation threshold or the position threshold being exceeded is enough to forward
        /// the update.
        /// </summary>
        private static double rotationUpdateTolerance = 0.1;//tenth of a degree

        /// <summary>Status codes the T-Scan interop reports through its scan-status callback (TScanInteractor).</summary>
        public enum LMFStatusMessages { LaserLocked, LaserNotLocked, SixD_Ok, SixD_Invalid, Scan_Started, Scan_Stopped, PhoenixIsNotRunning, CompensationMissing }

        /// <summary>Links of the tracker model (.lst), base first: the head turns on az, the telescope on el.</summary>
        public enum FBridgeLink { stand, trunk, az, el }

        /// <summary>
        /// Sub-views are created once per instance and receive this object through SetParent in
        /// Connect. Much of the code casts them back to these concrete types, so replacing one with
        /// another ProbeAddInView, DriveAddInView and so on would break those casts.
        /// </summary>
        private ProbeAddInView _probing = new AlrinorTrackerProbing();
        private DriveAddInView _driving = new AlrinorTrackerDriving();
        private WeatherStationAddInView _weather = new AlrinorTrackerWeatherStation();
        private LevelAddInView _level = new AlrinorTrackerLevel();
        private ModelAddInView _modeling = new AlrinorTrackerModeling();
        /// <summary>
        /// Set by PreconditionsOnChanged when the laser stabilizing precondition clears;
        /// InitializeTracker blocks on it before it starts initialization.
        /// </summary>
        private readonly AutoResetEvent _isLaserStabilizedEvent = new AutoResetEvent(false);
        /// <summary>
        /// Connect sets this to null for products whose name contains neither 960 nor 901.
        /// ConnectToPhoenix and ConnectToTScan replace it with an RDS or TScan scanning object,
        /// carrying the host scanner handlers over.
        /// </summary>
        private ScannerAddInView _scanning = new AlrinorTrackerScanningBase();
        /// <summary>
        /// Set at the end of InitializationFinished, whether or not initialization succeeded;
        /// WaitForInitialized blocks on it while isInitialized is false.
        /// </summary>
        private readonly AutoResetEvent _isInitEvent = new AutoResetEvent(false);

        /// <summary>
        /// Guards InitializeTracker against a second start while one is running;
        /// InitializationFinished clears it.
        /// </summary>
        private bool isInitializing = false;
        /// <summary>
        /// Starts true and goes false when Connect or PreconditionsOnChanged sees precondition
        /// 200018. While it is false, InitializeTracker waits on _isLaserStabilizedEvent.
        /// </summary>
        private bool isLaserStabilized = true;
        /// <summary>
        /// Starts true. Precondition 200004 clears it, InitializationFinished sets it from the
        /// result, and Connect's fast path sets it again.
        /// </summary>
        private bool isInitialized = true;
        /// <summary>
        /// Cleared when a measurement arrives and on ReadyToMeasure or NotReady. While it is true,
        /// PreconditionsOnChanged reports an initialization precondition instead of starting
        /// initialization.
        /// </summary>
        public bool measuringPoint = false;
        /// <summary>
        /// Tells the status handlers that a measurement was running when the status changed, for
        /// example when the beam breaks. It is cleared once the stop has been reported to the
        /// probing view.
        /// </summary>
        private bool wasMeasuring = false;
        public bool measuringLevel = false;
        /// <summary>
        /// Written by TargetsOnTargetPositionChanged and
        /// CheckStableConditionWithoutBlockingTargetPositionChangedHandler; the waiting loops and
        /// ReMeasTimerCallback read it.
        /// </summary>
        public bool isStable { get; private set; }
        private bool isConnected = false;
        /// <summary>
        /// True while LMF is being disconnected for a scanner or reconnected afterwards. Target,
        /// status, position and disconnect handlers return early while it is set, and Connect skips
        /// its first-connect steps.
        /// </summary>
        private bool isSwitchingBetweenLMFandScanning = false;
        /// <summary>
        /// Set on the first lock onto a TScan. The next StatusOnChanged is swallowed and clears it;
        /// on a 901 it also keeps PreconditionsOnChanged from posting a precondition message.
        /// </summary>
        public bool justCaughtBeamOnTScan = false;
        public bool justCaughtBeamOffTScan = false;
        /// <summary>
        /// When on, locking onto a TScan connects the scanner at once (in Connect,
        /// InitializationFinished and Targets_SelectedChanged) instead of asking the user to break
        /// the beam and lock again.
        /// </summary>
        public bool automationModeOn = false;
        /// <summary>
        /// Set after a scanner connects and cleared after LMF is reconnected. ShowSettings refuses
        /// face change, laser toggle, sleep, shutdown and wizard runs while it is set.
        /// </summary>
        private bool isRunningScanner = false;
        /// <summary>
        /// True while a wizard run has disconnected LMF. It suppresses the disconnect message and
        /// keeps Connect from repeating its first-connect steps when reconnecting afterwards.
        /// </summary>
        private bool isRunningTPWizard = false;
        /// <summary>
        /// Once either scanner connection has failed, the next Connect returns false after wiring
        /// events and clears both flags.
        /// </summary>
        private bool failedLASConnection = false;
        private bool failedTScanConnection = false;
        /// <summary>
        /// Its targType is rewritten by the target-change handlers. Connect and
        /// InitializationFinished read it to decide whether to prompt for, or start, a scanner
        /// connection.
        /// </summary>
        TargetAttributes currentTargetAttributes = new TargetAttributes();
        /// <summary>
        /// Built in Targets_TipChanged and cleared on each target change; it is appended to the
        /// info of 6D measurements.
        /// </summary>
        private string currentProbeTipInfo = "";
        /// <summary>
        /// Captured before LMF is disconnected for a scanner, and given back to the probing view
        /// after reconnecting, so the scanner session does not leave its profiles in place.
        /// </summary>
        private ActionProfiles MeasProfilesBeforeScanning;
        public LockOnToken lmfLockOnToken = new LockOnToken();
        /// <summary>
        /// Set by CheckDriveWaitingAndSet when a drive completes or fails; Connect resets it before
        /// connecting.
        /// </summary>
        public readonly AutoResetEvent _posDoneResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set when a PositionTo finishes without error. CheckPosDoneReadyCondition uses it to
        /// complete a drive that also has to wait for ReadyToMeasure.
        /// </summary>
        public bool _posDoneReceived = false;
        /// <summary>
        /// Set by CheckPosDoneReadyCondition when a wait for target ends.
        /// </summary>
        public readonly AutoResetEvent _statusReadyResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set on every ReadyToMeasure status. For trackers with 40 or 90 in the name,
        /// PositionToFinished completes a lock-after-drive only once this is true.
        /// </summary>
        public bool _statusReadyReceived = false;
        public bool _lastCommandWasDrive = false;
        /// <summary>
        /// Stores the raw LMF angles (Coordinate1 and Coordinate2) and distance, not the 360 -
        /// Coordinate1 form used for the host measurements.
        /// </summary>
        public NVectorSpheric lastUpdatedPositionSpheric = new NVectorSpheric();
        /// <summary>
        /// Loop check for 3D point scans: the first point is remembered, and a later point within
        /// loopVal of it stops the scan. Example: the first point is (0,0,0) and the fourth point
        /// is (3,4,0), at distance 5, which is within 6, so the scan is stopped.
        /// </summary>
        private bool firstLoopPosSet = false;
        private NVector firstPosForLoop = new NVector();
        public int loopPtsTaken = 0;
        public bool loopCheckOn = false;
        public double loopVal = 6;
        /// <summary>
        /// Re-armed at 2500 ms when a spatial scan with pegging enabled delivers a packet, and
        /// stopped at the start of each 3D scan packet. It fires only when packets stop arriving
        /// for that long.
        /// </summary>
        private System.Timers.Timer autoStopTimer = new System.Timers.Timer();
        /// <summary>
        /// Last point of the most recent pegging scan packet. Once checkMinMotion is on,
        /// TargetsOnTargetPositionChanged measures movement away from it against minMotionDistance.
        /// </summary>
        private NVector fixedPosForMotionCheck = new NVector();
        private double minMotionDistance = 50;
        private bool checkMinMotion = false;
        private bool minMotionAchieved = false;

        /// <summary>
        /// Written after a successful network connect or precondition handling. Wizards and scanner
        /// sessions reconnect from it, passing it to Connect both as input and as the out
        /// parameter.
        /// </summary>
        public ConnectionAttributes SavedConnectionAttributes = new ConnectionAttributes();
        /// <summary>
        /// Replaced in Connect by the file version of the LMF connection DLL when it can be read,
        /// and reported by GetSystemInfo.
        /// </summary>
        private string lmfdllVersion = "1.6.0.6706";

        private const string TPPASSWORD = "";
        /// <summary>
        /// Read once when the instance is created; RunWizard receives it as the folder of the
        /// wizard tool.
        /// </summary>
        private string pathToTrackerPilot = TrackerPilotFolder();

        /// <summary>TrackerPilot's program folder as its installation registers it (App Paths); empty when it is not installed.</summary>
        private static string TrackerPilotFolder()
        {
            const string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\TrackerPilot.exe";
            // Looks under the machine hive first and falls back to the current user. A missing key
            // or a value that is not a string gives an empty string.
            return (Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + key, "Path", null)
                    ?? Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\" + key, "Path", null)) as string ?? "";
        }

        /// <summary>
        /// Defaults for the stable check. Connect raises the default space to 0.5 for 401, 402 and
        /// 403, and CheckStableConditionWithoutBlockingTargetPositionChangedHandler always uses
        /// these defaults.
        /// </summary>
        private double defaultStableSpace = 0.1;
        private double defaultStableTime = 0.5;
        /// <summary>
        /// Active stable space and time used by TargetsOnTargetPositionChanged.
        /// WaitForLock_Move_Stable_Then_Go loads them from the "Stable Points" profile and, except
        /// on 401, 402 and 403, restores the defaults after each hold.
        /// </summary>
        private double stableSpace = 0.1;
        private double stableTime = 0.5;

        /// <summary>
        /// PopTrackerSelection blocks on this until ApplyUIwithOkButton handles the "Select
        /// Tracker" dialog.
        /// </summary>
        private readonly AutoResetEvent _selectTrackerWaiter = new AutoResetEvent(false);

        private bool tkrSelectedOK = false;
        private string selectedTracker = "";

        #endregion member data

        /// <summary>
        /// Blocks the calling thread for about ms milliseconds by waiting on an event that a timer
        /// sets. It is used inside event handlers and loops, so it stalls whichever thread calls
        /// it, including a UI thread.
        /// </summary>
        private void InsertDelay(int ms)
        {
            AutoResetEvent waiter = new AutoResetEvent(false);
            System.Timers.Timer delayTimer = new System.Timers.Timer(ms);
            delayTimer.Elapsed += (sender, args) => waiter.Set();
            delayTimer.Start();
            waiter.WaitOne();
            delayTimer.Dispose();
        }

        /// <summary>
        /// Counts a scanner switch in progress as running, so callers see the scanner as on during
        /// the whole disconnect and reconnect.
        /// </summary>
        public bool scannerOn
        {
            get
            {
                return isRunningScanner || isSwitchingBetweenLMFandScanning;
            }
        }

        public double GetPos3dUpdateTolerance()
        {
            return pos3dUpdateTolerance;
        }

        public double GetRotationUpdateTolerance()
        {
            return rotationUpdateTolerance;
        }

        #region IAddInView

        /// <summary>
        /// Starts from the attributes saved for this model ID. If none can be read, it uses a
        /// single IP address parameter with a built-in default address. The capability flags are
        /// then set from digits in the model ID.
        /// </summary>
        public override ConnectionAttributes GetConnectionParameters(string forThisModelID)
        {
            var rtn = new ConnectionAttributes();

            rtn.modelID = forThisModelID;
            rtn.hasConnectionParameters = true;
            // DeSerialize reads what Connect stored with Serialize after the last successful
            // network connection, so the last address used is offered again.
            if (!rtn.DeSerialize())
            {
                rtn.parameters.Clear();
                var ipParam = new IPAddressConnectionParameter("192.168.0.1");
                rtn.parameters.Add(ipParam);
            }

            // Model IDs containing 901 cannot be discovered on the network; every other ID,
            // including an empty one, can.
            if (!string.IsNullOrEmpty(forThisModelID) && forThisModelID.Contains("901"))
            {
                rtn.canDiscoverParameters = false;
            }
            else
            {
                rtn.canDiscoverParameters = true;
            }

            rtn.canAcceptReinitializeCommand = true;
            rtn.okToConnectMultipleInstruments = true;
            rtn.hasSimulator = true;

            // "40" matches the 401, 402 and 403 model names. For example "Alrinor AT402 Laser
            // Tracker" gets level compensation, while "Alrinor AT960 Laser Tracker" does not.
            if (!string.IsNullOrEmpty(forThisModelID) && forThisModelID.Contains("40"))
            {
                rtn.hasLevelComp = true;
            }

            return rtn;
        }

        /// <summary>
        /// For any instrument model id, instrument's addin can discover what parameters are available
        /// </summary>
        /// <returns>instrument connection info for all instruments of the type the model represents</returns>
        public override List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID)
        {
            
            // Lists the trackers TrackerFinder sees. For each one it builds attributes through
            // GetConnectionParameters and then overwrites the first parameter's address with the
            // address found. An empty model ID lists every tracker; any other ID keeps only
            // trackers whose type and the ID share the same model number.
            List<ConnectionAttributes> matches = new List<ConnectionAttributes>();
            LMF.Tracker.TrackerInfoCollection trackers = Discover();
            
            if (trackers.Count > 0)
            {
                if (string.IsNullOrEmpty(forThisModelID))
                {
                    foreach (LMF.Tracker.TrackerInfo tracker in trackers)
                    {
                        // A tracker whose type matches none of the names keeps an empty model ID
                        // and is still listed.
                        string modelID = "";
                        if (tracker.Type.Contains("AT401"))
                        {
                            modelID = "Alrinor AT401 Laser Tracker";
                        }
                        else if (tracker.Type.Contains("AT402"))
                        {
                            modelID = "Alrinor AT402 Laser Tracker";
                        }
                        else if (tracker.Type.Contains("AT403"))
                        {
                            modelID = "Alrinor AT403 Laser Tracker";
                        }
                        else if (tracker.Type.Contains("AT901"))
                        {
                            modelID = "Alrinor AT901 Laser Tracker";
                        }
                        else if (tracker.Type.Contains("AT930"))
                        {
                            modelID = "Alrinor AT930 Laser Tracker";
                        }
                        else if (tracker.Type.Contains("AT960"))
                        {
                            modelID = "Alrinor AT960 Laser Tracker";
                        }

                        logger.Debug(tracker.Name + " - " + tracker.Type + " - " + tracker.IPAddress);
                        // Assumes the first parameter is an IPAddressConnectionParameter, which
                        // holds when GetConnectionParameters has fallen back to its default
                        // parameter.
                        ConnectionAttributes ca = GetConnectionParameters(modelID);
                        ((ca.parameters[0]) as IPAddressConnectionParameter).ipAddress = tracker.IPAddress;
                        matches.Add(ca);
                    }                    
                }
                else
                {
                    // Example: forThisModelID "Alrinor AT930 Laser Tracker" keeps a tracker of
                    // type "AT930" and skips one of type "AT960" through the continue.
                    foreach (LMF.Tracker.TrackerInfo tracker in trackers)
                    {
                        string modelID = "";
                        if (tracker.Type.Contains("AT401") && forThisModelID.Contains("401"))
                        {
                            modelID = "Alrinor AT401 Laser Tracker";
                        }
                        else if (tracker.Type.Contains("AT402") && forThisModelID.Contains("402"))
                        {
                            modelID = "Alrinor AT402 Laser Tracker";
                        }
                        else if (tracker.Type.Contains("AT403") && forThisModelID.Contains("403"))
                        {
                            modelID = "Alrinor AT403 Laser Tracker";
                        }
                        else if (tracker.Type.Contains("AT901") && forThisModelID.Contains("901"))
                        {
                            modelID = "Alrinor AT901 Laser Tracker";
                        }
                        else if (tracker.Type.Contains("AT930") && forThisModelID.Contains("930"))
                        {
                            modelID = "Alrinor AT930 Laser Tracker";
                        }
                        else if (tracker.Type.Contains("AT960") && forThisModelID.Contains("960"))
                        {
                            modelID = "Alrinor AT960 Laser Tracker";
                        }
                        else
                        {
                            continue;
                        }

                        logger.Debug(tracker.Name + " - " + tracker.Type + " - " + tracker.IPAddress);
                        ConnectionAttributes ca = GetConnectionParameters(modelID);
                        ((ca.parameters[0]) as IPAddressConnectionParameter).ipAddress = tracker.IPAddress;
                        matches.Add(ca);
                    }
                }
                
            }
            return matches;
        }

        /// <summary>
        /// Defines the units used by the instrument the addin represents
        /// </summary>
        /// <returns>units enum for the instrument</returns>
        public override UnitsProfile GetInstrumentUnitsProfile()
        {
            // These units must agree with the LMF unit settings applied in Connect (degrees,
            // millimetres, Celsius, millibar).
            return new UnitsProfile { AngleUnits = UnitOfAngle.UnitType.Degree,
                                      LengthUnits = UnitOfLength.UnitType.Millimeter,
                                      TemperatureUnits = UnitOfTemperature.UnitType.Celsius,
                                      PressureUnits = UnitOfPressure.UnitType.MilliBar 
            };
        }

        /// <summary>
        /// (Flow does not allow pass by reference or multiple return values, soboth connectionOK and connectedParams are returned.) 
        /// Takes connection parameters, creates instrument connection or simulated connection, 
        /// returns connection info AND gets driving interface, calls host method to pass it
        /// </summary>
        /// <param name="inputParams"></param>
        /// <param name="connectedParams"></param>
        /// <param name="conStatus"></param>
        /// <returns>whether connection successful</returns>
        public override bool Connect(ConnectionAttributes inputConnectionAttributes, out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus)
        {
            // The out copy is created first. A reconnect that passes SavedConnectionAttributes as
            // both arguments therefore replaces that field with a new copy at once, while the
            // input still refers to the old object.
            connectedConnectionAttributes = new ConnectionAttributes(inputConnectionAttributes);
            conStatus = new StatusChangedEventArgs();
            System.Net.IPAddress ip = new System.Net.IPAddress(200);
            logger.Trace("Beginning to connect to Alrinor Tracker");

            if (!isSwitchingBetweenLMFandScanning && !isRunningTPWizard)
            {
                // Only on a first connect: asynchronous LMF events are routed to the main
                // dispatcher. Internal reconnects after a scanner session or a wizard keep the
                // context already set.
                AsyncOperationManager.SynchronizationContext = new DispatcherSynchronizationContext(MainDispatcher);
            }

            this._posDoneResetEvent.Reset();
            IPAddressConnectionParameter ipParam = inputConnectionAttributes.parameters[0] as IPAddressConnectionParameter;
            // This parse only feeds the log; the network branch below parses the address again
            // before using it.
            if(System.Net.IPAddress.TryParse(ipParam?.ipAddress, out ip))
            {
                logger.Trace("ip successfully parsed to " + ip?.ToString());
            }
            else
            {
                logger.Trace("ip could not be parsed!");
            }
            
            // Simulator connections skip the address check and are not serialized. The number in
            // the model ID picks the simulator, and any ID without 401, 402, 403, 901 or 930 gets
            // the 960 simulator.
            if (inputConnectionAttributes.runSimulator)
            {
                if (inputConnectionAttributes.modelID.Contains("401"))
                {
                    AlrinorMF.Tkr = new Connection().Connect("at401simulator");
                }
                else if (inputConnectionAttributes.modelID.Contains("402"))
                {
                    AlrinorMF.Tkr = new Connection().Connect("at402simulator");
                }
                else if (inputConnectionAttributes.modelID.Contains("403"))
                {
                    AlrinorMF.Tkr = new Connection().Connect("at403simulator");
                }
                else if (inputConnectionAttributes.modelID.Contains("901"))
                {
                    AlrinorMF.Tkr = new Connection().Connect("at901simulator");
                }
                else if (inputConnectionAttributes.modelID.Contains("930"))
                {
                    AlrinorMF.Tkr = new Connection().Connect("at930simulator");
                }
                else
                {
                    AlrinorMF.Tkr = new Connection().Connect("at960simulator");
                }

            }
            else if (ipParam?.ipAddress != null && System.Net.IPAddress.TryParse(ipParam.ipAddress, out ip))
            {
                try
                {
                    logger.Trace("LMF try connection to ip " + ipParam.ipAddress);
                    AlrinorMF.Tkr = new Connection().Connect(ipParam.ipAddress);
                }
                catch (LmfException ex)
                {
                    string sMessage = "Following Exceptions were thrown:\n\n";
                    sMessage += ex.Number + " " + ex.Title + "\n" + ex.Message;
                    logger.Debug(sMessage);
                    conStatus.hudStat = hudStatusType.error;
                    // For LMF exception 10011 the title, message and solution are shown, the call
                    // waits 1.5 s so the message can be read, and the returned status is
                    // downgraded from error to information.
                    if (ex.Number == 10011)
                    {
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Title + Environment.NewLine + ex.Message + Environment.NewLine + ex.Solution,false);
                        InsertDelay(1500);
                        conStatus.hudStat = hudStatusType.information;
                    }
                    conStatus.generalStatusMsg = ex.Message;
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF Connect Exception",false);
                    logger.Debug("LMF Connect Exception");
                    conStatus.hudStat = hudStatusType.error;
                    conStatus.generalStatusMsg = "LMF Connect Exception";
                    return false;
                }

                {
                    // Saved only after a network connect succeeds, so GetConnectionParameters
                    // offers this address next time and internal reconnects reuse it.
                    inputConnectionAttributes.Serialize();
                    SavedConnectionAttributes.SetEqualTo(inputConnectionAttributes);
                }
            }
            else
            {
                // Reached when there is no IP parameter, its address is null, or it does not
                // parse.
                conStatus.hudStat = hudStatusType.error;
                conStatus.generalStatusMsg = "Invalid IP address";
                return false;
            }
            // Only the digits of both names are compared. Example: "Alrinor AT960 Laser Tracker"
            // gives 960, which must equal the digits of ProductName. If either name has no digits
            // the parse fails, and the substring check below is used instead.
            string fltrdModelNumberStr = new string (inputConnectionAttributes.modelID.Where(Char.IsDigit).ToArray());
            
            // Example: a product name "AT930" filters to "930". Requesting "Alrinor AT960 Laser
            // Tracker" gives 960, which does not match, so the connection is closed and false is
            // returned.
            string connectedModelNumberStr = new string(AlrinorMF.Tkr.ProductName.Where(Char.IsDigit).ToArray());
            int fltrdModelNumber = 0;
            int connectedModelNumber = 0;
            bool success = Int32.TryParse(fltrdModelNumberStr, out fltrdModelNumber);
            if (success)
            {
                success = Int32.TryParse(connectedModelNumberStr, out connectedModelNumber);
            }
            if (success)
            {
                if (fltrdModelNumber == connectedModelNumber)
                {
                    connectedConnectionAttributes.modelID = inputConnectionAttributes.modelID;
                }
                else
                {
                    // Reports the product actually found, so the host can see which model the
                    // address belongs to.
                    connectedConnectionAttributes.modelID = "Alrinor " + AlrinorMF.Tkr.ProductName + " Laser Tracker";
                    conStatus.hudStat = hudStatusType.error;
                    AlrinorMF.Tkr.Disconnect();
                    return false;
                }
            }
            else if ((AlrinorMF.Tkr.ProductName.Contains("401") && inputConnectionAttributes.modelID.Contains("401")) ||
                (AlrinorMF.Tkr.ProductName.Contains("402") && inputConnectionAttributes.modelID.Contains("402")) ||
                (AlrinorMF.Tkr.ProductName.Contains("403") && inputConnectionAttributes.modelID.Contains("403")) ||
                (AlrinorMF.Tkr.ProductName.Contains("901") && inputConnectionAttributes.modelID.Contains("901")) ||
                (AlrinorMF.Tkr.ProductName.Contains("930") && inputConnectionAttributes.modelID.Contains("930")) ||
                (AlrinorMF.Tkr.ProductName.Contains("960") && inputConnectionAttributes.modelID.Contains("960")))
            {
                connectedConnectionAttributes.modelID = inputConnectionAttributes.modelID;
            }
            else
            {
                connectedConnectionAttributes.modelID = "Alrinor " + AlrinorMF.Tkr.ProductName + " Laser Tracker";
                conStatus.hudStat = hudStatusType.error;
                AlrinorMF.Tkr.Disconnect();
                return false;
            }
            try
            {
                logger.Trace("Alrinor is looking for : " + AddInBaseDirectory + @"\AddIns\AlrinorTrackerAddIn\LMF.Tracker.Connection.dll");
                // Reads the version of the LMF DLL shipped with the add-in for GetSystemInfo. A
                // missing file is only logged and leaves the previous version string.
                FileVersionInfo LMFInfo = FileVersionInfo.GetVersionInfo(AddInBaseDirectory + @"\AddIns\AlrinorTrackerAddIn\LMF.Tracker.Connection.dll");
                lmfdllVersion = LMFInfo?.FileVersion ?? "";
                // A version of three characters or fewer is treated as unreadable and the built-in
                // default is restored.
                if (lmfdllVersion == null || (lmfdllVersion.Length <= 3))
                {
                    lmfdllVersion = "1.6.0.6706";
                }
                logger.Trace("File: " + LMFInfo?.FileDescription + "\nVersion number: " + lmfdllVersion);
            }
            catch(Exception ex)
            {
                logger.Trace("Alrinor is could not find LMF.Tracker.Connection.dll in " + AddInBaseDirectory + @"\AddIns\AlrinorTrackerAddIn\",ex);
            }

            if (AlrinorMF.Tkr != null)
            {
                // Parent links are set only on a first connect; reconnects after scanning or a
                // wizard reuse the sub-views as they are.
                if (!isSwitchingBetweenLMFandScanning && !isRunningTPWizard)
                {
                    ((AlrinorTrackerModeling)_modeling).SetParent(this);
                    ((AlrinorTrackerProbing)_probing).SetParent(this);
                    ((AlrinorTrackerDriving)_driving).SetParent(this);
                    ((AlrinorTrackerLevel)_level).SetParent(this);
                    ((AlrinorTrackerWeatherStation)_weather).SetParent(this);
                }
                
                
                // Disconnect removes exactly this set of handlers. Every scanner switch and wizard
                // run goes through Disconnect and then Connect, so a handler added here but not
                // removed there would be attached twice after the next reconnect.
                AlrinorMF.Tkr.ErrorArrived += LMFTkrOnErrorArrived;
                AlrinorMF.Tkr.InformationArrived += LMFTkrOnInformationArrived;
                AlrinorMF.Tkr.WarningArrived += LMFTkrOnWarningArrived;

                AlrinorMF.Tkr.Measurement.Status.Changed += StatusOnChanged;
                AlrinorMF.Tkr.Measurement.Status.Preconditions.Changed += PreconditionsOnChanged;
                AlrinorMF.Tkr.InitializeFinished += InitializationFinished;
                AlrinorMF.Tkr.Measurement.MeasurementArrived += MeasurementArrived;
                AlrinorMF.Tkr.Targets.SelectedChanged += Targets_SelectedChanged;
                AlrinorMF.Tkr.Targets.PreSelectedChanged += Targets_PreSelectedChanged;
                AlrinorMF.Tkr.Targets.ActiveTipChanged += Targets_TipChanged;
                AlrinorMF.Tkr.Targets.TargetPositionChanged += TargetsOnTargetPositionChanged;
                AlrinorMF.Tkr.PositionToFinished += PositionToFinished;
                AlrinorMF.Tkr.PositionToTargetFinished += PositionToFinished;
                AlrinorMF.Tkr.TargetSearch.Finished += TargetSearchFinished;
                AlrinorMF.Tkr.MeteoStation.EnvironmentalValuesChanged += OnWeatherConditionsChanged;

                // Inclination, power status and quick release are subscribed only when the
                // connected tracker provides them; Disconnect applies the same null checks.
                if (AlrinorMF.Tkr.InclinationSensor.Monitoring != null)
                {
                    AlrinorMF.Tkr.InclinationSensor.Monitoring.InclinationChanged += OnInclinationChanged;
                }
                if(AlrinorMF.Tkr.PowerSource.ControllerPowerStatus != null)
                { 
                    AlrinorMF.Tkr.PowerSource.ControllerPowerStatus.Level.Changed    += OnControllerPowerSourceStatusChanged;
                    AlrinorMF.Tkr.PowerSource.ControllerPowerStatus.RunsOn.Changed   += OnControllerPowerSourceChanged;
                }
                if(AlrinorMF.Tkr.PowerSource.SensorPowerStatus != null)
                { 
                    AlrinorMF.Tkr.PowerSource.SensorPowerStatus.Level.Changed        += OnSensorPowerSourceStatusChanged;
                    AlrinorMF.Tkr.PowerSource.SensorPowerStatus.RunsOn.Changed       += OnSensorPowerSourceChanged;
                }

                AlrinorMF.Tkr.OverviewCamera.WPFBitmapImageArrived += OnCameraImageArrived;
                if (AlrinorMF.Tkr.QuickRelease != null)
                {
                    AlrinorMF.Tkr.QuickRelease.Changed += OnQuickReleaseChanged;
                }
                AlrinorMF.Tkr.Disconnected += OnDisconnected;
                // The scanning interface is dropped for every product except the 960 and 901, so
                // GetScanningInterface returns null for them.
                if (!AlrinorMF.Tkr.ProductName.Contains("960") && !AlrinorMF.Tkr.ProductName.Contains("901"))
                {
                    _scanning = null;
                }
                // On a 960 an open quick release is reported as an error; OnQuickReleaseChanged
                // clears the message when it closes.
                if(AlrinorMF.Tkr.ProductName.Contains("960") && AlrinorMF.Tkr.QuickRelease?.Value == false)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Quick Release is Open" + Environment.NewLine + "Close the Quick Release", false);
                }
                // Replays the current status and target so that state is set without waiting for
                // the next event. StatusOnChanged ignores the call while isConnected is false or a
                // scanner switch is under way.
                StatusOnChanged(null, AlrinorMF.Tkr.Measurement.Status.Value);
                if (AlrinorMF.Tkr.Targets.Selected == null)
                {
                    Targets_PreSelectedChanged(null, AlrinorMF.Tkr.Targets.PreSelected);
                }
                else
                {
                    Targets_SelectedChanged(null, AlrinorMF.Tkr.Targets.Selected);
                }
                logger.Debug("ConnectionAttributes modelID = " + connectedConnectionAttributes.modelID);

                ((AlrinorTrackerProbing)_probing).RegisterAlrinorProbeEventHandler();
                // These LMF units must agree with GetInstrumentUnitsProfile. Spherical coordinates
                // give Coordinate1 as the horizontal angle, Coordinate2 as the vertical angle and
                // Coordinate3 as the distance, which the measurement handlers convert with theta =
                // 360 - Coordinate1. Rotations come as ZYX Euler angles for
                // Adjust6DMeasRotationAngles.
                AlrinorMF.Tkr.Settings.Units.TemperatureUnit = LMF.Units.ETemperatureUnit.Celsius;
                AlrinorMF.Tkr.Settings.Units.PressureUnit = LMF.Units.EPressureUnit.Millibar;
                AlrinorMF.Tkr.Settings.Units.AngleUnit = LMF.Units.EAngleUnit.Degrees;
                AlrinorMF.Tkr.Settings.Units.LengthUnit = LMF.Units.ELengthUnit.Millimeter;
                AlrinorMF.Tkr.Settings.Units.HumidityUnit = LMF.Units.EHumidityUnit.Percent;
                AlrinorMF.Tkr.Settings.Units.TimeUnit = LMF.Units.ETimeUnit.Microsecond;
                AlrinorMF.Tkr.Settings.Units.PercentUnit = LMF.Units.EPercentUnit.Percent;
                AlrinorMF.Tkr.Settings.CoordinateType = LMF.Units.ECoordinateType.Spherical;
                AlrinorMF.Tkr.Settings.RotationType = LMF.Units.ERotationType.EulerZYX;

                // After a failed scanner connection, the next LMF reconnect is reported as a
                // failure, even though events are wired and the units are set.
                if (failedLASConnection || failedTScanConnection)
                {
                    failedLASConnection = false;
                    failedTScanConnection = false;
                    return false;
                }
                // Switches level compensation to the requested setting when the tracker supports
                // it and its current state differs.
                AlrinorTrackerLevel levelInterface = _level as AlrinorTrackerLevel;
                if (levelInterface != null && levelInterface.HasLevelCompensation(AlrinorMF.Tkr.ProductName) && (connectedConnectionAttributes.setLevelCompOn != levelInterface.IsLevelCompOn()))
                {
                    levelInterface.ToggleLevelCompensation(inputConnectionAttributes.setLevelCompOn);
                }
                // The connected message goes out only on a first connect; internal reconnects
                // report their own status.
                if (!isSwitchingBetweenLMFandScanning && !isRunningTPWizard)
                {
                    SendHUDStatusMsg(hudStatusType.connected);
                }
                if (AlrinorMF.Tkr.ProductName.Contains("401") || AlrinorMF.Tkr.ProductName.Contains("402") || AlrinorMF.Tkr.ProductName.Contains("403"))
                {
                    // Also read by CheckStableConditionWithoutBlockingTargetPositionChangedHandler
                    // and by the stable-time adjustment, so these models need movement beyond 0.5
                    // to count as unstable.
                    this.defaultStableSpace = 0.5; //0.5mm for 401 402 403
                }

                // Fast path: no preconditions and a warmed-up laser. A tracker that does not
                // report warm-up (null) counts as warmed up.
                if (AlrinorMF.Tkr.Measurement.Status.Preconditions.Count <= 0 && AlrinorMF.Tkr?.Laser?.IsLaserWarmedUp?.Value != false)
                {
                    isConnected = true;
                    isInitialized = true;
                    conStatus.hudStat = hudStatusType.connected;
                    UpdateHUDStatusBeamState(false);
                    // A reconnect after a scanner session keeps SavedConnectionAttributes as they
                    // are and only posts an information status.
                    if (isSwitchingBetweenLMFandScanning)
                    {
                        SendHUDStatusMsg(hudStatusType.information);
                    }
                    else
                    {
                        SavedConnectionAttributes.SetEqualTo(connectedConnectionAttributes);
                    }

                    logger.Info("No Preconditions, returning from Connect");
                    ReadAndSendWeatherInfo();
                    ReadAndSendPowerSourceInfo();

                    string errMsg = "";
                    // When the current target is a scanner, the user is asked to break the beam
                    // and lock again, because Targets_SelectedChanged connects the scanner on that
                    // second lock. In automation mode a TScan is connected straight away instead.
                    if (currentTargetAttributes.targType == targetType.tt_linescanner_LAS)
                    {
                        SendHUDStatusMsg(hudStatusType.information);
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "Break beam and lock again on LAS to connect the scanner.", false);
                    }
                    else if (currentTargetAttributes.targType == targetType.tt_linescanner_tscan)
                    {
                        if (!automationModeOn)
                        {
                            SendHUDStatusMsg(hudStatusType.information);
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "Break beam and lock again on TScan to connect the scanner.", false);
                        }
                        else if (!ConnectToTScan(out errMsg))
                        {
                            // The flag makes the next Connect, run during the scanner switch-back,
                            // return false after wiring events, which then clears the flag.
                            failedTScanConnection = true;
                            conStatus.hudStat = hudStatusType.information;
                            conStatus.generalStatusMsg = errMsg;
                            return false;
                        }

                    }
                    return true;
                }
                string prcnMsg = "";
                string laserWaitingString;
                // Startup preconditions are checked in order. The first one that is 200035, 200018
                // or 200004 decides the result, and Connect returns true with the matching status.
                // Any other precondition falls through to WaitForInitialized.
                foreach (LMF.Tracker.MeasurementStatus.MeasurementPrecondition precon in AlrinorMF.Tkr.Measurement.Status.Preconditions)
                {
                    logger.Debug("Startup, " + precon.Title + "::" + precon.Description + "::" + precon.Solution);
                    if (precon.Number == 200035)
                    {
                        //LOW BATTERY
                        prcnMsg = conStatus.generalStatusMsg = precon.Title + Environment.NewLine + precon.Description + Environment.NewLine + precon.Solution;
                        // The connection is kept and counted as successful; the precondition text
                        // goes to the HUD and into conStatus.
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.precondition, prcnMsg,false);
                        
                        SavedConnectionAttributes.SetEqualTo(connectedConnectionAttributes);
                        ReadAndSendWeatherInfo();
                        ReadAndSendPowerSourceInfo();
                        isConnected = true;
                        return true;
                    }
                    else if (precon.Number == 200018)
                    {
                        prcnMsg = conStatus.generalStatusMsg = precon.Title + Environment.NewLine + precon.Description + Environment.NewLine + precon.Solution;
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForLaserStabilize, prcnMsg, true);
                        // With this flag false, any later InitializeTracker waits until
                        // PreconditionsOnChanged reports the laser stable.
                        isLaserStabilized = false;
                        logger.Debug("LLLLLLLL STABILIZING!! Connect Precons: " + prcnMsg);
                        SavedConnectionAttributes.SetEqualTo(connectedConnectionAttributes);
                        ReadAndSendWeatherInfo();
                        ReadAndSendPowerSourceInfo();
                        isConnected = true;
                        return true;
                    }
                    else if (precon.Number == 200004)
                    {
                        //MUST CALL INITIALIZE
                        isInitialized = false;
                        // Only trackers other than 960 and 930 start initialization automatically
                        // here. The others keep isInitialized false until the host calls
                        // Reinitialize or PreconditionsOnChanged sees 200004 again.
                        if (!AlrinorMF.Tkr.ProductName.Contains("960") && !AlrinorMF.Tkr.ProductName.Contains("930"))
                        {
                            CallInitTracker();
                        }
                        SavedConnectionAttributes.SetEqualTo(connectedConnectionAttributes);
                        ReadAndSendWeatherInfo();
                        ReadAndSendPowerSourceInfo();
                        isConnected = true;
                        return true;
                    }
                }
                // Reached only with preconditions other than the three handled above. If the
                // tracker is not initialized, this call blocks until InitializationFinished sets
                // _isInitEvent.
                if (WaitForInitialized(out laserWaitingString))
                {
                    switch (AlrinorMF.Tkr.Measurement.Status.Value)
                    {
                        case (EMeasurementStatus.ReadyToMeasure):
                            conStatus.hudStat = hudStatusType.ready;
                            SendHUDStatusMsg(hudStatusType.ready);
                            break;

                        case (EMeasurementStatus.NotReady):
                            conStatus.hudStat = hudStatusType.information;
                            SendHUDStatusMsg(hudStatusType.information);
                            break;

                        default:
                            conStatus.hudStat = hudStatusType.information;
                            break;
                    }
                    conStatus.generalStatusMsg = laserWaitingString;
                    SavedConnectionAttributes.SetEqualTo(connectedConnectionAttributes);
                    ReadAndSendWeatherInfo();
                    ReadAndSendPowerSourceInfo();
                    // Scanner prompts are given only once all preconditions have cleared.
                    if (AlrinorMF.Tkr.Measurement.Status.Preconditions.Count <= 0)
                    {
                        string errMsg = "";
                        if (currentTargetAttributes.targType == targetType.tt_linescanner_LAS)
                        {
                            SendHUDStatusMsg(hudStatusType.information);
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "Break beam and lock again on LAS to connect the scanner.", false);
                        }
                        else if (currentTargetAttributes.targType == targetType.tt_linescanner_tscan)
                        {
                            if (!automationModeOn)
                            {
                                SendHUDStatusMsg(hudStatusType.information);
                                SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "Break beam and lock again on TScan to connect the scanner.", false);
                            }
                            else if (!ConnectToTScan(out errMsg))
                            {
                                failedTScanConnection = true;
                                conStatus.hudStat = hudStatusType.information;
                                conStatus.generalStatusMsg = errMsg;
                                return false;
                            }

                        }
                    }
                    return true;
                }
                else
                {
                    conStatus.hudStat = hudStatusType.information;
                    conStatus.generalStatusMsg = String.IsNullOrWhiteSpace(prcnMsg) ? laserWaitingString : prcnMsg;
                    return false;
                }

            }

            return false;
        }

        /// <summary>
        /// Marks the instrument connected, then blocks on _isInitEvent while isInitialized is
        /// false. It returns true in every path; statStrg is "Not Initialized" when initialization
        /// finished with an exception.
        /// </summary>
        private bool WaitForInitialized(out string statStrg)
        {
            if (isSwitchingBetweenLMFandScanning || isRunningTPWizard)
            {
                SendHUDStatusMsg(hudStatusType.connected);
            }
            isConnected = true;
            if (!isInitialized)
            {
                logger.Debug("FinishConnection, have to wait for initialization to finish");
                _isInitEvent.WaitOne();
            }
            logger.Debug("FINISHED CONNECTION");
            statStrg = isInitialized ? "" : "Not Initialized";
            return true;
        }

        /// <summary>
        /// called by host when they want instrument to initialize; only tracker with associated special function, others no-op
        /// </summary>
        /// <returns>true if available and successful</returns>
        public override bool Reinitialize()
        {
            CallInitTracker();
            return isInitialized;
        }

        public override void RequestModelUpdate()
        { 
        }

        /// <summary>
        /// Fire-and-forget wrapper so that Connect and the precondition handler can start
        /// initialization without awaiting it.
        /// </summary>
        private async void CallInitTracker()
        {
            await InitializeTracker();
            return;
        }

        /// <summary>
        /// called by connect to see if tracker can supply weather info. must call on gui thread.
        /// </summary>
        /// <returns></returns>
        public bool ReadAndSendWeatherInfo()
        {
            WeatherStationData weather = new WeatherStationData();
            if (!ReadWeather(out weather))
            {
                return false;
            }

            ((AlrinorTrackerWeatherStation)_weather).OnWeatherConditionsChanged(weather);
            return true;
        }

        /// <summary>
        /// Builds the power report for the host. A 960 or 930 reports the controller alone, and
        /// names containing 40 report sensor and controller together. Other products send nothing.
        /// The report is rebuilt in full on every power event.
        /// </summary>
        private void ReadAndSendPowerSourceInfo()
        {
            if (AlrinorMF.Tkr.ProductName.Contains("960") || AlrinorMF.Tkr.ProductName.Contains("930"))
            {
                PowerObject controller = new PowerObject("Controller", PowerType.Mains, 100);
                // The null-conditional chain gives null when the tracker, power source or
                // controller status is missing, and then nothing is sent.
                var value = AlrinorMF.Tkr?.PowerSource?.ControllerPowerStatus?.RunsOn.Value;
                if (!value.HasValue) return;
                switch (value)
                {
                    case (EPowerSource.Unknown):
                        // An unknown controller source is still wrapped in a PowerSource, but with
                        // a null power object.
                        controller = null;
                        break;

                    case (EPowerSource.ExternalBattery):
                        controller.SetType(PowerType.Battery);
                        controller.SetPowerLevel(AlrinorMF.Tkr.PowerSource.ControllerPowerStatus.Level.Value);
                        break;

                    case (EPowerSource.AC):
                        controller.SetType(PowerType.Mains);
                        break;

                    case EPowerSource.InternalBattery:
                        controller.SetType(PowerType.Battery);
                        controller.SetPowerLevel(AlrinorMF.Tkr.PowerSource.SensorPowerStatus.Level.Value);
                        break;
                }

                PowerSource controllersPowerSrc = new PowerSource(controller);
                _hostConnectEventHandlers.OnPowerSourceInfo(controllersPowerSrc);
            }

            if (AlrinorMF.Tkr.ProductName.Contains("40"))
            {
                PowerObject sensor = new PowerObject("Sensor", PowerType.Mains, 100);
                EPowerSource sensorPower = AlrinorMF.Tkr.PowerSource.SensorPowerStatus.RunsOn.Value;
                switch (sensorPower)
                {
                    case (EPowerSource.ExternalBattery):
                        sensor.SetType(PowerType.Battery);
                        sensor.SetPowerLevel(AlrinorMF.Tkr.PowerSource.SensorPowerStatus.Level.Value);
                        break;

                    case (EPowerSource.AC):
                        sensor.SetType(PowerType.Mains);
                        break;

                    case (EPowerSource.InternalBattery):
                        sensor.SetType(PowerType.Battery);
                        sensor.SetPowerLevel(AlrinorMF.Tkr.PowerSource.SensorPowerStatus.Level.Value);
                        break;

                    // An unknown sensor source sends a single combined "Sensor, Controller" entry
                    // and skips the controller query.
                    case (EPowerSource.Unknown):
                        sensor.SetName("Sensor, Controller");
                        PowerSource aggregatePower = new PowerSource(sensor);
                        _hostConnectEventHandlers.OnPowerSourceInfo(aggregatePower);
                        return;
                }

                PowerObject controller = new PowerObject("Controller", PowerType.Mains, 100);
                EPowerSource controllerPower = AlrinorMF.Tkr.PowerSource.ControllerPowerStatus.RunsOn.Value;
                switch (controllerPower)
                {
                    case (EPowerSource.ExternalBattery):
                        controller.SetType(PowerType.Battery);
                        controller.SetPowerLevel(AlrinorMF.Tkr.PowerSource.ControllerPowerStatus.Level.Value);
                        break;

                    case (EPowerSource.AC):
                        controller.SetType(PowerType.Mains);
                        break;

                    case (EPowerSource.InternalBattery):
                        controller.SetType(PowerType.Battery);
                        controller.SetPowerLevel(AlrinorMF.Tkr.PowerSource.ControllerPowerStatus.Level.Value);
                        break;
                }

                PowerSource power = new PowerSource(sensor);
                power.PowerObjects.Add(controller);
                _hostConnectEventHandlers.OnPowerSourceInfo(power);
            }
        }
        /// <summary>
        /// Compares the installed firmware version string with a major.minor pair.
        /// </summary>
        public bool TrackerFWandSDKVersionsAreAtLeast(int majorVersionIn, int minorVersionIn)
        {
            bool fwVersionCheck = VersionIsGreaterThanOrEqualTo(AlrinorMF.Tkr.InstalledFirmware, majorVersionIn, minorVersionIn);
            bool sdkVersionCheck = true;
            return (fwVersionCheck && sdkVersionCheck);
        }
        private bool VersionIsGreaterThanOrEqualTo(string installedVersion, int majorVersionIn, int minorVersionIn)
        {
            // Reads the characters at index 0 and 2 as major and minor digits. Example: "3.4"
            // against (3, 2) gives 3 == 3 and 4 >= 2, so the result is true. Against (4, 0) it
            // gives 3 < 4, so false.
            int majorVersionCheckedAgainst = (int)char.GetNumericValue(installedVersion[0]);
            int minorVersionCheckedAgainst = (int)char.GetNumericValue(installedVersion[2]);

            if (majorVersionCheckedAgainst > majorVersionIn)
            {
                return true;
            }
            else if ((majorVersionCheckedAgainst == majorVersionIn) && (minorVersionCheckedAgainst >= minorVersionIn))
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Stops any measurement, removes the handlers Connect added, closes an active scanner
        /// session, and disconnects the tracker. With no tracker it returns true at once. An
        /// LmfException while disconnecting returns false and leaves isConnected unchanged.
        /// </summary>
        public override bool Disconnect()
        {
            if (AlrinorMF.Tkr == null) return true;

            if (AlrinorMF.Tkr.Measurement.MeasurementInProgress.Value)
            {
                StopMeasurement();
            }

            AlrinorMF.Tkr.ErrorArrived -= LMFTkrOnErrorArrived;
            AlrinorMF.Tkr.InformationArrived -= LMFTkrOnInformationArrived;
            AlrinorMF.Tkr.WarningArrived -= LMFTkrOnWarningArrived;

            ((AlrinorTrackerProbing)_probing)?.UnRegisterAlrinorProbeEventHandler();

            AlrinorMF.Tkr.Measurement.Status.Changed -= StatusOnChanged;

            AlrinorMF.Tkr.Measurement.Status.Preconditions.Changed -= PreconditionsOnChanged;
            AlrinorMF.Tkr.InitializeFinished -= InitializationFinished;
            AlrinorMF.Tkr.Measurement.MeasurementArrived -= MeasurementArrived;
            AlrinorMF.Tkr.Targets.SelectedChanged -= Targets_SelectedChanged;
            AlrinorMF.Tkr.Targets.PreSelectedChanged -= Targets_PreSelectedChanged;
            AlrinorMF.Tkr.Targets.ActiveTipChanged -= Targets_TipChanged;
            AlrinorMF.Tkr.Targets.TargetPositionChanged -= TargetsOnTargetPositionChanged;
            AlrinorMF.Tkr.PositionToFinished -= PositionToFinished;
            AlrinorMF.Tkr.PositionToTargetFinished -= PositionToFinished;
            AlrinorMF.Tkr.TargetSearch.Finished -= TargetSearchFinished;
            AlrinorMF.Tkr.MeteoStation.EnvironmentalValuesChanged -= OnWeatherConditionsChanged;

            if (AlrinorMF.Tkr.InclinationSensor.Monitoring != null)
            {
                AlrinorMF.Tkr.InclinationSensor.Monitoring.InclinationChanged -= OnInclinationChanged;
            }
            if (AlrinorMF.Tkr.PowerSource.ControllerPowerStatus != null)
            {
                AlrinorMF.Tkr.PowerSource.ControllerPowerStatus.Level.Changed -= OnControllerPowerSourceStatusChanged;
                AlrinorMF.Tkr.PowerSource.ControllerPowerStatus.RunsOn.Changed -= OnControllerPowerSourceChanged;
            }
            if (AlrinorMF.Tkr.PowerSource.SensorPowerStatus != null)
            {
                AlrinorMF.Tkr.PowerSource.SensorPowerStatus.Level.Changed -= OnSensorPowerSourceStatusChanged;
                AlrinorMF.Tkr.PowerSource.SensorPowerStatus.RunsOn.Changed -= OnSensorPowerSourceChanged;
            }
            AlrinorMF.Tkr.OverviewCamera.WPFBitmapImageArrived -= OnCameraImageArrived;
            if (AlrinorMF.Tkr.QuickRelease != null)
            {
                AlrinorMF.Tkr.QuickRelease.Changed -= OnQuickReleaseChanged;
            }

            try
            {
                // The scanner session is closed before the LMF connection. A TScan session is
                // reported to the user as ready for reconnection, and a system sound is played
                // after the tracker disconnects.
                AlrinorRDSScanning rdsScanning = _scanning as AlrinorRDSScanning;
                AlrinorTScanScanning tscanScanning = _scanning as AlrinorTScanScanning;

                if (rdsScanning != null && rdsScanning.ConnectedToScanner) rdsScanning.DisconnectFromPhoenix();
                else if(tscanScanning != null && tscanScanning.ConnectedToScanner)
                {
                    if (tscanScanning.DisconnectFromTScan())
                    {
                        SendHUDStatusMsg(hudStatusType.information);
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "You may now reconnect to the tracker at any time.", false);
                        isSwitchingBetweenLMFandScanning = false;
                    }
                    AlrinorMF.Tkr.Disconnect();
                    SoundPlayer embeddedSound = new SoundPlayer(@"c:\Windows\Media\Windows Hardware Remove.wav");
                    embeddedSound.Play();
                }
                else AlrinorMF.Tkr.Disconnect();
            }
            catch (LmfException ex)
            {
                string sMessage = "Disconnect Exception thrown:\n\n";
                sMessage += ex.Number + " " + ex.Title + "\n" + ex.Message;
                logger.Debug(sMessage);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Message,true);
                return false;
            }
            isConnected = false;
            return true;
        }

        /// <summary>
        /// True only when LMF is connected and no scanner session, scanner switch or wizard run is
        /// holding the tracker.
        /// </summary>
        public bool IsLMFConnected()
        {
            AlrinorRDSScanning rdsScanning = _scanning as AlrinorRDSScanning;
            AlrinorTScanScanning tscanScanning = _scanning as AlrinorTScanScanning;
            return (isConnected && !((rdsScanning != null) && rdsScanning.ConnectedToScanner) && !((tscanScanning != null) && tscanScanning.ConnectedToScanner) && !isRunningTPWizard && !isSwitchingBetweenLMFandScanning);
        }

        public void SendInstrumentName(string name)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs sEArgs = new StatusChangedEventArgs();
                sEArgs.instrumentName = name;

                _hostConnectEventHandlers.OnStatusChangedHandler(sEArgs);
                logger.Debug("AddIn Sending Instrument Name: " + name);
            }
        }
        /// <summary>
        /// Does nothing until the host has registered its handlers. A connected status is followed
        /// by ready or information, according to the current measurement status, so the HUD does
        /// not stay on connected.
        /// </summary>
        public void SendHUDStatusMsg(hudStatusType hudStatus)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs sEArgs = new StatusChangedEventArgs();
                sEArgs.hudStat = hudStatus;
                _hostConnectEventHandlers.OnStatusChangedHandler(sEArgs);
                
                if(hudStatus == hudStatusType.connected)
                {
                    switch (AlrinorMF.Tkr.Measurement.Status.Value)
                    {
                        case (EMeasurementStatus.ReadyToMeasure):
                            _hostConnectEventHandlers.OnStatusChangedHandler(new StatusChangedEventArgs { hudStat = hudStatusType.ready });
                            break;

                        case (EMeasurementStatus.NotReady):
                            sEArgs.hudStat = hudStatusType.information;
                            _hostConnectEventHandlers.OnStatusChangedHandler(new StatusChangedEventArgs { hudStat = hudStatusType.information });
                            break;

                    }
                }
            }
        }
        public void SendHUDStatusMsgwDbl(hudStatusType hudStatus, double value)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs sEArgs = new StatusChangedEventArgs();
                sEArgs.hudStat = hudStatus;
                sEArgs.value1 = value;
                _hostConnectEventHandlers.OnStatusChangedHandler(sEArgs);
            }
        }
        /// <summary>
        /// Sends the status together with a text; an empty text is used elsewhere to clear a
        /// previous message.
        /// </summary>
        public void SendHUDStatusMsgwGenStatStrg(hudStatusType hudStatus, string genStat, bool preserveStatusState = false)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs sEArgs = new StatusChangedEventArgs();
                sEArgs.hudStat = hudStatus;
                sEArgs.generalStatusMsg = genStat;
                _hostConnectEventHandlers.OnStatusChangedHandler(sEArgs);
            }
        }
        /// <summary>
        /// Maps the measurement status to a HUD state. StopMeasurement passes noMeasUpdate true so
        /// that an in-progress status does not put the HUD back into measuring. An Invalid status
        /// sends nothing, while a missing tracker, whose status reads as null, sends information.
        /// </summary>
        public void UpdateHUDStatusBeamState(bool noMeasUpdate = false)
        {
            if (AlrinorMF.Tkr?.Measurement.Status.Value == EMeasurementStatus.ReadyToMeasure)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.ready, "", false);
            }
            else if (AlrinorMF.Tkr?.Measurement.Status.Value == EMeasurementStatus.MeasurementInProgress)
            {
                if (!noMeasUpdate)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.measuring, "", false);
                }
            }
            else if (AlrinorMF.Tkr?.Measurement.Status.Value == EMeasurementStatus.NotReady)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "", false);
            }
            else if (AlrinorMF.Tkr?.Measurement.Status.Value != EMeasurementStatus.Invalid)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "", false);
            }
        }

        #endregion IAddInView

        #region LMF event handlers

        /// <summary>
        /// Every LMF warning is shown as an error status with its title, description and solution.
        /// </summary>
        private void LMFTkrOnWarningArrived(LMF.Tracker.Tracker sender, LmfWarning warning)
        {
            logger.Info("WARNING Arrived number " + warning.Number + " " + warning.Title);
            if (warning.Number == 113318)
            {
                if (AlrinorMF.Tkr.ProductName.Contains("401") || AlrinorMF.Tkr.ProductName.Contains("402") || AlrinorMF.Tkr.ProductName.Contains("403"))
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, warning.Title + Environment.NewLine + warning.Description + Environment.NewLine + warning.Solution, false);
                    return;
                }
            }
            SendHUDStatusMsgwGenStatStrg(hudStatusType.error, warning.Title + Environment.NewLine + warning.Description + Environment.NewLine + warning.Solution, false);
        }
        /// <summary>
        /// Information messages are shown under the waiting-for-target state.
        /// </summary>
        private void LMFTkrOnInformationArrived(LMF.Tracker.Tracker sender, LmfInformation info)
        {
            logger.Info("Information Arrived: " + info.Title);
            SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, info.Title + Environment.NewLine + info.Description + Environment.NewLine + info.Solution, false);
        }

        /// <summary>
        /// Errors numbered 0 are ignored. When a level measurement is running it is reported
        /// stopped and cleared, and when a point measurement was running the host also gets
        /// measureStopped.
        /// </summary>
        private void LMFTkrOnErrorArrived(LMF.Tracker.Tracker sender, LmfError error)
        {
            logger.Debug("Error Arrived... " + error.Title + " - " + error.Description + " - " + error.Solution);

            if (error.Number == 0) return;
            if (AlrinorMF.Tkr.Targets.Selected is PassiveProbe)
            {
                if (AlrinorMF.Tkr.Targets?.Selected is BProbe)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, error.Title + Environment.NewLine + error.Description + Environment.NewLine + error.Solution, true);
                }
                else
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, error.Title + Environment.NewLine + error.Description + Environment.NewLine + error.Solution, true);
                }
            }
            else if (measuringLevel)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, error.Title + Environment.NewLine + error.Description + Environment.NewLine + error.Solution, true);
                SendHUDStatusMsg(hudStatusType.measureStopped);
                measuringLevel = false;
                UpdateHUDStatusBeamState(false);
            }

            else
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, error.Title + Environment.NewLine + error.Description + Environment.NewLine + error.Solution, true);
            }

            if (wasMeasuring)
            {
                SendHUDStatusMsg(hudStatusType.measureStopped);
            }
        }
        #endregion LMF event handlers

        #region ConnectionInterface

        /// <summary>
        /// Until this is called, the SendHUD helpers send nothing. Other calls on
        /// _hostConnectEventHandlers, such as power info, pop-up dialogs, updates and
        /// OnNextFeature, use it without a null check.
        /// </summary>
        public override void RegisterConnectionEventHandler(InstrumentConnectionHostEventHandlers handler)
        {
            _hostConnectEventHandlers = handler;
        }

        #endregion ConnectionInterface

        #region misc interface feanues

        /// <summary>
        /// Returns product name, tracker name and LMF DLL version. When not connected, or on an
        /// exception, it returns false with a single explanatory line.
        /// </summary>
        public override bool GetSystemInfo(out List<string> sysInfo)
        {
            if (!isConnected)
            {
                sysInfo = new List<string>();
                sysInfo.Add("GetSystemInfo failed - not connected");
                return false;
            }
            try
            {
                sysInfo = new List<string>();
                sysInfo.Add(AlrinorMF.Tkr.ProductName);
                sysInfo.Add(AlrinorMF.Tkr.Name);
                sysInfo.Add("LMF version " + lmfdllVersion);
                return true;
            }
            catch (LmfException ex)
            {
                logger.Debug("exception getting LMF sys info: " + ex.Description);
                sysInfo = new List<string>();
                sysInfo.Add("GetSystemInfo failed - LmfException: " + ex.Description);
                return false;
            }
            catch (Exception ex)
            {
                logger.Debug("exception getting LMF sys info: ", ex);
                sysInfo = new List<string>();
                sysInfo.Add("GetSystemInfo failed - Exception: " + ex.Message);
                return false;
            }
        }
        public override bool SetAutomationMode(bool on)
        {
            automationModeOn = on;
            return true;
        }
        /// <summary>
        /// ask instrument if it has a settings ui to show that requires only strings and/or bools and/or numbers for ui elements
        /// </summary>
        /// <param name="settingsName">name of settings UI instrument has if any</param>
        /// <returns>true if yes</returns>
        public override bool HasSettingsToShow(out List<string> settingsNames)
        {
            settingsNames = new List<string>();
            settingsNames.Add("Generate L-File");
            settingsNames.Add("Change Face");
            if (!AlrinorMF.Tkr.ProductName.Contains("40"))
            {
                settingsNames.Add("Toggle Laser On/Off");
            }
            settingsNames.Add("Sleep");
            settingsNames.Add("Shut Down");
            if (!AlrinorMF.Tkr.ProductName.Contains("40"))
            {
                settingsNames.Add("Automation Mode ON");
                settingsNames.Add("Automation Mode OFF");
                settingsNames.Add("- TScan Operations -");
                settingsNames.Add("Record Position");

            }
            // The TrackerPilot wizards ShowSettings runs, under their wizard type names.
            settingsNames.Add("- TP Wizard Commands -");
            settingsNames.AddRange(Enum.GetNames(typeof(ECheckWizardType)));
            settingsNames.AddRange(Enum.GetNames(typeof(ECompensationWizardType)));
            return settingsNames.Count > 0;
        }


        /// <summary>
        /// requests AddInAdapter display modal addin ui containing named stuff with ok cancel buttons;
        /// </summary>
        /// <param name="settingsName">name given by HasSpecifedSettings</param>
        /// <returns>an Instrumentaction that encapsulates the resulting choices made by the user</returns>
        public override bool ShowSettings(string settingsName, out InstrumentAction results)
        {
            results = new InstrumentAction(InstrumentAction.AcType.Custom);
            results.name = settingsName;

            if (settingsName == "Generate L-File")
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Generating Log File", false);
                try
                {
                    string FilePathName = AlrinorMF.Tkr.GenerateLFile();
                    // Opens the folder holding the generated file in the file explorer.
                    Process.Start("explorer.exe", System.IO.Path.GetDirectoryName(FilePathName));
                }
                catch (LmfException ex)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Message,false);
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF Toggle Laser Exception",false);
                    return false;
                }
                { 
                    SendHUDStatusMsg(hudStatusType.information);
                }
                return true;
            }
            else if (settingsName == "Automation Mode ON")
            { 
                automationModeOn = true;
                return true;
            }
            else if (settingsName == "Automation Mode OFF")
            { 
                automationModeOn = false;
                return true;
            }
            else if (settingsName == "Record Position")
            {
                bool tscanAttempted = false;
                if (isRunningScanner)
                {
                    AlrinorTScanScanning tscanScanning = _scanning as AlrinorTScanScanning;
                    if (tscanScanning != null && tscanScanning.ConnectedToScanner)
                    {
                        tscanAttempted = true;
                        // Only a connected TScan session can record the reflector position; the
                        // result is that of MeasureScannerPosition.
                        return tscanScanning.MeasureScannerPosition();
                    }
                }
                if (!tscanAttempted)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "Can't Record TScan reflector position unless running TScan.", false);
                    ActionParamString rvStr = new ActionParamString("Can't Record TScan reflector position unless running TScan.");
                    results.parameters.Add(rvStr);
                    return false;
                }
            }
            else if (settingsName == "- TP Wizard Commands -" || settingsName == "- TScan Operations -")
            {
                ActionParamString rvStr = new ActionParamString(settingsName + " is a command label.");
                results.parameters.Add(rvStr);
                return false;
            }
            else if (settingsName == "Change Face")
            {
                if (isRunningScanner)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "Can't change face while running scanner.", false);
                    ActionParamString rvRes = new ActionParamString("Can't change face while running scanner.");
                    results.parameters.Add(rvRes);
                    return false;
                }
                AlrinorTrackerDriving iDrive = _driving as AlrinorTrackerDriving;
                if (iDrive == null)
                {
                    ActionParamString rvRes = new ActionParamString("Change Face failed. No Drive interface.");
                    results.parameters.Add(rvRes);
                    return false;
                }
                SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Changing Face", false);
                bool result = false;
                // The face change runs synchronously on the main dispatcher, and its result is
                // captured through the closure.
                MainDispatcher.Invoke(() => result = iDrive.ChangeFace());

                if (result)
                {
                    ActionParamString rvRes = new ActionParamString("Change Face succeeded");
                    results.parameters.Add(rvRes);
                    SendHUDStatusMsg(hudStatusType.information);
                    return true;
                }
                else
                {
                    ActionParamString rvRes = new ActionParamString("Change Face failed");
                    results.parameters.Add(rvRes);
                    SendHUDStatusMsg(hudStatusType.information);
                    return false;
                }

            }
            else if (settingsName == "Toggle Laser On/Off")
            {
                if (isRunningScanner)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "Can't toggle laser while running scanner.", false);
                    ActionParamString rvRes = new ActionParamString("Can't toggle laser while running scanner.");
                    results.parameters.Add(rvRes);
                    return false;
                }
                try
                {
                    if (AlrinorMF.Tkr.Laser.IsOn.Value == true)
                    {
                        AlrinorMF.Tkr.Laser.IsOn.Value = false;
                    }
                    else
                    {
                        AlrinorMF.Tkr.Laser.IsOn.Value = true;
                    }
                    return true;
                }
                catch (LmfException ex)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Message, false);
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF Toggle Laser Exception", false);
                    return false;
                }
            }
            else if (settingsName == "Sleep")
            {
                if (isRunningScanner)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "Can't sleep tracker while running scanner.", false);
                    ActionParamString rvRes = new ActionParamString("Can't sleep tracker while running scanner.");
                    results.parameters.Add(rvRes);
                    return false;
                }

                // The wake time is chosen in a pop-up, with a default 16 hours from now, and
                // applied in ApplyUIwithOkButton under the name "Alrinor Sleep". This branch
                // itself falls through to return false.
                InstrumentAction settingsUI = new InstrumentAction(InstrumentAction.AcType.Custom);
                settingsUI.name = "Alrinor Sleep";
                ActionParamDateTime dtParam = new ActionParamDateTime("Wake Up Time", System.DateTime.Now.AddHours(16.0));
                settingsUI.parameters.Add(dtParam);
                _hostConnectEventHandlers.OnPopUIwithOkButton(settingsUI, "Sleep");
            }
            else if (settingsName == "Shut Down")
            {
                if (isRunningScanner)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "Can't shut down tracker while running scanner.", false);
                    ActionParamString rvRes = new ActionParamString("Can't shut down tracker while running scanner.");
                    results.parameters.Add(rvRes);
                    return false;

                }
                try
                {
                    AlrinorMF.Tkr.ShutDown();
                    return true;
                }
                catch (LmfException ex)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Message, false);
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF ShutDown Exception", false);
                    return false;
                }
            }
            else
            {
                // The wizard type is found by matching enum names against settingsName, so the
                // names must stay identical to those added in HasSettingsToShow.
                foreach (object enm in Enum.GetValues(typeof(ECheckWizardType)))
                {
                    if (enm.ToString() == settingsName)
                    {
                        if (isRunningScanner)
                        {
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "Can't run TPWizard command while running scanner.", false);
                            ActionParamString rvRes = new ActionParamString("Can't run TPWizard command while running scanner.");
                            results.parameters.Add(rvRes);
                            return false;
                        }
                        // The flag stays set through the disconnect, the wizard and the reconnect.
                        // That keeps OnDisconnected quiet and makes Connect skip its first-connect
                        // steps.
                        isRunningTPWizard = true;
                        Disconnect();
                        try
                        {
                            IPAddressConnectionParameter ipParam = SavedConnectionAttributes.parameters[0] as IPAddressConnectionParameter;
                            // Uses the address from the first saved parameter, so a connection
                            // must have been made before a wizard can run.
                            EWizardResult rv = WizardRemoteControl.RunWizard(pathToTrackerPilot, "", ipParam.ipAddress, (ECheckWizardType)enm);
                            // Replaces the results declared at the start with one holding the
                            // wizard outcome text.
                            PopulateTPWizardResults(settingsName, rv, out results);
                        }
                        catch (LmfException ex)
                        {
                            isRunningTPWizard = false;
                            string sMsg = "TP Wizard Exception thrown:\\n\\n";
                            sMsg += ex.Number + " " + ex.Title + "\n" + ex.Message;
                            logger.Debug(sMsg);
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Message, true);
                            ActionParamString rvRes = new ActionParamString("Wizard Failed - Exception: " + ex.Message);
                            results.parameters.Add(rvRes);
                            return false;
                        }
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "WAIT! Reconnecting to Tracker", false);
                        StatusChangedEventArgs connectedParams = null;
                        // The reconnect result becomes the command result, whatever the wizard
                        // reported; the outcome text is in results.
                        bool reconnected = this.Connect(SavedConnectionAttributes, out SavedConnectionAttributes, out connectedParams);
                        isRunningTPWizard = false;
                        SendHUDStatusMsg(hudStatusType.information);
                        return reconnected;
                    }
                }
                foreach (object enm in Enum.GetValues(typeof(ECompensationWizardType)))
                {
                    if (enm.ToString() == settingsName)
                    {
                        if (isRunningScanner)
                        {
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "Can't run TPWizard command while running scanner.", false);
                            ActionParamString rvRes = new ActionParamString("Can't run TPWizard command while running scanner.");
                            results.parameters.Add(rvRes);
                            return false;
                        }
                        isRunningTPWizard = true;
                        Disconnect();
                        try
                        {

                            IPAddressConnectionParameter ipParam = SavedConnectionAttributes.parameters[0] as IPAddressConnectionParameter;
                            EWizardResult rv = WizardRemoteControl.RunWizard(pathToTrackerPilot , "", ipParam.ipAddress, (ECompensationWizardType)enm);
                            PopulateTPWizardResults(settingsName, rv, out results);
                        }
                        catch (LmfException ex)
                        {
                            isRunningTPWizard = false;
                            string sMsg = "TP Wizard Exception thrown:\n\n";
                            sMsg += ex.Number + " " + ex.Title + "\n" + ex.Message;
                            logger.Debug(sMsg);
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Message, true);
                            ActionParamString rvRes = new ActionParamString("Wizard Failed - Exception: " + ex.Message);
                            results.parameters.Add(rvRes);
                            return false;
                        }
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "WAIT! Reconnecting to Tracker", false);
                        StatusChangedEventArgs connectedParams = null;
                        bool reconnected = this.Connect(SavedConnectionAttributes, out SavedConnectionAttributes, out connectedParams);
                        isRunningTPWizard = false;
                        SendHUDStatusMsg(hudStatusType.information);
                        return reconnected;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Shows the tracker selection dialog and blocks the calling thread until
        /// ApplyUIwithOkButton signals the waiter. It returns whether a tracker was chosen, and the
        /// chosen name is left in selectedTracker.
        /// </summary>
        public bool PopTrackerSelection(InstrumentAction selectTracker)
        {
            _selectTrackerWaiter.Reset();
            _hostConnectEventHandlers.OnPopUIwithOkButton(selectTracker, "Select Tracker");
            _selectTrackerWaiter.WaitOne();
            return tkrSelectedOK;
        }
        /// <summary>
        /// Interface called by AddInAdapter to pass back user chosen values. Assumes one instance of UI.
        /// </summary>
        /// <param name="closedWithOK">false if cancel was hit</param>
        /// <param name="results">contains values named by previous calls</param>
        public override void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK)
        {
            if (settings.name == "Alrinor Sleep")
            {
                if (!closedWithOK)
                {
                    return;
                }

                ActionParamDateTime dtParam = settings.GetParameterByName("Wake Up Time") as ActionParamDateTime;
                if (dtParam != null)
                {
                    DateTime gotoTime = dtParam.value;
                    // 401, 402 and 403 are cast to their model types for GotoStandBy; every other
                    // model puts the laser to sleep instead.
                    if (AlrinorMF.Tkr.ProductName.Contains("401"))
                    {
                        try
                        {
                            LMF.Tracker.AT401Tracker tkr = AlrinorMF.Tkr as LMF.Tracker.AT401Tracker;
                            if (tkr != null)
                            {
                                tkr.GotoStandBy(gotoTime);
                            }
                            else
                            {
                                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF GotoStandBy - Failed to cast AT40x Tracker", false);
                            }
                        }
                        catch (LmfException ex)
                        {
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Message, false);
                        }
                        catch (Exception)
                        {
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF GotoStandBy Exception", false);
                        }
                    }
                    else if (AlrinorMF.Tkr.ProductName.Contains("402"))
                    {
                        try
                        {
                            LMF.Tracker.AT402Tracker tkr = AlrinorMF.Tkr as LMF.Tracker.AT402Tracker;
                            if (tkr != null)
                            {
                                tkr.GotoStandBy(gotoTime);
                            }
                            else
                            {
                                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF GotoStandBy - Failed to cast AT40x Tracker", false);
                            }
                        }
                        catch (LmfException ex)
                        {
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Message, false);
                        }
                        catch (Exception)
                        {
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF GotoStandBy Exception", false);
                        }
                    }
                    else if (AlrinorMF.Tkr.ProductName.Contains("403"))
                    {
                        try
                        {
                            LMF.Tracker.AT403Tracker tkr = AlrinorMF.Tkr as LMF.Tracker.AT403Tracker;
                            if (tkr != null)
                            {
                                tkr.GotoStandBy(gotoTime);
                            }
                            else
                            {
                                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF GotoStandBy - Failed to cast AT40x Tracker", false);
                            }

                        }
                        catch (LmfException ex)
                        {
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Message, false);
                        }
                        catch (Exception)
                        {
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF GotoStandBy Exception", false);
                        }
                    }
                    else
                    {
                        try
                        {
                            AlrinorMF.Tkr.Laser.GoToSleep(gotoTime);
                        }
                        catch (LmfException ex)
                        {
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Message, false);
                        }
                        catch (Exception)
                        {
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF Sleep Exception", false);
                        }
                    }
                }
            }
            else if (settings.name == "Select Tracker")
            {
                if (!closedWithOK)
                {
                    // Cancel still releases the waiter, so PopTrackerSelection never stays blocked
                    // after the dialog closes.
                    tkrSelectedOK = false;
                    _selectTrackerWaiter.Set();
                    return;
                }

                // The parameter is looked up by the name "Tracker " with its trailing space, so
                // the dialog must use exactly that name.
                ActionParamStringList strParam = settings.GetParameterByName("Tracker ") as ActionParamStringList;
                ActionParamString str = (strParam?.GetSelected());

                if (str != null)
                {
                    tkrSelectedOK = true;
                    selectedTracker = str.value;
                }
                else
                {
                    tkrSelectedOK = false;
                }
                _selectTrackerWaiter.Set();
            }
        }

        /// <summary>
        /// Only 901 trackers offer the Home command.
        /// </summary>
        public override bool HasHomeCommand()
        {
            if(AlrinorMF.Tkr.ProductName.Contains("901"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// One-shot timer created by Home to restart a stable point measurement after homing; its
        /// callback disposes it.
        /// </summary>
        private System.Threading.Timer _reMeasTimer;
        /// <summary>
        /// Waits up to 300 passes of about 10 ms, around 3 s, for the target to be stable. It gives
        /// up if the tracker reports NotReady or time runs out. Otherwise it restarts a single
        /// measurement through the probing view with stable point mode off.
        /// </summary>
        private void ReMeasTimerCallback(object state)
        {
            _reMeasTimer.Dispose();
            int iterationLim = 300; //3 seconds;
            int i = 0;

            while (!isStable)
            {
                InsertDelay(10);
                if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady)
                {
                    return;
                }
                i += 1;
                if (i >= iterationLim)
                {
                    return;
                }
            }
            if (_probing is AlrinorTrackerProbing iProbe)
            {
                iProbe.isStablePtMeasuring = false;
                iProbe.Measure();
            }
            return;
        }
        /// <summary>
        /// Only 901 trackers. A running stable point or other measurement is stopped first, the
        /// bird-bath command runs on the main dispatcher, and when a measurement was stopped it is
        /// restarted by _reMeasTimer after 2 s. Only an LmfException is caught and turned into
        /// false.
        /// </summary>
        public override bool Home()
        {
            if (AlrinorMF.Tkr.ProductName.Contains("901"))
            {
                bool success;
                try
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Homing", false);
                    AlrinorTrackerProbing iProbe = _probing as AlrinorTrackerProbing;
                    bool ptMeasWasRunning = iProbe.isStablePtMeasuring || wasMeasuring;
                    if (ptMeasWasRunning)
                    {
                        StopMeasurement();
                    }
                    MainDispatcher.Invoke(() => { (AlrinorMF.Tkr as LMF.Tracker.AT901Tracker)?.GoBirdBath(); });
                    if (ptMeasWasRunning)
                    {
                        // The due time is 2000 ms; the long period is never reached because the
                        // callback disposes the timer on its first run.
                        _reMeasTimer = new System.Threading.Timer(new TimerCallback(ReMeasTimerCallback), this, 2000, 1000000);
                    }
                    SendHUDStatusMsg(hudStatusType.information);
                    success = true;
                }
                catch (LmfException ex)
                {
                    SendHUDStatusMsg(hudStatusType.information);
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Title + Environment.NewLine + ex.Description + Environment.NewLine + ex.Solution, true);
                    logger.Debug(ex.Title + "::" + ex.Description + "::" + ex.Solution);
                    success = false;
                }
                return success;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Maps the wizard result to a single "Result" text parameter. Any result other than PASS
        /// is also shown on the HUD.
        /// </summary>
        public void PopulateTPWizardResults(string wizName, EWizardResult wizRes, out InstrumentAction saResults)
        {
            saResults = new InstrumentAction(InstrumentAction.AcType.Custom);
            saResults.name = wizName;
            ActionParamString rvRes = new ActionParamString("Result");
            switch (wizRes)
            {
                case (EWizardResult.PASS):
                    rvRes.value = "Wizard Passed";
                    break;
                case (EWizardResult.PATH_TO_TRACKER_PILOT_WRONG):
                    rvRes.value = "Path to Tracker Pilot Wrong. Ensure proper installation, and run once.";
                    break;
                case (EWizardResult.PASSING_PARAMETERS_ERROR):
                    rvRes.value = "An error occurred while passing parameters to the TP Wizard dll.";
                    break;
                case (EWizardResult.NOT_SUPPORTED):
                    rvRes.value = "The specified wizard type is not supported.";
                    break;
                case (EWizardResult.FAIL_TO_CONNECT):
                    rvRes.value = "Could not connect to the specified address.";
                    break;
                case (EWizardResult.OUT_OF_TOLERANCE):
                    rvRes.value = "The measurements taken in the process are out of tolerance.";
                    break;
                case (EWizardResult.ABORTED_BY_USER):
                    rvRes.value = "The wizard process was canceled by the user.";
                    break;
                case (EWizardResult.EXCEPTION_ERROR):
                    rvRes.value = "An unexpected exception occurred.";
                    break;
                case (EWizardResult.IMPEDIMENT):
                    rvRes.value = "An impediment is blocking the start of the wizard.";
                    break;
                default:
                    rvRes.value = "TP Wizard failed for an unhandled reason.";
                    break;
            }

            saResults.parameters.Add(rvRes);
            if (wizRes != EWizardResult.PASS)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, wizName + Environment.NewLine + rvRes.value, true);
            }
        }

        #endregion misc interface features

        #region ImageInterface


        /// <summary>
        /// called by driver interface to get a visual.
        /// </summary>
        /// <returns></returns>
        public override ImageTransferWrapper GetBitmap()
        {
            // The same image resource is returned for every supported model.
            return new ImageTransferWrapper(GARSALIA.Instruments.AlrinorTrackerAddIn.Properties.Resources.Alrinor_AT401);
        }

        #endregion ImageInterface

        #region other addin interfaces

        /// <summary>
        /// called by connection interface to see if the instrument has probing, returns null or the interface
        /// </summary>
        /// <returns></returns>
        public override ProbeAddInView GetProbingInterface()
        {
            return _probing;
        }

        /// <summary>
        /// called by connection interface to see if the instrument has a scanner, returns null or the interface
        /// </summary>
        /// <returns></returns>
        public override ScannerAddInView GetScanningInterface()
        {
            return _scanning;
        }

        /// <summary>
        /// called by connection interface to see if the instrument has drive, returns null or the interface
        /// </summary>
        /// <returns></returns>
        public override DriveAddInView GetDrivingInterface()
        {
            return _driving;
        }

        /// <summary>
        /// called by connection interface to see if the instrument has weather measuring capability, returns null or the interface
        /// </summary>
        /// <returns></returns>
        public override WeatherStationAddInView GetWeatherStationInterface()
        {
            return _weather;
        }

        /// <summary>
        /// called by connection interface to see if the instrument has level measuring objects, returns null or the interface
        /// </summary>
        /// <returns></returns>
        public override LevelAddInView GetLevelInterface()
        {
            return _level;
        }

        /// <summary>
        /// called by connection interface to see if the instrument has a view, returns null or the interface
        /// </summary>
        /// <returns></returns>
        public override RemoteGuiAddInView GetRemoteGuiInterface()
        {
            return null;
        }

        public override ModelAddInView GetModelingInterface()
        {
            return _modeling;
        }

        #endregion other addin interfaces

        /// <summary>
        /// The Presentation Elements
        /// </summary>
        /// <returns></returns>
        public override FrameworkElement GetAddInUI()
        {
            return null;
        }

        /// <summary>
        /// Returns false, leaving the profile unchanged, when the probing view has no profile of
        /// that name.
        /// </summary>
        public bool SetActiveAcProfile(string acProfileName)
        {
            AlrinorTrackerProbing iProbe = ((AlrinorTrackerProbing)_probing);
            if (!iProbe.GetAcquisitionProfiles().HasActionByName(acProfileName))
            {
                return false;
            }
            iProbe.SetCurrentAcquisitionProfile(acProfileName);
            return true;
        }

        /// <summary>
        /// First pass: any 200018 precondition reports laser stabilizing and returns. Otherwise a
        /// laser that was stabilizing is reported done, and _isLaserStabilizedEvent releases a
        /// waiting InitializeTracker. Second pass: 200001 is ignored, and 200004 starts
        /// initialization unless a point measurement or scanner is running. Other preconditions are
        /// collected for the HUD.
        /// </summary>
        private void PreconditionsOnChanged(MeasurementPreconditionCollection sender)
        {
            foreach (MeasurementPrecondition precon in sender)
            {
                logger.Debug("PreconditionsOnChanged: " + precon.Number + "::" + precon.Title + "::" + precon.Description + "::" + precon.Solution);
                if (precon.Number == 200018)
                {

                    isLaserStabilized = false;
                    string msg = precon.Title + Environment.NewLine + precon.Description + Environment.NewLine + precon.Solution;
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForLaserStabilize, msg, true);
                    logger.Debug("PreconditionsOnChanged gotStabliizing, sending: " + msg);
                    return;
                }
            }
            if (!isLaserStabilized)
            {
                SendHUDStatusMsg(hudStatusType.completedLaserStabilize);
                logger.Info("PreconditionsOnChanged>>>>LASER STABILIZED");
                isLaserStabilized = true;
                _isLaserStabilizedEvent.Set();
            }
            string otherStuff = "";
            foreach (var precon in sender)
            {
                if (precon.Number != 200001)
                {
                    // Initialization is deferred while measuring or scanning; in that case the
                    // precondition text is shown instead.
                    if (precon.Number == 200004)
                    {
                        isInitialized = false;
                        logger.Info("NOT INITIALIZED PreconditionsOnChanged: " + precon.Title + "::" + precon.Description + "::" + precon.Solution);
                        if (!measuringPoint && !isRunningScanner)
                        {
                            CallInitTracker();
                        }
                        else
                        {
                            otherStuff = precon.Title + Environment.NewLine + precon.Description + Environment.NewLine + precon.Solution;
                        }
                    }
                    else
                    {
                        // Only the last such precondition is kept for the message, because each
                        // one overwrites the previous text.
                        otherStuff = precon.Title + Environment.NewLine + precon.Description + Environment.NewLine + precon.Solution;
                        logger.Debug("PreconditionsOnChanged: " + precon.Number + "::" + precon.Title + "::" + precon.Description + "::" + precon.Solution);
                    }
                }

                logger.Debug("PreconditionsOnChanged: " + precon.Title + "::" + precon.Description + "::" + precon.Solution);
            }
            // Nothing is shown while initialization or laser stabilizing is pending, since those
            // have their own status messages.
            if (isInitialized && isLaserStabilized && otherStuff.Length > 0)
            {
                logger.Debug("PreconditionsOnChanged isInitialized, sending: " + otherStuff);
                //don't send this event if this was about the scanner and just started
                if (!justCaughtBeamOnTScan || !AlrinorMF.Tkr.ProductName.Contains("901"))
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.precondition, otherStuff, false);
                }
            }
        }

        /// <summary>
        /// Ends an initialization started by InitializeTracker. On success it refreshes status,
        /// weather and power and repeats the scanner prompt or automatic TScan connection that
        /// Connect makes. In every case it clears isInitializing and sets _isInitEvent, releasing
        /// WaitForInitialized.
        /// </summary>
        private void InitializationFinished(LMF.Tracker.Tracker sender, LmfException ex)
        {
            SendHUDStatusMsg(hudStatusType.completedInitialize);
            isInitializing = false;
            if (ex != null)
            {
                logger.Error("Tracker Initialization EXCEPTION: " + ex.Title + "::" + ex.Description + "::" + ex.Solution);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Title + Environment.NewLine + ex.Description + Environment.NewLine + ex.Solution + Environment.NewLine + "Please remedy and Re-Initialize", true);
                isInitialized = false;
            }
            else
            {
                logger.Info("Tracker Initialization FINISHED");
                isInitialized = true;
                switch (AlrinorMF.Tkr.Measurement.Status.Value)
                {
                    case (EMeasurementStatus.ReadyToMeasure):
                        SendHUDStatusMsg(hudStatusType.ready);
                        break;

                    case (EMeasurementStatus.NotReady):
                        SendHUDStatusMsg(hudStatusType.information);
                        break;
                }
                
                ReadAndSendWeatherInfo();
                ReadAndSendPowerSourceInfo();

                string errMsg = "";
                if (currentTargetAttributes.targType == targetType.tt_linescanner_LAS)
                {
                    SendHUDStatusMsg(hudStatusType.information);
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "Break beam and lock again on LAS to connect the scanner.", false);
                }
                else if (currentTargetAttributes.targType == targetType.tt_linescanner_tscan)
                {
                    if (!automationModeOn)
                    {
                        SendHUDStatusMsg(hudStatusType.information);
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "Break beam and lock again on TScan to connect the scanner.", false);
                    }
                    else if (!ConnectToTScan(out errMsg))
                    {
                        failedTScanConnection = true;
                        SendHUDStatusMsg(hudStatusType.information);
                    }

                }
            }
            _isInitEvent.Set();
        }

        /// <summary>
        /// An exception reports the measurement as stopped. Results are handed to ProcessLMFMeas
        /// only when at least one arrived. measuringPoint is cleared in every case.
        /// </summary>
        private void MeasurementArrived(LMF.Tracker.Measurements.MeasurementSettings sender,
            LMF.Tracker.MeasurementResults.MeasurementCollection measurements, LmfException exception)
        {
            if (exception != null)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Measurement Exception" + Environment.NewLine + exception.Title + Environment.NewLine + exception.Description + Environment.NewLine + exception.Solution, false);
                SendHUDStatusMsg(hudStatusType.measureStopped);
                SendHUDStatusMsg(hudStatusType.information);
                // For exception 40103, or a connection error title, an extra information status is
                // sent.
                if (exception.Number == 40103 || exception.Title.Contains("Connection Error"))
                {
                    SendHUDStatusMsg(hudStatusType.information);
                }
            }
            else if (measurements.Count > 0)
            {
                ProcessLMFMeas(measurements);
            }
            measuringPoint = false;
        }

        /// <summary>
        /// The type of the first measurement selects the branch. Stationary and two-face results
        /// use only that first entry, while single-shot scan packets use every entry. Positions are
        /// converted to spherical form as r = Coordinate3, theta = 360 - Coordinate1 and phi =
        /// Coordinate2. Example: a horizontal angle of 30 becomes theta 330.
        /// </summary>
        private void ProcessLMFMeas(LMF.Tracker.MeasurementResults.MeasurementCollection measurements)
        {
            AlrinorTrackerProbing iProbe = _probing as AlrinorTrackerProbing;
            if (iProbe == null)
            {
                return;
            }
            if (measurements == null)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Null Measurement Received", false);
                return;
            }
            LMF.Tracker.MeasurementResults.Measurement lmfMeas = measurements[0];
            NVectorSpheric esDHV = new NVectorSpheric();

            if (lmfMeas is StationaryMeasurement6D)
            {
                Measurement saMeas = new Measurement();
                StationaryMeasurement6D LMFMeas = (StationaryMeasurement6D)lmfMeas;
                //TIP LOCATION
                NVectorSpheric orientationDHV = new NVectorSpheric(LMFMeas.Position.Coordinate3.Value, 360.0 - LMFMeas.Position.Coordinate1.Value, LMFMeas.Position.Coordinate2.Value);
                //ORIENTATION
                NVector angVecMeas = new NVector();
                angVecMeas.x = LMFMeas.Rotation.Value1.Value;
                angVecMeas.y = LMFMeas.Rotation.Value2.Value;
                angVecMeas.z = LMFMeas.Rotation.Value3.Value;

                NAngleVector rotY = new NAngleVector();
                rotY = Adjust6DMeasRotationAngles(angVecMeas.x, angVecMeas.y, angVecMeas.z);
                NTransform tipXfrm = new NTransform();
                tipXfrm.SetRotation(rotY);
                tipXfrm.SetTranslation(orientationDHV.GetCartesian());

                NUnitVector esApproach = MeasurementUtilities.GetApproachVector(orientationDHV.GetCartesian(), 4.0);
                double probeTipPosPrecision = LMFMeas.Position.Precision.Value;
                double probeTipRotPrecision = LMFMeas.Rotation.Precision.Value;
                saMeas.Add6dProbeMeas(tipXfrm,esApproach, 
                    LMFMeas.TimeStamp, LMFMeas.Temperature.Value, LMFMeas.Pressure.Value, 
                    LMFMeas.Humidity.Value, probeTipPosPrecision, probeTipRotPrecision);
                saMeas.info.Add(lmfMeas.Info.ToString());
                saMeas.info.Add(currentProbeTipInfo);
                iProbe.OnMeasurement(saMeas);
                SendHUDStatusMsg(hudStatusType.measureStopped);
                iProbe.OnProbingStopped();
            }
            else if (lmfMeas is StationaryMeasurement3D)
            {
                Measurement saMeas = new Measurement();
                StationaryMeasurement3D LMFMeas = (StationaryMeasurement3D)lmfMeas;
                NVectorSpheric esPos = new NVectorSpheric(LMFMeas.Position.Coordinate3.Value, 360.0 - LMFMeas.Position.Coordinate1.Value, LMFMeas.Position.Coordinate2.Value);

                NUnitVector esApproach = MeasurementUtilities.GetApproachVector(esPos.GetCartesian(), 4.0);

                double ptMeasPrecision = LMFMeas.Position.Precision.Value;
                saMeas.Add3dProbeMeas(esPos.GetCartesian(), esApproach, LMFMeas.TimeStamp, LMFMeas.Temperature.Value, LMFMeas.Pressure.Value, LMFMeas.Humidity.Value, ptMeasPrecision);
                saMeas.info.Add(lmfMeas.Info.ToString());

                iProbe.OnMeasurement(saMeas);
                wasMeasuring = false;
                SendHUDStatusMsg(hudStatusType.measureStopped);
                iProbe.OnProbingStopped();

                // For 401, 402 and 403 in stable point mode the HUD goes back to measuring,
                // because the loop in WaitForLock_Move_Stable_Then_Go will measure again.
                if ((AlrinorMF.Tkr.ProductName.Contains("403") || AlrinorMF.Tkr.ProductName.Contains("402") || AlrinorMF.Tkr.ProductName.Contains("401")) && iProbe.isStablePtMeasuring)
                {
                    SendHUDStatusMsg(hudStatusType.measuring);
                }

            }
            else if (lmfMeas is TwoFaceMeasurement)
            {
                Measurement saMeas = new Measurement();
                TwoFaceMeasurement LMFMeas = (TwoFaceMeasurement)lmfMeas;

                NVectorSpheric tipPosDHV = new NVectorSpheric(LMFMeas.Face1Measurement.Position.Coordinate3.Value, 360.0 - LMFMeas.Face1Measurement.Position.Coordinate1.Value, LMFMeas.Face1Measurement.Position.Coordinate2.Value);
                NVectorSpheric tipPosFace2DHV = new NVectorSpheric(LMFMeas.Face2Measurement.Position.Coordinate3.Value, 360.0 - LMFMeas.Face2Measurement.Position.Coordinate1.Value, LMFMeas.Face2Measurement.Position.Coordinate2.Value);
                NUnitVector esApproach = MeasurementUtilities.GetApproachVector(tipPosDHV.GetCartesian(), 4.0);

                // The point reported is the midpoint of the two faces. Example: x of 100.0 on face
                // 1 and 100.2 on face 2 gives 100.1. Its precision is taken from face 1 only.
                NVector tempCenterLocation = new NVector(tipPosDHV.GetCartesian());
                NVector tgtCtrFace2 = new NVector(tipPosFace2DHV.GetCartesian());
                tempCenterLocation.Add(tgtCtrFace2);
                tempCenterLocation.Scale(0.5);
                double ptMeasPrecision = LMFMeas.Face1Measurement.Position.Precision.Value;
                saMeas.Add3dProbeMeas(tempCenterLocation, esApproach,
                    LMFMeas.TimeStamp, LMFMeas.Temperature.Value, LMFMeas.Pressure.Value, LMFMeas.Humidity.Value, ptMeasPrecision);
                saMeas.info.Add("Face1: " + LMFMeas.Face1Measurement.Info.ToString());
                saMeas.info.Add("Face2: " + LMFMeas.Face2Measurement.Info.ToString());
                wasMeasuring = false;
                iProbe.OnMeasurement(saMeas);
                logger.Trace("TwoFaceMeasurement Arrived, send measureStopped");
                SendHUDStatusMsg(hudStatusType.measureStopped);
                iProbe.OnProbingStopped();

                if ((AlrinorMF.Tkr.ProductName.Contains("403") || AlrinorMF.Tkr.ProductName.Contains("402") || AlrinorMF.Tkr.ProductName.Contains("401")) && iProbe.isStablePtMeasuring)
                {
                    SendHUDStatusMsg(hudStatusType.measuring);
                }

            }
            else if (lmfMeas is SingleShotMeasurement6D)//pt scan; measurements from a single newsWithMeas packet have same timestamp and serno
            {
                Measurement saMeas = new Measurement();
                NVector rpyRad = new NVector();
                NAngleVector rpyDeg = new NAngleVector();
                saMeas.info.Add(lmfMeas.Info.ToString());
                saMeas.info.Add(currentProbeTipInfo);
                
                for (int i = 0; i < measurements.Count; i++)
                {
                    SingleShotMeasurement6D LMFMeas = (SingleShotMeasurement6D)measurements[i];
                    esDHV.r = LMFMeas.Position.Coordinate3.Value;
                    esDHV.theta = 360 - LMFMeas.Position.Coordinate1.Value;
                    esDHV.phi = LMFMeas.Position.Coordinate2.Value;
                    
                    rpyRad.x = LMFMeas.Rotation.Value1.Value;
                    rpyRad.y = LMFMeas.Rotation.Value2.Value;
                    rpyRad.z = LMFMeas.Rotation.Value3.Value;

                    //tip descriptions
                    rpyDeg = Adjust6DMeasRotationAngles(rpyRad.x, rpyRad.y, rpyRad.z);

                    NTransform tipXfrm = new NTransform();
                    tipXfrm.SetRotation(rpyDeg);
                    tipXfrm.SetTranslation(esDHV.GetCartesian());

                    NUnitVector esApproach = MeasurementUtilities.GetApproachVector(esDHV.GetCartesian(), 4.0);
                    saMeas.Add6dProbeMeas(tipXfrm, esApproach, LMFMeas.TimeStamp, LMFMeas.Temperature.Value, LMFMeas.Pressure.Value, LMFMeas.Humidity.Value);
                }
                if (measurements.Count > 0)
                {
                    iProbe.OnMeasurement(saMeas);
                }
                if (sendProbingStoppedAtEndOfNextPacket || (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady))
                {
                    sendProbingStoppedAtEndOfNextPacket = false;
                    iProbe?.OnPointScanStopped();
                    // Tells the loop in WaitForNextMeasPacketSendAndSendProbingStopped that the
                    // final packet has been delivered.
                    ptScanPacketSentAfterBeamBreak = true;
                }

            }
            else if (lmfMeas is SingleShotMeasurement3D)//pt scan
            {
                Measurement saMeas = new Measurement();
                saMeas.info.Add(lmfMeas.Info.ToString());
                logger.Debug("3d scan Info: " + lmfMeas.Info.ToString());

                // The auto-stop timer is stopped for each packet and re-armed below for pegging
                // scans, so it fires only after 2.5 s without packets.
                StopAutoStopTimer();
                bool taknEnuf = false;
                for (int i = 0; i < measurements.Count; i++)
                {
                    SingleShotMeasurement3D LMFMeas = (SingleShotMeasurement3D)measurements[i];
                    if (LMFMeas != null)
                    {
                        esDHV.r = LMFMeas.Position.Coordinate3.Value;
                        esDHV.theta = 360.0 - LMFMeas.Position.Coordinate1.Value;
                        esDHV.phi = LMFMeas.Position.Coordinate2.Value;
                        // With the loop check on, a scan ends once it comes back near its start.
                        // The first point is stored, and every point, including the first,
                        // increments loopPtsTaken. From the fourth point on (counter above 2), a
                        // point within loopVal of the first stops the scan and starts the wait for
                        // minimum motion. The return leaves the points of this packet unsent.
                        if (loopCheckOn)
                        {
                            if (!firstLoopPosSet)
                            {
                                firstPosForLoop = esDHV.GetCartesian();
                                firstLoopPosSet = true;
                            }
                            else if ((loopPtsTaken > 2) && (!taknEnuf) && ((esDHV.GetCartesian() - firstPosForLoop).Length() <= loopVal))
                            {
                                taknEnuf = true;

                                StopMeasurement();
                                iProbe?.OnPointScanStopped();
                                minMotionDistance = 50.0;
                                StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas();
                                return;
                            }
                            loopPtsTaken++;

                        }
                        NUnitVector esApproach = MeasurementUtilities.GetApproachVector(esDHV.GetCartesian(), 4.0);

                        saMeas.Add3dProbeMeas(esDHV.GetCartesian(), esApproach, LMFMeas.TimeStamp, LMFMeas.Temperature.Value, LMFMeas.Pressure.Value, LMFMeas.Humidity.Value);
                    }
                }
                if (measurements.Count > 0)
                {
                    iProbe.OnMeasurement(saMeas);
                    //checking for motion before pt measurement begins in iterative peg fit
                    InstrumentAction active = iProbe.GetAcquisitionProfiles().GetActionByName(iProbe.GetCurrentAcquisitionProfile());
                    // For a spatial scan whose profile has "Stable to Iterate for SMR" on, the
                    // packet's last point becomes the reference for the minimum motion check, and
                    // the auto-stop timer is re-armed.
                    if (active.ActionType == InstrumentAction.AcType.SpatialScan)
                    {
                        fixedPosForMotionCheck = esDHV.GetCartesian();
                        ActionParamBool abp = active.GetParameterByName("Stable to Iterate for SMR") as ActionParamBool;
                        if (abp != null)
                        {
                            bool peggingEnabled = abp.value;
                            if (peggingEnabled == true)
                            {
                                minMotionDistance = 50.0;
                                this.StartAutoStopTimer();
                            }
                        }
                    }
                }

                // The same end-of-scan handling as the 6D branch.
                if (sendProbingStoppedAtEndOfNextPacket || (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady))
                {
                    sendProbingStoppedAtEndOfNextPacket = false;
                    iProbe?.OnPointScanStopped();
                    logger.Info("...pt processor setting ptScanPacketSentAfterBeamBreak = true");
                    ptScanPacketSentAfterBeamBreak = true;
                }
            }
        }
        /// <summary>
        /// Converts triggered-profile results for the host. D is scaled by 1000, and H and V are
        /// converted from radians to degrees, into the same spherical form as the other handlers.
        /// Example: H = π/2 gives 90 degrees, so theta is 270.
        /// </summary>
        public void ProcessTriggeredMeasurement(CustomTriggerProfile sender, TriggeredMeasurementCollection measurements)
        {
            AlrinorTrackerProbing iProbe = _probing as AlrinorTrackerProbing;
            if (iProbe == null)
            {
                return;
            }
            if (measurements == null)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Null Triggered Measurement Received", false);
                return;
            }
            LMF.Tracker.MeasurementResults.TriggeredMeasurement lmfMeas = measurements[0];

            Measurement saMeas = new Measurement();
            saMeas.info.Add(lmfMeas.Info.ToString());
            logger.Debug("Triggered meas Info: " + lmfMeas.Info.ToString());
            for (int i = 0; i < measurements.Count; i++)
            {
                TriggeredMeasurement LMFMeas = measurements[i];
                if (LMFMeas != null)
                {

                    NVectorSpheric esDHV = new NVectorSpheric();
                    esDHV.r = LMFMeas.D * 1000;
                    esDHV.theta = 360.0 - (LMFMeas.H / (Math.PI / 180.0));
                    esDHV.phi = (LMFMeas.V / (Math.PI / 180.0));

                    NUnitVector esApproach = MeasurementUtilities.GetApproachVector(esDHV.GetCartesian(), 4.0);
                    saMeas.Add3dProbeMeas(esDHV.GetCartesian(), esApproach, LMFMeas.TimeStamp);
                }
            }
            if (measurements.Count > 0)
            {
                iProbe.OnMeasurement(saMeas);
            }
        }

        /// <summary>
        /// Builds the host rotation from the LMF ZYX angles as zRot(-90) * ZYX(angles) * xRot, in
        /// that order; swapping the factors gives a different orientation. xRot is 90 degrees about
        /// x, or 180 degrees when the selected active probe's tip is on a mount numbered above 1.
        /// </summary>
        private NAngleVector Adjust6DMeasRotationAngles(double esRotX, double esRotY, double esRotZ)
        {
            bool wasInTool = false;
            if (AlrinorMF.Tkr.Targets.Selected is ActiveProbe)
            {
                if ((AlrinorMF.Tkr.Targets.Selected as ActiveProbe).Tips.Selected?.ConnectedToMount.Value > 1)
                {
                    wasInTool = true;
                }
            }
            NTransform rotMat = new NTransform();
            NAngleVector rpyDeg = new NAngleVector(esRotX, esRotY, esRotZ);

            //tip angles, so add twist; that is, rotate around ajusted y.
            rotMat.SetZYXRotation(rpyDeg);
            NTransform zRot = new NTransform(0, 0, -90);
            NTransform xRot = new NTransform(90, 0, 0);
            if (wasInTool)
            {
                NAngleVector rpyDegAdj = new NAngleVector(180, 0, 0);
                xRot.SetRotation(rpyDegAdj);
            }
            return (zRot * rotMat * xRot).GetRotation();
        }
        /// <summary>
        /// Public entry that starts the stable wait loop.
        /// </summary>
        public void BeginWaitForStableAndRestartMeas()
        {
            StartWaitForStableAndRestartMeas();
        }

        /// <summary>
        /// Keeps WaitForLock_Move_Stable_Then_Go running; StopWaitForStable clears it, and the loop
        /// leaves at its next check.
        /// </summary>
        private bool stableLoopCheck = false;
        /// <summary>
        /// Keeps the wait for the final scan packet running.
        /// </summary>
        private bool measPacketSendLoopCheck = false;
        /// <summary>
        /// Keeps the minimum motion wait running; clearing it ends that loop, which then still
        /// starts the stable wait.
        /// </summary>
        private bool minMotionLoopCheck = false;
        /// <summary>
        /// Set by StatusOnChanged on a beam break during a continuous or trigger scan;
        /// ProcessLMFMeas clears it after the next packet.
        /// </summary>
        private bool sendProbingStoppedAtEndOfNextPacket = false;
        private bool ptScanPacketSentAfterBeamBreak = false;
        private CancellationTokenSource waitForNextMeasPacketSend = new CancellationTokenSource();
        /// <summary>
        /// Started by StatusOnChanged after a beam break during a scan. The await runs on the
        /// stable-wait token.
        /// </summary>
        public async void StartWaitForNextMeasPacketSendAndSendProbingStopped()
        {
            measPacketSendLoopCheck = true;
            if (waitForNextMeasPacketSend == null)
            {
                return;
            }
            await WaitForNextMeasPacketSendAndSendProbingStopped(waitForStableTokenSource.Token);
        }

        public void StopWaitForMeasPacketSend()
        {
            measPacketSendLoopCheck = false;
            isWaitingForStable = false;
        }

        /// <summary>
        /// Waits up to 200 polls of about 5 ms, around 1 s, for ProcessLMFMeas to deliver the
        /// packet that follows the beam break. Example: a packet arriving after 300 ms ends the
        /// wait after about 60 polls. Either way the probing view gets OnProbingStopped once.
        /// </summary>
        private async Task WaitForNextMeasPacketSendAndSendProbingStopped(CancellationToken ct)
        {
            AlrinorTrackerProbing iProbe = _probing as AlrinorTrackerProbing;
            int iterations = 0;

            try
            {
                logger.Info(">>>>>>>>>>>>>>>>>entering loop WaitForNextMeasPacketSendAndSendProbingStopped");
                while (measPacketSendLoopCheck)
                {
                    if (iterations >= 200)
                    {
                        sendProbingStoppedAtEndOfNextPacket = false;
                        iProbe.OnProbingStopped();
                        ptScanPacketSentAfterBeamBreak = true;
                        logger.Info("...from waiter, NO packet sent from pt processor after beam break");
                        measPacketSendLoopCheck = false;
                        break;
                    }
                    if (!ptScanPacketSentAfterBeamBreak)
                    {
                        await Task.Delay(5, ct);
                        iterations++;
                    }
                    else
                    {
                        sendProbingStoppedAtEndOfNextPacket = false;
                        iProbe.OnProbingStopped();
                        logger.Info("...from waiter, scan packet was sent after beam break");
                        measPacketSendLoopCheck = false;
                        break;

                    }
                }
                logger.Info(">>>>>>>>>>>>>>>>>leaving loop WaitForNextMeasPacketSendAndSendProbingStopped");
            }
            catch (OperationCanceledException ex)
            {
                logger.Debug("WaitForNextMeasPacketSendAndSendProbingStopped Cancelled... " + ex.Message);
            }
            catch (Exception ex)
            {
                logger.Debug("WaitForNextMeasPacketSendAndSendProbingStopped Exception..." + ex.Message);
            }
        }
        /// <summary>
        /// Removing the handler before adding it keeps a single subscription, however often the
        /// timer is re-armed.
        /// </summary>
        public void StartAutoStopTimer()
        {
            minMotionDistance = 50.0;
            autoStopTimer.Elapsed -= OnAutoStopTimer;
            autoStopTimer.Elapsed += OnAutoStopTimer;
            autoStopTimer.Interval = 2500; //miliseconds
            autoStopTimer.Enabled = true;
        }
        public void StopAutoStopTimer()
        {
            autoStopTimer.Enabled = false;
        }
        /// <summary>
        /// Runs on a timer thread. The timer is stopped first, so it acts once. A scan still in
        /// progress is stopped and reported, and the wait for the target to move away is started.
        /// </summary>
        private void OnAutoStopTimer(Object source, ElapsedEventArgs e)
        {
            StopAutoStopTimer();
            AlrinorTrackerProbing iProbe = _probing as AlrinorTrackerProbing;
            if (iProbe != null && AlrinorMF.Tkr.Measurement.MeasurementInProgress.Value)
            {
                StopMeasurement();
                iProbe?.OnPointScanStopped();
                StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas();
            }
        }
        /// <summary>
        /// Tells the host to move on to the next feature, resets the loop check's start point, and
        /// waits until the target has moved minMotionDistance from the last scan point. It then
        /// waits for the target to be stable and restarts the measurement. A cancelled token source
        /// is replaced before use.
        /// </summary>
        public async void StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas()
        {
            SendHUDStatusMsg(hudStatusType.measuring);
            _hostConnectEventHandlers.OnNextFeature();
            firstLoopPosSet = false;
            minMotionLoopCheck = true;
            if (waitForMinMotionTokenSource == null)
            {
                waitForMinMotionTokenSource = new CancellationTokenSource();
            }
            else if (waitForMinMotionTokenSource.IsCancellationRequested)
            {
                waitForMinMotionTokenSource.Dispose();
                waitForMinMotionTokenSource = new CancellationTokenSource();
            }
            await WaitForMinMotionAndThenWaitForStableAndRestartMeas(waitForMinMotionTokenSource.Token);
        }
        public void StopWaitForMinMotion()
        {
            minMotionLoopCheck = false;
        }
        /// <summary>
        /// Cancels the minimum motion wait through its token. The cancel handler then disposes the
        /// source, so any exception from Cancel, such as on a disposed source, is ignored.
        /// </summary>
        public void CancelWaitForMinMotion()
        {
            if (waitForMinMotionTokenSource == null)
            {
                return;
            }
            try
            {
                waitForMinMotionTokenSource.Cancel();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Polls every 50 ms. While the tracker is ready it turns checkMinMotion on, so that
        /// TargetsOnTargetPositionChanged updates minMotionAchieved. Example: the reference is
        /// (0,0,0) with distance 50 and the target reaches (60,0,0), so the flags are cleared and
        /// the stable wait begins. Leaving through the flag also reaches
        /// StartWaitForStableAndRestartMeas; cancellation and exceptions do not.
        /// </summary>
        private async Task WaitForMinMotionAndThenWaitForStableAndRestartMeas(CancellationToken ct)
        {
            AlrinorTrackerProbing iProbe = _probing as AlrinorTrackerProbing;
            try
            {
                logger.Debug(">>>>>>>>>>>>>>>>>entering loop WaitForMinMotionAndThenWaitForStableAndRestartMeas");
                while (minMotionLoopCheck)
                {
                    if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.MeasurementInProgress)
                    {
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas to finish WaitForMinMotionAndThenWaitForStableAndRestartMeas");
                        await Task.Delay(50, ct);
                    }
                    else if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady)
                    {
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas status to change from not ready WaitForMinMotionAndThenWaitForStableAndRestartMeas");
                        await Task.Delay(50, ct);
                    }
                    else if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.ReadyToMeasure)
                    {
                        if (!minMotionLoopCheck)
                        {
                            break;
                        }
                        else if (AlrinorMF.Tkr.Measurement.Status.Value != EMeasurementStatus.NotReady)
                        {
                            await Task.Delay(50, ct);
                            checkMinMotion = true;
                            SendHUDStatusMsg(hudStatusType.measuring);
                            if (!minMotionLoopCheck)
                            {
                                break;
                            }
                            await Task.Delay(50, ct);
                            if (minMotionAchieved)
                            {
                                logger.Debug(">>>>>>>>>>>>>>>>>minMotionAchieved loop DONE in WaitForMinMotionAndThenWaitForStableAndRestartMeas");
                                minMotionLoopCheck = false;
                                checkMinMotion = false;
                                minMotionAchieved = false;

                                break;
                            }
                        }
                    }

                }

                logger.Debug(">>>>>>>>>>>>>>>>>WaitForMinMotion ending and calling BeginWaitForStableAndRestartMeas");
                StartWaitForStableAndRestartMeas();
            }
            catch (OperationCanceledException ex)
            {
                minMotionLoopCheck = false;
                checkMinMotion = false;
                minMotionAchieved = false;
                // Disposed here; StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas
                // creates a new source when it finds the old one cancelled.
                waitForMinMotionTokenSource.Dispose();
                logger.Debug("WaitForMinMotionAndThenWaitForStableAndRestartMeas Cancelled... " + ex.Message);
            }
            catch (Exception ex)
            {
                minMotionLoopCheck = false;
                checkMinMotion = false;
                minMotionAchieved = false;
                logger.Debug("WaitForMinMotionAndThenWaitForStableAndRestartMeas Exception..." + ex.Message);
            }
        }
        /// <summary>
        /// Starts the loop that waits for movement and then stability before measuring again.
        /// isWaitingForStable lets StopMeasurement know the loop must be stopped.
        /// </summary>
        public async void StartWaitForStableAndRestartMeas()
        {
            stableLoopCheck = true;
            if (waitForStableTokenSource == null)
            {
                return;
            }
            isWaitingForStable = true;
            await WaitForLock_Move_Stable_Then_Go(waitForStableTokenSource.Token);
        }
        /// <summary>
        /// Cooperative stop: the loop ends at its next check of stableLoopCheck.
        /// </summary>
        public void StopWaitForStable()
        {
            stableLoopCheck = false;
            isWaitingForStable = false;
        }

        private CancellationTokenSource waitForMinMotionTokenSource = new CancellationTokenSource();
        private CancellationTokenSource waitForStableTokenSource = new CancellationTokenSource();

        /// <summary>
        /// waits until tracker reports measurement status notready( laser lock), then if properly configured
        /// will start pegging loop.
        /// </summary>        
        public async void StartWaitForStableWhileNotAborted(procWaitStatus procWait)
        {
            stableLoopCheck = true;
            if (waitForStableTokenSource == null)
            {
                return;
            }
            isWaitingForStable = true;

            await WaitForStableWhileNotAborted(procWait, waitForStableTokenSource.Token);
        }


        /// <summary>
        /// WaitForLock_Move_Stable_Then_Go - This is the heart of SCRIBE Automated Pilot
        /// ...waits for lock, then gets into stable mode, and when stable_timers are met,
        /// it triggers n-times-forward iterative peg over specified measurement space.
        /// </summary>
        private async Task WaitForLock_Move_Stable_Then_Go(CancellationToken ct)
        {
            AlrinorTrackerProbing iProbe = _probing as AlrinorTrackerProbing;

            try
            {
                logger.Debug(">>>>>>>>>>>>>>>>>entering loop WaitForLock_Move_Stable_Then_Go");
                while (stableLoopCheck)
                {
                    if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.MeasurementInProgress)
                    {
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas to finish in pt sample loop");
                        await Task.Delay(50, ct);
                    }
                    else if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady)
                    {
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas status to be ready in pt sample loop");
                        await Task.Delay(50, ct);
                    }
                    else if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.ReadyToMeasure)
                    {
                        SendHUDStatusMsg(hudStatusType.measuring);
                        await Task.Delay(50, ct);
                        // Forcing stable first means the next loop waits for real movement, so the
                        // same resting position is not measured twice.
                        isStable = true;

                        if (stableLoopCheck == false)
                        {
                            break;
                        }

                        // Waits until the stability check reports movement;
                        // TargetsOnTargetPositionChanged updates isStable in parallel.
                        while (isStable == true)
                        {
                            if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady)
                            {
                                break;
                            }
                            //Check stable

                            CheckStableConditionWithoutBlockingTargetPositionChangedHandler();
                            if (stableLoopCheck == false)
                            {
                                break;
                            }
                            await Task.Delay(10, ct);
                        }
                        if (stableLoopCheck == false)
                        {
                            break;
                        }

                        // Waits until the target has settled again within the current stable space
                        // and time.
                        if (AlrinorMF.Tkr.Measurement.Status.Value != EMeasurementStatus.NotReady)
                        {

                            SendHUDStatusMsg(hudStatusType.waitingForStable);
                            while (isStable == false)
                            {
                                CheckStableConditionWithoutBlockingTargetPositionChangedHandler();
                                if (stableLoopCheck == false)
                                {
                                    break;
                                }
                                await Task.Delay(10, ct);
                            }
                        }
                        if (stableLoopCheck == false)
                        {
                            break;
                        }
                        else if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady)
                        {
                            break;
                        }

                        // Scan profiles announce a new scan before the measurement starts.
                        InstrumentAction active = iProbe?.GetAcquisitionProfiles()?.GetActionByName(iProbe?.GetCurrentAcquisitionProfile());
                        if ((active != null && active.ActionType == InstrumentAction.AcType.SpatialScan) ||
                            (active != null && active.ActionType == InstrumentAction.AcType.TemporalScan))
                        {
                            iProbe?.OnPointScanStarted();
                        }
                        
                        // In stable point mode, space and time come from the "Stable Points"
                        // profile or the defaults. When both are at least the defaults, the
                        // default time is taken off the hold. Example: time 2.0 and space 0.2
                        // against defaults 0.5 and 0.1 give a hold of 1500 ms, with stableTime
                        // 1.5. A time of 0.3 is below the default and gives a 300 ms hold.
                        if(iProbe?.isStablePtMeasuring == true)
                        {
                            InstrumentAction activeStabPack = iProbe?.GetAcquisitionProfiles()?.GetActionByName("Stable Points");

                            ActionParamDoubleWithRange spaceParam = activeStabPack?.GetParameterByName("Stable Space") as ActionParamDoubleWithRange;
                            stableSpace = (spaceParam != null) ? spaceParam.value : defaultStableSpace;

                            ActionParamDoubleWithRange timeParam = activeStabPack?.GetParameterByName("Stable Time") as ActionParamDoubleWithRange;
                            stableTime = (timeParam != null) ? timeParam.value : defaultStableTime;

                            double newStableTime = (timeParam != null) ? timeParam.value : defaultStableTime;
                            double sleepMsec = newStableTime * 1000;

                            if ((stableTime >= defaultStableTime) && (stableSpace >= defaultStableSpace))
                            {
                                stableTime = stableTime - defaultStableTime;
                                sleepMsec = sleepMsec - (defaultStableTime * 1000);
                            }
                            Stopwatch timeHeldStable = new Stopwatch();
                            timeHeldStable.Start();
                            // The hold ends early if the target moves, the loop is stopped or the
                            // tracker is not ready.
                            while (sleepMsec >= timeHeldStable.ElapsedMilliseconds)
                            {
                                await Task.Delay(10, ct);
                                if (!isStable || !stableLoopCheck || AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady)
                                {
                                    break;
                                }
                            }
                            timeHeldStable.Stop();
                            // 401, 402 and 403 keep the profile values; other models go back to
                            // the defaults after each hold.
                            if ((AlrinorMF.Tkr.ProductName.Contains("401") || AlrinorMF.Tkr.ProductName.Contains("402") || AlrinorMF.Tkr.ProductName.Contains("403")))
                            {
                                ;
                            }
                            else
                            { 
                                stableSpace = defaultStableSpace;
                                stableTime = defaultStableTime;
                            }
                            timeHeldStable = null;
                        }

                        // Resets the loop check so the new scan records its own start point.
                        firstLoopPosSet = false;
                        loopPtsTaken = 0;
                        AlrinorMF.Tkr.Measurement.StartMeasurement();
                        if (iProbe.isStablePtMeasuring)
                        {
                            await Task.Delay(50, ct);
                        }
                    }
                    if (stableLoopCheck == false)
                    {
                        break;
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                logger.Debug("MeasureStablePoint Cancelled... " + ex.Message);
            }
            catch (Exception ex)
            {
                logger.Debug("MeasureStablePoint Exception..." + ex.Message);
            }
        }

        /// <summary>
        /// Contains no await: InsertDelay blocks, so the whole wait runs synchronously on the
        /// caller's thread. It waits for ready, then for movement, then for stability, and leaves
        /// after the first stable detection. measureStopped is sent in every case.
        /// </summary>
        private async Task WaitForStableWhileNotAborted(procWaitStatus procWait, CancellationToken ct)
        {
            try
            {

                while (procWait == procWaitStatus.pw_waiting && stableLoopCheck)
                {
                    if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.MeasurementInProgress)
                    {
                        InsertDelay(50);
                    }
                    else if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady)
                    {
                        InsertDelay(50);
                    }
                    else
                    {
                        if (!stableLoopCheck)
                        {
                            break;
                        }
                        if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.ReadyToMeasure)
                        {
                            if (procWait == procWaitStatus.pw_doneabort)
                            {
                                break;
                            }
                            if (AlrinorMF.Tkr.Measurement.Status.Value != EMeasurementStatus.NotReady)
                            {
                                SendHUDStatusMsg(hudStatusType.measuring);
                                InsertDelay(50);
                                isStable = true;
                                while (isStable == true)
                                {
                                    CheckStableConditionWithoutBlockingTargetPositionChangedHandler();
                                    InsertDelay(10);
                                    if (procWait != procWaitStatus.pw_waiting || !stableLoopCheck || AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady)
                                    {
                                        break;
                                    }
                                }
                                if (procWait == procWaitStatus.pw_doneabort)
                                {
                                    break;
                                }
                                if (AlrinorMF.Tkr.Measurement.Status.Value != EMeasurementStatus.NotReady)
                                {
                                    SendHUDStatusMsg(hudStatusType.waitingForStable);
                                    while (isStable == false)
                                    {
                                        CheckStableConditionWithoutBlockingTargetPositionChangedHandler();
                                        InsertDelay(10);
                                        if (procWait == procWaitStatus.pw_doneabort || !stableLoopCheck || AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady)
                                        {
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                logger.Debug("MeasureStablePoint Cancelled... " + ex.Message);
            }
            catch (Exception ex)
            {
                logger.Debug("WaitForStableWhileNotAborted Exception..." + ex.Message);
            }
            SendHUDStatusMsg(hudStatusType.measureStopped);
        }

        /// <summary>
        /// Polls the prism position and updates isStable with the default stable space and time. It
        /// returns false, leaving isStable unchanged, when there is no reading, the read throws an
        /// LmfException, or the reading is not a 3D single shot.
        /// </summary>
        private bool CheckStableConditionWithoutBlockingTargetPositionChangedHandler()
        {
            NVectorSpheric esDHV = new NVectorSpheric();
            LMF.Tracker.MeasurementResults.Measurement rawMeas = new LMF.Tracker.MeasurementResults.Measurement();
            try
            {
                rawMeas = AlrinorMF.Tkr.GetPrismPosition();
                if (rawMeas == null)
                {
                    return false;
                }
            }
            catch (LmfException ex)
            {
                logger.Debug("GetPrismPosition exception " + ex.Title + "::" + ex.Description + "::" + ex.Solution);
                return false;
            }
            SingleShotMeasurement3D LMFMeas = rawMeas as SingleShotMeasurement3D;
            if (LMFMeas == null)
            {
                return false;
            }
            esDHV.r = LMFMeas.Position.Coordinate3.Value;
            esDHV.theta = 360 - LMFMeas.Position.Coordinate1.Value;
            esDHV.phi = LMFMeas.Position.Coordinate2.Value;
            isStable = MeasurementUtilities.IsStable(esDHV.GetCartesian(), this.defaultStableSpace,this.defaultStableTime);
            return true;
        }
        /// <summary>
        /// Set when a stable wait starts; StopMeasurement reads it to stop that wait.
        /// </summary>
        public bool isWaitingForStable = false;

        /// <summary>
        /// Forwards live positions to the host and moves the graphic model. isStable is updated for
        /// every update, even one too small to forward. Updates are ignored while disconnected or
        /// switching scanners. 6D targets include orientation. For 3D targets, the minimum motion
        /// check runs when checkMinMotion is on.
        /// </summary>
        private async void TargetsOnTargetPositionChanged(LMF.Tracker.Tracker sender, LMF.Tracker.MeasurementResults.SingleShotMeasurement3D position)
        {
            if (position == null || !isConnected || isSwitchingBetweenLMFandScanning)
            {
                return;
            }
            AlrinorTrackerProbing iProbe = _probing as AlrinorTrackerProbing;
            if (iProbe == null)
            {
                return;
            }

            double gotToolRad = iProbe.GetTipRad();
            NUnitVector esApproach = new NUnitVector();
            Measurement saMeas = new Measurement();
            NVectorSpheric pos_DHV = new NVectorSpheric();
            if (position is LMF.Tracker.MeasurementResults.SingleShotMeasurement6D sixDposition)
            {
                NVector rpyRad = new NVector();
                NAngleVector rpyDeg = new NAngleVector();

                pos_DHV.r = sixDposition.Position.Coordinate3.Value;
                pos_DHV.theta = 360 - sixDposition.Position.Coordinate1.Value;
                pos_DHV.phi = sixDposition.Position.Coordinate2.Value;
                lastUpdatedPositionSpheric.r = sixDposition.Position.Coordinate3.Value;
                lastUpdatedPositionSpheric.theta = sixDposition.Position.Coordinate1.Value;
                lastUpdatedPositionSpheric.phi = sixDposition.Position.Coordinate2.Value;

                isStable = MeasurementUtilities.IsStable(pos_DHV.GetCartesian(), this.stableSpace, this.stableTime);
                int sec = sixDposition.TimeStamp.Second;
                double frac = sixDposition.TimeStamp.Millisecond / 1000.0;
                
                rpyRad.x = sixDposition.Rotation.Value1.Value;
                rpyRad.y = sixDposition.Rotation.Value2.Value;
                rpyRad.z = sixDposition.Rotation.Value3.Value;

                rpyDeg = Adjust6DMeasRotationAngles(rpyRad.x, rpyRad.y, rpyRad.z);
                NVector rpyStr = pos_DHV.GetCartesian();
                NTransform rotMat = new NTransform();
                rotMat.SetRotation(rpyDeg);
                rotMat.SetTranslation(pos_DHV.GetCartesian());

                // Either a rotation change or a position change beyond tolerance forwards the
                // update; otherwise it is dropped before the host or the model sees it.
                if (MeasurementUtilities.Moved3dBeyondTolerance(rpyRad, rotationUpdateTolerance) || MeasurementUtilities.Moved3dBeyondTolerance(pos_DHV.GetCartesian(), pos3dUpdateTolerance))
                {
                    // 401, 402 and 403 use a different approach-vector argument from the other
                    // models.
                    if (!AlrinorMF.Tkr.ProductName.Contains("401") && !AlrinorMF.Tkr.ProductName.Contains("402") && !AlrinorMF.Tkr.ProductName.Contains("403"))
                    {
                        esApproach = MeasurementUtilities.GetApproachVector(pos_DHV.GetCartesian(), 4.0);
                    }
                    else
                    {
                        esApproach = MeasurementUtilities.GetApproachVector(pos_DHV.GetCartesian(), 12.0);
                    }

                    saMeas.Add6dProbeMeas(rotMat, esApproach, sixDposition.TimeStamp, sixDposition.Temperature.Value, sixDposition.Pressure.Value, sixDposition.Humidity.Value);
                }
                else
                {
                    return;
                }
            }
            else
            {
                pos_DHV.r = position.Position.Coordinate3.Value;
                pos_DHV.theta = 360 - position.Position.Coordinate1.Value;
                pos_DHV.phi = position.Position.Coordinate2.Value;
                lastUpdatedPositionSpheric.r = position.Position.Coordinate3.Value;
                lastUpdatedPositionSpheric.theta = position.Position.Coordinate1.Value;
                lastUpdatedPositionSpheric.phi = position.Position.Coordinate2.Value;

                isStable = MeasurementUtilities.IsStable(pos_DHV.GetCartesian(), this.stableSpace, this.stableTime);
                int sec = position.TimeStamp.Second;
                double frac = position.TimeStamp.Millisecond / 1000.0;
                

                if (MeasurementUtilities.Moved3dBeyondTolerance(pos_DHV.GetCartesian(), pos3dUpdateTolerance))
                {
                    if (!AlrinorMF.Tkr.ProductName.Contains("401") && !AlrinorMF.Tkr.ProductName.Contains("402") && !AlrinorMF.Tkr.ProductName.Contains("403"))
                    {
                        esApproach = MeasurementUtilities.GetApproachVector(pos_DHV.GetCartesian(), 4.0);
                    }
                    else
                    {
                        esApproach = MeasurementUtilities.GetApproachVector(pos_DHV.GetCartesian(), 12.0);
                    }

                    saMeas.Add3dProbeMeas(pos_DHV.GetCartesian(), esApproach, position.TimeStamp, position.Temperature.Value, position.Pressure.Value, position.Humidity.Value);
                }
                else
                {
                    return;
                }
                // Only 3D position updates feed the minimum motion check, and only after passing
                // the tolerance filter.
                if (checkMinMotion)
                {
                    minMotionAchieved = MeasurementUtilities.MovedFromFixed3dBySetDistance(fixedPosForMotionCheck, pos_DHV.GetCartesian(), minMotionDistance);
                    logger.Debug(">>>>>>>>>>>>>>>>>Checking minMotion: fixedPos=" + fixedPosForMotionCheck.ToString() + " checkPos=" + pos_DHV.GetCartesian().ToString() + " minMotionAchieved=" + minMotionAchieved);
                }
            }
            saMeas.info.Add(position.Info.ToString());
            _hostConnectEventHandlers.OnUpdate(saMeas);
            UpdateGraphicModel(pos_DHV);
        }

        /// <summary>
        /// Turns the azimuth link about z by theta and the elevation link about y by phi - 90. On a
        /// 901 the elevation angle is halved. Example: phi 120 gives 30 degrees, or 15 on a 901,
        /// and phi 90 gives 0. It needs at least the four FBridgeLink transforms.
        /// </summary>
        public void UpdateGraphicModel(NVectorSpheric posDHV)
        {
            AlrinorTrackerModeling iAlrinorModeling = (AlrinorTrackerModeling)_modeling;
            IList<NTransform> xfrms = iAlrinorModeling.GetLinkTransforms();
            if (xfrms.Count >= 4)
            {
                int iLink = (int)FBridgeLink.az;
                xfrms[iLink++].SetRotationComponent(NAngleVector.Component.z, posDHV.theta, false);
                if (AlrinorMF.Tkr.ProductName.Contains("901"))
                {
                    xfrms[iLink++].SetRotationComponent(NAngleVector.Component.y, (posDHV.phi - 90) / 2.0, false);
                }
                else
                {
                    xfrms[iLink++].SetRotationComponent(NAngleVector.Component.y, (posDHV.phi - 90), false);
                }

                iAlrinorModeling.UpdateAndPushModelTransforms();
            }
        }

        /// <summary>
        /// Classifies the newly selected target and tells the probing view its surface offset and
        /// name. Reflectors and passive probes are the selectable ones. For active probes, a LAS or
        /// TScan is connected only on the second lock: the first lock records the type and asks the
        /// user to break the beam and lock again.
        /// </summary>
        private void Targets_SelectedChanged(LMF.Tracker.Targets.TargetCollection sender, LMF.Tracker.Targets.Target target)
        {

            if (target == null || isSwitchingBetweenLMFandScanning)
            {
                return;
            }
            logger.Debug("TARGET CHANGE! " + target.Name);
            currentProbeTipInfo = "";
            if (target.IsSelectable)
            {
                // Leaving a scanner target resets the HUD to information.
                if (currentTargetAttributes.targType == targetType.tt_linescanner_tscan || currentTargetAttributes.targType == targetType.tt_linescanner_LAS)
                {
                    SendHUDStatusMsg(hudStatusType.information);
                }
                currentTargetAttributes.targType = targetType.tt_reflector_rrr;
                if (AlrinorMF.Tkr.Targets.Selected == null)
                {
                    return;
                }

                AlrinorTrackerProbing iProbe = _probing as AlrinorTrackerProbing;

                string longName = AlrinorMF.Tkr.Targets.Selected.Name;
                // Default offset for a selectable target that is neither a Reflector nor a
                // PassiveProbe.
                double surfaceOfsDist = 19.05;
                if (AlrinorMF.Tkr.Targets.Selected is Reflector)
                {
                    Reflector curTarget = AlrinorMF.Tkr.Targets.Selected as Reflector;
                    surfaceOfsDist = curTarget.SurfaceOffset.Value;
                    // Name checks run in order and the first match wins, so a name containing both
                    // "RRR" and "SCE" is classed as RRR. A name matching none keeps
                    // tt_reflector_rrr.
                    if (longName.Contains("RRR"))
                    {
                        currentTargetAttributes.targType = targetType.tt_reflector_rrr;
                    }
                    else if (longName.Contains("TBR"))
                    {
                        currentTargetAttributes.targType = targetType.tt_reflector_tbr;
                    }
                    else if (longName.Contains("Break"))
                    {
                        currentTargetAttributes.targType = targetType.tt_none;
                    }
                    else if (longName.Contains("Mirror"))
                    {
                        currentTargetAttributes.targType = targetType.tt_reflector_mirror;
                    }
                    else if (longName.Contains("Cateye"))
                    {
                        currentTargetAttributes.targType = targetType.tt_reflector_cateye;
                    }
                    else if(longName.Contains("SCE"))
                    {
                        currentTargetAttributes.targType = targetType.tt_reflector_sce;
                    }
                    lmfLockOnToken = curTarget.GetLockOnToken();
                }
                else if (AlrinorMF.Tkr.Targets.Selected is PassiveProbe)
                {
                    BProbe curProbe = target as BProbe;
                    if (curProbe?.TipCompensation != null)
                    {
                        surfaceOfsDist = curProbe.TipCompensation.BallRadius.Value;
                    }
                    else
                    {
                        surfaceOfsDist = .25 * 25.4 * 2.0; // diameter of probe...
                    }
                    currentTargetAttributes.targType = targetType.tt_6D_bprobe; //not used
                    longName = target.ProductName + target.Name;
                    lmfLockOnToken = curProbe.GetLockOnToken();
                    if (iProbe != null)
                    {
                        // A passive probe switches the probing view to the "Stationary" profile,
                        // and the host is told only when that profile exists.
                        if (iProbe.SetCurrentAcquisitionProfile("Stationary"))
                        {
                            iProbe?.OnMeasureProfileChange("Stationary");
                        }
                    }

                }
                if (iProbe != null)
                {
                    iProbe.OnTipChange(surfaceOfsDist, longName, true, currentTargetAttributes);
                }
            }
            else if (target is ActiveProbe)
            {
                LMF.Tracker.Targets.Probes.ActiveProbes.ActiveProbe curProbe = target as LMF.Tracker.Targets.Probes.ActiveProbes.ActiveProbe;
                if (curProbe == null)
                {
                    currentTargetAttributes.targType = targetType.tt_reflector_rrr;
                    return;
                }
                if (currentTargetAttributes.targType == targetType.tt_linescanner_tscan || currentTargetAttributes.targType == targetType.tt_linescanner_LAS)
                {
                    if (!(curProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TScans.TScan) && !(curProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TScans.LAS))
                    {
                        SendHUDStatusMsg(hudStatusType.information);
                    }
                }

                lmfLockOnToken = curProbe.GetLockOnToken();
                if (curProbe is TProbe)
                {
                    currentTargetAttributes.targType = targetType.tt_6D_tprobe;
                }
                else if (curProbe is TMacBasic)
                {
                    currentTargetAttributes.targType = targetType.tt_6D_tmac_basic;
                }
                else if (curProbe is TMacExtended)
                {
                    currentTargetAttributes.targType = targetType.tt_6D_tmac_extended;
                }
                else if (curProbe is TMacFrame)
                {
                    currentTargetAttributes.targType = targetType.tt_6D_tmac_frame;
                }
                else if (curProbe is TMacInspect)
                {
                    currentTargetAttributes.targType = targetType.tt_6D_tmac_inspect;
                }
                else if (curProbe is TMacMultiface)
                {
                    currentTargetAttributes.targType = targetType.tt_6D_tmac_multiface;
                }
                else if (curProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TScans.LAS)
                {
                    logger.Debug("LAS locked!!");
                    // Second lock on a LAS: connect the scanner, except on a 901. A failure sets
                    // failedLASConnection, so the next Connect returns false.
                    if (currentTargetAttributes.targType == targetType.tt_linescanner_LAS)
                    {
                        if (!AlrinorMF.Tkr.ProductName.Contains("901"))
                        {
                            ((AlrinorTrackerProbing)_probing)?.OnTipChange(0.0, curProbe.Name, false, currentTargetAttributes);
                            string errMsg;
                            if (!ConnectToPhoenix(out errMsg))
                            {
                                failedLASConnection = true;
                                SendHUDStatusMsg(hudStatusType.information);
                            }
                            else
                            {
                                SendHUDStatusMsg(hudStatusType.information);
                            }
                        }
                    }
                    else
                    {
                        currentTargetAttributes.targType = targetType.tt_linescanner_LAS;
                        SendHUDStatusMsg(hudStatusType.information);
                        if (AlrinorMF.Tkr.ProductName.Contains("901"))
                        {
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "RDS does not support the LAS when running a 901.", false);
                        }
                        else
                        { 
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "Break beam and lock again on LAS to connect the scanner.", false);
                        }
                    }
                    return;
                }
                else if (curProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TScans.TScan)
                {
                    logger.Debug("TScan locked!!");
                    // Automation mode skips the break-and-relock step for a TScan.
                    if (currentTargetAttributes.targType == targetType.tt_linescanner_tscan || automationModeOn)
                    {
                        currentTargetAttributes.targType = targetType.tt_linescanner_tscan;
                        ((AlrinorTrackerProbing)_probing)?.OnTipChange(0.0, curProbe.Name, false, currentTargetAttributes);
                        string errMsg;
                        if (!ConnectToTScan(out errMsg))
                        {
                            failedTScanConnection = true;
                            SendHUDStatusMsg(hudStatusType.information);
                        }
                        else
                        {
                            SendHUDStatusMsg(hudStatusType.information);
                        }
                    }
                    else
                    {
                        currentTargetAttributes.targType = targetType.tt_linescanner_tscan;
                        SendHUDStatusMsg(hudStatusType.information);
                        justCaughtBeamOnTScan = true;
                        if (AlrinorMF.Tkr.ProductName.Contains("901"))
                        {
                            InsertDelay(250); //to allow laser to be stabilized
                        }
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "Break beam and lock again on TScan to connect the scanner.", false);
                    }
                    return;
                }
                // An active probe without tips reports radius 0 here; probes with tips are
                // reported through Targets_TipChanged.
                if (curProbe.Tips.Count <= 0)
                {
                    ((AlrinorTrackerProbing)_probing)?.OnTipChange(0.0, curProbe.Name, false, currentTargetAttributes);
                }
            }
        }
        /// <summary>
        /// Classifies the preselected target the same way as Targets_SelectedChanged, without tip
        /// or profile changes. canAccommodateTooling starts true and is cleared for scanners.
        /// </summary>
        private void Targets_PreSelectedChanged(LMF.Tracker.Targets.TargetCollection sender, LMF.Tracker.Targets.Target target)
        {
            if (target == null || isSwitchingBetweenLMFandScanning)
            {
                return;
            }
            logger.Debug("PRESELECTED TARGET CHANGE! " + target.Name);
            currentTargetAttributes.targType = targetType.tt_reflector_rrr;
            currentTargetAttributes.canAccommodateTooling = true;
            if (target.IsSelectable)
            {
                if (AlrinorMF.Tkr.Targets.PreSelected == null)
                {
                    return;
                }
                else
                {
                    var iProbe = _probing as AlrinorTrackerProbing; //using local var to remove warning bc we do nothing with this
                }

                string longName = AlrinorMF.Tkr.Targets.PreSelected.Name;

                if (AlrinorMF.Tkr.Targets.PreSelected is Reflector)
                {
                    Reflector curTarget = AlrinorMF.Tkr.Targets.PreSelected as Reflector;
                    double _ = curTarget.SurfaceOffset.Value;
                    if (longName.Contains("RRR"))
                    {
                        currentTargetAttributes.targType = targetType.tt_reflector_rrr;
                    }
                    else if (longName.Contains("TBR"))
                    {
                        currentTargetAttributes.targType = targetType.tt_reflector_tbr;
                    }
                    else if (longName.Contains("Break"))
                    {
                        currentTargetAttributes.targType = targetType.tt_none;
                    }
                    else if (longName.Contains("Mirror"))
                    {
                        currentTargetAttributes.targType = targetType.tt_reflector_mirror;
                    }
                    else if (longName.Contains("Cateye"))
                    {
                        currentTargetAttributes.targType = targetType.tt_reflector_cateye;
                    }
                    else if (longName.Contains("SCE"))
                    {
                        currentTargetAttributes.targType = targetType.tt_reflector_sce;
                    }
                    lmfLockOnToken = curTarget.GetLockOnToken();
                }
                else if (AlrinorMF.Tkr.Targets.PreSelected is PassiveProbe)
                {
                    BProbe curProbe = target as BProbe;
                    if (curProbe?.TipCompensation != null)
                    {
                        double _ = curProbe.TipCompensation.BallRadius.Value;
                    }
                    currentTargetAttributes.targType = targetType.tt_6D_bprobe;
                    lmfLockOnToken = curProbe.GetLockOnToken();
                }
            }
            else if (target is ActiveProbe)
            {
                LMF.Tracker.Targets.Probes.ActiveProbes.ActiveProbe curProbe = target as LMF.Tracker.Targets.Probes.ActiveProbes.ActiveProbe;
                if (curProbe == null)
                {
                    return;
                }
                lmfLockOnToken = curProbe.GetLockOnToken();
                if (curProbe is TProbe)
                {
                    currentTargetAttributes.targType = targetType.tt_6D_tprobe;
                }
                else if (curProbe is TMacBasic)
                {
                    currentTargetAttributes.targType = targetType.tt_6D_tmac_basic;
                }
                else if (curProbe is TMacExtended)
                {
                    currentTargetAttributes.targType = targetType.tt_6D_tmac_extended;
                }
                else if (curProbe is TMacFrame)
                {
                    currentTargetAttributes.targType = targetType.tt_6D_tmac_frame;
                }
                else if (curProbe is TMacInspect)
                {
                    currentTargetAttributes.targType = targetType.tt_6D_tmac_inspect;
                }
                else if (curProbe is TMacMultiface)
                {
                    currentTargetAttributes.targType = targetType.tt_6D_tmac_multiface;
                }
                else if (curProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TScans.LAS)
                {
                    currentTargetAttributes.targType = targetType.tt_linescanner_LAS;
                    currentTargetAttributes.canAccommodateTooling = false;
                }
                else if (curProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TScans.TScan)
                {
                    currentTargetAttributes.targType = targetType.tt_linescanner_tscan;
                    currentTargetAttributes.canAccommodateTooling = false;
                }
            }
        }
        /// <summary>
        /// Tip radius is half the ball diameter; example: diameter 6 gives 3. The text stored in
        /// currentProbeTipInfo is added to later 6D measurements.
        /// </summary>
        private void Targets_TipChanged(LMF.Tracker.Tracker sender, LMF.Tracker.Targets.Probes.ActiveProbes.Tips.Tip tip)
        {
            if (tip == null || isSwitchingBetweenLMFandScanning)
            {
                return;
            }
            logger.Debug("TIP CHANGE! " + tip.Name + tip.BallDiameter?.ToString());
            currentProbeTipInfo = "Tip " + tip.Name + " Radius " + tip.BallDiameter?.ToString() + " mm S/N " + tip.SerialNumber 
                + " Length " + tip.Length.Value.ToString() + " At Mount " + tip.ConnectedToMount.Value.ToString();
            ((AlrinorTrackerProbing)_probing)?.OnTipChange(tip.BallDiameter.Value / 2.0, tip.Name, false, currentTargetAttributes);
        }

        /// <summary>
        /// Ends a PositionTo or PositionToTarget for the driving view. With
        /// waitForLockAfterDriveToPoint set, the listed exception numbers count as success with a
        /// searching status; any other exception fails the drive. A success may still wait for
        /// ReadyToMeasure, as below.
        /// </summary>
        private void PositionToFinished(LMF.Tracker.Tracker sender, Target foundTarget, LmfException ex)
        {
            if (!(_driving is AlrinorTrackerDriving))
            {
                return;
            }
            if (ex != null)
            {
                logger.Trace("positionto done fail " + ex.Title + "::" + ex.Description + "::" + ex.Solution);//not stable, time out
                if (waitForLockAfterDriveToPoint)
                {
                    if (ex.Number == 1840707 || ex.Number == 840707 || ex.Number == 380011 || ex.Number == 705) //time out
                    {
                        logger.Trace("<<<<<<<<<set waitfortarget status");
                        SendHUDStatusMsg(hudStatusType.searching);
                        CheckDriveWaitingAndSet(procWaitStatus.pw_donesuccess);
                        return;
                    }
                }
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Title + "::" + ex.Description + "::" + ex.Solution, false);
                CheckDriveWaitingAndSet(procWaitStatus.pw_donefail);
            }
            else
            {
                _posDoneReceived = true;
                // For names containing 40 or 90 with lockAfterDriveToPoint set and
                // waitForLockAfterDriveToPoint clear, the drive completes only when both this
                // event and ReadyToMeasure have arrived. Whichever comes second completes it, here
                // or in CheckPosDoneReadyCondition.
                if (AlrinorMF.Tkr.ProductName.Contains("40")||AlrinorMF.Tkr.ProductName.Contains("90")) //there used to be a problem with statusReady coming first for these trakcers; that may be resolved
                {
                    if (lockAfterDriveToPoint && !waitForLockAfterDriveToPoint)
                    {
                        if (_statusReadyReceived)
                        {
                            CheckDriveWaitingAndSet(procWaitStatus.pw_donesuccess);
                            return;
                        }
                    }
                    else
                    {
                        CheckDriveWaitingAndSet(procWaitStatus.pw_donesuccess);
                        return;
                    }
                }
                else
                {
                    CheckDriveWaitingAndSet(procWaitStatus.pw_donesuccess);
                }
            }
        }
        
        /// <summary>
        /// only for trackers with a lock on tool
        /// </summary>
        private void CheckPosDoneReadyCondition()
        {
            AlrinorTrackerDriving iDrive = _driving as AlrinorTrackerDriving;
            // A pending wait for target is completed by the ready status, and
            // _statusReadyResetEvent releases its waiter.
            if (iDrive.eWaitingForTarget == procWaitStatus.pw_waiting)
            {
                iDrive.eWaitingForTarget = procWaitStatus.pw_donesuccess;
                SendHUDStatusMsg(hudStatusType.measureStopped);
                _statusReadyResetEvent.Set();
            }
            // The other half of the handshake in PositionToFinished: the ready status completes
            // the drive only if the position-done event already came.
            if (AlrinorMF.Tkr.ProductName.Contains("40")||AlrinorMF.Tkr.ProductName.Contains("90"))
            {
                if (lockAfterDriveToPoint && !waitForLockAfterDriveToPoint)
                {
                    if (_posDoneReceived)
                    {
                        CheckDriveWaitingAndSet(procWaitStatus.pw_donesuccess);
                        return;
                    }
                }
            }
            else
            { 
                CheckDriveWaitingAndSet(procWaitStatus.pw_donesuccess);
            }
        }
        
        public bool lockAfterDriveToPoint = false;
        public bool waitForLockAfterDriveToPoint = false;

        /// <summary>
        /// Only a drive still waiting is updated, so the first completion wins and later calls
        /// leave the result alone. _posDoneResetEvent releases the thread waiting on the drive.
        /// </summary>
        private void CheckDriveWaitingAndSet(procWaitStatus status)
        {
            AlrinorTrackerDriving iDrive = _driving as AlrinorTrackerDriving;
            if (iDrive.eDriveToWaiting == procWaitStatus.pw_waiting)
            {
                iDrive.eDriveToWaiting = status;
                _posDoneResetEvent.Set();
            }
        }

        /// <summary>
        /// Passes the search result to the driving view and refreshes the HUD from the beam state.
        /// </summary>
        private void TargetSearchFinished(LMF.Tracker.Targets.TargetSearch sender, LMF.Tracker.Targets.Target foundTarget, LmfException ex)
        {
            AlrinorTrackerDriving iDrive = _driving as AlrinorTrackerDriving;
            if (iDrive == null)
            {
                return;
            }
            if (ex != null)
            {
                LmfException myLastException = new LmfException(ex);
                iDrive.eSearchWaiting = procWaitStatus.pw_donefail;
                logger.Debug("targetsearch done fail " + myLastException.Title + "::" + myLastException.Description + "::" + myLastException.Solution);
                
                iDrive.FinishedTargetSearch(false);
            }
            else
            {
                logger.Debug("targetsearch completed");
                iDrive.eSearchWaiting = procWaitStatus.pw_donesuccess;
                iDrive.FinishedTargetSearch(true);
            }
            UpdateHUDStatusBeamState(false);
        }

        /// <summary>
        /// Maps measurement status changes onto the HUD and the probing and driving views. Changes
        /// are ignored while disconnected or switching scanners, and one change is swallowed after
        /// the first TScan lock. On NotReady during a continuous or trigger scan it flags the end
        /// of the scan and starts both the stable wait and the final-packet wait.
        /// </summary>
        private void StatusOnChanged(LMF.Tracker.MeasurementStatus.MeasurementStatusValue sender, LMF.Tracker.Enums.EMeasurementStatus newValue)
        {
            logger.Trace("StatusOnChanged: " + newValue.ToString());
            if (!isConnected || isSwitchingBetweenLMFandScanning || justCaughtBeamOnTScan)
            {
                if (justCaughtBeamOnTScan)
                {
                    justCaughtBeamOnTScan = false;
                }
                return;
            }

            AlrinorTrackerProbing iProbe = _probing as AlrinorTrackerProbing;
            AlrinorTrackerDriving iDrive = _driving as AlrinorTrackerDriving;
            logger.Trace(">>>>>>>>StatusOnChanged(MeasurementStatusValue sender, EMeasurementStatus newValue): " + newValue.ToString());

            switch (newValue)
            {
                case EMeasurementStatus.ReadyToMeasure:
                    logger.Trace("StatusOnChanged ReadyToMeasure");
                    if (iProbe != null && !iProbe.isStablePtMeasuring)
                    {
                        SendHUDStatusMsg(hudStatusType.ready);
                        if (AlrinorMF.Tkr.ProductName.Contains("901"))
                        {
                            // On a 901 the end of a stationary point measurement is reported when
                            // the tracker becomes ready again.
                            if (wasMeasuring && AlrinorMF.Tkr.Measurement.Profiles.Selected.Name.Contains("Stationary"))
                            {
                                wasMeasuring = false;
                                iProbe.OnProbingStopped();
                                SendHUDStatusMsg(hudStatusType.measureStopped);
                                logger.Debug("901 WasMeasuring stationary pt. when ready status received.  Sent measureStopped");
                            }
                        }
                    }
                    measuringPoint = false;
                    _statusReadyReceived = true;
                    // Completes a pending wait for target and the lock-after-drive handshake.
                    CheckPosDoneReadyCondition();
                    break;

                case EMeasurementStatus.MeasurementInProgress:
                    wasMeasuring = true; //this is the only place wasMeasuring gets set to true
                    iProbe.OnProbingStarted();
                    logger.Trace("status changed: EMeasurementStatus.MeasurementInProgress. send measuring state to ui");
                    SendHUDStatusMsg(hudStatusType.measuring);
                    break;
                case EMeasurementStatus.Invalid:
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Invalid Measurment Status Received", false);
                    break;

                case EMeasurementStatus.NotReady:
                    logger.Debug("StatusOnChanged NotReady");
                    if (wasMeasuring && AlrinorMF.Tkr.Measurement.Profiles.Selected.Name.Contains("Stationary"))
                    {
                        // With two faces, NotReady means the tracker is changing face, so the
                        // measurement is left running and wasMeasuring stays set.
                        if ((AlrinorMF.Tkr.Measurement.Profiles.Selected as LMF.Tracker.Measurements.Profiles.StationaryMeasurementProfile)?.TwoFace.Value == true)
                        {
                            LMF.Tracker.Face face = AlrinorMF.Tkr.Face;
                            logger.Info("CHANGING FACE. Tracker in Face: " + face.Value.ToString());
                            SendHUDStatusMsg(hudStatusType.changingFace);
                            return;
                        }
                        else
                        { 
                            wasMeasuring = false;
                            iProbe.OnProbingStopped();
                            SendHUDStatusMsg(hudStatusType.measureStopped);
                            logger.Debug("WasMeasuring stationary pt. when beam was broken.  Sent measureStopped");
                        }
                    }

                    // Information is not sent while a level measurement or a drive is pending,
                    // since they report their own status.
                    if (!measuringLevel && iDrive.eDriveToWaiting != procWaitStatus.pw_waiting)
                    {
                        SendHUDStatusMsg(hudStatusType.information);
                    }
                    measuringPoint = false;
                    if (wasMeasuring)
                    {
                        // Scan profiles are recognized by their names containing "Continuous" or
                        // "Trigger".
                        if (AlrinorMF.Tkr.Measurement.Profiles.Selected.Name.Contains("Continuous") || AlrinorMF.Tkr.Measurement.Profiles.Selected.Name.Contains("Trigger"))
                        {
                            sendProbingStoppedAtEndOfNextPacket = true;
                            ptScanPacketSentAfterBeamBreak = false;
                            wasMeasuring = false;
                            InstrumentAction activeStream = _probing.GetAcquisitionProfiles().GetActionByName(_probing.GetCurrentAcquisitionProfile());
                            if (activeStream.ActionType == InstrumentAction.AcType.SpatialScan)
                            {
                                ActionParamDoubleWithRange separation = activeStream.GetParameterByName("Separation") as ActionParamDoubleWithRange;
                                if (separation != null)
                                {
                                    logger.Debug(String.Format("Spat Scan Inc: value = {0}, min = {1}, max = {2}", separation.value, separation.min, separation.max));
                                }
                            }

                            if (activeStream.ActionType == InstrumentAction.AcType.SpatialScan || activeStream.ActionType == InstrumentAction.AcType.TemporalScan)
                            {
                                iProbe?.OnPointScanStopped();
                            }
                            StartWaitForStableAndRestartMeas();
                            StartWaitForNextMeasPacketSendAndSendProbingStopped();
                        }
                    }
                    break;
            }
        }

        #region Weather Station Interface

        /// <summary>
        /// Fills weather data from the active meteo source. Hardware readings include the object
        /// temperature when available, and manual values never include it. Any other source returns
        /// false.
        /// </summary>
        public bool ReadWeather(out WeatherStationData weather)
        {
            weather = new WeatherStationData();
            weather.sourceName = AlrinorMF.Tkr.MeteoStation.Source.Value.ToString();
            if (AlrinorMF.Tkr.MeteoStation.Source.Value == LMF.Tracker.Enums.EMeteoSource.Hardware)
            {
                weather.sourceType = WeatherStationData.weatherSourceType.st_internal;
                weather.temperature.Value = AlrinorMF.Tkr.MeteoStation.HardwareTemperature.Value;
                weather.pressure.Value = AlrinorMF.Tkr.MeteoStation.HardwarePressure.Value;
                weather.humidity.Value = AlrinorMF.Tkr.MeteoStation.HardwareHumidity.Value;
                if (AlrinorMF.Tkr.MeteoStation.ObjectTemperature.Available.Value)
                {
                    weather.partTemperature.Value = AlrinorMF.Tkr.MeteoStation.ObjectTemperature.Value;
                }
                else
                {
                    weather.partTemperature = null;
                }
                return true;
            }
            else if (AlrinorMF.Tkr.MeteoStation.Source.Value == LMF.Tracker.Enums.EMeteoSource.Manual)
            {
                weather.sourceType = WeatherStationData.weatherSourceType.st_manual;
                weather.temperature.Value = AlrinorMF.Tkr.MeteoStation.ManualTemperature.Value;
                weather.pressure.Value = AlrinorMF.Tkr.MeteoStation.ManualPressure.Value;
                weather.humidity.Value = AlrinorMF.Tkr.MeteoStation.ManualHumidity.Value;
                weather.partTemperature = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// will cause autoupdate if ok. if not, AddInAudit in the tracker will log an exception explaining
        /// reason and the message will be sent to the ui
        /// </summary>
        /// <param name="weather"></param>
        /// <returns></returns>
        public bool SetWeather(WeatherStationData weather)
        {

            if (weather.sourceType == WeatherStationData.weatherSourceType.st_internal)
            {
                try
                {
                    AlrinorMF.Tkr.MeteoStation.Source.Value = LMF.Tracker.Enums.EMeteoSource.Hardware;
                }
                catch (LmfException ex)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Message, false);
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF Set Weather Source Exception", false);
                    return false;
                }
                if (ReadWeather(out weather))
                {
                    ((AlrinorTrackerWeatherStation)_weather).OnWeatherConditionsChanged(weather);
                    return true;
                }
                return false;
            }
            else if (weather.sourceType == WeatherStationData.weatherSourceType.st_manual)
            {
                bool okSoFar = true;
                if (weather.temperature.Value > AlrinorMF.Tkr.MeteoStation.ManualTemperature.MaxValue)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF Set Weather - Temperature Value Exceeds Max Value " + AlrinorMF.Tkr.MeteoStation.ManualTemperature.MaxValue.ToString(), false);
                    okSoFar = false;
                }
                else if (weather.temperature.Value < AlrinorMF.Tkr.MeteoStation.ManualTemperature.MinValue)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF Set Weather - Temperature Value Below Min Value " + AlrinorMF.Tkr.MeteoStation.ManualTemperature.MinValue.ToString(), false);
                    okSoFar = false;
                }
                if (weather.pressure.Value > AlrinorMF.Tkr.MeteoStation.ManualPressure.MaxValue)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF Set Weather - Pressure Value Exceeds Max Value " + AlrinorMF.Tkr.MeteoStation.ManualPressure.MaxValue.ToString(), false);
                    okSoFar = false;
                }
                else if (weather.pressure.Value < AlrinorMF.Tkr.MeteoStation.ManualPressure.MinValue)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF Set Weather - Pressure Value Below Min Value " + AlrinorMF.Tkr.MeteoStation.ManualPressure.MinValue.ToString(), false);
                    okSoFar = false;
                }
                if (weather.humidity.Value > AlrinorMF.Tkr.MeteoStation.ManualHumidity.MaxValue)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF Set Weather - Humidity Value Exceeds Max Value " + AlrinorMF.Tkr.MeteoStation.ManualHumidity.MaxValue.ToString(), false);
                    okSoFar = false;
                }
                else if (weather.humidity.Value < AlrinorMF.Tkr.MeteoStation.ManualHumidity.MinValue)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF Set Weather - Humidity Value Below Min Value " + AlrinorMF.Tkr.MeteoStation.ManualHumidity.MinValue.ToString(), false);
                    okSoFar = false;
                }
                if (!okSoFar)
                {
                    return false;
                }

                // The source is switched to manual before the values are written; a failure at any
                // write returns false and skips the rest.
                try
                {
                    AlrinorMF.Tkr.MeteoStation.Source.Value = LMF.Tracker.Enums.EMeteoSource.Manual;
                }
                catch (LmfException ex)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Message, false);
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF Set Weather Source Exception", false);
                    return false;
                }

                try
                {
                    AlrinorMF.Tkr.MeteoStation.ManualTemperature.Value = weather.temperature.Value;
                }
                catch (LmfException ex)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Message, false);
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF Set Manual Temperature Exception", false);
                    return false;
                }

                try
                {
                    AlrinorMF.Tkr.MeteoStation.ManualPressure.Value = weather.pressure.Value;
                }
                catch (LmfException ex)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Message, false);
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF Set Manual Pressure Exception", false);
                    return false;
                }

                try
                {
                    AlrinorMF.Tkr.MeteoStation.ManualHumidity.Value = weather.humidity.Value;
                }
                catch (LmfException ex)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, ex.Message, false);
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "LMF Set Manual Humidity Exception", false);
                    return false;
                }

                weather.partTemperature = null;
                AlrinorTrackerWeatherStation iWeather = _weather as AlrinorTrackerWeatherStation;
                weather.sourceName = AlrinorMF.Tkr.MeteoStation.Source.Value.ToString();
                iWeather.OnWeatherConditionsChanged(weather);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Forwards only hardware readings; manual values reach the weather view through
        /// SetWeather.
        /// </summary>
        private void OnWeatherConditionsChanged(MeteoStation sender, double temperature, double humidity, double pressure)
        {
            if (sender.Source.Value == LMF.Tracker.Enums.EMeteoSource.Hardware)
            {
                logger.Debug("meteo label: " + sender.Source.Label);
                logger.Debug(String.Format("temp={0}, press={1}, hum={2}", temperature, pressure, humidity));
                AlrinorTrackerWeatherStation iWeather = _weather as AlrinorTrackerWeatherStation;
                if (iWeather != null)
                {
                    WeatherStationData weather = new WeatherStationData();
                    weather.sourceType = WeatherStationData.weatherSourceType.st_internal;
                    weather.sourceName = sender.Source.Label;
                    weather.temperature.Value = temperature;
                    weather.pressure.Value = pressure;
                    weather.humidity.Value = humidity;
                    if (sender.ObjectTemperature.Available.Value)
                    {


                        weather.partTemperature.Value = sender.ObjectTemperature.Value;
                    }
                    else
                    {
                        weather.partTemperature = null;
                    }
                    iWeather.OnWeatherConditionsChanged(weather);
                }
            }
        }

        #endregion Weather Station Interface

        #region Level Interface

        /// <summary>
        /// The level axes are swapped: levelX = -Y and levelY = X. Example: Y 0.002 and X 0.001
        /// give levelX -0.002 and levelY 0.001. inRange is the inverse of WorkingRangeExceeded.
        /// </summary>
        private void OnInclinationChanged(InclinationMonitoring sender)
        {
            AlrinorTrackerLevel iLevel = _level as AlrinorTrackerLevel;
            LevelData lvlData = new LevelData();
            lvlData.isInternal = true;
            lvlData.sourceName = sender.ToString();
            lvlData.levelX = -sender.Current.Y.Value;
            lvlData.levelY = sender.Current.X.Value;
            lvlData.thresholdExceeded = sender.ThresholdExceeded.Value;
            lvlData.inRange = !sender.WorkingRangeExceeded.Value;
            if (iLevel == null)
            {
                return;
            }
            iLevel.OnLevelConditionsChanged(lvlData);
        }
        #endregion Level Interface

        /// <summary>
        /// Any change in power level or source rebuilds and sends the whole power report.
        /// </summary>
        private void OnControllerPowerSourceStatusChanged(ReadOnlyDoubleValue sender, double newValue)
        {
            logger.Info("controller power source value = " + newValue.ToString());
            this.ReadAndSendPowerSourceInfo();
        }

        private void OnControllerPowerSourceChanged(ReadOnlyPowerSourceValue sender, EPowerSource newValue)
        {
            logger.Info("controller power source = " + newValue.ToString());
            this.ReadAndSendPowerSourceInfo();
        }
        private void OnSensorPowerSourceStatusChanged(ReadOnlyDoubleValue sender, double newValue)
        {
            logger.Info("sensor power source value = " + newValue.ToString());
            this.ReadAndSendPowerSourceInfo();
        }

        private void OnSensorPowerSourceChanged(ReadOnlyPowerSourceValue sender, EPowerSource newValue)
        {
            logger.Info("sensor power source = " + newValue.ToString());
            this.ReadAndSendPowerSourceInfo();
        }

        private void OnCameraImageArrived(LMF.Tracker.OVC.OverviewCamera sender, BitmapImage image, ATRCoordinateCollection atrCoordinates)
        {
        }

        /// <summary>
        /// Closing the quick release clears the open-quick-release message by sending an empty
        /// text.
        /// </summary>
        private void OnQuickReleaseChanged(ReadOnlyBoolValue sender, bool newValue)
        {
            logger.Debug("QuickRelease closed = " + newValue.ToString());
            if(newValue)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget,"",false);
            }

        }

        /// <summary>
        /// Reports an unexpected loss of connection, but stays silent during scanner switches,
        /// scanner sessions and wizard runs, which disconnect on purpose.
        /// </summary>
        private void OnDisconnected(LMF.Tracker.Tracker sender, LmfException ex)
        {
            isConnected = false;
            logger.Debug("Alrinor LMF OnDisconnected");
            if (isSwitchingBetweenLMFandScanning || isRunningScanner || isRunningTPWizard)
            {
                return;
            }
            if (ex != null)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.information, ex.Message, true);
            }
            else
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Tracker DISCONNECTED!", true);
            }
        }

        private TrackerInfoCollection Discover()
        {
            TrackerFinder finder = new TrackerFinder();
            return finder.Trackers;
        }
        /// <summary>
        /// Has no await, so it runs synchronously on the caller. A second call while initializing
        /// returns at once, and the call blocks until the laser is stable. InitializeAsync's
        /// completion arrives in InitializationFinished.
        /// </summary>
        private async Task InitializeTracker()
        {
            if (isInitializing)
            {
                return;
            }
            isInitializing = true;

            if (!isLaserStabilized)
            {
                logger.Debug("Need to call Initialize, but have to wait for laser stable...");
                _isLaserStabilizedEvent.WaitOne();
            }
            SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForInitialize, "WAIT! Tracker Initializing...", true);

            logger.Debug("WAIT! Tracker Initializing...");            

            AlrinorMF.Tkr.InitializeAsync();
        }
        /// <summary>
        /// An LmfException from stopping the tracker is logged and the rest still runs. The stop
        /// ends the stable and minimum motion waits, the auto-stop timer and every pending drive,
        /// target and search wait, and reports the stop to the probing view and the HUD.
        /// </summary>
        public void StopMeasurement()
        {
            try
            {
                AlrinorMF.Tkr.Measurement.StopMeasurement();
            }
            catch (LmfException ex)
            {
                logger.Debug(ex.Title + "::" + ex.Description + "::" + ex.Solution);
            }
            if (isWaitingForStable)
            {
                this.StopWaitForStable();
            }
            AlrinorTrackerDriving iDrive = _driving as AlrinorTrackerDriving;

            iDrive.eDriveToWaiting = procWaitStatus.pw_doneabort;
            iDrive.eWaitingForTarget = procWaitStatus.pw_doneabort;
            iDrive.eSearchWaiting = procWaitStatus.pw_doneabort;
            this.StopWaitForMinMotion();
            this.StopAutoStopTimer();
            AlrinorTrackerProbing iProbe = _probing as AlrinorTrackerProbing;
            if (wasMeasuring)
            {
                wasMeasuring = false;
                iProbe.OnProbingStopped();
            }
            SendHUDStatusMsg(hudStatusType.measureStopped);
            InstrumentAction active = iProbe?.GetAcquisitionProfiles()?.GetActionByName(iProbe?.GetCurrentAcquisitionProfile());
            if ((active != null && active.ActionType == InstrumentAction.AcType.SpatialScan) ||
                (active != null && active.ActionType == InstrumentAction.AcType.TemporalScan))
            {
                iProbe?.OnPointScanStopped();
            }

            UpdateHUDStatusBeamState(true);
        }

        #region TScan Scanning

        /// <summary>
        /// Converts a scanner position to spherical form and folds both angles into 0 to 360.
        /// Example: theta -30 becomes 330 and 725 becomes 5. A zero-length vector returns false,
        /// with dhv still set from it.
        /// </summary>
        private bool SetDHVfromScannerXYZ(NVector xyz, out NVectorSpheric dhv)
        {
            dhv = new NVectorSpheric();
            dhv.SetCartesian(xyz);
            if (xyz.Length() <= 0)
            {
                return false;
            }
            while (dhv.theta > 360)
            {
                dhv.theta = dhv.theta - 360;
            }
            while (dhv.theta < 0)
            {
                dhv.theta = dhv.theta + 360;
            }
            while (dhv.phi > 360)
            {
                dhv.phi = dhv.phi - 360;
            }
            while (dhv.phi < 0)
            {
                dhv.phi = dhv.phi + 360;
            }
            return true;
        }
        /// <summary>
        /// Moves the graphic model to the scanner frame of the first cloud line, in the same way as
        /// UpdateGraphicModel but without halving the angle for a 901.
        /// </summary>
        public void SendModelUpdateFromScanner(Measurement saMeas)
        {
            NVector trans = saMeas?.cloudData?.Lines[0]?.scannerFrame?.GetTranslation();
            if (trans == null)
            {
                return;
            }

            NVectorSpheric dhv = new NVectorSpheric();
            SetDHVfromScannerXYZ(trans, out dhv);
            AlrinorTrackerModeling iModeling = _modeling as AlrinorTrackerModeling;
            IList<NTransform> xfrms = iModeling.GetLinkTransforms();
            if (xfrms.Count >= 4)
            {
                int iLink = (int)FBridgeLink.az;
                xfrms[iLink++].SetRotationComponent(NAngleVector.Component.z, dhv.theta, false);
                xfrms[iLink++].SetRotationComponent(NAngleVector.Component.y, (dhv.phi - 90), false);
                iModeling.UpdateAndPushModelTransforms();
            }
        }

        /// <summary>
        /// Hands a scanner-measured reflector position to the probing view as a finished probe
        /// measurement.
        /// </summary>
        public void SendReflectorPosition(Measurement saMeas)
        {
            AlrinorTrackerProbing iProbe = _probing as AlrinorTrackerProbing;
            iProbe.OnMeasurement(saMeas);
            SendHUDStatusMsg(hudStatusType.measureStopped);
            iProbe.OnProbingStopped();
        }

        /// <summary>
        /// Disconnects LMF and connects the LAS through an RDS scanning object. A TScan session
        /// still open is closed first. A base or TScan scanning object is replaced by a new RDS
        /// one, and its host scanner handlers are carried over. If LMF is still connected after
        /// Disconnect, nothing else is done.
        /// </summary>
        private bool ConnectToPhoenix(out string errMsg)
        {
            SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Connecting to LAS",true);
            errMsg = "";
            isSwitchingBetweenLMFandScanning = true;
            MeasProfilesBeforeScanning = _probing?.GetAcquisitionProfiles();
            Disconnect();
            if (isConnected)
            {
                isSwitchingBetweenLMFandScanning = false;
                return false;
            }
            AlrinorRDSScanning rdsScanning = _scanning as AlrinorRDSScanning;
            if (rdsScanning == null)
            {
                AlrinorTrackerScanningBase tkrScanning = _scanning as AlrinorTrackerScanningBase;
                if (tkrScanning == null)
                {
                    AlrinorTScanScanning tscanScanning = _scanning as AlrinorTScanScanning;
                    if (tscanScanning == null)
                    {
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Error Connecting to TScan", false);
                        isSwitchingBetweenLMFandScanning = false;
                        return false;
                    }
                    if (tscanScanning.ConnectedToScanner)
                    {
                        tscanScanning.DisconnectFromTScan();
                        InsertDelay(3000);
                    }

                    rdsScanning = new AlrinorRDSScanning();
                    rdsScanning.RegisterScannerEventHandler(tscanScanning.GetScannerHostEventHandlers());
                }
                else
                {
                    rdsScanning = new AlrinorRDSScanning();
                    rdsScanning.RegisterScannerEventHandler(tkrScanning.GetScannerHostEventHandlers());
                }
                rdsScanning.SetParent(this);
                _scanning = rdsScanning;
            }
            bool success = (rdsScanning?.ConnectToPhoenix(out errMsg) ?? false);
            isSwitchingBetweenLMFandScanning = false;
            if (success)
            {
                _scanning = rdsScanning;
                rdsScanning.OnScannerSwitchedOn();
                isRunningScanner = true;
                SendHUDStatusMsg(hudStatusType.ready);
            }
            return success;
        }
        /// <summary>
        /// Closes the LAS session, waits 2 s, and reconnects LMF with the saved attributes. On
        /// success it replays the current target and tip to the probing view and restores the
        /// profiles saved before scanning.
        /// </summary>
        public bool DisconnectFromPhoenix()
        {
            SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Disconnecting from LAS",false);
            AlrinorRDSScanning rdsScanning = _scanning as AlrinorRDSScanning;
            if (rdsScanning == null)
            {
                return true;
            }
            isSwitchingBetweenLMFandScanning = true;
            if (rdsScanning.DisconnectFromPhoenix())
            {
                InsertDelay(2000);

                SendHUDStatusMsg(hudStatusType.information);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Reconnecting to LMF", false);
                StatusChangedEventArgs connectedParams = new StatusChangedEventArgs();
                bool reconnected = this.Connect(SavedConnectionAttributes, out SavedConnectionAttributes, out connectedParams);
                isSwitchingBetweenLMFandScanning = false;
                if (reconnected)
                {
                    rdsScanning.OnScannerSwitchedOff();

                    if (AlrinorMF.Tkr.Targets.Selected == null)
                    {
                        Targets_PreSelectedChanged(null, AlrinorMF.Tkr.Targets.PreSelected);
                    }
                    else
                    {
                        Targets_SelectedChanged(null, AlrinorMF.Tkr.Targets.Selected);
                    }
                    AlrinorTrackerProbing iProbe = _probing as AlrinorTrackerProbing;
                    double surfaceOffsetDist = 0.0;
                    string targetName = "";
                    bool onToolingBall = true;
                    TargetAttributes tAttrib = new TargetAttributes { targType = targetType.tt_reflector_rrr };
                    if (iProbe?.GetCurrentTarget(out surfaceOffsetDist, out targetName, out onToolingBall, out tAttrib) ?? false)
                    {
                        iProbe?.OnTipChange(surfaceOffsetDist, targetName, onToolingBall, tAttrib);
                    }
                    iProbe.SetAcquisitionProfiles(MeasProfilesBeforeScanning);
                    isRunningScanner = false;
                }
                SendHUDStatusMsg(hudStatusType.information);
                UpdateHUDStatusBeamState(false);
                return reconnected;
            }
            else
            {
                SendHUDStatusMsg(hudStatusType.information);
                return false;
            }
            
        }
        /// <summary>
        /// Scanner weather carries only a temperature; pressure, humidity and part temperature are
        /// sent as null.
        /// </summary>
        public void OnRDSWeatherConditionsUpdate(string sourceOrStatus, double temperature)
        {
            AlrinorTrackerWeatherStation iWeather = _weather as AlrinorTrackerWeatherStation;
            if (iWeather != null)
            {
                WeatherStationData weather = new WeatherStationData();
                weather.sourceType = WeatherStationData.weatherSourceType.st_internal;
                weather.sourceName = sourceOrStatus;
                weather.temperature.Value = temperature;
                weather.pressure = null;
                weather.humidity = null;
                weather.partTemperature = null;
                iWeather.OnWeatherConditionsChanged(weather);
            }
        }

        /// <summary>
        /// Same sequence as ConnectToPhoenix for a TScan: disconnect LMF, make sure _scanning is a
        /// TScan scanning object carrying the host handlers, then connect.
        /// </summary>
        private bool ConnectToTScan(out string errMsg)
        {
            SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Connecting to TScan", true);
            errMsg = "";
            isSwitchingBetweenLMFandScanning = true;
            MeasProfilesBeforeScanning = _probing?.GetAcquisitionProfiles();
            Disconnect();
            if (isConnected)
            {
                isSwitchingBetweenLMFandScanning = false;
                return false;
            }
            AlrinorTScanScanning tscanScanning = _scanning as AlrinorTScanScanning;
            if (tscanScanning == null)
            {
                AlrinorTrackerScanningBase tkrScanning = _scanning as AlrinorTrackerScanningBase;
                if (tkrScanning == null)
                {
                    AlrinorRDSScanning rdsScanning = _scanning as AlrinorRDSScanning;
                    if (rdsScanning == null)
                    {
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Error Connecting to TScan", false);
                        isSwitchingBetweenLMFandScanning = false;
                        return false;
                    }
                    if (rdsScanning.ConnectedToScanner)
                    {
                        rdsScanning.DisconnectFromPhoenix();
                        InsertDelay(3000);
                    }
                    tscanScanning = new AlrinorTScanScanning();
                    tscanScanning.RegisterScannerEventHandler(rdsScanning.GetScannerHostEventHandlers());
                }
                else
                {
                    tscanScanning = new AlrinorTScanScanning();
                    tscanScanning.RegisterScannerEventHandler(tkrScanning.GetScannerHostEventHandlers());
                }
                tscanScanning.SetParent(this);
                _scanning = tscanScanning;
            }

            bool success = tscanScanning?.Connect() ?? false;
            isSwitchingBetweenLMFandScanning = false;
            if (success)
            {
                _scanning = tscanScanning;
                tscanScanning.OnScannerSwitchedOn();
                isRunningScanner = true;
                SendHUDStatusMsg(hudStatusType.ready);
            }
            return success;
        }

        /// <summary>
        /// Closes the TScan session, reports the scanner off, and reconnects LMF.
        /// isSwitchingBetweenLMFandScanning stays set through the 4 s pause after a successful
        /// reconnect, so target and status events raised then are ignored before the current target
        /// is replayed.
        /// </summary>
        public bool DisconnectFromTScan()
        {
            AlrinorTScanScanning tscanScanning = _scanning as AlrinorTScanScanning;
            if (tscanScanning == null)
            {
                return true;
            }
            isSwitchingBetweenLMFandScanning = true;
            if (tscanScanning.DisconnectFromTScan())
            {
                InsertDelay(2000);
                tscanScanning.OnScannerSwitchedOff();
                SendHUDStatusMsg(hudStatusType.information);
                InsertDelay(500);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Reconnecting to LMF" , false);
                StatusChangedEventArgs connectedParams = new StatusChangedEventArgs();
                bool reconnected = this.Connect(SavedConnectionAttributes, out SavedConnectionAttributes, out connectedParams);
                if (reconnected)
                {   
                    InsertDelay(4000);
                    isSwitchingBetweenLMFandScanning = false;
                    UpdateHUDStatusBeamState(false);
                    if (AlrinorMF.Tkr.Targets.Selected == null)
                    {
                        Targets_PreSelectedChanged(null, AlrinorMF.Tkr.Targets.PreSelected);
                    }
                    else
                    {
                        Targets_SelectedChanged(null, AlrinorMF.Tkr.Targets.Selected);
                    }
                    AlrinorTrackerProbing iProbe = _probing as AlrinorTrackerProbing;
                    double surfaceOffsetDist = 0.0;
                    string targetName = "";
                    bool onToolingBall = true;
                    TargetAttributes tAttrib = new TargetAttributes { targType = targetType.tt_reflector_rrr };
                    if (iProbe?.GetCurrentTarget(out surfaceOffsetDist, out targetName, out onToolingBall, out tAttrib) ?? false)
                    {
                        iProbe?.OnTipChange(surfaceOffsetDist, targetName, onToolingBall, tAttrib);
                    }
                    iProbe.SetAcquisitionProfiles(MeasProfilesBeforeScanning);
                    isRunningScanner = false;
                }
                SendHUDStatusMsg(hudStatusType.information);
                return reconnected;
            }
            isSwitchingBetweenLMFandScanning = false;
            return false;
        }
        #endregion TScan Scanning
    }
}
