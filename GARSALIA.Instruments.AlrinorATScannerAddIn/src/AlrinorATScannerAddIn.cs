/*
 * Connects a host measurement application to a laser tracker through the LMF library. Connect
 * opens the connection, checks the tracker's model against the requested one, subscribes to LMF
 * events and settles readiness from the reported preconditions; Disconnect removes the same
 * subscriptions. Event handlers turn tracker state into HUD messages and turn spherical readings
 * into Cartesian measurements for the probing, scanning and model views. Async polling loops, a
 * timer and blocking wait handles share flags with those handlers, so the order in which flags are
 * set and cleared matters.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;

using GARSALIA.Core;
using GARSALIA.Logging;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.AddInView;

using LMF.Tracker;
using LMF.Units;
using LMF.Tracker.Enums;
using LMF.Tracker.ErrorHandling;

namespace GARSALIA.Instruments.AlrinorATScannerAddIn
{
    /// <summary>
    /// AlrinorATScannerAddIn
    /// </summary>
    [AddIn("Alrinor ATS600", Version = "1.0.0.0", Publisher = "Sample Metrology Co.",
    Description = "Alrinor ATScanner Instrument Interface ")]

    public class AlrinorATScannerAddIn : InstrumentConnectAddInView
    {

        private readonly static ILogIt logger = LogItFactory.Instance.GetLogger("AlrinorATScannerAddIn");
        /// <summary>
        /// The views are created once per add-in and returned by the Get...Interface methods; on a
        /// first connect, Connect calls SetParent on modeling, probing, driving, level and weather
        /// so they can call back into this class.
        /// </summary>
        private ScannerAddInView _scanning = new AlrinorATScannerScanning();
        private ProbeAddInView _probing = new AlrinorATScannerProbing();
        private DriveAddInView _driving = new AlrinorATScannerDriving();
        private WeatherStationAddInView _weather = new AlrinorATScannerWeatherStation();
        private LevelAddInView _level = new AlrinorATScannerLevel();
        private ModelAddInView _modeling = new AlrinorATScannerModeling();
        /// <summary>
        /// Guards InitializeTracker so a second call does nothing while an initialization is
        /// running; only InitializationFinished clears it.
        /// </summary>
        private bool isInitializing = false;
        /// <summary>
        /// InitializeTracker blocks on this while isLaserStabilized is false;
        /// PreconditionsOnChanged sets it once the stabilization precondition is no longer
        /// reported.
        /// </summary>
        private readonly System.Threading.AutoResetEvent _isLaserStabilizedEvent = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// Starts true and goes false only when precondition 200018 is seen in Connect or
        /// PreconditionsOnChanged.
        /// </summary>
        private bool isLaserStabilized = true;
        /// <summary>
        /// WaitForInitialized blocks on this while isInitialized is false; InitializationFinished
        /// sets it after both a successful and a failed initialization, so the waiter is released
        /// either way.
        /// </summary>
        private readonly System.Threading.AutoResetEvent _isInitEvent = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// Cleared by precondition 200004 or a failed initialization, set again by a successful
        /// InitializationFinished or a clean Connect.
        /// </summary>
        private bool isInitialized = true;
        /// <summary>
        /// Serializes CheckAndSendScanData, so a scan packet cannot be cleared while another thread
        /// is sending it.
        /// </summary>
        private object scanLock = new object();
        /// <summary>
        /// Gathers area-scan points as lines inside cloudData between sends; CheckAndSendScanData
        /// hands the whole object to the scanning view and then clears its cloud.
        /// </summary>
        private Measurement scannerMeas = new Measurement();
        private List<NPoint> ptList = new List<NPoint>();
        private NTransform scanTransform = new NTransform();
        /// <summary>
        /// Cleared when a measurement arrives and on ReadyToMeasure or NotReady; while true,
        /// PreconditionsOnChanged shows the not-initialized precondition instead of starting an
        /// initialization.
        /// </summary>
        public bool measuringPoint = false;
        /// <summary>
        /// Set when a measurement or surface scan starts; read by the NotReady handling, the error
        /// handler and StopMeasurement so a stop is reported to the probing view once.
        /// </summary>
        private bool wasMeasuring = false;
        /// <summary>
        /// While true, LMF errors are shown as errors that end the level measurement, and NotReady
        /// does not prompt for a target.
        /// </summary>
        public bool measuringLevel = false;
        /// <summary>
        /// Updated by the target selection handlers; its targType picks the break-beam prompts
        /// after connect and initialization, and is handed to the probing view with tip changes.
        /// </summary>
        private TargetAttributes currentTargetAttributes = new TargetAttributes();
        private string currentProbeTipInfo = "";
        public LMF.Tracker.Targets.LockOnToken lmfLockOnToken = new LMF.Tracker.Targets.LockOnToken();
        /// <summary>
        /// Set by CheckDriveWaitingAndSet when a drive or target wait ends while the driving view
        /// is still waiting for it.
        /// </summary>
        public readonly System.Threading.AutoResetEvent _posDoneResetEvent = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// Set by CheckPosDoneReadyCondition when ReadyToMeasure ends a wait for target in the
        /// driving view.
        /// </summary>
        public readonly System.Threading.AutoResetEvent _statusReadyResetEvent = new System.Threading.AutoResetEvent(false);
        public bool _posDoneReceived = false;
        public bool _statusReadyReceived = false;
        /// <summary>
        /// When the last command was a drive and no ready status has arrived since, StatusOnChanged
        /// waits 100 ms and re-reads the status before treating ReadyToMeasure as real.
        /// </summary>
        public bool _readyReceivedAfterDrive = true;
        public bool _lastCommandWasDrive = false;
        /// <summary>
        /// Holds the raw LMF angles, unlike the positions sent to the host, which use 360 minus the
        /// horizontal angle.
        /// </summary>
        public NVectorSpheric lastUpdatedPositionSpheric = new NVectorSpheric();
        /// <summary>
        /// First point of a point scan, kept for loop detection in ProcessLMFMeas; firstLoopPosSet
        /// says whether it is valid yet.
        /// </summary>
        NVector firstPosForLoop = new NVector();
        bool firstLoopPosSet = false;
        /// <summary>
        /// Counts points since the scan started; loop closure is only tested once more than two
        /// points have been taken.
        /// </summary>
        public int loopPtsTaken = 0;
        public bool loopCheckOn = false;
        /// <summary>
        /// Loop closure distance in the tracker's length unit (millimetres after Connect): a point
        /// within 6.0 of the first point ends the scan.
        /// </summary>
        public double loopVal = 6.0;       
        /// <summary>
        /// Fires 2500 ms after StartAutoStopTimer unless the next point-scan packet stops it first;
        /// used to end a scan on an SMR that stopped moving.
        /// </summary>
        System.Timers.Timer autoStopTimer = new System.Timers.Timer();
        /// <summary>
        /// Last scanned position; once checkMinMotion is on, the position handler sets
        /// minMotionAchieved when the target has moved minMotionDistance (50.0) away from it.
        /// </summary>
        NVector fixedPosForMotionCheck = new NVector();
        bool checkMinMotion = false;
        bool minMotionAchieved = false;
        double minMotionDistance = 50.0;
        /// <summary>
        /// Parameters of the last successful connection; ShowSettings reconnects with them after a
        /// TrackerPilot wizard has taken over the tracker.
        /// </summary>
        public ConnectionAttributes SavedConnectionAttributes = new ConnectionAttributes();

        /// <summary>
        /// Fallback LMF library version; Connect replaces it with the file version of the shipped
        /// LMF dll, and TrackerFWandSDKVersionsAreAtLeast compares against it.
        /// </summary>
        private string lmfdllVersion = "1.6.0.6706";
        const string TPPASSWORD = ""; 
        /// <summary>
        /// Written by ApplyUIwithOkButton for the "Select Tracker" dialog and read by
        /// PopTrackerSelection after its wait is released.
        /// </summary>
        private bool tkrSelectedOK = false;
        private string selectedTracker;
        /// <summary>
        /// Resolved once when the add-in is constructed and passed to RunWizard for every wizard
        /// setting.
        /// </summary>
        private string pathToTrackerPilot = TrackerPilotFolder();

        /// <summary>TrackerPilot's program folder as its installation registers it (App Paths); empty when it is not installed.</summary>
        private static string TrackerPilotFolder()
        {
            const string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\TrackerPilot.exe";
            // The machine-wide registration is read first and the per-user one only when that is
            // missing; a value that is not a string also gives an empty path.
            return (Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + key, "Path", null)
                    ?? Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\" + key, "Path", null)) as string ?? "";
        }
        private bool isConnected = false;
        /// <summary>
        /// While true, most LMF event handlers return at once, and Connect skips SetParent, the
        /// dispatcher context and the connected HUD message, treating the call as a reconnect.
        /// </summary>
        private bool isSwitchingBetweenLMFandScanning = false;
        /// <summary>
        /// Makes StatusOnChanged drop exactly one status change and clear the flag, and keeps
        /// PreconditionsOnChanged from posting a precondition message.
        /// </summary>
        public bool justCaughtBeamOnTScan = false;
        public bool justCaughtBeamOffTScan = false;
        private bool isRunningScanner = false;
        /// <summary>
        /// Set across a wizard run so Disconnect, OnDisconnected and the reconnecting Connect do
        /// not report to the host as if the user had disconnected.
        /// </summary>
        private bool isRunningTPWizard = false;
        /// <summary>
        /// Disposed by ReMeasTimerCallback as its first step.
        /// </summary>
        private System.Threading.Timer _reMeasTimer;
        /// <summary>
        /// Connect returns false after subscribing to events if either of these flags is set.
        /// </summary>
        private bool failedLASConnection = false;
        private bool failedTScanConnection = false;
        /// <summary>
        /// Blocks PopTrackerSelection until the host reports how the "Select Tracker" dialog was
        /// closed.
        /// </summary>
        private readonly System.Threading.AutoResetEvent _selectTrackerWaiter = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// Line and region indices of the last area-scan point; a higher line index closes the
        /// current scan line, and both return to 0 when the scan ends.
        /// </summary>
        private int currentATSLineIdx = 0;
        private int currentATSRegionIndx = 0;
        /// <summary>
        /// Loop flags of the async wait methods; clearing one ends its loop at the next check
        /// without cancelling a pending delay.
        /// </summary>
        private bool measPacketSendLoopCheck = false;
        private bool minMotionLoopCheck = false;
        public bool isWaitingForStable = false;
        private bool stableLoopCheck = false;
        /// <summary>
        /// Default stability window, used by
        /// CheckStableConditionWithoutBlockingTargetPositionChangedHandler and restored after each
        /// stable-point hold.
        /// </summary>
        private double defaultStableSpace = 0.5;
        private double defaultStableTime = 0.5;
        /// <summary>
        /// Window handed to IsStable by the position handler; the stable-point hold in
        /// WaitForLock_Move_Stable_Then_Go overwrites it from the profile and then resets it to the
        /// defaults.
        /// </summary>
        private double stableSpace = 0.1;
        private double stableTime = 0.5;
        /// <summary>
        /// Written by the position handler and by the stable check; the wait loops poll it, so it
        /// is the only link between incoming positions and those loops.
        /// </summary>
        public bool isStable { get; private set; } = false;
        public bool lockAfterDriveToPoint = false;
        public bool waitForLockAfterDriveToPoint = false;
        /// <summary>
        /// Set when a drive that must lock on ends with one of the accepted LMF errors;
        /// StatusOnChanged then ignores NotReady.
        /// </summary>
        private bool waitingForTarget = false;
        /// <summary>
        /// Position and rotation changes smaller than these are not forwarded to the host as live
        /// updates.
        /// </summary>
        private static double pos3dUpdateTolerance = 0.0127;
        private static double rotationUpdateTolerance = 0.1;
        /// <summary>
        /// Tells the packet processor to report the scan as stopped after the next packet it
        /// handles.
        /// </summary>
        private bool sendProbingStoppedAtEndOfNextPacket = false;
        /// <summary>
        /// End-of-scan handshake: the packet processors or the waiter set these once the last
        /// packet is handled, and WaitForNextMeasPacketSendAndSendProbingStopped polls them.
        /// </summary>
        private bool ptScanPacketSentAfterBeamBreak = false;
        private bool areaScanPacketSentAfterAlrinorMeasuringStatusChanged = false;
        /// <summary>
        /// Token sources of the async wait loops; a cancelled delay ends the loop through
        /// OperationCanceledException.
        /// </summary>
        private CancellationTokenSource waitForNextMeasPacketSend = new CancellationTokenSource();
        private CancellationTokenSource waitForMinMotionTokenSource = new CancellationTokenSource();
        private CancellationTokenSource waitForStableTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Blocks the calling thread for about ms milliseconds, whatever thread it is, while a
        /// System.Timers.Timer signals the event from a pool thread.
        /// </summary>
        public void InsertDelay(int ms)
        {
            AutoResetEvent waiter = new AutoResetEvent(false);
            System.Timers.Timer timer = new System.Timers.Timer();
            // The handler only releases the waiter; the timer is disposed by this method once
            // WaitOne returns.
            timer.Elapsed += (sender, args) =>
            {
                waiter.Set();
            };

            timer.Interval = ms;
            timer.Start();

            // Returns after the first Elapsed event, which comes after Interval milliseconds, e.g.
            // 10 ms for InsertDelay(10).
            waiter.WaitOne();

            timer.Dispose();

            return;
        }
        /// <summary>
        /// True while a scanner is running or while the add-in is switching between LMF and
        /// scanning.
        /// </summary>
        public bool scannerOn
        {
            get { return (isRunningScanner || isSwitchingBetweenLMFandScanning); }
        }

        public double GetPos3dUpdateTolerance()
        {
            return pos3dUpdateTolerance;
        }

        public double GetRotationUpdateTolerance()
        {
            return rotationUpdateTolerance;
        }

        /// <summary>
        /// Returns false without driving when the driving view is not the concrete driving class.
        /// </summary>
        public bool DriveToScanPerim(NVector drvPt)
        {
            AlrinorATScannerDriving iDrive = _driving as AlrinorATScannerDriving;
            if (iDrive != null)
            {
                return (iDrive.DriveToScanPerimPoint(drvPt));
            }
            else
                return false;
        }

        /// <summary>
        /// Builds the connection attributes for one model ID, from the last serialized values when
        /// there are any and otherwise from defaults.
        /// </summary>
        public override ConnectionAttributes GetConnectionParameters(string forThisModelID)
        {
            ConnectionAttributes connectionAttributes = new ConnectionAttributes();
            // set parameters to known values or to default values if no serialized last save

            // tell the caller whether this instrument needs connection parameters
            connectionAttributes.modelID = forThisModelID;
            connectionAttributes.hasConnectionParameters = true;

            // When nothing was serialized the list is reset to one IP parameter; discovery and
            // Connect read parameters[0] as the IP address.
            if (!connectionAttributes.DeSerialize())
            {
                connectionAttributes.parameters.Clear();
                IPAddressConnectionParameter ipAddress = new IPAddressConnectionParameter("192.168.0.1");
                connectionAttributes.parameters.Add(ipAddress);
            }

            // Model IDs that contain "901" cannot be discovered: "Alrinor ATS901" gives false,
            // "Alrinor ATS600" true, and a null or empty ID true.
            if ((!string.IsNullOrEmpty(forThisModelID)) && (forThisModelID.Contains("901")))
                connectionAttributes.canDiscoverParameters = false;
            else
                connectionAttributes.canDiscoverParameters = true;
            
            connectionAttributes.canAcceptReinitializeCommand = true;
            connectionAttributes.okToConnectMultipleInstruments = true;
            connectionAttributes.hasSimulator = true;
            // Level compensation is offered only for model IDs that contain "40"; otherwise
            // hasLevelComp is not set here.
            if ((!string.IsNullOrEmpty(forThisModelID)) && (forThisModelID.Contains("40")))
                connectionAttributes.hasLevelComp = true;
            return connectionAttributes;
        }

        /// <summary>
        /// Returns one set of connection attributes per discovered tracker whose type carries the
        /// model tag, each with the discovered IP in its first parameter; the list is empty when
        /// none match.
        /// </summary>
        public override List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID)
        {
            List<ConnectionAttributes> discoveredParams = new List<ConnectionAttributes>();
            // find attached controller with this model ID and fills one set of the parameters required to go with that model ID
            // returns empty list if couldn't find anything

            TrackerInfoCollection addresses = Discover();
            foreach (TrackerInfo inf in addresses)
            {
                string model = "";
                // Trackers of any other type are skipped, so a network with only other models
                // gives an empty list.
                if (inf.Type.Contains("ATS600"))
                {
                    model = "Alrinor ATS600";
                    logger.Debug(inf.Name + " - " + inf.Type + " - " + inf.IPAddress);
                    // Starts from the same defaults or serialized values that
                    // GetConnectionParameters gives, then overwrites only the IP address.
                    ConnectionAttributes params1 = GetConnectionParameters(model);
                    (params1.parameters[0] as IPAddressConnectionParameter).ipAddress = inf.IPAddress;
                    discoveredParams.Add(params1);
                }
            }

            return discoveredParams;
        }

        /// <summary>
        /// Matches the units Connect forces on the tracker, so values read from LMF need no further
        /// conversion.
        /// </summary>
        public override UnitsProfile GetInstrumentUnitsProfile()
        {
            UnitsProfile theProfile = new UnitsProfile();
            theProfile.AngleUnits = UnitOfAngle.UnitType.Degree;
            theProfile.LengthUnits = UnitOfLength.UnitType.Millimeter;
            theProfile.TemperatureUnits = UnitOfTemperature.UnitType.Celsius;
            theProfile.PressureUnits = UnitOfPressure.UnitType.Pascal;
            return theProfile;
        }

        /// <summary>
        /// Returns true when the caller may treat the tracker as connected, including cases that
        /// still wait for laser stabilization or initialization; conStatus carries the HUD state
        /// and message for the caller.
        /// </summary>
        public override bool Connect(ConnectionAttributes inputConnectionAttributes, out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus)
        {
            connectedConnectionAttributes = new ConnectionAttributes(inputConnectionAttributes);
            conStatus = new StatusChangedEventArgs();

            IPAddress add = new IPAddress(200);

            // Only the first connect installs the main dispatcher context for components that
            // raise events through AsyncOperationManager; reconnects during a scanner switch or
            // wizard keep the existing one.
            if ((!isSwitchingBetweenLMFandScanning) && (!isRunningTPWizard))
                AsyncOperationManager.SynchronizationContext = new DispatcherSynchronizationContext(MainDispatcher);

            // Clears any drive-done signal left from an earlier session so the driving view does
            // not take it for a new one.
            _posDoneResetEvent.Reset();

            // The first parameter is taken as the IP address; when it is not an IP parameter the
            // cast gives null, the parse fails and only the log line differs.
            IPAddressConnectionParameter ipAddress = inputConnectionAttributes.parameters[0] as IPAddressConnectionParameter;
            if (IPAddress.TryParse(ipAddress?.ipAddress, out add))
                logger.Trace("ip successfully parsed to " + add?.ToString());
            else
                logger.Trace("ip could not be parsed!");

            // The simulator connects by name and skips the IP check, so nothing is serialized or
            // saved for it.
            if (inputConnectionAttributes.runSimulator)
            {
                AlrinorMF.Tkr = new LMF.Tracker.Connection().Connect("ats600simulator");
            }
            else if ((ipAddress != null) && (ipAddress.ipAddress != null) && (IPAddress.TryParse(ipAddress.ipAddress, out add)))
            {
                try
                {
                    logger.Trace("LMF try connection to ip " + ipAddress.ipAddress);
                    AlrinorMF.Tkr = new LMF.Tracker.Connection().Connect(ipAddress.ipAddress);
                }
                catch (LMF.Tracker.ErrorHandling.LmfException lmfexpt)
                {
                    string strg = "Following Exceptions were thrown:\n\n";
                    strg += lmfexpt.Number.ToString() + " " + lmfexpt.Title + "\n" + lmfexpt.Message;
                    logger.Debug(strg);
                    // Any LMF connect error returns false with a warning state; only number 10011
                    // changes it to waitingForInitialize and shows the LMF solution text.
                    conStatus.hudStat = hudStatusType.warning;
                    if (lmfexpt.Number == 10011)  // already initialized due to other software connection
                    {
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.warning,
                            lmfexpt.Title + Environment.NewLine + lmfexpt.Message + Environment.NewLine + lmfexpt.Solution);
                        conStatus.hudStat = hudStatusType.waitingForInitialize;
                    }
                    conStatus.generalStatusMsg = lmfexpt.Message;

                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF Connect Exception");
                    logger.Debug("LMF Connect Exception");
                    conStatus.hudStat = hudStatusType.warning;
                    conStatus.generalStatusMsg = "LMF Connect Exception";

                    return false;
                }
                // Only a real, successful connection is stored, both to disk and in
                // SavedConnectionAttributes for wizard reconnects.
                inputConnectionAttributes.Serialize();
                SavedConnectionAttributes.SetEqualTo(inputConnectionAttributes);  // save connection attributes
            }
            else
            {
                conStatus.hudStat = hudStatusType.warning;
                conStatus.generalStatusMsg = "Invalid IP address";
                return false;
            }
            // model check
            string ds = new string(inputConnectionAttributes.modelID.Where(char.IsDigit).ToArray());
            string ds2 = new string(AlrinorMF.Tkr.ProductName.Where(char.IsDigit).ToArray());
            // only the model number e.g. ATS600, ATS901

            int dsi = 0;
            int ds2i = 0;
            // If either digit string is empty or does not parse, the check falls back to both
            // names containing "ATS".
            bool sameint = int.TryParse(ds, out dsi);
            if (sameint)
            {
                sameint = int.TryParse(ds2, out ds2i);
            }
            
            if(sameint)
            {
                if (dsi == ds2i)
                {
                    connectedConnectionAttributes.modelID = inputConnectionAttributes.modelID;
                }
                else
                {
                    // On a mismatch the caller learns the tracker's real product name through
                    // modelID, and the connection is closed before returning false.
                    connectedConnectionAttributes.modelID = "Alrinor " + AlrinorMF.Tkr.ProductName + " Laser Tracker";
                    conStatus.hudStat = hudStatusType.warning;

                    AlrinorMF.Tkr.Disconnect();

                    return false;
                }
            }
            else if(AlrinorMF.Tkr.ProductName.Contains("ATS")&&inputConnectionAttributes.modelID.Contains("ATS"))
            {
                connectedConnectionAttributes.modelID = inputConnectionAttributes.modelID;
            }
            else
            {
                connectedConnectionAttributes.modelID = "Alrinor " + AlrinorMF.Tkr.ProductName + " Laser Tracker";
                conStatus.hudStat = hudStatusType.warning;

                AlrinorMF.Tkr.Disconnect();

                return false;
            }

            // get lmf dll version
            try
            {
                logger.Trace("Alrinor is looking for : " + AddInBaseDirectory + "\\AddIns\\AlrinorATScannerAddIn\\LMF.Tracker.Connection.dll");
                // The version comes from the LMF connection dll in the add-in's folder; if it
                // cannot be read, the previous value stays.
                System.Diagnostics.FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(AddInBaseDirectory + "\\AddIns\\AlrinorATScannerAddIn\\LMF.Tracker.Connection.dll");
                lmfdllVersion = fvi.FileVersion;
                if (lmfdllVersion.Length <= 0) lmfdllVersion = "1.6.0.6706";
                logger.Trace("File: " + fvi.FileDescription + "\nVersion number: " + lmfdllVersion);
            }
            catch (Exception expt)
            {
                logger.Trace("Alrinor is could not find LMF.Tracker.Connection.dll in " + AddInBaseDirectory + "\\AddIns\\AlrinorTrackerAddIn\\", expt);
            }

            if (AlrinorMF.Tkr != null)
            {
                // Parents are wired only on a first connect; a reconnect keeps them.
                if ((!isSwitchingBetweenLMFandScanning) && (!isRunningTPWizard))
                {
                    ((AlrinorATScannerModeling)(_modeling)).SetParent(this);
                    ((AlrinorATScannerProbing)(_probing)).SetParent(this);
                    ((AlrinorATScannerDriving)(_driving)).SetParent(this);
                    ((AlrinorATScannerLevel)(_level)).SetParent(this);
                    ((AlrinorATScannerWeatherStation)(_weather)).SetParent(this);
                }

                // Each subscription here has a matching removal in Disconnect; adding one without
                // the other would make the handler run twice after a reconnect.
                AlrinorMF.Tkr.ErrorArrived += LMFTkrOnErrorArrived;
                AlrinorMF.Tkr.InformationArrived += LMFTkrOnInformationArrived;
                AlrinorMF.Tkr.WarningArrived += LMFTkrOnWarningArrived;

                AlrinorMF.Tkr.InitializeFinished += InitializationFinished;
                AlrinorMF.Tkr.Measurement.Status.Changed += StatusOnChanged;
                AlrinorMF.Tkr.Measurement.Status.Preconditions.Changed += PreconditionsOnChanged;
                AlrinorMF.Tkr.Measurement.MeasurementInProgress.Changed += MeasuringStatusChanged;
                AlrinorMF.Tkr.Measurement.MeasurementArrived += MeasurementArrived;

                // target events
                AlrinorMF.Tkr.Targets.SelectedChanged += Targets_SelectedChanged;
                AlrinorMF.Tkr.Targets.PreSelectedChanged += Targets_PreSelectedChanged;
                AlrinorMF.Tkr.Targets.ActiveTipChanged += Targets_TipChanged;
                AlrinorMF.Tkr.Targets.TargetPositionChanged += TargetsOnTargetPositionChanged;

                // driving related events
                AlrinorMF.Tkr.PositionToFinished += PositionToFinished;
                AlrinorMF.Tkr.PositionToTargetFinished += PositionToFinished;
                AlrinorMF.Tkr.TargetSearch.Finished += TargetSearchFinished;

                // weather changed event
                AlrinorMF.Tkr.MeteoStation.EnvironmentalValuesChanged += OnWeatherConditionsChanged;

                // levelinfo changed event
                if (AlrinorMF.Tkr.InclinationSensor.Monitoring != null)
                    AlrinorMF.Tkr.InclinationSensor.Monitoring.InclinationChanged += OnInclinationChanged;

                // power source event
                if (AlrinorMF.Tkr.PowerSource.ControllerPowerStatus != null)
                {
                    AlrinorMF.Tkr.PowerSource.ControllerPowerStatus.Level.Changed += OnControllerPowerSourceStatusChanged;
                    AlrinorMF.Tkr.PowerSource.ControllerPowerStatus.RunsOn.Changed += OnControllerPowerSourceChanged;
                }

                if (AlrinorMF.Tkr.PowerSource.SensorPowerStatus != null)
                {
                    AlrinorMF.Tkr.PowerSource.SensorPowerStatus.Level.Changed += OnSensorPowerSourceStatusChanged;
                    AlrinorMF.Tkr.PowerSource.SensorPowerStatus.RunsOn.Changed += OnSensorPowerSourceChanged;
                }

                // camera events
                AlrinorMF.Tkr.OverviewCamera.Dialog.Closed += OnOVCDlgClosed;
                AlrinorMF.Tkr.OverviewCamera.WPFBitmapImageArrived += OnCameraImageArrived;

                // SingleOrDefault gives null when the tracker has no area-scan profile and throws
                // when it has more than one.
                var currentAreaScanProfile = AlrinorMF.Tkr.Measurement.Profiles.OfType<LMF.Tracker.Measurements.Profiles.AreaScanProfile>().SingleOrDefault();
                if (currentAreaScanProfile != null)
                {
                    if (currentAreaScanProfile.EstimatedScanTime != null)
                        currentAreaScanProfile.EstimatedScanTime.Changed += EstimatedScanTimeChanged;

                    if (currentAreaScanProfile.Regions != null)
                        currentAreaScanProfile.Regions.Changed += ScanRegionsChanged;
                }

                // quick release
                if (AlrinorMF.Tkr.QuickRelease != null)
                    AlrinorMF.Tkr.QuickRelease.Changed += OnQuickReleaseChanged;

                AlrinorMF.Tkr.Disconnected += OnDisconnected;

                // Only an explicit false warns; a null quick-release object sends nothing.
                if (AlrinorMF.Tkr.QuickRelease?.Value == false)
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "Quick Release is Open" + Environment.NewLine + "Close the Quick Release");

                // LMF events fire only on change, so the current status and target are fed through
                // the same handlers to set up the HUD and currentTargetAttributes.
                StatusOnChanged(null, AlrinorMF.Tkr.Measurement.Status.Value);

                // With no selected target, the preselected one supplies the target attributes and
                // lock-on token.
                if (AlrinorMF.Tkr.Targets.Selected == null)
                {
                    Targets_PreSelectedChanged(null, AlrinorMF.Tkr.Targets.PreSelected);
                }
                else
                {
                    Targets_SelectedChanged(null, AlrinorMF.Tkr.Targets.Selected);
                }
                
                logger.Debug("ConnectionAttributes modelID = " + connectedConnectionAttributes.modelID);


                ((AlrinorATScannerProbing)(_probing)).RegisterAlrinorProbeEventHandler();

                // set default units so that they are as expected even if the client didn't call setinstrumentunits
                AlrinorMF.Tkr.Settings.Units.TemperatureUnit = ETemperatureUnit.Celsius;
                AlrinorMF.Tkr.Settings.Units.PressureUnit = EPressureUnit.Pa;
                AlrinorMF.Tkr.Settings.Units.AngleUnit = EAngleUnit.Degrees;
                AlrinorMF.Tkr.Settings.Units.LengthUnit = ELengthUnit.Millimeter;
                AlrinorMF.Tkr.Settings.Units.HumidityUnit = EHumidityUnit.Percent;
                AlrinorMF.Tkr.Settings.Units.TimeUnit = ETimeUnit.Ticks;
                AlrinorMF.Tkr.Settings.Units.PercentUnit = EPercentUnit.Percent;
                AlrinorMF.Tkr.Settings.CoordinateType = ECoordinateType.Spherical;
                AlrinorMF.Tkr.Settings.RotationType = ERotationType.EulerZYX;

                if ((this.failedLASConnection) || (this.failedTScanConnection))
                    return (false);

                // check whether level needs compensation turned on, thenn turn it on
                AlrinorATScannerLevel iLevel = _level as AlrinorATScannerLevel;

                if (iLevel != null)
                {
                    if (iLevel.HasLevelCompensation(AlrinorMF.Tkr.ProductName))
                    {
                        if (connectedConnectionAttributes.setLevelCompOn != iLevel.IsLevelCompOn())
                            iLevel.ToggleLevelCompensation(inputConnectionAttributes.setLevelCompOn);
                    }
                }

                // FINALLY, call up HUD and report status
                if ((!isSwitchingBetweenLMFandScanning) && (!isRunningTPWizard))
                    SendHUDStatusMsg(hudStatusType.connected);

                // Ready without waiting when no preconditions are reported and the laser warm-up
                // flag is not false; a null warm-up value counts as warmed up here.
                if ((AlrinorMF.Tkr.Measurement.Status.Preconditions.Count <= 0) && (AlrinorMF.Tkr?.Laser?.IsLaserWarmedUp?.Value != false))
                {
                    isConnected = true;
                    isInitialized = true;

                    conStatus.hudStat = hudStatusType.connected;
                    SavedConnectionAttributes.SetEqualTo(connectedConnectionAttributes);
                    UpdateHUDStatusBeamState(false);
                    if (isSwitchingBetweenLMFandScanning) SendHUDStatusMsg(hudStatusType.ready);

                    logger.Info("No Preconditions, returning from Connect");
                    // read initial weather once
                    ReadAndSendWeatherInfo();
                    // read initial power source levels once
                    ReadAndSendPowerSourceInfo();
                    // A line scanner selected at connect time must be re-locked before the scanner
                    // side connects, so the user is told to break the beam.
                    if (currentTargetAttributes.targType == targetType.tt_linescanner_LAS)
                    {
                        SendHUDStatusMsg(hudStatusType.waitingForTarget);
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Break beam and lock again on LAS to connect the scanner.");
                    }
                    else if (currentTargetAttributes.targType == targetType.tt_linescanner_tscan)
                    {
                        SendHUDStatusMsg(hudStatusType.waitingForTarget);
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Break beam and lock again on TScan to connect the scanner.");
                    }
                    return (true);
                }
                else
                {
                    // The first of precondition 200035, 200018 or 200004 met in the list decides
                    // the outcome and returns true at once; other preconditions fall through to
                    // WaitForInitialized.
                    string statStrg = "";
                    foreach (LMF.Tracker.MeasurementStatus.MeasurementPrecondition precon in AlrinorMF.Tkr.Measurement.Status.Preconditions)
                    {
                        logger.Debug("Startup, " + precon.Title + "::" + precon.Description + "::" + precon.Solution);
                        // Precondition 200035 is shown to the user as a precondition while the
                        // connection counts as made.
                        if (precon.Number == 200035)
                        {
                            statStrg = precon.Title + Environment.NewLine + precon.Description + Environment.NewLine + precon.Solution;
                            conStatus.generalStatusMsg = statStrg;  // this isn't displayed
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.precondition, statStrg);
                            SavedConnectionAttributes.SetEqualTo(connectedConnectionAttributes);  // save connection attributes
                            ReadAndSendWeatherInfo();
                            ReadAndSendPowerSourceInfo();
                            isConnected = true;
                            return (true);
                        }
                        // Marks the laser as not stabilized, so a later InitializeTracker waits on
                        // _isLaserStabilizedEvent before it initializes.
                        if (precon.Number == 200018)
                        {
                            statStrg = precon.Title + Environment.NewLine + precon.Description + Environment.NewLine + precon.Solution;
                            conStatus.generalStatusMsg = statStrg;  // this isn't displayed
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForLaserStabilize,statStrg,true);
                            isLaserStabilized = false;
                            logger.Debug("LLLLLLLL STABILIZING!! Connect Precons: " + statStrg);

                            SavedConnectionAttributes.SetEqualTo(connectedConnectionAttributes);  // save connection attributes
                            ReadAndSendWeatherInfo();
                            ReadAndSendPowerSourceInfo();
                            isConnected = true;
                            return (true);
                        }
                       
                        // Not initialized: for product names without "S600" initialization starts
                        // here; for those with it no initialization is started here, and either
                        // way Connect returns true without waiting.
                        if (precon.Number == 200004)
                        {
                            isInitialized = false;
                            if (!AlrinorMF.Tkr.ProductName.Contains("S600"))
                            {
                                CallInitTracker();
                            }
                            SavedConnectionAttributes.SetEqualTo(connectedConnectionAttributes);  // save connection attributes
                            ReadAndSendWeatherInfo();
                            ReadAndSendPowerSourceInfo();
                            isConnected = true;
                            return (true);
                        }
                    }
                    // WaitForInitialized blocks until initialization finishes if isInitialized is
                    // false, and the status read after it chooses the HUD state.
                    if (WaitForInitialized(out string statStrg2))
                    {
                        switch (AlrinorMF.Tkr.Measurement.Status.Value)
                        {
                            case EMeasurementStatus.ReadyToMeasure:
                                {
                                    conStatus.hudStat = hudStatusType.waitingForController;
                                    SendHUDStatusMsg(hudStatusType.waitingForController);
                                    break;
                                }
                            case EMeasurementStatus.NotReady:
                                {
                                    conStatus.hudStat = hudStatusType.waitingForTarget;
                                    SendHUDStatusMsg(hudStatusType.waitingForTarget);
                                    break;
                                }
                            // Any status other than ready or not ready reports the instrument as
                            // ready.
                            default:
                                {
                                    conStatus.hudStat = hudStatusType.ready;
                                    break;
                                }
                        }
                        conStatus.generalStatusMsg = statStrg2;

                        SavedConnectionAttributes.SetEqualTo(connectedConnectionAttributes);  // save connection attributes
                        ReadAndSendWeatherInfo();
                        ReadAndSendPowerSourceInfo();

                        // The break-beam prompt for line scanners is sent only when no
                        // preconditions remain.
                        if (AlrinorMF.Tkr.Measurement.Status.Preconditions.Count <= 0)
                        {
                            if (currentTargetAttributes.targType == targetType.tt_linescanner_LAS)
                            {
                                SendHUDStatusMsg(hudStatusType.waitingForTarget);
                                SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Break beam and lock again on LAS to connect the scanner.");
                            }
                            else if (currentTargetAttributes.targType == targetType.tt_linescanner_tscan)
                            {
                                SendHUDStatusMsg(hudStatusType.waitingForTarget);
                                SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Break beam and lock again on TScan to connect the scanner.");
                            }
                        }
                        return (true);
                    }
                    else
                    {
                        conStatus.hudStat = hudStatusType.waitingForInitialize;
                        conStatus.generalStatusMsg = (string.IsNullOrWhiteSpace(statStrg) == true) ? statStrg2 : statStrg;
                        return (false);
                    }
                }
            }
            else
                return false;
        }
        /// <summary>
        /// Sets isConnected before waiting so StatusOnChanged handles status changes raised during
        /// the wait; InitializationFinished must run on another thread, as it is the only code
        /// shown that releases this wait.
        /// </summary>
        private bool WaitForInitialized(out string statStrg)
        {
            if (isSwitchingBetweenLMFandScanning || isRunningTPWizard)
                SendHUDStatusMsg(hudStatusType.connected);

            isConnected = true;

            if (!isInitialized)   // wait for init to come from other software
            {
                logger.Debug("FinishConnection, have to wait for initialization to finish");
                this._isInitEvent.WaitOne();
            }
            logger.Debug("FINISHED CONNECTION");

            // The returned text is empty after a successful initialization and "Not Initialized"
            // after a failed one.
            statStrg = (isInitialized == true) ? "" : "Not Initialized";

            return (true);
        }
        /// <summary>
        /// Returns isInitialized as it stands once InitializeAsync has been started, not the result
        /// of that initialization, which arrives later through InitializationFinished.
        /// </summary>
        public override bool Reinitialize()
        {
            CallInitTracker();
            return (isInitialized);
        }

        public override void RequestModelUpdate()
        {
        }

        /// <summary>
        /// InitializeTracker contains no await, so it runs on the caller's thread, including any
        /// blocking wait for laser stabilization.
        /// </summary>
        private async void CallInitTracker()
        {
            await InitializeTracker();
        }
        /// <summary>
        /// Pushes the current weather to the weather view and returns false when the meteo source
        /// is neither hardware nor manual.
        /// </summary>
        public bool ReadAndSendWeatherInfo()
        {
            WeatherStationData weather = new WeatherStationData();
            if (ReadWeather(out weather))
            {
                ((AlrinorATScannerWeatherStation)(_weather)).OnWeatherConditionsChanged(weather);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Reports power sources: product names with "S600" send the controller only, names with
        /// "40" send sensor and controller; a name matching both sends two reports.
        /// </summary>
        void ReadAndSendPowerSourceInfo()
        {
            if (AlrinorMF.Tkr.ProductName.Contains("S600"))
            {
                PowerObject controller = new PowerObject("Controller", PowerType.Mains, 100);

                var controllerPowerSource = AlrinorMF.Tkr?.PowerSource?.ControllerPowerStatus?.RunsOn.Value;
                // Nothing is sent when the controller power status or its source cannot be read.
                if (controllerPowerSource == null) return;

                switch (controllerPowerSource)
                {
                    // An unknown controller source is sent as a PowerSource built from a null
                    // object.
                    case EPowerSource.Unknown:
                        controller = null;
                        break;
                    case EPowerSource.Battery:
                        controller.SetType(PowerType.Battery);
                        controller.SetPowerLevel(AlrinorMF.Tkr.PowerSource.ControllerPowerStatus.Level.Value);
                        break;
                    case EPowerSource.Outlet:
                        controller.SetType(PowerType.Mains);
                        break;
                    case EPowerSource.BoardPower:
                        controller.SetType(PowerType.Mains);
                        controller.SetPowerLevel(AlrinorMF.Tkr.PowerSource.ControllerPowerStatus.Level.Value);
                        break;
                }
                PowerSource PowerInfo = new PowerSource(controller);

                _hostConnectEventHandlers.OnPowerSourceInfo(PowerInfo);
            }
            if (AlrinorMF.Tkr.ProductName.Contains("40"))
            {
                PowerObject sensor = new PowerObject("Sensor", PowerType.Mains, 100);
                switch (AlrinorMF.Tkr.PowerSource.SensorPowerStatus.RunsOn.Value)
                {
                    case EPowerSource.Battery:
                        sensor.SetType(PowerType.Battery);
                        sensor.SetPowerLevel(AlrinorMF.Tkr.PowerSource.SensorPowerStatus.Level.Value);
                        break;
                    case EPowerSource.Outlet:
                        sensor.SetType(PowerType.Mains);
                        break;
                    case EPowerSource.BoardPower:
                        //  BoardPower will appear if the sensor is connected to the tracker
                        // without using the external power cable.
                        sensor.SetType(PowerType.Mains);
                        sensor.SetPowerLevel(AlrinorMF.Tkr.PowerSource.SensorPowerStatus.Level.Value);
                        break;
                    // With no sensor attached the sensor object is reported under a combined name,
                    // and the controller is not read.
                    case EPowerSource.Unknown:
                        // when the sensor is not connected, its power source is EPowerSource.Unknown
                        sensor.SetName("Sensor, Controller");
                        PowerSource PowerInfo2 = new PowerSource(sensor);
                        _hostConnectEventHandlers.OnPowerSourceInfo(PowerInfo2);
                        return;
                }

                PowerObject controller = new PowerObject("Controller", PowerType.Mains, 100);

                switch (AlrinorMF.Tkr.PowerSource.ControllerPowerStatus.RunsOn.Value)
                {
                    case EPowerSource.Battery:
                        controller.SetType(PowerType.Battery);
                        controller.SetPowerLevel(AlrinorMF.Tkr.PowerSource.ControllerPowerStatus.Level.Value);
                        break;
                    case EPowerSource.Outlet:
                        controller.SetType(PowerType.Mains);
                        break;
                    case EPowerSource.BoardPower:
                        controller.SetType(PowerType.Mains);
                        controller.SetPowerLevel(AlrinorMF.Tkr.PowerSource.ControllerPowerStatus.Level.Value);
                        break;
                }


                // The sensor is the first power object and the controller is added after it.
                PowerSource PowerInfo = new PowerSource(sensor);
                PowerInfo.PowerObjects.Add(controller);

                _hostConnectEventHandlers.OnPowerSourceInfo(PowerInfo);
            }
        }
        /// <summary>
        /// True only when both the tracker firmware and the LMF dll reach the version, e.g.
        /// firmware "1.8..." and dll "1.6.0.6706" against (1, 7) give false because of the dll.
        /// </summary>
        public bool TrackerFWandSDKVersionsAreAtLeast(int majorVersionIn, int minorVersionIn)
        {

            bool fwVersionIsGood = VersionIsGreaterThanOrEqualTo(AlrinorMF.Tkr.InstalledFirmware, majorVersionIn, minorVersionIn);
            bool sdkVersionIsGood = VersionIsGreaterThanOrEqualTo(lmfdllVersion, majorVersionIn, minorVersionIn);

            return (fwVersionIsGood && sdkVersionIsGood);
        }
        /// <summary>
        /// Reads the characters at positions 0 and 2 as digits, so "1.6.0.6706" gives major 1 and
        /// minor 6; against (1, 5) that is true, against (2, 0) false.
        /// </summary>
        private bool VersionIsGreaterThanOrEqualTo(string installedVersion, int majorVersionIn, int minorVersionIn)
        {
            int majorVersion = (int)char.GetNumericValue(installedVersion[0]);
            int minorVersion = (int)char.GetNumericValue(installedVersion[2]);

            if (majorVersion > majorVersionIn)
                return true;
            else if ((majorVersion == majorVersionIn) && (minorVersion >= minorVersionIn))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns true at once when no tracker object exists; otherwise it stops a running
        /// measurement, removes the Connect subscriptions and closes the connection.
        /// </summary>
        public override bool Disconnect()
        {
            if (AlrinorMF.Tkr == null)
                return true;

            // Stopping first lets the probing view and HUD get their stopped notifications while
            // the handlers are still attached.
            if (AlrinorMF.Tkr.Measurement.MeasurementInProgress.Value)
            {
                StopMeasurement();
            }
            AlrinorMF.Tkr.ErrorArrived -= LMFTkrOnErrorArrived;
            AlrinorMF.Tkr.InformationArrived -= LMFTkrOnInformationArrived;
            AlrinorMF.Tkr.WarningArrived -= LMFTkrOnWarningArrived;
            ((AlrinorATScannerProbing)_probing)?.UnRegisterAlrinorProbeEventHandler();
            AlrinorMF.Tkr.Measurement.Status.Changed -= StatusOnChanged;
            AlrinorMF.Tkr.Measurement.Status.Preconditions.Changed -= PreconditionsOnChanged;
            AlrinorMF.Tkr.InitializeFinished -= InitializationFinished;
            AlrinorMF.Tkr.Measurement.MeasurementInProgress.Changed -= MeasuringStatusChanged;
            AlrinorMF.Tkr.Measurement.MeasurementArrived -= MeasurementArrived;

            // target events
            AlrinorMF.Tkr.Targets.SelectedChanged -= Targets_SelectedChanged;
            AlrinorMF.Tkr.Targets.PreSelectedChanged -= Targets_PreSelectedChanged;
            AlrinorMF.Tkr.Targets.ActiveTipChanged -= Targets_TipChanged;
            AlrinorMF.Tkr.Targets.TargetPositionChanged -= TargetsOnTargetPositionChanged;


            // driving related events
            AlrinorMF.Tkr.PositionToFinished -= PositionToFinished;
            AlrinorMF.Tkr.PositionToTargetFinished -= PositionToFinished;
            AlrinorMF.Tkr.TargetSearch.Finished -= TargetSearchFinished;

            // weather changed event
            AlrinorMF.Tkr.MeteoStation.EnvironmentalValuesChanged -= OnWeatherConditionsChanged;

            // levelinfo changed event
            if (AlrinorMF.Tkr.InclinationSensor.Monitoring != null)
                AlrinorMF.Tkr.InclinationSensor.Monitoring.InclinationChanged -= OnInclinationChanged;

            // power source event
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

            // scanning estimate events
            var currentAreaScanProfile = AlrinorMF.Tkr.Measurement.Profiles.OfType<LMF.Tracker.Measurements.Profiles.AreaScanProfile>().SingleOrDefault();
            if (currentAreaScanProfile != null)
            {
                if (currentAreaScanProfile.EstimatedScanTime != null)
                    currentAreaScanProfile.EstimatedScanTime.Changed -= EstimatedScanTimeChanged;

                if (currentAreaScanProfile.Regions != null)
                    currentAreaScanProfile.Regions.Changed -= ScanRegionsChanged;
            }

            // camera events
            AlrinorMF.Tkr.OverviewCamera.Dialog.Closed -= OnOVCDlgClosed;
            AlrinorMF.Tkr.OverviewCamera.WPFBitmapImageArrived -= OnCameraImageArrived;

            // unregister quick release change event handler
            if (AlrinorMF.Tkr.QuickRelease != null)
                AlrinorMF.Tkr.QuickRelease.Changed -= OnQuickReleaseChanged;
            // An LmfException on disconnect returns false and leaves isConnected true; other
            // exception types are not caught here.
            try
            {
                AlrinorMF.Tkr.Disconnect();
            }
            catch (LMF.Tracker.ErrorHandling.LmfException ex)
            {
                string strg = "Disconnect Exception thrown:\n\n";
                strg += ex.Number.ToString() + " " + ex.Title + "\n" + ex.Message;
                logger.Debug(strg);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message, true);

                return (false);
            }

            isConnected = false;

            return true;
        }

        /// <summary>
        /// Reports false while a TrackerPilot wizard owns the tracker, even though isConnected may
        /// still be true.
        /// </summary>
        public bool IsLMFConnected()
        {
            return (isConnected && !isRunningTPWizard);
        }

        public void SendInstrumentName(string name)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs statusChangedEventArgs = new StatusChangedEventArgs();
                statusChangedEventArgs.instrumentName = name;
                _hostConnectEventHandlers.OnStatusChangedHandler(statusChangedEventArgs);
                logger.Debug("AddIn Sending Instrument Name: " + name);
            }
        }
        /// <summary>
        /// Does nothing until the host has registered its handlers; a connected status is followed
        /// by the state that matches the current measurement status.
        /// </summary>
        public void SendHUDStatusMsg(hudStatusType hudStatus)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs statusInfo = new StatusChangedEventArgs();
                statusInfo.hudStat = hudStatus;
               
                _hostConnectEventHandlers.OnStatusChangedHandler(statusInfo);

                if (hudStatus == hudStatusType.connected)
                {
                    switch (AlrinorMF.Tkr.Measurement.Status.Value)
                    {
                        // Ready or not ready adds a second message; other statuses add none.
                        case EMeasurementStatus.ReadyToMeasure:
                            {
                                _hostConnectEventHandlers.OnStatusChangedHandler(new StatusChangedEventArgs() { hudStat = hudStatusType.waitingForController });
                                break;
                            }
                        case EMeasurementStatus.NotReady:
                            {
                                statusInfo.hudStat = hudStatusType.waitingForTarget;
                                _hostConnectEventHandlers.OnStatusChangedHandler(new StatusChangedEventArgs() { hudStat = hudStatusType.waitingForTarget });
                                break;
                            }
                    }
                }
            }
        }
        /// <summary>
        /// Same message as SendHUDStatusMsg but with a numeric value in value1.
        /// </summary>
        public void SendHUDStatusMsgwDbl(hudStatusType hudStatus, double value)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs statusInfo = new StatusChangedEventArgs();
                statusInfo.hudStat = hudStatus;
                statusInfo.value1 = value;

                _hostConnectEventHandlers.OnStatusChangedHandler(statusInfo);
            }
        }
        public void SendHUDStatusMsgwGenStatStrg(hudStatusType hudStatus, string genStat, bool preserveStatusState = false)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs statusInfo = new StatusChangedEventArgs();
                statusInfo.hudStat = hudStatus;
                statusInfo.generalStatusMsg = genStat;

                _hostConnectEventHandlers.OnStatusChangedHandler(statusInfo);
            }
        }
        /// <summary>
        /// Maps the tracker's measurement status to a HUD state; noMeasUpdate suppresses the
        /// measuring message, Measuring sends nothing, and a missing tracker falls to default and
        /// reports ready.
        /// </summary>
        public void UpdateHUDStatusBeamState(bool noMeasUpdate = false)
        {
            switch (AlrinorMF.Tkr?.Measurement.Status.Value)
            {
                case EMeasurementStatus.Measuring:
                    {
                        break;
                    }
                case EMeasurementStatus.MeasurementInProgress:
                    {
                        if (!noMeasUpdate)
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.measuring, "");
                        break;
                    }
                case EMeasurementStatus.ReadyToMeasure:
                    {
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForController, "");
                        break;
                    }
                case EMeasurementStatus.NotReady:
                    {
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, "");
                        break;
                    }
                default:
                    {
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.ready, "");
                        break;
                    }
            }
        }
        #region LMF Error, Info, and Warning Handlers

        /// <summary>
        /// LMF warnings go to the HUD as warnings with title, description and solution on separate
        /// lines.
        /// </summary>
        private void LMFTkrOnWarningArrived(LMF.Tracker.Tracker sender, LMF.Tracker.ErrorHandling.LmfWarning warning)
        {
            SendHUDStatusMsgwGenStatStrg(hudStatusType.warning,
                warning.Title + Environment.NewLine + warning.Description + Environment.NewLine + warning.Solution);
        }

        private void LMFTkrOnInformationArrived(LMF.Tracker.Tracker sender, LMF.Tracker.ErrorHandling.LmfInformation info)
        {
            logger.Info("Information Arrived: " + info.Title);
            SendHUDStatusMsgwGenStatStrg(hudStatusType.information,
                    info.Title + Environment.NewLine + info.Description + Environment.NewLine + info.Solution);
        }
        /// <summary>
        /// Routes LMF errors by context: passive probes, level measurement or everything else, and
        /// tells the host a measurement stopped if one was running.
        /// </summary>
        private void LMFTkrOnErrorArrived(LMF.Tracker.Tracker sender, LMF.Tracker.ErrorHandling.LmfError error)
        {
            logger.Debug("Error Arrived... " + error.Title + " - " + error.Description + " - " + error.Solution);

            // Errors numbered 0 are only logged.
            if (error.Number == 0) return;

            
            // With a passive probe selected, errors from a BProbe are shown as errors and all
            // other errors as warnings.
            if (AlrinorMF.Tkr.Targets.Selected is LMF.Tracker.Targets.Probes.PassiveProbes.PassiveProbe)
            {
                if ((AlrinorMF.Tkr.Targets?.Selected as LMF.Tracker.Targets.Probes.PassiveProbes.BProbes.BProbe) != null)
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error,
                        error.Title + Environment.NewLine + error.Description + Environment.NewLine + error.Solution, true);
                else
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning,
                        error.Title + Environment.NewLine + error.Description + Environment.NewLine + error.Solution, true);
            }
            else if (measuringLevel)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error,
                    error.Title + Environment.NewLine + error.Description + Environment.NewLine + error.Solution, true);
                SendHUDStatusMsg(hudStatusType.measureStopped);
                measuringLevel = false;
                UpdateHUDStatusBeamState();
            }
            else
                SendHUDStatusMsgwGenStatStrg(hudStatusType.warning,
                    error.Title + Environment.NewLine + error.Description + Environment.NewLine + error.Solution, true);
            logger.Debug("Error Arrived... " + error.Title + " - " + error.Description + " - " + error.Solution);
            // wasMeasuring is read but not cleared here, so a later NotReady or StopMeasurement
            // can still act on it.
            if (wasMeasuring)
                SendHUDStatusMsg(hudStatusType.measureStopped);
        }
        #endregion

        #region VIEWMODEL Event Handlers
        /// <summary>
        /// The host handlers are stored here; every HUD and data message of this class goes through
        /// them.
        /// </summary>
        public override void RegisterConnectionEventHandler(InstrumentConnectionHostEventHandlers handler)
        {
            _hostConnectEventHandlers = handler;
        }

        /// <summary>
        /// Returns the product name, tracker name and LMF dll version, or a single failure line
        /// when not connected or when LMF throws.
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
                return (true);
            }
            catch (LMF.Tracker.ErrorHandling.LmfException ex)
            {
                logger.Debug("exception getting LMF sys info: " + ex.Description);
                sysInfo = new List<string>();
                sysInfo.Add("GetSystemInfo failed - LmfException: " + ex.Description);
                return (false);
            }
            catch (Exception ex)
            {
                logger.Debug("exception getting LMF sys info: ", ex);
                sysInfo = new List<string>();
                sysInfo.Add("GetSystemInfo failed - Exception: " + ex.Message);
                return (false);
            }
        }

        /// <summary>
        /// Automation mode is not supported and the call always reports failure.
        /// </summary>
        public override bool SetAutomationMode(bool on)
        {
            return (false);
        }

        /// <summary>
        /// ShowSettings matches these exact strings, so a renamed entry must be renamed in both
        /// places; wizard entries are the names of the two wizard enums.
        /// </summary>
        public override bool HasSettingsToShow(out List<string> settingsNames)
        {
            settingsNames = new List<string>();
            settingsNames.Add("Generate L-File");
            settingsNames.Add("Change Face");
            settingsNames.Add("Toggle Laser On/Off");
            settingsNames.Add("Sleep");
            settingsNames.Add("Shut Down");
            // The TrackerPilot wizards ShowSettings runs, under their wizard type names.
            settingsNames.Add("- TP Wizard Commands -");
            settingsNames.AddRange(Enum.GetNames(typeof(TrackerPilot.WizardRemoteControl.ECheckWizardType)));
            settingsNames.AddRange(Enum.GetNames(typeof(TrackerPilot.WizardRemoteControl.ECompensationWizardType)));
            
            // This is always true because names are added.
            return (settingsNames.Count > 0);
        }

        /// <summary>
        /// Runs the named setting; the wizard entries disconnect, run a TrackerPilot wizard and
        /// reconnect with the saved attributes.
        /// </summary>
        public override bool ShowSettings(string settingsName, out InstrumentAction results)
        {
            results = new InstrumentAction(InstrumentAction.AcType.Custom);
            results.name = settingsName;
            if (settingsName == "Generate L-File")
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Generating Log File");
                try
                {
                    // LMF writes the L-file and explorer opens the folder that holds it.
                    string l_filePath = AlrinorMF.Tkr.GenerateLFile();
                    Process.Start("explorer.exe", System.IO.Path.GetDirectoryName(l_filePath));
                }
                catch (LMF.Tracker.ErrorHandling.LmfException ex)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message);
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF Toggle Laser Exception");
                    return false;
                }

                SendHUDStatusMsg(hudStatusType.ready);
                return (true);
            }
            else if (settingsName == "- TP Wizard Commands -")
            {
                // The label line only separates the wizard entries in the list, so choosing it
                // reports failure.
                results.parameters.Add(new ActionParamString(settingsName + " is a command label.", false));
                return (false);
            }
            else if (settingsName == "Change Face")
            {
                AlrinorATScannerDriving iDrive = _driving as AlrinorATScannerDriving;
                if (iDrive == null)
                {
                    results.parameters.Add(new ActionParamString("Change Face failed. No Drive interface.", false));
                    return (false);
                }

                SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Changing Face");

                bool result = false;
                // Invoke blocks until ChangeFace has run on the main dispatcher, so result is set
                // before it is read.
                MainDispatcher.Invoke(() =>
                    {
                        result = iDrive.ChangeFace();   // this method will break beam in center if beam is on target
                    });
                if (result)
                {
                    results.parameters.Add(new ActionParamString("Change Face succeeded", false));
                    SendHUDStatusMsg(hudStatusType.ready);
                    return (true);
                }
                else
                {
                    results.parameters.Add(new ActionParamString("Change Face failed", false));
                    SendHUDStatusMsg(hudStatusType.ready);
                    return (false);
                }
            }
            else if (settingsName == "Toggle Laser On/Off")
            {
                try
                {
                    if (AlrinorMF.Tkr.Laser.IsOn.Value)
                        AlrinorMF.Tkr.Laser.IsOn.Value = false;
                    else
                        AlrinorMF.Tkr.Laser.IsOn.Value = true;
                    return true;
                }
                catch (LMF.Tracker.ErrorHandling.LmfException ex)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message);
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF Toggle Laser Exception");
                    return false;
                }
            }
            else if (settingsName == "Sleep")
            {
                // Sleep only asks the host for a wake-up time, 16 hours from now by default; the
                // tracker is put to sleep in ApplyUIwithOkButton, and this path ends with the
                // final return false.
                InstrumentAction sleepSettings = new InstrumentAction(InstrumentAction.AcType.PopUIwithOkButton);
                sleepSettings.name = "Alrinor Sleep";
                ActionParamDateTime wakeUpTime = new ActionParamDateTime("Wake Up Time", DateTime.Now.Add(new TimeSpan(16, 0, 0)));
                sleepSettings.parameters.Add(wakeUpTime);

                _hostConnectEventHandlers.OnPopUIwithOkButton(sleepSettings, "Sleep");
            }
            else if (settingsName == "Shut Down")
            {
                try
                {
                    AlrinorMF.Tkr.ShutDown();
                    return true;
                }
                catch (LMF.Tracker.ErrorHandling.LmfException ex)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message);
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF ShutDown Exception");
                    return false;
                }

            }
            // Enum names are compared with the setting name, so a wizard runs only when the text
            // matches an enum value exactly.
            foreach (var wizType in Enum.GetValues(typeof(TrackerPilot.WizardRemoteControl.ECheckWizardType)))
            {
                if (wizType.ToString() == settingsName)
                {
                    // The flag is set before Disconnect so OnDisconnected stays silent and
                    // IsLMFConnected reports false while TrackerPilot owns the tracker.
                    isRunningTPWizard = true;
                    Disconnect();

                    try
                    {
                        IPAddressConnectionParameter ipAddress = SavedConnectionAttributes.parameters[0] as IPAddressConnectionParameter;
                        var result = TrackerPilot.WizardRemoteControl.WizardRemoteControl.RunWizard(pathToTrackerPilot, TPPASSWORD, ipAddress.ipAddress, (TrackerPilot.WizardRemoteControl.ECheckWizardType)wizType);
                        PopulateTPWizardResults(settingsName, result, out results);
                    }
                    catch (LMF.Tracker.ErrorHandling.LmfException lmfexpt)
                    {
                        // After a wizard exception no reconnect is tried; the add-in stays
                        // disconnected.
                        isRunningTPWizard = false;
                        string strg = @"TP Wizard Exception thrown:\n\n";
                        strg += lmfexpt.Number.ToString() + " " + lmfexpt.Title + "\n" + lmfexpt.Message;
                        logger.Debug(strg);
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, lmfexpt.Message, true);
                        results.parameters.Add(new ActionParamString("Wizard Failed - Exception: " + lmfexpt.Message, false));
                        return (false);
                    }

                    SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "WAIT! Reconnecting to Tracker");

                    StatusChangedEventArgs conStatus = null;
                    // The field is passed by value and as out, so Connect's first line replaces
                    // the field with a copy while its input parameter still refers to the old
                    // object.
                    bool ok = Connect(this.SavedConnectionAttributes, out this.SavedConnectionAttributes, out conStatus);
                    isRunningTPWizard = false;
                    SendHUDStatusMsg(hudStatusType.ready);

                    return (ok);
                }
            }
            foreach (var wizType in Enum.GetValues(typeof(TrackerPilot.WizardRemoteControl.ECompensationWizardType)))
            {
                if (wizType.ToString() == settingsName)
                {
                    isRunningTPWizard = true;
                    Disconnect();

                    try
                    {
                        IPAddressConnectionParameter ipAddress = SavedConnectionAttributes.parameters[0] as IPAddressConnectionParameter;

                        var result = TrackerPilot.WizardRemoteControl.WizardRemoteControl.RunWizard(pathToTrackerPilot, TPPASSWORD, ipAddress.ipAddress, (TrackerPilot.WizardRemoteControl.ECompensationWizardType)wizType);
                        PopulateTPWizardResults(settingsName, result, out results);
                    }
                    catch (LMF.Tracker.ErrorHandling.LmfException lmfexpt)
                    {
                        isRunningTPWizard = false;
                        string strg = "TP Wizard Exception thrown:\n\n";
                        strg += lmfexpt.Number.ToString() + " " + lmfexpt.Title + "\n" + lmfexpt.Message;
                        logger.Debug(strg);  // happens when user cancels wizard
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.warning,lmfexpt.Message, true);
                        results.parameters.Add(new ActionParamString("Wizard Failed - Exception: " + lmfexpt.Message, false));
                        return (false);
                    }

                    SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "WAIT! Reconnecting to Tracker");

                    StatusChangedEventArgs conStatus = null;
                    bool ok = Connect(this.SavedConnectionAttributes, out this.SavedConnectionAttributes, out conStatus);
                    isRunningTPWizard = false;
                    SendHUDStatusMsg(hudStatusType.ready);

                    return (ok);
                }
            }

            return (false);
        }

        /// <summary>
        /// Blocks the caller until the host closes the "Select Tracker" dialog; the result comes
        /// from ApplyUIwithOkButton through tkrSelectedOK.
        /// </summary>
        public bool PopTrackerSelection(InstrumentAction selectTracker)
        {
            this._selectTrackerWaiter.Reset();
            _hostConnectEventHandlers.OnPopUIwithOkButton(selectTracker, "Select Tracker");
            this._selectTrackerWaiter.WaitOne();
            return (tkrSelectedOK);
        }

        /// <summary>
        /// Receives the result of the dialogs this class pops: sleep and tracker selection.
        /// </summary>
        public override void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK)
        {
            if (settings.name == "Alrinor Sleep")
            {
                // Cancelling the sleep dialog does nothing.
                if (!closedWithOK)
                    return;
                ActionParamDateTime param = settings.GetParameterByName("Wake Up Time") as ActionParamDateTime;
                if (param != null)
                {
                    DateTime wakeTime = param.value;
                    try
                    {
                        AlrinorMF.Tkr.Laser.GoToSleep(wakeTime);
                    }
                    catch (LMF.Tracker.ErrorHandling.LmfException ex)
                    {
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message);
                    }
                    catch (Exception)
                    {
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF Sleep Exception");
                    }
                }
            }
            else if (settings.name == "Select Tracker")
            {
                // A cancelled selection must still set the waiter, or PopTrackerSelection would
                // stay blocked.
                if (!closedWithOK)
                {
                    tkrSelectedOK = false;
                    this._selectTrackerWaiter.Set();
                    return;
                }
                // The parameter name includes a trailing space and must match the dialog's
                // parameter exactly.
                ActionParamString selTkr = (settings.GetParameterByName("Tracker ") as ActionParamStringList)?.GetSelected();
                if (selTkr != null)
                {
                    tkrSelectedOK = true;
                    this.selectedTracker = selTkr.value;
                }
                else
                    tkrSelectedOK = false;
                this._selectTrackerWaiter.Set();
            }
        }

        public override bool HasHomeCommand()
        {
            return (false);   // maybe not leave the face on, maybe break the beam
        }

        /// <summary>
        /// Polls isStable every 10 ms for at most 300 tries, about 3 seconds, leaves on NotReady or
        /// timeout, and measures once more when the target became stable in time.
        /// </summary>
        void ReMeasTimerCallback(Object state)
        {
            _reMeasTimer.Dispose();
            int count = 0;
            int numIts = 300;
            while (!isStable)
            {
                InsertDelay(10);
                if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady){
                    return;
                }
                count++;
                if (count >= numIts)
                {                   
                    return;
                }
            }
            if (_probing is AlrinorATScannerProbing iProbe)
            {
                iProbe.isStablePtMeasuring = false;
                iProbe.Measure();  // since we couldn't discern the stable 
                // condition before now, we try to measure once again
            }
        }

        public override bool Home()
        {
            return (false);
        }

        /// <summary>
        /// Turns a wizard result into a "Result" text parameter; any result other than PASS is also
        /// shown on the HUD.
        /// </summary>
        public void PopulateTPWizardResults(string wizName, TrackerPilot.WizardRemoteControl.EWizardResult wizRes, out InstrumentAction saResults)
        {
            saResults = new InstrumentAction(InstrumentAction.AcType.Custom);
            saResults.name = wizName;
            ActionParamString param = new ActionParamString("Result", false);
            switch (wizRes)
            {
                case TrackerPilot.WizardRemoteControl.EWizardResult.PASS:
                    param.value = "Wizard Passed";
                    break;
                case TrackerPilot.WizardRemoteControl.EWizardResult.PATH_TO_TRACKER_PILOT_WRONG:
                    param.value = @"Path to Tracker Pilot Wrong. Ensure proper installation, and run once.";
                    break;
                case TrackerPilot.WizardRemoteControl.EWizardResult.PASSING_PARAMETERS_ERROR:
                    param.value = @"An error occurred while passing parameters to the TP Wizard dll.";
                    break;
                case TrackerPilot.WizardRemoteControl.EWizardResult.NOT_SUPPORTED:
                    param.value = "The specified wizard type is not supported.";
                    break;
                case TrackerPilot.WizardRemoteControl.EWizardResult.FAIL_TO_CONNECT:
                    param.value = @"Could not connect to the specified address.";
                    break;
                case TrackerPilot.WizardRemoteControl.EWizardResult.OUT_OF_TOLERANCE:
                    param.value = @"The measurements taken in the process are out of tolerance.";
                    break;
                case TrackerPilot.WizardRemoteControl.EWizardResult.ABORTED_BY_USER:
                    param.value = @"The wizard process was canceled by the user.";
                    break;
                case TrackerPilot.WizardRemoteControl.EWizardResult.EXCEPTION_ERROR:
                    param.value = @"An unexpected exception occurred.";
                    break;
                case TrackerPilot.WizardRemoteControl.EWizardResult.IMPEDIMENT:
                    param.value = @"An impediment is blocking the start of the wizard.";
                    break;
                default:
                    param.value = @"TP Wizard failed for an unhandled reason.";
                    break;
            }
            saResults.parameters.Add(param);
            if (wizRes != TrackerPilot.WizardRemoteControl.EWizardResult.PASS)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.information,
                    wizName + Environment.NewLine + param.value, true);
            }
        }

        public override ImageTransferWrapper GetBitmap()
        {
            return (null);
        }

        public override ProbeAddInView GetProbingInterface()
        {
            return _probing;
        }

        public override ScannerAddInView GetScanningInterface()
        {
            return _scanning;
        }

        public override DriveAddInView GetDrivingInterface()
        {
            return _driving;
        }

        public override WeatherStationAddInView GetWeatherStationInterface()
        {
            return _weather;
        }
        public override LevelAddInView GetLevelInterface()
        {
            return _level;
        }
        public override RemoteGuiAddInView GetRemoteGuiInterface()
        {
            return (null);  // not supported
        }

        public override ModelAddInView GetModelingInterface()
        {
            return _modeling;
        }

        public override FrameworkElement GetAddInUI()
        {
            return (null);
        }

        /// <summary>
        /// Switches the probing view's acquisition profile only if a profile with that name exists;
        /// otherwise it returns false and leaves the current one.
        /// </summary>
        public bool SetActiveAcProfile(string acProfileName)
        {
            var iProbe = (AlrinorATScannerProbing)_probing;
            if (!(iProbe.GetAcquisitionProfiles().HasActionByName(acProfileName)))
            {
                return false;
            }
            iProbe.SetCurrentAcquisitionProfile(acProfileName);
            return true;
        }
        /// <summary>
        /// Scans the new precondition list twice: first for laser stabilization, which ends
        /// processing at once, then for initialization and other preconditions to report.
        /// </summary>
        private void PreconditionsOnChanged(LMF.Tracker.MeasurementStatus.MeasurementPreconditionCollection sender)
        {
            //watch for laser diode issues
            foreach (var measurePrecon in sender)
            {
                logger.Debug("PreconditionsOnChanged: " + measurePrecon.Number.ToString() + "::" + measurePrecon.Title + "::" + measurePrecon.Description + "::" + measurePrecon.Solution);
                if (measurePrecon.Number == 200018) // need to stand by for laser diode stabilization
                {
                    isLaserStabilized = false;
                    string stabilizingStrg = measurePrecon.Title + Environment.NewLine + measurePrecon.Description + Environment.NewLine + measurePrecon.Solution;

                    SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForLaserStabilize,stabilizingStrg,true);

                    logger.Debug("PreconditionsOnChanged gotStabliizing, sending: " + stabilizingStrg);
                    return;
                }
            }

            // Reaching this point with the flag false means the stabilization precondition has
            // gone, so the HUD is told and a waiting initialization is released.
            if (!isLaserStabilized)  // stopped having preconditions
            {
                SendHUDStatusMsg(hudStatusType.completedLaserStabilize);
                logger.Info("PreconditionsOnChanged>>>>LASER STABILIZED");
                isLaserStabilized = true;

                _isLaserStabilizedEvent.Set();   // set initialize waiter free
            }

            string statStrg = "";
            foreach (var measurePrecon in sender)
            {
                if (measurePrecon.Number == 200001)  // don't care
                { ; }
                else if (measurePrecon.Number == 200004)
                {
                    isInitialized = false;
                    logger.Info("NOT INITIALIZED PreconditionsOnChanged: " + measurePrecon.Title + "::" + measurePrecon.Description + "::" + measurePrecon.Solution);
                    // While a point or scanner measurement runs, initialization is not started and
                    // the precondition text is shown instead.
                    if ((!measuringPoint) && (!isRunningScanner))   // if measuringpoint is true that is going to cancel the beam break message
                        CallInitTracker();
                    else
                        statStrg = measurePrecon.Title + Environment.NewLine + measurePrecon.Description + Environment.NewLine + measurePrecon.Solution;
                }
                else
                {
                    statStrg = measurePrecon.Title + Environment.NewLine + measurePrecon.Description + Environment.NewLine + measurePrecon.Solution;
                    logger.Debug("PreconditionsOnChanged: " + measurePrecon.Number.ToString() + "::" + measurePrecon.Title + "::" + measurePrecon.Description + "::" + measurePrecon.Solution);
                }
                logger.Debug("PreconditionsOnChanged: " + measurePrecon.Title + "::" + measurePrecon.Description + "::" + measurePrecon.Solution);
            }

            // Other preconditions are shown only when initialized and stabilized, and never right
            // after the beam was caught on a TScan; if several exist, the last one's text is
            // shown.
            if (isInitialized && isLaserStabilized)
            {
                if ((statStrg.Length > 0))
                {
                    logger.Debug("PreconditionsOnChanged isInitialized, sending: " + statStrg);
                    if (!justCaughtBeamOnTScan)
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.precondition, statStrg);

                }
            }
        }
        /// <summary>
        /// Clears isInitializing, records success or failure, refreshes HUD, weather and power, and
        /// always releases WaitForInitialized.
        /// </summary>
        private void InitializationFinished(LMF.Tracker.Tracker tkr, LmfException ex)
        {
            SendHUDStatusMsg(hudStatusType.completedInitialize);
            isInitializing = false;
            if (ex != null)
            {
                logger.Error("Tracker Initialization EXCEPTION: " + ex.Title + "::" + ex.Description + "::" + ex.Solution);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Title + Environment.NewLine + ex.Description
                + Environment.NewLine + ex.Solution + Environment.NewLine + "Please remedy and Re-Initialize",
                    preserveStatusState: true);
                isInitialized = false;
            }
            else
            {
                logger.Info("Tracker Initialization FINISHED");
                isInitialized = true;
                switch (AlrinorMF.Tkr.Measurement.Status.Value)
                {
                    case EMeasurementStatus.ReadyToMeasure:
                        {
                            SendHUDStatusMsg(hudStatusType.waitingForController);
                            break;
                        }
                    case EMeasurementStatus.NotReady:
                        {
                            SendHUDStatusMsg(hudStatusType.waitingForTarget);
                            break;
                        }
                }
                ReadAndSendWeatherInfo();
                ReadAndSendPowerSourceInfo();
                if (currentTargetAttributes.targType == targetType.tt_linescanner_LAS)
                {
                    SendHUDStatusMsg(hudStatusType.waitingForTarget);
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Break beam and lock again on LAS to connect the scanner.");
                }
                else if (currentTargetAttributes.targType == targetType.tt_linescanner_tscan)
                {
                    SendHUDStatusMsg(hudStatusType.waitingForTarget);
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Break beam and lock again on TScan to connect the scanner.");
                }
            }

            this._isInitEvent.Set();
        }

        /// <summary>
        /// When the camera dialog was opened to edit scan regions, closing it releases the probing
        /// view's wait for the edited regions.
        /// </summary>
        private void OnOVCDlgClosed(LMF.Tracker.OVC.Dialog sender)
        {
            logger.Info("OVC Dlg Closed!");
            AlrinorATScannerProbing iProbe = _probing as AlrinorATScannerProbing;
            if (iProbe == null)
                return;
            iProbe.ovcIsOpen = false;
            if (iProbe.ovcOpenedToEditRegions == true)
                iProbe._setScanRegionsWithOVC.Set();
        }

        /// <summary>
        /// A new estimated scan time while regions are being edited marks the regions as changed
        /// for the probing view.
        /// </summary>
        private void EstimatedScanTimeChanged(LMF.Tracker.BasicTypes.TimeSpanValue.ReadOnlyTimeSpanValue scanTime, TimeSpan paramNewValue)
        {
            AlrinorATScannerProbing iProbe = _probing as AlrinorATScannerProbing;
            if (iProbe.ovcOpenedToEditRegions == true)
                iProbe.regionChanged = true;
            logger.Info("Scan Time Changed: read only value=" + scanTime.ToString() + ", paramNewValue=" + paramNewValue.ToString());
        }

        private void ScanRegionsChanged(LMF.Tracker.Measurements.Scanning.ScanningRegionCollection regions, LMF.Tracker.Measurements.Scanning.ScanningRegionCollectionChangedEventArgs args)
        {
            logger.Info("Scan Regions Changed: value=" + regions.ToString() + ", event args=" + args.ToString());
        }

        /// <summary>
        /// At the start and end of a surface-scan profile, chooses between the scanning view (when
        /// "Send as Cloud" is on) and the probing view for start and stop notifications.
        /// </summary>
        private void MeasuringStatusChanged(LMF.Tracker.BasicTypes.BoolValue.ReadOnlyBoolValue sender, bool newValue)
        {
           logger.Trace(">>>>>>>>>>>>>>>>>MeasuringStatusChanged(ReadOnlyBoolValue sender, bool newValue) " + newValue.ToString());
          if (newValue)
            {
                AlrinorATScannerProbing iProbe = _probing as AlrinorATScannerProbing;
                InstrumentAction probingActionProfile = iProbe?.GetAcquisitionProfiles()?.GetActionByName(iProbe.ourActiveProfileName);

                if ((probingActionProfile != null) && (probingActionProfile.ActionType == InstrumentAction.AcType.SurfaceScan))
                {
                    if (((ActionParamBool)probingActionProfile.GetParameterByName("Send as Cloud")).value)
                    {
                        AlrinorATScannerScanning iScan = _scanning as AlrinorATScannerScanning;
                        iScan.OnScannerSwitchedOn();
                        iScan.OnScanStarted();
                    }
                    else
                    {
                        iProbe.OnProbingStarted();
                    }
                    // Lets the end branch know a surface scan was actually started.
                    wasMeasuring = true;

                    ActionParamTimeSpan duration = probingActionProfile.GetParameterByName("Estimated Scan Time") as ActionParamTimeSpan;
                    if (duration != null)
                    {
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Estimated Scan Time " + duration.value.ToString());
                    }
                }
            }
            if ((!newValue) && (wasMeasuring))  // do this when measurement has ended
            {
                AlrinorATScannerProbing iProbe = _probing as AlrinorATScannerProbing;
                InstrumentAction probingActionProfile = iProbe?.GetAcquisitionProfiles()?.GetActionByName(iProbe.ourActiveProfileName);
                if ((probingActionProfile != null) && (probingActionProfile.ActionType == InstrumentAction.AcType.SurfaceScan))
                {
                    if (((ActionParamBool)probingActionProfile.GetParameterByName("Send as Cloud")).value)
                    {
                        // send any leftover packet
                        for (int l = 0; l < scannerMeas.cloudData?.Lines?.Count; ++l)
                        {
                            var iLine = scannerMeas.cloudData?.Lines[l];
                            SetScanLineTransform(ref iLine);
                        }
                        CheckAndSendScanData();

                        AlrinorATScannerScanning iScan = _scanning as AlrinorATScannerScanning;
                        iScan.OnScanStopped();
                        iScan.OnScannerSwitchedOff();
                        sendProbingStoppedAtEndOfNextPacket = false;
                        SendHUDStatusMsg(hudStatusType.measureStopped);
                        iProbe?.OnProbingStopped();
                        areaScanPacketSentAfterAlrinorMeasuringStatusChanged = true;
                    }
                    else
                    {
                        // Without cloud output the stop is deferred until the last packet has been
                        // handled or the waiter gives up.
                        sendProbingStoppedAtEndOfNextPacket = true;
                        areaScanPacketSentAfterAlrinorMeasuringStatusChanged = false;
                        // wait for the last packet of the scan to be sent, then send probing stopped
                        StartWaitForNextMeasPacketSendAndSendProbingStopped();
                    }

                    // Indices restart at 0 so the next scan's first line and region count as new.
                    currentATSLineIdx = 0;
                    currentATSRegionIndx = 0;
                }
            }
        }

        /// <summary>
        /// An LMF exception ends the measurement with error, stop and target messages; otherwise
        /// non-empty packets are processed.
        /// </summary>
        private void MeasurementArrived(LMF.Tracker.Measurements.MeasurementSettings sender, LMF.Tracker.MeasurementResults.MeasurementCollection measurements, LmfException exception)
        {
            if (exception != null)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Measurement Exception"+ Environment.NewLine+
                    exception.Title + Environment.NewLine + exception.Description + Environment.NewLine + exception.Solution);
                SendHUDStatusMsg(hudStatusType.measureStopped);
                SendHUDStatusMsg(hudStatusType.waitingForTarget);
                UpdateHUDStatusBeamState();
            }
            else if (measurements.Count > 0)
            {
                ProcessLMFMeas(measurements);
            }
            measuringPoint = false;
        }

        /// <summary>
        /// Converts one LMF packet into host measurements; the type of the first element picks the
        /// branch, and later elements are cast to that same type.
        /// </summary>
        private void ProcessLMFMeas(LMF.Tracker.MeasurementResults.MeasurementCollection measurements)
        {
            AlrinorATScannerProbing iProbe = _probing as AlrinorATScannerProbing;
            if (iProbe == null)
            {
                return;
            }
            if (measurements == null)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "Null Measurement Received");
                return;
            }
            Measurement ourMeasurement;

            var theMeasurement = measurements[0];

            NVectorSpheric dhvCorrelate = new NVectorSpheric();

            if (theMeasurement is LMF.Tracker.MeasurementResults.StationaryMeasurement6D)
            {
                ourMeasurement = new Measurement();
                var sixDMeas = (LMF.Tracker.MeasurementResults.StationaryMeasurement6D)theMeasurement;
                // LMF gives horizontal angle, vertical angle and distance; the host takes r, theta
                // = 360 minus horizontal, phi, e.g. horizontal 30 and vertical 90 at 2000 give
                // theta 330, phi 90, r 2000.
                NVectorSpheric dhvPos = new NVectorSpheric(sixDMeas.Position.Coordinate3.Value, 360.0 - sixDMeas.Position.Coordinate1.Value, sixDMeas.Position.Coordinate2.Value);
                NVector rot = new NVector();
                rot.x = sixDMeas.Rotation.Value1.Value;
                rot.y = sixDMeas.Rotation.Value2.Value;
                rot.z = sixDMeas.Rotation.Value3.Value;
                NAngleVector dhvRot = new NAngleVector();
                dhvRot = Adjust6DMeasRotationAngles(rot.x, rot.y, rot.z);
                NTransform theTransform = new NTransform();
                theTransform.SetRotation(dhvRot);
                theTransform.SetTranslation(dhvPos.GetCartesian());

                NUnitVector dhvApproach = MeasurementUtilities.GetApproachVector(dhvPos.GetCartesian(), 4.0);

                // Position and rotation precisions are carried only for stationary 6D
                // measurements.
                double posPrecision = sixDMeas.Position.Precision.Value;
                double rotPrecision = sixDMeas.Rotation.Precision.Value;
               
                ourMeasurement.Add6dProbeMeas(theTransform, dhvApproach, sixDMeas.TimeStamp, sixDMeas.Temperature.Value, sixDMeas.Pressure.Value, sixDMeas.Humidity.Value, posPrecision, rotPrecision);
                ourMeasurement.info.Add(theMeasurement.Info.ToString());

                // A stationary 6D result is a single point, so the probing view is told it stopped
                // right after receiving it.
                iProbe.OnMeasurement(ourMeasurement);
                SendHUDStatusMsg(hudStatusType.measureStopped);
                iProbe.OnProbingStopped();
            }
            else if (theMeasurement is LMF.Tracker.MeasurementResults.StationaryMeasurement3D)
            {
                ourMeasurement = new Measurement();

                var sixDMeas = (LMF.Tracker.MeasurementResults.StationaryMeasurement3D)theMeasurement;
                NVectorSpheric dhvPos = new NVectorSpheric(sixDMeas.Position.Coordinate3.Value, 360.0 - sixDMeas.Position.Coordinate1.Value, sixDMeas.Position.Coordinate2.Value);
                logger.Info("Intensity: val=" + theMeasurement.Info.Intensity.Value + " min=" + theMeasurement.Info.Intensity.MinValue + " max=" + theMeasurement.Info.Intensity.MaxValue);
                logger.Info("DistBroadening: val=" + theMeasurement.Info.DistanceBroadening.Value + " min=" + theMeasurement.Info.DistanceBroadening.MinValue + " max=" + theMeasurement.Info.DistanceBroadening.MaxValue);
                NUnitVector dhvApproach = MeasurementUtilities.GetApproachVector(dhvPos.GetCartesian(), 4.0);

                double posPrecision = sixDMeas.Position.Precision.Value;

                ourMeasurement.Add3dProbeMeas(dhvPos.GetCartesian(), dhvApproach, sixDMeas.TimeStamp, sixDMeas.Temperature.Value, sixDMeas.Pressure.Value, sixDMeas.Humidity.Value, posPrecision);
                ourMeasurement.info.Add(theMeasurement.Info.ToString());

                iProbe.OnMeasurement(ourMeasurement);
                wasMeasuring = false;
                SendHUDStatusMsg(hudStatusType.measureStopped);
                iProbe.OnProbingStopped();

                if (iProbe.isStablePtMeasuring)// means we were doing a stable measurement with iterations
                {
                    SendHUDStatusMsg(hudStatusType.waitingForStable);
                }
            }
            else if (theMeasurement is LMF.Tracker.MeasurementResults.TwoFaceMeasurement)
            {
                ourMeasurement = new Measurement();
                var twoFaceMeas = (LMF.Tracker.MeasurementResults.TwoFaceMeasurement)theMeasurement;
                NVectorSpheric dhvPos1 = new NVectorSpheric(twoFaceMeas.Face1Measurement.Position.Coordinate3.Value, 360.0 - twoFaceMeas.Face1Measurement.Position.Coordinate1.Value, twoFaceMeas.Face1Measurement.Position.Coordinate2.Value);
                NVectorSpheric dhvPos2 = new NVectorSpheric(twoFaceMeas.Face2Measurement.Position.Coordinate3.Value, 360.0 - twoFaceMeas.Face2Measurement.Position.Coordinate1.Value, twoFaceMeas.Face2Measurement.Position.Coordinate2.Value);

                NUnitVector dhvApproach = MeasurementUtilities.GetApproachVector(dhvPos1.GetCartesian(), 4.0);
                NVector cartPos1 = new NVector(dhvPos1.GetCartesian());
                NVector cartPos2 = new NVector(dhvPos2.GetCartesian());
                // Face one and face two are averaged, e.g. (1000, 0, 0) and (1000.2, 0, 0) give
                // (1000.1, 0, 0); precision and approach come from face one.
                cartPos1.Add(cartPos2);
                cartPos1.Scale(0.5);
                double posPrecision = twoFaceMeas.Face1Measurement.Position.Precision.Value;

                ourMeasurement.Add3dProbeMeas(cartPos1, dhvApproach, twoFaceMeas.TimeStamp, twoFaceMeas.Temperature.Value, twoFaceMeas.Pressure.Value, twoFaceMeas.Humidity.Value, posPrecision);
                
                ourMeasurement.info.Add("Face1: " + twoFaceMeas.Face1Measurement.Info.ToString());
                ourMeasurement.info.Add("Face2: " + twoFaceMeas.Face2Measurement.Info.ToString());
                wasMeasuring = false;
                iProbe.OnMeasurement(ourMeasurement);
                SendHUDStatusMsg(hudStatusType.measureStopped);
                iProbe.OnProbingStopped();
                if (iProbe.isStablePtMeasuring)// means we were doing a stable measurement with iterations
                {
                    SendHUDStatusMsg(hudStatusType.waitingForStable);
                }

            }
            // SS - 6D data at end of Ats600 Scan
            else if (theMeasurement is LMF.Tracker.MeasurementResults.SingleShotMeasurement6D)
            {
                // A single-shot 6D packet becomes one measurement with one 6D entry per element.
                Measurement ourMeasurement2 = new Measurement();
                NVector rot = new NVector();
                NAngleVector dhvRot = new NAngleVector();
                ourMeasurement2.info.Add(theMeasurement.Info.ToString());

                for (int i = 0; i < measurements.Count; ++i)
                {
                    var sixDMeas = (LMF.Tracker.MeasurementResults.SingleShotMeasurement6D)measurements[i];
                    dhvCorrelate.r = sixDMeas.Position.Coordinate3.Value;
                    dhvCorrelate.theta = 360.0 - sixDMeas.Position.Coordinate1.Value;
                    dhvCorrelate.phi = sixDMeas.Position.Coordinate2.Value;
                    rot.x = sixDMeas.Rotation.Value1.Value;
                    rot.y = sixDMeas.Rotation.Value2.Value;
                    rot.z = sixDMeas.Rotation.Value3.Value;
                    dhvRot = Adjust6DMeasRotationAngles(rot.x, rot.y, rot.z);
                    NTransform theTransform = new NTransform();
                    theTransform.SetRotation(dhvRot);
                    theTransform.SetTranslation(dhvCorrelate.GetCartesian());
                    NUnitVector dhvApproach = MeasurementUtilities.GetApproachVector(dhvCorrelate.GetCartesian(), 4.0);

                    ourMeasurement2.Add6dProbeMeas(theTransform, dhvApproach, sixDMeas.TimeStamp, sixDMeas.Temperature.Value, sixDMeas.Pressure.Value, sixDMeas.Humidity.Value);
                }

                if (measurements.Count > 0)
                {
                    iProbe.OnMeasurement(ourMeasurement2);
                }
                // The point scan ends after this packet when a stop was requested or the beam has
                // been lost.
                if (sendProbingStoppedAtEndOfNextPacket || AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady)
                {
                    sendProbingStoppedAtEndOfNextPacket = false;
                    iProbe?.OnPointScanStopped();                    
                    ptScanPacketSentAfterBeamBreak = true;
                }
            }
            else if (theMeasurement is LMF.Tracker.MeasurementResults.SingleShotMeasurement3D)
            {
                // Single-shot 3D packets come from surface scans, which are filtered and sent as a
                // cloud or as points, or from point scans, which go to the probing view.
                InstrumentAction actionProfile = iProbe.GetAcquisitionProfiles().GetActionByName(iProbe.ourActiveProfileName);
                if (actionProfile.ActionType == InstrumentAction.AcType.SurfaceScan)
                {
                    // apply distance broadening and intensity filters
                    double filter = ((ActionParamDoubleWithRange)actionProfile.GetParameterByName("Intensity, Reject Below")).value;// % reject filter

                    ActionParamString distBroadQualitySetting = ((ActionParamStringList)actionProfile.GetParameterByName("Quality Filter")).GetSelected();
                    // Quality levels as distance-broadening limits: Off 1, Low 0.01, Medium
                    // 0.0025, High 0.001; an unknown setting keeps Off.
                    double distBroadMaxReject = 1;
                    double distBroadMinReject = -1;
                    if(distBroadQualitySetting.value == "Off")
                    {
                        distBroadMaxReject = 1;
                        distBroadMinReject = -1;
                    }
                    else if(distBroadQualitySetting.value == "Low") //low is 10um
                    {
                        distBroadMaxReject = 0.01;
                        distBroadMinReject = -0.01;
                    }
                    else if(distBroadQualitySetting.value == "Medium") //medium is 2.5um
                    {
                        distBroadMaxReject = 0.0025;
                        distBroadMinReject = -0.0025;
                    }
                    else if(distBroadQualitySetting.value =="High") //high is 1um
                    {
                        distBroadMaxReject = 0.001;
                        distBroadMinReject = -0.001;
                    }

                    // A missing "Send as Cloud" parameter counts as on.
                    if ((actionProfile.GetParameterByName("Send as Cloud") as ActionParamBool)?.value ?? true)
                    {
                        if (scannerMeas.cloudData == null)
                            scannerMeas.cloudData = new NScannedPointCloud();
                        if ((scannerMeas.cloudData.Lines?.Count ?? 0) <= 0)
                        {
                            scannerMeas.cloudData.AddScanLine(new NScanLine());
                        }
                        logger.Info("AreaScan processing " + measurements.Count.ToString() + " pts");
                        foreach (var tMeas in measurements)
                        {
                            var uMeas3d = (LMF.Tracker.MeasurementResults.SingleShotMeasurement3D)tMeas;
                            // absDist is never negative, so only the upper limit rejects: with
                            // Medium, a broadening of -0.003 is dropped and 0.002 kept.
                            double absDist = Math.Abs(uMeas3d.Info.DistanceBroadening.Value);
                            if (absDist > distBroadMaxReject || absDist < distBroadMinReject)
                            {
                                continue;
                            }
                            // Intensity is clamped to 1e-5 to 1e-3 and mapped onto 0 to 100 as
                            // (log10 I + 5) * 50; e.g. 1e-4 gives 50, rejected when "Intensity,
                            // Reject Below" is 60.
                            double intensityVal = uMeas3d.Info.Intensity.Value;
                            if (intensityVal < Math.Pow(10, -5))
                            {
                                intensityVal = Math.Pow(10, -5);
                            }
                            if (intensityVal > Math.Pow(10, -3))
                            {
                                intensityVal = Math.Pow(10, -3);
                            }

                            if (((Math.Log10(intensityVal) + 5) * (100 / 2)) < filter) // normalized scale: 0 - 100
                            {
                                continue;
                            }

                            // A new region starts line counting again.
                            if (tMeas.Info.RegionIndex > currentATSRegionIndx)
                            {
                                currentATSLineIdx = 0;
                                currentATSRegionIndx = tMeas.Info.RegionIndex;
                            }
                            int SCnt = scannerMeas.cloudData.Lines.Count - 1;
                            // A higher line index closes the current line: it gets its frame and
                            // is sent, and a new empty line is added only if the send succeeded,
                            // so otherwise points continue on the same line.
                            if (tMeas.Info.LineIndex > currentATSLineIdx)
                            {
                                currentATSLineIdx = tMeas.Info.LineIndex;
                                // send out the packet whenever a new line is encountered
                                if ((scannerMeas.cloudData.Lines[SCnt].points?.Count ?? 0) > 0)
                                {
                                    var iLine = scannerMeas.cloudData.Lines[SCnt];
                                    if (SetScanLineTransform(ref iLine) && CheckAndSendScanData())
                                    {
                                        scannerMeas.cloudData.AddScanLine(new NScanLine());
                                        SCnt = scannerMeas.cloudData.Lines.Count - 1;  // reset to new line
                                    }

                                }
                            }

                            // Each point uses the same angle conversion as the probe measurements
                            // before being added to the last line.
                            NVector dhvPos1 = new NVectorSpheric(uMeas3d.Position.Coordinate3.Value, 360.0 - uMeas3d.Position.Coordinate1.Value, uMeas3d.Position.Coordinate2.Value).GetCartesian();
                            NPoint p = new NPoint(dhvPos1);
                            scannerMeas.cloudData.Lines[SCnt].points.Add(p);
                        }
                    }
                    else
                    {
                        // Without cloud output each packet becomes probe measurements, and a
                        // deferred stop is sent after the packet that follows the end of the scan.
                        ourMeasurement = new Measurement();
                        ourMeasurement.info.Add(theMeasurement.Info.ToString());
                        logger.Info("processing " + measurements.Count.ToString() + " pts");
                        for (int i = 0; i < measurements.Count; ++i)
                        {
                            var uMeas3d = (LMF.Tracker.MeasurementResults.SingleShotMeasurement3D)measurements[i];

                            if (uMeas3d != null)
                            {
                                dhvCorrelate.r = uMeas3d.Position.Coordinate3.Value;
                                dhvCorrelate.theta = 360.0 - uMeas3d.Position.Coordinate1.Value;
                                dhvCorrelate.phi = uMeas3d.Position.Coordinate2.Value;

                                NUnitVector dhvApproach = MeasurementUtilities.GetApproachVector(dhvCorrelate.GetCartesian(), 4.0);
                                ourMeasurement.Add3dProbeMeas(dhvCorrelate.GetCartesian(), dhvApproach, uMeas3d.TimeStamp, uMeas3d.Temperature.Value, uMeas3d.Pressure.Value, uMeas3d.Humidity.Value);
                            }
                        }
                        if (measurements.Count > 0)
                        {
                            iProbe.OnMeasurement(ourMeasurement);
                        }
                        if (sendProbingStoppedAtEndOfNextPacket)
                        {
                            logger.Info(">>>>sendProbingStoppedAtEndOfNextPacket=true  SENDING PROBING STOPPED");
                            sendProbingStoppedAtEndOfNextPacket = false;
                            SendHUDStatusMsg(hudStatusType.measureStopped);
                            iProbe?.OnProbingStopped();
                            areaScanPacketSentAfterAlrinorMeasuringStatusChanged = true;
                        }
                    }
                }
                else
                {
                    ourMeasurement = new Measurement();
                    ourMeasurement.info.Add(theMeasurement.Info.ToString());
                    logger.Debug("3d scan Info: " + theMeasurement.Info.ToString());
                    // Each arriving packet stops the stillness timer; it is started again below
                    // only for spatial scans with "Stable to Iterate for SMR".
                    StopAutoStopTimer();
                    bool breakOut = false;
                    for (int i = 0; i < measurements.Count; ++i)
                    {
                        var uMeas3d = (LMF.Tracker.MeasurementResults.SingleShotMeasurement3D)measurements[i];
                      
                        if (uMeas3d != null)
                        {
                            dhvCorrelate.r = uMeas3d.Position.Coordinate3.Value;
                            dhvCorrelate.theta = 360.0 - uMeas3d.Position.Coordinate1.Value;
                            dhvCorrelate.phi = uMeas3d.Position.Coordinate2.Value;
                            logger.Info("Intensity: val=" + uMeas3d.Info.Intensity.Value + " min=" + uMeas3d.Info.Intensity.MinValue + " max=" + uMeas3d.Info.Intensity.MaxValue);
                            logger.Info("DistBroadening: val=" + uMeas3d.Info.DistanceBroadening.Value + " min=" + uMeas3d.Info.DistanceBroadening.MinValue + " max=" + uMeas3d.Info.DistanceBroadening.MaxValue);

                            // Loop closure: the first point is stored; from the fourth point on,
                            // one within loopVal (6.0) of the first stops the scan, drops the rest
                            // of this packet and waits for the target to move and settle.
                            if (loopCheckOn)
                            {
                                if (!firstLoopPosSet)
                                {
                                    firstPosForLoop = dhvCorrelate.GetCartesian();
                                    firstLoopPosSet = true;
                                }
                                else if ((loopPtsTaken > 2)&&(breakOut == false) && ((dhvCorrelate.GetCartesian() - firstPosForLoop).Length() <= loopVal))
                                {
                                    breakOut = true;
                                    StopMeasurement();
                                    iProbe?.OnPointScanStopped();
                                    minMotionDistance = 50.0;
                                    StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas();
                                    return;
                                }
                                loopPtsTaken++;
                            }
                            NUnitVector dhvApproach = MeasurementUtilities.GetApproachVector(dhvCorrelate.GetCartesian(), 4.0);
                            ourMeasurement.Add3dProbeMeas(dhvCorrelate.GetCartesian(), dhvApproach, uMeas3d.TimeStamp, uMeas3d.Temperature.Value, uMeas3d.Pressure.Value, uMeas3d.Humidity.Value);
                        }
                    }            
                    if (measurements.Count > 0)
                    {
                        iProbe.OnMeasurement(ourMeasurement);                        
                        // The last point is kept as the reference for the minimum-motion check; if
                        // no packet arrives within 2.5 s, OnAutoStopTimer ends the scan.
                        if (actionProfile.ActionType == InstrumentAction.AcType.SpatialScan) // start a timer to test for nonmovement for spherically mounted retros
                        {
                            fixedPosForMotionCheck = dhvCorrelate.GetCartesian();
                            ActionParamBool stableToIterate = actionProfile.GetParameterByName("Stable to Iterate for SMR") as ActionParamBool;
                            if (stableToIterate != null)
                            {
                                if (stableToIterate.value) 
                                {
                                    minMotionDistance = 50.0;
                                    StartAutoStopTimer();
                                }
                            }
                        }
                    }
                    if (sendProbingStoppedAtEndOfNextPacket || AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady)
                    {
                        sendProbingStoppedAtEndOfNextPacket = false;
                        iProbe?.OnPointScanStopped();
                        logger.Info("...pt processor setting ptScanPacketSentAfterBeamBreak = true");
                        ptScanPacketSentAfterBeamBreak = true;
                        // don't set wasMeasuring because we only care about beam break. this way
                        // we won't trigger two stops from ats events and 3D beam break
                    }
                }
            }
        }
        /// <summary>
        /// Gives a scan line a frame whose Z axis points from the tracker to the middle point and
        /// whose origin lies a seventh and a half of that distance nearer the tracker.
        /// </summary>
        private bool SetScanLineTransform(ref NScanLine scanLine)
        {
            if ((scanLine?.points?.Count ?? 0) <= 0)
                return (false);
            // set the line's transform so that x = rail direction
            // and origin
            int nomXidx = 0;
            // The middle point is used, e.g. index 2 of 5 points or index 0 of a single point.
            if (scanLine.points.Count > 1)
                nomXidx = scanLine.points.Count / 2;
            NVector origin = new NVector(scanLine.points[nomXidx]);
            NVector zdir = new NVector(origin);
            zdir.Normalize();
            NUnitVector newZ = new NUnitVector(zdir);
            // For a middle point 7500 away, zdir becomes 1000 long and the origin ends up 6500
            // from the tracker on the same ray.
            zdir.Scale(origin.Length() / 7.5);  // estimate the plane was located 7.5 meters away, so back up by some of that distance
            origin -= zdir;

            if (scanLine.scannerFrame == null)
                scanLine.scannerFrame = new NTransform();

            scanLine.scannerFrame.SetOriginAndZAxis(origin, newZ);
            return (true);
        }

        /// <summary>
        /// Sends the accumulated cloud under scanLock and clears it, returning false when there is
        /// no stripe data; callers add a fresh line after a true result.
        /// </summary>
        private bool CheckAndSendScanData()
        {
            lock (scanLock)
            {
                if (scannerMeas?.cloudData?.HasStripeData() == true)
                {
                    ((AlrinorATScannerScanning)_scanning)?.OnData(scannerMeas);
                    scannerMeas.cloudData.Clear();
                    return (true);
                }
                else
                    return (false);
            }
        }
 
        /// <summary>
        /// Converts a triggered-measurement packet into host 3D points: distance times 1000, the
        /// angles divided by NumConst.DtoR, theta flipped like the other conversions; e.g. D 2.5
        /// gives r 2500.
        /// </summary>
        public void ProcessTriggeredMeasurement(LMF.Tracker.Measurements.Profiles.CustomTriggerProfile sender, LMF.Tracker.MeasurementResults.TriggeredMeasurementCollection measurements)
        {
            AlrinorATScannerProbing iProbe = _probing as AlrinorATScannerProbing;
            if (iProbe == null)
            {
                return;
            }
            if (measurements == null)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "Null Triggered Measurement Received");
                return;
            }
            var theMeasurement = measurements[0];
            Measurement ourMeasurement;

            ourMeasurement = new Measurement();
            ourMeasurement.info.Add(theMeasurement.Info.ToString());
            logger.Debug("Triggered meas Info: " + theMeasurement.Info.ToString());

            for (int i = 0; i < measurements.Count; ++i)
            {
                var uMeasTrig = (LMF.Tracker.MeasurementResults.TriggeredMeasurement)measurements[i];
                if (uMeasTrig != null)
                {
                    NVectorSpheric dhvCorrelate = new NVectorSpheric();
                    dhvCorrelate.r = uMeasTrig.D * 1000; // distance arrives in meters
                    dhvCorrelate.theta = 360.0 - uMeasTrig.H / NumConst.DtoR;
                    dhvCorrelate.phi = uMeasTrig.V / NumConst.DtoR;

                    NUnitVector dhvApproach = MeasurementUtilities.GetApproachVector(dhvCorrelate.GetCartesian(), 4.0);
                    ourMeasurement.Add3dProbeMeas(dhvCorrelate.GetCartesian(), dhvApproach, uMeasTrig.TimeStamp);
                }
            }

            if (measurements.Count > 0)
            {
                iProbe.OnMeasurement(ourMeasurement);
            }
        }

        /// <summary>
        /// Turns the tracker's ZYX Euler angles into the host's probe frame by composing
        /// esToStdSurface, the measured rotation and probeToStdProbe in that order; only the
        /// rotation part of the product is returned.
        /// </summary>
        private NAngleVector Adjust6DMeasRotationAngles(double esRotX, double esRotY, double esRotZ)
        {
            bool isTMac = false;
            if (AlrinorMF.Tkr.Targets.Selected is LMF.Tracker.Targets.Probes.ActiveProbes.ActiveProbe)
            {
                // A selected tip mounted at a position above 1 replaces the probe-frame rotation
                // with (180, 0, 0).
                if ((AlrinorMF.Tkr.Targets.Selected as LMF.Tracker.Targets.Probes.ActiveProbes.ActiveProbe).Tips.Selected?.ConnectedToMount.Value > 1)
                    isTMac = true;
            }
            NTransform ourRot = new NTransform();
            // rotate earthsurface frame around local z, then y, then x
            NAngleVector vEulerES = new NAngleVector(esRotX, esRotY, esRotZ);
            ourRot.SetZYXRotation(vEulerES); // rotation from base to esurface frame

            NTransform esToStdSurface = new NTransform(0, 0, -90.0); // std T track frame: +X to left, +Y down, +Z forward
            NTransform probeToStdProbe = new NTransform(90, 0, 0);  // std probe frame: Z spindle axis of tet, X thru top
                                                                    // of spindle, Y aligns accordingly
            if (isTMac)
            {
                NAngleVector vEulerProbe = new NAngleVector(180, 0, 0);// tmacs are upside-down when Wing logo is up
                probeToStdProbe.SetRotation(vEulerProbe);
            }
            return (esToStdSurface * ourRot * probeToStdProbe).GetRotation();
        }

        public void BeginWaitForStableAndRestartMeas()
        {
            StartWaitForStableAndRestartMeas();
        }
        /// <summary>
        /// Runs the end-of-scan waiter; as an async void method it returns to the caller at its
        /// first delay.
        /// </summary>
        public async void StartWaitForNextMeasPacketSendAndSendProbingStopped()
        {
            measPacketSendLoopCheck = true;
            if (waitForNextMeasPacketSend == null)
                return;
            await WaitForNextMeasPacketSendAndSendProbingStopped(waitForStableTokenSource.Token);
        }
        public void StopWaitForMeasPacketSend()
        {
            measPacketSendLoopCheck = false;
            this.isWaitingForStable = false;
        }
        /// <summary>
        /// Polls every 5 ms for either packet-sent flag; after 200 polls, about a second or more,
        /// it reports the stop anyway and sets both flags so no second stop follows.
        /// </summary>
        private async Task WaitForNextMeasPacketSendAndSendProbingStopped(CancellationToken ct)
        {
            AlrinorATScannerProbing iProbe = _probing as AlrinorATScannerProbing;
            int iterations = 0;
            try
            {
                logger.Info(">>>>>>>>>>>>>>>>>entering loop WaitForNextMeasPacketSendAndSendProbingStopped");
                while (measPacketSendLoopCheck)
                {
                    if (iterations >= 200)
                    {
                        sendProbingStoppedAtEndOfNextPacket = false;
                        iProbe.OnProbingStopped();         //.. so send stopped alerts
                        SendHUDStatusMsg(hudStatusType.measureStopped);
                        ptScanPacketSentAfterBeamBreak = true;
                        areaScanPacketSentAfterAlrinorMeasuringStatusChanged = true;
                        logger.Info("...from waiter, NO packet sent from pt processor after beam break");
                        measPacketSendLoopCheck = false;
                        break;
                    }
                    if (ptScanPacketSentAfterBeamBreak == false && areaScanPacketSentAfterAlrinorMeasuringStatusChanged == false )
                    {
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for ptScanPacketSentAfterBeamBreak");
                        await Task.Delay(5, ct);
                        iterations++;
                    }
                    else
                    {
                        // The packet processor has handled the last packet, so the stop can be
                        // reported without cutting off data.
                        sendProbingStoppedAtEndOfNextPacket = false;
                        iProbe.OnProbingStopped();         //.. so send stopped alerts
                        SendHUDStatusMsg(hudStatusType.measureStopped);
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
        /// Removing the handler before adding it keeps exactly one subscription however often the
        /// timer is started.
        /// </summary>
        public void StartAutoStopTimer()
        {
            minMotionDistance = 50.0;
            autoStopTimer.Elapsed -= new ElapsedEventHandler(OnAutoStopTimer);
            autoStopTimer.Elapsed += new ElapsedEventHandler(OnAutoStopTimer);
            autoStopTimer.Interval = 2500;//  2.5 seconds=2500 milliseconds, 
            autoStopTimer.Enabled = true;
        }
        public void StopAutoStopTimer()
        {
            autoStopTimer.Enabled = false;
        }
        /// <summary>
        /// Runs on a timer thread; the timer is disabled first because System.Timers.Timer repeats
        /// by default.
        /// </summary>
        private void OnAutoStopTimer(object sender, ElapsedEventArgs e)
        {
            StopAutoStopTimer();
            AlrinorATScannerProbing iProbe = _probing as AlrinorATScannerProbing;
            if (iProbe != null)
            {
                // Stops only a measurement still in progress, then waits for the target to be
                // moved and to settle before measuring again.
                if (AlrinorMF.Tkr.Measurement.MeasurementInProgress.Value)
                {
                    StopMeasurement();
                    iProbe?.OnPointScanStopped();
                    StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas();
                }
            }
        }
        /// <summary>
        /// Tells the host to go to the next feature, then waits for the target to move away and
        /// settle before the next measurement.
        /// </summary>
        public async void StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas()
        {
            SendHUDStatusMsg(hudStatusType.waitingForStable);// we are actively searching for a stable condition
            _hostConnectEventHandlers.OnNextFeature();// go to next feature in feature table

            firstLoopPosSet = false;
            minMotionLoopCheck = true;

            // A token source that was cancelled earlier is replaced, since a cancelled source
            // cannot be reused.
            if (waitForMinMotionTokenSource == null)
                waitForMinMotionTokenSource = new CancellationTokenSource();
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
        public void CancelWaitForMinMotion()
        {
            if (waitForMinMotionTokenSource == null)
                return;
            try
            {
                waitForMinMotionTokenSource.Cancel();
            }
            catch { }
        }
        /// <summary>
        /// Waits for ReadyToMeasure, then turns on checkMinMotion so the position handler compares
        /// against fixedPosForMotionCheck; once moved far enough, the flags are reset and the
        /// stable wait starts.
        /// </summary>
        private async Task WaitForMinMotionAndThenWaitForStableAndRestartMeas(CancellationToken ct)
        {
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
                            break;
                        if (AlrinorMF.Tkr.Measurement.Status.Value != EMeasurementStatus.NotReady)
                        {
                            await Task.Delay(50, ct);
                            checkMinMotion = true;
                            this.SendHUDStatusMsg(hudStatusType.waitingForStable);
                            if (!minMotionLoopCheck)
                                break;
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
                this.StartWaitForStableAndRestartMeas();
            }
            catch (OperationCanceledException ex)
            {
                minMotionLoopCheck = false;
                checkMinMotion = false;
                minMotionAchieved = false;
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
        /// Starts the stable-then-measure loop; the field is set before the loop so StopMeasurement
        /// knows to stop it.
        /// </summary>
        public async void StartWaitForStableAndRestartMeas()
        {
            stableLoopCheck = true;
            if (waitForStableTokenSource == null)
                return;
            this.isWaitingForStable = true;
            await WaitForLock_Move_Stable_Then_Go(waitForStableTokenSource.Token);
        }
        public void StopWaitForStable()
        {
            stableLoopCheck = false;
            this.isWaitingForStable = false;
        }
        /// <summary>
        /// For each round it waits for ReadyToMeasure, waits for the target to move, waits for it
        /// to settle, optionally holds for the profile's stable time, then starts a measurement.
        /// </summary>
        private async Task WaitForLock_Move_Stable_Then_Go(CancellationToken ct)
        {
            AlrinorATScannerProbing iProbe = _probing as AlrinorATScannerProbing;
            try
            {
                while (stableLoopCheck)
                {
                    if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.MeasurementInProgress)
                    {
                        await Task.Delay(50, ct);
                    }
                    else if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady)
                    {
                        await Task.Delay(50, ct);
                    }
                    else if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.ReadyToMeasure)
                    {
                        if (!stableLoopCheck)
                            break;
                        if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady)
                            continue;

                        this.SendHUDStatusMsg(hudStatusType.waitingForStable);
                        await Task.Delay(50, ct);
                        // isStable is forced true so the next loop waits for the position handler
                        // to report movement.
                        isStable = true;
                        while (isStable)
                        {
                            if (!stableLoopCheck || (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady))
                                break;
                            await Task.Delay(10, ct);
                        }
                        if (!stableLoopCheck)
                            break;
                        if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady)
                            continue;

                        this.SendHUDStatusMsg(hudStatusType.measuring);
                        // Moving the target made isStable false; this waits for the position
                        // handler to report it settled again.
                        while (!isStable)
                        {
                            if (!stableLoopCheck || (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady))
                                break;
                            await Task.Delay(10, ct);
                        }
                        if (!stableLoopCheck || (AlrinorMF.Tkr.Measurement.Status.Value != EMeasurementStatus.ReadyToMeasure))
                            continue;

                        // Spatial and temporal scans tell the probing view a point scan has
                        // started before measuring.
                        var actionProfile = iProbe?.GetAcquisitionProfiles()?.GetActionByName(iProbe?.GetCurrentAcquisitionProfile());
                        if ((actionProfile != null) && (actionProfile.ActionType == InstrumentAction.AcType.SpatialScan || (actionProfile.ActionType == InstrumentAction.AcType.TemporalScan)))
                            iProbe?.OnPointScanStarted();
                        if (iProbe.isStablePtMeasuring)
                        {
                            InstrumentAction sPMProfile = iProbe?.GetAcquisitionProfiles()?.GetActionByName("Stable Points");

                            ActionParamDoubleWithRange space = sPMProfile?.GetParameterByName("Stable Space") as ActionParamDoubleWithRange;
                            stableSpace = (space != null) ? space.value : defaultStableSpace;
                            ActionParamDoubleWithRange time = sPMProfile?.GetParameterByName("Stable Time") as ActionParamDoubleWithRange;
                            stableTime = (time != null) ? time.value : defaultStableTime;

                            // The hold length comes from "Stable Time"; when time and space are
                            // both at least the defaults (0.5), one default is subtracted, e.g.
                            // 2.0 s and 0.8 give 1500 ms, 2.0 s and 0.1 give 2000 ms.
                            double threshold = (time != null) ? time.value : defaultStableTime;
                            threshold *= 1000; // convert to milliseconds from seconds

                            if((stableTime >= defaultStableTime)&&(stableSpace >= defaultStableSpace))
                            {
                                stableTime -= defaultStableTime;
                                threshold -= defaultStableTime * 1000;
                            }

                            System.Diagnostics.Stopwatch cbTimer = new System.Diagnostics.Stopwatch();
                            cbTimer.Start();
                            // Any movement, a stop request or a lost beam ends the hold early, and
                            // the measurement is still started below.
                            while (cbTimer.ElapsedMilliseconds < threshold)
                            {
                                if (!isStable || !stableLoopCheck || (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady))
                                {
                                    break;
                                }
                                await Task.Delay(10, ct);
                            }
                            cbTimer.Stop();
                            stableSpace = defaultStableSpace;
                            stableTime = defaultStableTime;
                            cbTimer = null;
                        }
                        // Loop-closure detection starts again for the new measurement.
                        firstLoopPosSet = false;
                        loopPtsTaken = 0;
                        AlrinorMF.Tkr.Measurement.StartMeasurement();
                        // Outside stable-point iteration only one measurement is started per call.
                        if (!iProbe.isStablePtMeasuring)
                            break;
                        await Task.Delay(50, ct);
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
        /// Starts the blocking stable wait used while a process status is pw_waiting.
        /// </summary>
        public async void StartWaitForStableWhileNotAborted(procWaitStatus procWait)
        {
            stableLoopCheck = true;
            if (waitForStableTokenSource == null)
                return;
            this.isWaitingForStable = true;
            await WaitForStableWhileNotAborted(procWait, waitForStableTokenSource.Token);
        }
        /// <summary>
        /// Unlike the loop above, this one waits with InsertDelay, blocking its thread, and reads
        /// the position itself; it ends after one move-then-settle cycle and always reports
        /// measureStopped.
        /// </summary>
        private async Task WaitForStableWhileNotAborted(procWaitStatus procWait, CancellationToken ct)
        {
            try
            {
                while ((procWait == procWaitStatus.pw_waiting) && (stableLoopCheck))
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
                            break;
                        if (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.ReadyToMeasure)
                        {
                            if (procWait == procWaitStatus.pw_doneabort)
                                break;
                            if (AlrinorMF.Tkr.Measurement.Status.Value != EMeasurementStatus.NotReady)
                            {
                                this.SendHUDStatusMsg(hudStatusType.waitingForStable);
                                InsertDelay(50);
                                isStable = true;
                                while (isStable)
                                {
                                    CheckStableConditionWithoutBlockingTargetPositionChangedHandler();
                                    InsertDelay(10);
                                    if ((procWait != procWaitStatus.pw_waiting) || (!stableLoopCheck) 
                                        ||(AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady))
                                        break;
                                }
                                if (procWait == procWaitStatus.pw_doneabort)
                                    break;
                                if (AlrinorMF.Tkr.Measurement.Status.Value != EMeasurementStatus.NotReady)
                                {
                                    this.SendHUDStatusMsg(hudStatusType.measuring);
                                    while (!isStable)
                                    {
                                        CheckStableConditionWithoutBlockingTargetPositionChangedHandler();
                                        InsertDelay(10);
                                        if ((procWait == procWaitStatus.pw_doneabort) || (!stableLoopCheck)
                                            || (AlrinorMF.Tkr.Measurement.Status.Value == EMeasurementStatus.NotReady))
                                            break;
                                    }

                                    // no packet sending for this guy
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
        /// Reads the prism position on demand and updates isStable with the default window; it
        /// returns false and leaves isStable as it was when no 3D position can be read.
        /// </summary>
        private bool CheckStableConditionWithoutBlockingTargetPositionChangedHandler()
        {
            NVectorSpheric currentPositionSpheric = new NVectorSpheric();
            LMF.Tracker.MeasurementResults.Measurement currentPosition = new LMF.Tracker.MeasurementResults.Measurement();
            LMF.Tracker.MeasurementResults.SingleShotMeasurement3D currentPosition3DMeas = null;
            try
            {
                currentPosition = AlrinorMF.Tkr.GetPrismPosition();
                if (currentPosition == null)
                    return (false);
            }
            catch (LMF.Tracker.ErrorHandling.LmfException ex)
            {
                logger.Debug("GetPrismPosition exception " + ex.Title + "::" + ex.Description + "::" + ex.Solution);
                return (false);
            }
            currentPosition3DMeas = currentPosition as LMF.Tracker.MeasurementResults.SingleShotMeasurement3D;
            if (currentPosition3DMeas == null)
                return (false);

            currentPositionSpheric.r = currentPosition3DMeas.Position.Coordinate3.Value;
            currentPositionSpheric.theta = 360.0 - currentPosition3DMeas.Position.Coordinate1.Value;
            currentPositionSpheric.phi = currentPosition3DMeas.Position.Coordinate2.Value;

            isStable = MeasurementUtilities.IsStable(currentPositionSpheric.GetCartesian(), defaultStableSpace, defaultStableTime);
            return (true);
        }
        /// <summary>
        /// Turns each live position into a host update and model pose; it refreshes isStable on
        /// every event but forwards only changes beyond the update tolerances, and none while a
        /// scan target is current.
        /// </summary>
        private async void TargetsOnTargetPositionChanged(LMF.Tracker.Tracker sender, LMF.Tracker.MeasurementResults.SingleShotMeasurement3D position)
        {

            if (position == null || !isConnected || isSwitchingBetweenLMFandScanning)
            {
                return;
            }
            AlrinorATScannerProbing iProbe = _probing as AlrinorATScannerProbing;
            if (iProbe == null)
            {
                return;
            }

            double fake = 0.0; string strg = ""; bool bo = true;

            TargetAttributes xattrb = new TargetAttributes();
            xattrb.targType = targetType.tt_reflector_default;

            // no position updates while a sphere target is current
            if ((iProbe != null) && iProbe.GetCurrentTarget(out fake, out strg, out bo, out xattrb)
                && (xattrb != null) && (xattrb.targType == targetType.tt_scantarget))
                return;

            iProbe.GetTipRad();
            iProbe.GetTipRad();

            NUnitVector dhvApproach = new NUnitVector();
            Measurement ourMeasurement = new Measurement();

            NVectorSpheric currentPositionSpheric = new NVectorSpheric();
            LMF.Tracker.MeasurementResults.SingleShotMeasurement6D currentPosition6DMeas = position as LMF.Tracker.MeasurementResults.SingleShotMeasurement6D;
            if (currentPosition6DMeas != null)
            {
                NVector rot = new NVector();
                NAngleVector dhvRot = new NAngleVector();

                currentPositionSpheric.r = currentPosition6DMeas.Position.Coordinate3.Value;
                currentPositionSpheric.theta = 360.0 - currentPosition6DMeas.Position.Coordinate1.Value;
                currentPositionSpheric.phi = currentPosition6DMeas.Position.Coordinate2.Value;
                lastUpdatedPositionSpheric.r = currentPosition6DMeas.Position.Coordinate3.Value;
                lastUpdatedPositionSpheric.theta = currentPosition6DMeas.Position.Coordinate1.Value;
                lastUpdatedPositionSpheric.phi = currentPosition6DMeas.Position.Coordinate2.Value;

                // isStable is updated before the tolerance check, so stability tracking also sees
                // positions that are not forwarded.
                isStable = MeasurementUtilities.IsStable(currentPositionSpheric.GetCartesian(), stableSpace, stableTime);

                rot.x = currentPosition6DMeas.Rotation.Value1.Value;
                rot.y = currentPosition6DMeas.Rotation.Value2.Value;
                rot.z = currentPosition6DMeas.Rotation.Value3.Value;
                dhvRot = Adjust6DMeasRotationAngles(rot.x, rot.y, rot.z);

                NTransform theTransform = new NTransform();
                theTransform.SetRotation(dhvRot);
                theTransform.SetTranslation(currentPositionSpheric.GetCartesian());

                // A 6D position is forwarded when either the rotation or the position check
                // reports movement beyond its tolerance.
                if (!MeasurementUtilities.Moved3dBeyondTolerance(rot, rotationUpdateTolerance)
                    && !MeasurementUtilities.Moved3dBeyondTolerance(currentPositionSpheric.GetCartesian(), pos3dUpdateTolerance))
                    return;

                dhvApproach = MeasurementUtilities.GetApproachVector(currentPositionSpheric.GetCartesian(), 4.0);
                
                ourMeasurement.Add6dProbeMeas(theTransform, dhvApproach, currentPosition6DMeas.TimeStamp,
                    currentPosition6DMeas.Temperature.Value, currentPosition6DMeas.Pressure.Value, currentPosition6DMeas.Humidity.Value);
            }
            else
            {
                currentPositionSpheric.r = position.Position.Coordinate3.Value;
                currentPositionSpheric.theta = 360.0 - position.Position.Coordinate1.Value;
                currentPositionSpheric.phi = position.Position.Coordinate2.Value;
                lastUpdatedPositionSpheric.r = position.Position.Coordinate3.Value;
                lastUpdatedPositionSpheric.theta = position.Position.Coordinate1.Value;
                lastUpdatedPositionSpheric.phi = position.Position.Coordinate2.Value;

                isStable = MeasurementUtilities.IsStable(currentPositionSpheric.GetCartesian(), stableSpace, stableTime);

                if (!MeasurementUtilities.Moved3dBeyondTolerance(currentPositionSpheric.GetCartesian(), pos3dUpdateTolerance))
                    return;

                dhvApproach = MeasurementUtilities.GetApproachVector(currentPositionSpheric.GetCartesian(), 4.0);
                ourMeasurement.Add3dProbeMeas(currentPositionSpheric.GetCartesian(), dhvApproach, position.TimeStamp,
                    position.Temperature.Value, position.Pressure.Value, position.Humidity.Value);
                // The minimum-motion check runs only for 3D positions that passed the tolerance
                // check.
                if(checkMinMotion)
                {
                    minMotionAchieved = MeasurementUtilities.MovedFromFixed3dBySetDistance(fixedPosForMotionCheck, currentPositionSpheric.GetCartesian(),minMotionDistance);
                    logger.Debug(">>>>>>>>>>>>>>>>>Checking minMotion: fixedPos=" + fixedPosForMotionCheck.ToString()+" checkPos="
                        + currentPositionSpheric.GetCartesian().ToString()+" minMotionAchieved="+ minMotionAchieved.ToString());
                }
            }
            ourMeasurement.info.Add(position?.Info.ToString());

            _hostConnectEventHandlers.OnUpdate(ourMeasurement);

            UpdateGraphicModel(currentPositionSpheric);
        }
        /// <summary>
        /// Sets the azimuth and elevation links of the tracker model, transforms 2 and 3, from a
        /// position; phi is shifted by 90, e.g. phi 90 gives 0; with fewer than four transforms
        /// nothing changes.
        /// </summary>
        public void UpdateGraphicModel(NVectorSpheric posDHV)
        {
            AlrinorATScannerModeling iModel = _modeling as AlrinorATScannerModeling;  // geometry model
            IList<NTransform> LinkTransforms = iModel.GetLinkTransforms();
            if (LinkTransforms.Count >= 4)
            {
                int index = 2;
                LinkTransforms[index++].SetRotationComponent(NAngleVector.Component.Theta, posDHV.theta);
                LinkTransforms[index++].SetRotationComponent(NAngleVector.Component.Phi, posDHV.phi - 90);
                    // in our model, the starting point of Phi is parallel to XZ plane, but in at40x docs it is at top 
                iModel.UpdateAndPushModelTransforms();
            }
        }
        /// <summary>
        /// Sets target attributes, lock-on token and tip radius for the newly selected target and
        /// passes them to the probing view; it ignores null targets and scanner switches.
        /// </summary>
        private void Targets_SelectedChanged(LMF.Tracker.Targets.TargetCollection sender, LMF.Tracker.Targets.Target target)
        {
            if ((target == null) || (isSwitchingBetweenLMFandScanning))
                return;
            logger.Debug("TARGET CHANGE! " + target.Name);
            currentProbeTipInfo = "";
            if (target.IsSelectable)
            {
                // Leaving a line scanner returns the HUD to ready.
                if ((currentTargetAttributes.targType == targetType.tt_linescanner_LAS) || (currentTargetAttributes.targType == targetType.tt_linescanner_tscan))
                    SendHUDStatusMsg(hudStatusType.ready);
                currentTargetAttributes.targType = targetType.tt_reflector_default;  // default for onTarget change

                if (AlrinorMF.Tkr.Targets.Selected == null)
                    return;

                AlrinorATScannerProbing iProbing = _probing as AlrinorATScannerProbing;
                string strg = AlrinorMF.Tkr.Targets.Selected.Name;
                // 19.05 is only the starting value; each recognised target type replaces it.
                double tipRad = 19.05; // ie .75 inches
                if (AlrinorMF.Tkr.Targets.Selected is LMF.Tracker.Targets.Reflectors.Reflector)
                {
                    LMF.Tracker.Targets.Reflectors.Reflector iRef = AlrinorMF.Tkr.Targets.Selected as LMF.Tracker.Targets.Reflectors.Reflector;
                    tipRad = iRef.SurfaceOffset.Value;

                    // Reflector type comes from the first matching name fragment; a name with none
                    // keeps the default reflector type.
                    if (strg.Contains("RRR")) currentTargetAttributes.targType = targetType.tt_reflector_rrr;
                    else if (strg.Contains("TBR")) currentTargetAttributes.targType = targetType.tt_reflector_tbr;
                    else if (strg.Contains("Break")) currentTargetAttributes.targType = targetType.tt_none;
                    else if (strg.Contains("Mirror")) currentTargetAttributes.targType = targetType.tt_reflector_mirror;
                    else if (strg.Contains("Cateye")) currentTargetAttributes.targType = targetType.tt_reflector_cateye;
                    else if (strg.Contains("SCE")) currentTargetAttributes.targType = targetType.tt_reflector_sce;

                    lmfLockOnToken = iRef.GetLockOnToken();
                }
                else if (AlrinorMF.Tkr.Targets.Selected is LMF.Tracker.Targets.ScanTargets.Surface)
                {
                    LMF.Tracker.Targets.ScanTargets.Surface iSurface = target as LMF.Tracker.Targets.ScanTargets.Surface;
                    tipRad = 0.0;
                    currentTargetAttributes.targType = targetType.tt_scantarget;
                    strg = iSurface.Name;
                }
                else if (AlrinorMF.Tkr.Targets.Selected is LMF.Tracker.Targets.ScanTargets.Sphere)
                {
                    LMF.Tracker.Targets.ScanTargets.Sphere iSphere = target as LMF.Tracker.Targets.ScanTargets.Sphere;
                    if (iSphere != null)
                    {
                        tipRad = iSphere.Diameter.Value / 2.0;
                        currentTargetAttributes.targType = targetType.tt_scantarget;
                        strg = iSphere.Name;
                    }
                }
                else if (AlrinorMF.Tkr.Targets.Selected is LMF.Tracker.Targets.Probes.PassiveProbes.PassiveProbe)
                {
                    LMF.Tracker.Targets.Probes.PassiveProbes.BProbes.BProbe iProbe = target as LMF.Tracker.Targets.Probes.PassiveProbes.BProbes.BProbe;
                    if (iProbe?.TipCompensation != null)
                        tipRad = iProbe.TipCompensation.BallRadius.Value;
                    else
                        tipRad = 12.7; // ie .5 inches
                    currentTargetAttributes.targType = targetType.tt_6D_bprobe;
                    strg = target.ProductName + target.Name;
                    lmfLockOnToken = iProbe.GetLockOnToken();
                    // Selecting a BProbe switches the probing view to the "Stationary" profile
                    // when that profile exists.
                    if (iProbing?.SetCurrentAcquisitionProfile("Stationary") == true)
                        iProbing?.OnMeasureProfileChange("Stationary");

                }

                if (iProbing != null)
                {
                    iProbing.OnTipChange(tipRad, strg, true,currentTargetAttributes);
                }
            }
            else
            {
                if (target is LMF.Tracker.Targets.Probes.ActiveProbes.ActiveProbe) // tmacs, TScan, LAS
                {
                    LMF.Tracker.Targets.Probes.ActiveProbes.ActiveProbe iProbe = target as LMF.Tracker.Targets.Probes.ActiveProbes.ActiveProbe;
                    if (iProbe == null)
                    {
                        currentTargetAttributes.targType = targetType.tt_reflector_default;
                        return;
                    }
                    if ((currentTargetAttributes.targType == targetType.tt_linescanner_LAS) || (currentTargetAttributes.targType == targetType.tt_linescanner_tscan))
                    {   // send back to home only if we are not changing to one of these devices
                        if (!((iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TScans.TScan) || (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TScans.LAS)))          
                            SendHUDStatusMsg(hudStatusType.ready);
                    }

                    lmfLockOnToken = iProbe.GetLockOnToken();
                    if (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TProbes.TProbe)
                        currentTargetAttributes.targType = targetType.tt_6D_tprobe;
                    else if (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TMacs.TMacBasic)
                        currentTargetAttributes.targType = targetType.tt_6D_tmac_basic;
                    else if (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TMacs.TMacExtended)
                        currentTargetAttributes.targType = targetType.tt_6D_tmac_extended;
                    else if (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TMacs.TMacFrame)
                        currentTargetAttributes.targType = targetType.tt_6D_tmac_frame;
                    else if (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TMacs.TMacInspect)
                        currentTargetAttributes.targType = targetType.tt_6D_tmac_inspect;
                    else if (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TMacs.TMacMultiface)
                        currentTargetAttributes.targType = targetType.tt_6D_tmac_multiface;
                    else if (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TScans.LAS)
                    {
                        logger.Debug("LAS locked!!");
                        return;
                    }
                    else if (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TScans.TScan)
                    {
                        logger.Debug("TScan locked!!");
                        return;
                    }
                    // Active targets without tips report radius 0 and their own name.
                    if (iProbe.Tips.Count <= 0)// true for prism, TMacReflector
                    {
                        (_probing as AlrinorATScannerProbing)?.OnTipChange(0, iProbe.Name, false, currentTargetAttributes);
                    }
                }
            }
        }

        /// <summary>
        /// Records the type, tooling flag and lock-on token of the preselected target without
        /// notifying the probing view.
        /// </summary>
        private void Targets_PreSelectedChanged(LMF.Tracker.Targets.TargetCollection sender, LMF.Tracker.Targets.Target target)
        {
            if ((target == null) || (isSwitchingBetweenLMFandScanning))
                return;
            logger.Debug("PRESELECTED TARGET CHANGE! " + target.Name);

            currentTargetAttributes.targType = targetType.tt_reflector_default;  // default for preSelect change
            currentTargetAttributes.canAccommodateTooling = true;

            if (target.IsSelectable)
            {
                if (AlrinorMF.Tkr.Targets.PreSelected == null)
                    return;

                string strg = AlrinorMF.Tkr.Targets.PreSelected.Name;
                double tipRad = 19.05; // ie .75 inches
                if (AlrinorMF.Tkr.Targets.PreSelected is LMF.Tracker.Targets.Reflectors.Reflector)
                {
                    LMF.Tracker.Targets.Reflectors.Reflector iRef = AlrinorMF.Tkr.Targets.PreSelected as LMF.Tracker.Targets.Reflectors.Reflector;
                    tipRad = iRef.SurfaceOffset.Value;

                    if (strg.Contains("RRR")) currentTargetAttributes.targType = targetType.tt_reflector_rrr;
                    else if (strg.Contains("TBR")) currentTargetAttributes.targType = targetType.tt_reflector_tbr;
                    else if (strg.Contains("Break")) currentTargetAttributes.targType = targetType.tt_none;
                    else if (strg.Contains("Mirror")) currentTargetAttributes.targType = targetType.tt_reflector_mirror;
                    else if (strg.Contains("Cateye")) currentTargetAttributes.targType = targetType.tt_reflector_cateye;
                    else if (strg.Contains("SCE")) currentTargetAttributes.targType = targetType.tt_reflector_sce;

                    lmfLockOnToken = iRef.GetLockOnToken();
                    return;
                }
                else if (AlrinorMF.Tkr.Targets.PreSelected is LMF.Tracker.Targets.ScanTargets.Surface)
                {
                    LMF.Tracker.Targets.ScanTargets.Surface iSurface = target as LMF.Tracker.Targets.ScanTargets.Surface;
                    currentTargetAttributes.targType = targetType.tt_scantarget;
                    lmfLockOnToken = iSurface.GetLockOnToken();
                }
                else if (AlrinorMF.Tkr.Targets.PreSelected is LMF.Tracker.Targets.ScanTargets.Sphere)
                {
                    LMF.Tracker.Targets.ScanTargets.Sphere iSphere = target as LMF.Tracker.Targets.ScanTargets.Sphere;

                    double tipRadPreSel = iSphere.Diameter.Value / 2.0;
                    currentTargetAttributes.targType = targetType.tt_scantarget;
                    lmfLockOnToken = iSphere.GetLockOnToken();
                }

                if (AlrinorMF.Tkr.Targets.PreSelected is LMF.Tracker.Targets.Probes.PassiveProbes.PassiveProbe)
                {
                    LMF.Tracker.Targets.Probes.PassiveProbes.BProbes.BProbe iProbe = target as LMF.Tracker.Targets.Probes.PassiveProbes.BProbes.BProbe;
                    double tipRadLMF = 0.5;
                    if (iProbe?.TipCompensation != null)
                        tipRadLMF = iProbe.TipCompensation.BallRadius.Value;

                    currentTargetAttributes.targType = targetType.tt_6D_bprobe;
                    lmfLockOnToken = iProbe.GetLockOnToken();
                    return;
                }
            }
            else
            {
                if (target is LMF.Tracker.Targets.Probes.ActiveProbes.ActiveProbe) // tmacs, TScan, LAS
                {
                    LMF.Tracker.Targets.Probes.ActiveProbes.ActiveProbe iProbe = target as LMF.Tracker.Targets.Probes.ActiveProbes.ActiveProbe;
                    if (iProbe == null)
                    {
                        return;
                    }

                    lmfLockOnToken = iProbe.GetLockOnToken();
                    if (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TProbes.TProbe) currentTargetAttributes.targType = targetType.tt_6D_tprobe;
                    else if (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TMacs.TMacBasic) currentTargetAttributes.targType = targetType.tt_6D_tmac_basic;
                    else if (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TMacs.TMacExtended) currentTargetAttributes.targType = targetType.tt_6D_tmac_extended;
                    else if (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TMacs.TMacFrame) currentTargetAttributes.targType = targetType.tt_6D_tmac_frame;
                    else if (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TMacs.TMacInspect) currentTargetAttributes.targType = targetType.tt_6D_tmac_inspect;
                    else if (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TMacs.TMacMultiface) currentTargetAttributes.targType = targetType.tt_6D_tmac_multiface;
                    else if (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TScans.LAS)
                    {
                        // Line scanners cannot take tooling, and their type later chooses the
                        // break-beam prompts.
                        currentTargetAttributes.targType = targetType.tt_linescanner_LAS;
                        currentTargetAttributes.canAccommodateTooling = false;
                        return;
                    }
                    else if (iProbe is LMF.Tracker.Targets.Probes.ActiveProbes.TScans.TScan)
                    {
                        currentTargetAttributes.targType = targetType.tt_linescanner_tscan;
                        currentTargetAttributes.canAccommodateTooling = false;
                    }
                }
            }
        }
        /// <summary>
        /// Sends the tip's radius, half its BallDiameter (e.g. 6.35 gives 3.175), to the probing
        /// view and keeps a text summary of the tip.
        /// </summary>
        private void Targets_TipChanged(LMF.Tracker.Tracker sender, LMF.Tracker.Targets.Probes.ActiveProbes.Tips.Tip tip)
        {
            //particluar tips are getting set here. don't have names but numbers like "Tip 12/345"
            //called when we attach a probe and it reads the mount serial #
            if ((tip == null) || (isSwitchingBetweenLMFandScanning))
                return;

            logger.Debug("TIP CHANGE! " + tip.Name + tip.BallDiameter?.ToString());

            currentProbeTipInfo = "Tip " + tip.Name
                + " Radius " + tip.BallDiameter?.ToString() + " mm"
                + " S/N " + tip.SerialNumber
                + " Length " + tip.Length.Value.ToString()
                + " At Mount " + tip.ConnectedToMount.Value.ToString();

            (_probing as AlrinorATScannerProbing)?.OnTipChange(tip.BallDiameter.Value / 2.0, tip.Name, false,currentTargetAttributes);
        }

        /// <summary>
        /// Ends a drive: success sets _posDoneReceived; failures are warnings, except that a drive
        /// which must lock on treats the listed error numbers as success and then waits for a
        /// target.
        /// </summary>
        private void PositionToFinished(LMF.Tracker.Tracker sender, LMF.Tracker.Targets.Target foundTarget, LMF.Tracker.ErrorHandling.LmfException ex)
        {
            AlrinorATScannerDriving iDrive = _driving as AlrinorATScannerDriving;
            if (iDrive == null)
            {
                return;
            }
            if (ex != null)
            {
                logger.Trace("position to done fail " + ex.Title + "::" + ex.Description + "::" + ex.Solution);
               if (waitForLockAfterDriveToPoint)
                {
                    if ((ex.Number == 1840707) ||
                        (ex.Number == 840707) ||
                        (ex.Number == 380011) ||
                        (ex.Number == 705))
                    {
                        waitingForTarget = true;
                        logger.Trace("<<<<<<<<<set waitfortarget status");
                        SendHUDStatusMsg(hudStatusType.waitingForTarget);
                        CheckDriveWaitingAndSet(procWaitStatus.pw_donesuccess);
                    }
                    else
                    {
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Title + "::" + ex.Description + "::" + ex.Solution);
                        CheckDriveWaitingAndSet(procWaitStatus.pw_donefail);
                    }
                }
                else
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Title + "::" + ex.Description + "::" + ex.Solution);
                    CheckDriveWaitingAndSet(procWaitStatus.pw_donefail);
                }
            }
            else
            {
                _posDoneReceived = true;
                CheckDriveWaitingAndSet(procWaitStatus.pw_donesuccess);
            }
        }
        /// <summary>
        /// On ReadyToMeasure, ends the driving view's wait for target and any drive wait, except
        /// while a surface scan target is selected.
        /// </summary>
        private void CheckPosDoneReadyCondition()
        {
            AlrinorATScannerDriving iDrive = _driving as AlrinorATScannerDriving;

            if (!(AlrinorMF.Tkr.Targets.Selected is LMF.Tracker.Targets.ScanTargets.Surface))
            {
                if (iDrive.eWaitingForTarget == procWaitStatus.pw_waiting)
                {
                    iDrive.eWaitingForTarget = procWaitStatus.pw_donesuccess;
                    SendHUDStatusMsg(hudStatusType.measureStopped);
                    _statusReadyResetEvent.Set();
                }
                CheckDriveWaitingAndSet(procWaitStatus.pw_donesuccess);
            }
        }   

        /// <summary>
        /// Only a drive that is still waiting takes the status and releases _posDoneResetEvent, so
        /// the first report after a drive wins.
        /// </summary>
        private void CheckDriveWaitingAndSet(procWaitStatus status)
        {
            AlrinorATScannerDriving iDrive = _driving as AlrinorATScannerDriving;
            if (iDrive.eDriveToWaiting == procWaitStatus.pw_waiting)
            {
                iDrive.eDriveToWaiting = status;
                _posDoneResetEvent.Set();
            }
        }

        /// <summary>
        /// Records whether the target search succeeded in the driving view, notifies it and
        /// refreshes the HUD beam state.
        /// </summary>
        private void TargetSearchFinished(LMF.Tracker.Targets.TargetSearch sender, LMF.Tracker.Targets.Target foundTarget, LMF.Tracker.ErrorHandling.LmfException ex)
        {
            AlrinorATScannerDriving iDrive = _driving as AlrinorATScannerDriving;
            if (iDrive == null)
            {
                return;
            }
            if (ex != null)
            {
                LmfException smallEx = new LmfException(ex);
                iDrive.eSearchWaiting = procWaitStatus.pw_donefail;
                logger.Debug("targetsearch done fail " + smallEx.Title + "::" + smallEx.Description + "::" + smallEx.Solution);

                iDrive.FinishedTargetSearch(false);
            }
            else
            {
                logger.Debug("targetsearch completed");
                iDrive.eSearchWaiting = procWaitStatus.pw_donesuccess;
                iDrive.FinishedTargetSearch(true);
           }
            UpdateHUDStatusBeamState();
        }

        /// <summary>
        /// Main status handler: it is ignored while disconnected or switching, and drops one change
        /// after a TScan beam catch.
        /// </summary>
        private void StatusOnChanged(LMF.Tracker.MeasurementStatus.MeasurementStatusValue sender, LMF.Tracker.Enums.EMeasurementStatus newValue)
        {
             logger.Trace("StatusOnChanged: " + newValue.ToString());
            if ((!isConnected) || (isSwitchingBetweenLMFandScanning) || (justCaughtBeamOnTScan))
            {
                if(justCaughtBeamOnTScan)
                    justCaughtBeamOnTScan = false;
                return;
            }

            AlrinorATScannerProbing iProbe = _probing as AlrinorATScannerProbing;
            AlrinorATScannerDriving iDrive = _driving as AlrinorATScannerDriving;
            logger.Trace(">>>>>>>>StatusOnChanged(MeasurementStatusValue sender, EMeasurementStatus newValue): " + newValue.ToString());
            switch (newValue)
            {
                case EMeasurementStatus.ReadyToMeasure:
                    //message gets sent here when we go to measure a point and it's ready and was not ready.
                    //tracker cannot Meas (stationary or Go to point) if its not stat. ready
                    logger.Trace("StatusOnChanged ReadyToMeasure");
                    // The 100 ms pause blocks this handler's thread; if the status has changed in
                    // the meantime, this ReadyToMeasure is ignored.
                    if (_lastCommandWasDrive && !_readyReceivedAfterDrive)
                    {
                        InsertDelay(100);
                        _readyReceivedAfterDrive = true;
                        if (AlrinorMF.Tkr?.Measurement.Status.Value != EMeasurementStatus.ReadyToMeasure)
                        {
                            logger.Trace("but status is NOT readyToMeasure!!");
                            break;
                        }
                    }
                    //only send hudWaiting status if we're doing a normal measure
                    if(!iProbe.isStablePtMeasuring)
                        SendHUDStatusMsg(hudStatusType.waitingForController);
                    measuringPoint = false;
                    _statusReadyReceived = true;
                    this.CheckPosDoneReadyCondition();
                    // Surface-scan targets report the end of probing when the tracker is ready
                    // again.
                    if (wasMeasuring && (AlrinorMF.Tkr.Targets.Selected is LMF.Tracker.Targets.ScanTargets.Surface))
                    {
                        iProbe.OnProbingStopped();
                    }
                    break;
                case EMeasurementStatus.MeasurementInProgress:
                    wasMeasuring = true;
                    iProbe.OnProbingStarted();
                    logger.Trace("status changed: EMeasurementStatus.MeasurementInProgress. send measuring state to ui");
                    SendHUDStatusMsg(hudStatusType.measuring);
                    break;
                case EMeasurementStatus.Measuring:
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "Invalid Measurment Status Received");
                    break;
                case EMeasurementStatus.NotReady:
                    if (waitingForTarget)
                        {
                        logger.Trace("got a NotReady status change while waiting for target - ignoring so it won't prompt any notifications");
                        break;
                    }
                    logger.Debug("StatusOnChanged NotReady");
                    // In a two-face stationary measurement NotReady is expected while the tracker
                    // changes face, so it is reported as a face change, not a stop.
                    if ((wasMeasuring) && (AlrinorMF.Tkr.Measurement.Profiles.Selected.Name.Contains("Stationary")))
                    {
                        if ((AlrinorMF.Tkr.Measurement.Profiles.Selected as LMF.Tracker.Measurements.Profiles.StationaryMeasurementProfile)?.TwoFace.Value == true)
                        {
                            LMF.Tracker.Face iFace = AlrinorMF.Tkr.Face;  // indicates which face we are measuring
                            logger.Info("CHANGING FACE. Tracker in Face: " + iFace.Value.ToString());
                            SendHUDStatusMsg(hudStatusType.changingFace);
                            break;
                        }
                        else
                        {
                            wasMeasuring = false;
                            iProbe.OnProbingStopped();
                            SendHUDStatusMsg(hudStatusType.measureStopped);
                            logger.Debug("WasMeasuring stationary pt. when beam was broken.  Sent measureStopped");
                        }
                    }
                    // No target prompt during level measurement or while a drive is still waiting.
                    if ((measuringLevel == false) && (iDrive.eDriveToWaiting != procWaitStatus.pw_waiting))
                    {
                        SendHUDStatusMsg(hudStatusType.waitingForTarget);
                    }
                    measuringPoint = false;

                    if(wasMeasuring)
                    {
                        // Losing the beam during a continuous or triggered point scan arms the
                        // end-of-scan handshake, starts the wait for the target to settle and the
                        // waiter for the last packet.
                        if ((AlrinorMF.Tkr.Measurement.Profiles.Selected.Name.Contains("Continuous")) || 
                            (AlrinorMF.Tkr.Measurement.Profiles.Selected.Name.Contains("Trigger")))
                            {
                            sendProbingStoppedAtEndOfNextPacket = true;
                            ptScanPacketSentAfterBeamBreak = false;
                            wasMeasuring = false;
                            var probingActionProfile = iProbe.GetAcquisitionProfiles().GetActionByName(iProbe.GetCurrentAcquisitionProfile());
                            if (probingActionProfile.ActionType == InstrumentAction.AcType.SpatialScan)
                            {
                                ActionParamDoubleWithRange spatIncFilt = probingActionProfile.GetParameterByName("Separation") as ActionParamDoubleWithRange;
                                if (spatIncFilt != null)
                                {
                                    logger.Debug(string.Format("Spat Scan Inc: value = {0}, min = {1}, max = {2}", spatIncFilt.value, spatIncFilt.min, spatIncFilt.max));
                                }
                            }
                            if (probingActionProfile.ActionType == InstrumentAction.AcType.SpatialScan ||
                                (probingActionProfile.ActionType == InstrumentAction.AcType.TemporalScan))
                            {
                                    iProbe?.OnProbingStopped();
                                    iProbe?.OnPointScanStopped();
                            }
                            this.StartWaitForStableAndRestartMeas();
                            this.StartWaitForNextMeasPacketSendAndSendProbingStopped();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Copies the tracker's weather into host form; part temperature is null when the tracker
        /// has no object temperature or uses manual values.
        /// </summary>
        public bool ReadWeather(out WeatherStationData weather)
        {
            weather = new WeatherStationData();

            weather.sourceName = AlrinorMF.Tkr.MeteoStation.Source.Value.ToString();  // hardware or manual
            if (AlrinorMF.Tkr.MeteoStation.Source.Value == EMeteoSource.Hardware)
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
                };
                return true;
            }
            else if (AlrinorMF.Tkr.MeteoStation.Source.Value == EMeteoSource.Manual)
            {
                weather.sourceType = WeatherStationData.weatherSourceType.st_manual;
                weather.temperature.Value = AlrinorMF.Tkr.MeteoStation.ManualTemperature.Value;
                weather.pressure.Value = AlrinorMF.Tkr.MeteoStation.ManualPressure.Value;
                weather.humidity.Value = AlrinorMF.Tkr.MeteoStation.ManualHumidity.Value;
                weather.partTemperature = null;
                return true;
            }
            // in case we add another type of meteo station
            return false;
        }

        /// <summary>
        /// Hardware source switches the tracker to its sensors and reads them back; manual source
        /// first checks every value against the tracker's limits and reports each violation before
        /// failing.
        /// </summary>
        public bool SetWeather(WeatherStationData weather)
        {
            if (weather.sourceType == WeatherStationData.weatherSourceType.st_internal)
            {
                try
                {
                    AlrinorMF.Tkr.MeteoStation.Source.Value = EMeteoSource.Hardware;
                }
                catch (LMF.Tracker.ErrorHandling.LmfException ex)
                {

                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message);
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF Set Weather Source Exception");
                    return false;
                }
                if (ReadWeather(out weather))
                {
                    ((AlrinorATScannerWeatherStation)(_weather)).OnWeatherConditionsChanged(weather);
                    return (true);
                }
                else
                    return false;
            }
            else if (weather.sourceType == WeatherStationData.weatherSourceType.st_manual)
            {
                // check that the values are within acceptable range
                bool inRange = true;
                // Each quantity is checked against both limits, so several warnings can be sent
                // for one call.
                if (weather.temperature.Value > AlrinorMF.Tkr.MeteoStation.ManualTemperature.MaxValue)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF Set Weather - Temperature Value Exceeds Max Value " + AlrinorMF.Tkr.MeteoStation.ManualTemperature.MaxValue.ToString());
                    inRange = false;
                }
                else if (weather.temperature.Value < AlrinorMF.Tkr.MeteoStation.ManualTemperature.MinValue)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF Set Weather - Temperature Value Below Min Value " +  AlrinorMF.Tkr.MeteoStation.ManualTemperature.MinValue.ToString());
                    inRange = false;
                }
                if (weather.pressure.Value > AlrinorMF.Tkr.MeteoStation.ManualPressure.MaxValue)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF Set Weather - Pressure Value Exceeds Max Value " + AlrinorMF.Tkr.MeteoStation.ManualPressure.MaxValue.ToString());
                    inRange = false;
                }
                else if (weather.pressure.Value < AlrinorMF.Tkr.MeteoStation.ManualPressure.MinValue)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF Set Weather - Pressure Value Below Min Value " + AlrinorMF.Tkr.MeteoStation.ManualPressure.MinValue.ToString());
                    inRange = false;
                }
                if (weather.humidity.Value > AlrinorMF.Tkr.MeteoStation.ManualHumidity.MaxValue)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF Set Weather - Humidity Value Exceeds Max Value " + AlrinorMF.Tkr.MeteoStation.ManualHumidity.MaxValue.ToString());
                    inRange = false;
                }
                else if (weather.humidity.Value < AlrinorMF.Tkr.MeteoStation.ManualHumidity.MinValue)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF Set Weather - Humidity Value Below Min Value " + AlrinorMF.Tkr.MeteoStation.ManualHumidity.MinValue.ToString());
                    inRange = false;
                }
                if (!inRange)
                {
                    return (false);
                }
                try
                {
                    AlrinorMF.Tkr.MeteoStation.Source.Value = EMeteoSource.Manual;
                }
                catch (LMF.Tracker.ErrorHandling.LmfException ex)
                {

                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message);
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF Set Weather Source Exception");
                    return false;
                }
                // Values are written one after another; a failure stops there and leaves the
                // earlier values applied.
                try
                {
                    AlrinorMF.Tkr.MeteoStation.ManualTemperature.Value = weather.temperature.Value;
                }
                catch (LMF.Tracker.ErrorHandling.LmfException ex)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message);
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF Set Manual Temperature Exception");
                    return false;
                }
                try
                {
                    AlrinorMF.Tkr.MeteoStation.ManualPressure.Value = weather.pressure.Value;
                }
                catch (LMF.Tracker.ErrorHandling.LmfException ex)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message);
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF Set Manual Pressure Exception");
                    return false;
                }
                try
                {
                    AlrinorMF.Tkr.MeteoStation.ManualHumidity.Value = weather.humidity.Value;
                }
                catch (LMF.Tracker.ErrorHandling.LmfException ex)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message);
                    return false;
                }
                catch (Exception)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF Set Manual Humidity Exception");
                    return false;
                }

                weather.partTemperature = null;
                AlrinorATScannerWeatherStation iWS = _weather as AlrinorATScannerWeatherStation;
                weather.sourceName = AlrinorMF.Tkr.MeteoStation.Source.Value.ToString();
                iWS.OnWeatherConditionsChanged(weather);
                return (true);
            }
            else
                return (false);
        }
        /// <summary>
        /// Only hardware readings are pushed; changes while the source is manual are ignored.
        /// </summary>
        private void OnWeatherConditionsChanged(LMF.Tracker.Meteo.MeteoStation sender, double temperature, double humidity, double pressure)
        {

            if (sender.Source.Value == EMeteoSource.Hardware)
            {
                // sender is the meteo station itself
                logger.Debug("meteo label: " + sender.Source.Label);
                logger.Debug(string.Format("temp={0}, press={1}, hum={2}", temperature, pressure, humidity));
                AlrinorATScannerWeatherStation iWS = _weather as AlrinorATScannerWeatherStation;
                if (iWS != null)
                {
                    WeatherStationData weather = new WeatherStationData();
                    weather.sourceType = WeatherStationData.weatherSourceType.st_internal;
                    weather.sourceName = sender.Source.Label; // "hardware" in this ex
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
                    iWS.OnWeatherConditionsChanged(weather);
                }
            }
        }


        /// <summary>
        /// The tracker's axes are swapped and one negated for the host, e.g. X 0.002 and Y 0.001
        /// become levelX -0.001 and levelY 0.002.
        /// </summary>
        private void OnInclinationChanged(LMF.Tracker.Inclination.InclinationMonitoring sender)
        {
            AlrinorATScannerLevel iLevel = _level as AlrinorATScannerLevel;
            LevelData level = new LevelData();
            level.isInternal = true;
            level.sourceName = sender.ToString();
            level.levelX = -sender.Current.Y.Value;
            level.levelY = sender.Current.X.Value;
            level.thresholdExceeded = sender.ThresholdExceeded.Value;
            level.inRange = !sender.WorkingRangeExceeded.Value;
            if (iLevel == null)
                return;
            iLevel.OnLevelConditionsChanged(level);
        }

        /// <summary>
        /// Each power event re-reads and resends the full power state rather than only the changed
        /// value.
        /// </summary>
        private void OnControllerPowerSourceStatusChanged(LMF.Tracker.BasicTypes.DoubleValue.ReadOnlyDoubleValue sender, double newValue)
        {
            logger.Info("controller power source value = " + newValue.ToString());
            this.ReadAndSendPowerSourceInfo();
        }

        private void OnControllerPowerSourceChanged(LMF.Tracker.BasicTypes.EnumTypes.ReadOnlyPowerSourceValue sender, EPowerSource newValue)
        {
            logger.Info("controller power source = " + newValue.ToString()); 
            this.ReadAndSendPowerSourceInfo();
        }

        private void OnSensorPowerSourceStatusChanged(LMF.Tracker.BasicTypes.DoubleValue.ReadOnlyDoubleValue sender, double newValue)
        {
            logger.Info("sensor power source value = " + newValue.ToString());
            this.ReadAndSendPowerSourceInfo();
        }

        private void OnSensorPowerSourceChanged(LMF.Tracker.BasicTypes.EnumTypes.ReadOnlyPowerSourceValue sender, EPowerSource newValue)
        {
            logger.Info("sensor power source = " + newValue.ToString());
            this.ReadAndSendPowerSourceInfo();
        }

        private void OnCameraImageArrived(LMF.Tracker.OVC.OverviewCamera sender, System.Windows.Media.Imaging.BitmapImage image, LMF.Tracker.OVC.ATRCoordinateCollection atrCoordinates)
        {
        }
        /// <summary>
        /// Closing the quick release clears the HUD message with empty information text.
        /// </summary>
        private void OnQuickReleaseChanged(LMF.Tracker.BasicTypes.BoolValue.ReadOnlyBoolValue sender, bool newValue)
        {
            logger.Debug("QuickRelease closed = " + newValue.ToString());
            if (newValue)
                SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "");
        }
        /// <summary>
        /// Clears isConnected in every case, but tells the host only when the disconnect is not
        /// part of a scanner switch, a running scanner or a wizard.
        /// </summary>
        private void OnDisconnected(LMF.Tracker.Tracker sender, LMF.Tracker.ErrorHandling.LmfException ex)
        {
            isConnected = false;

            logger.Debug("Alrinor LMF OnDisconnected");

            if (isSwitchingBetweenLMFandScanning || isRunningScanner || isRunningTPWizard)
                return;

            if (ex != null)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.disconnected, ex.Message, true);
            }
            else
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.disconnected, "Tracker DISCONNECTED!", true);
            }
        }

        #endregion
        #region Interface to LMF
        private LMF.Tracker.TrackerInfoCollection Discover()
        {
            var finder = new LMF.Tracker.TrackerFinder();
            return finder.Trackers;
        }

        /// <summary>
        /// Starts at most one initialization, waits first for laser stabilization if needed, and
        /// leaves the result to InitializationFinished.
        /// </summary>
        private async Task InitializeTracker()
        {
            if (isInitializing)
                return;
            isInitializing = true;
            if (!isLaserStabilized)
            {
                logger.Debug("Need to call Initialize, but have to wait for laser stable...");
                // Blocks the calling thread until PreconditionsOnChanged sees the laser
                // stabilized.
                this._isLaserStabilizedEvent.WaitOne();
            }
            SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForInitialize, "WAIT! Tracker Initializing...", preserveStatusState: true);
            logger.Debug("WAIT! Tracker Initializing...");
            AlrinorMF.Tkr.InitializeAsync();
        }
        #endregion

        #region Probing methods
        /// <summary>
        /// Stops the tracker's measurement and every wait the add-in may be running, then reports
        /// stopped states to the probing view and HUD.
        /// </summary>
        public void StopMeasurement()
        {
            try
            {
                AlrinorMF.Tkr.Measurement.StopMeasurement();
            }
            catch (LMF.Tracker.ErrorHandling.LmfException ex)
            {
                logger.Debug(ex.Title + "::" + ex.Description + "::" + ex.Solution);
            }


            // A stable wait is stopped here when StopMeasurement is called from outside the
            // auto-stop timer path.
            if (isWaitingForStable)  // not caught from AutoStopTimer
                StopWaitForStable();

            AlrinorATScannerDriving iDrive = _driving as AlrinorATScannerDriving;
            // Drive, target and search waits are marked aborted so the driving view's loops can
            // leave.
            iDrive.eDriveToWaiting = procWaitStatus.pw_doneabort;
            iDrive.eWaitingForTarget = procWaitStatus.pw_doneabort;
            iDrive.eSearchWaiting = procWaitStatus.pw_doneabort;

            StopWaitForMinMotion();

            StopAutoStopTimer();

            AlrinorATScannerProbing iProbe = _probing as AlrinorATScannerProbing;

            // The probing view is told probing stopped only if a measurement had started.
            if (wasMeasuring)
            {
                wasMeasuring = false;
                iProbe.OnProbingStopped();
            }
            SendHUDStatusMsg(hudStatusType.measureStopped);
            var probingActionProfile = iProbe?.GetAcquisitionProfiles()?.GetActionByName(iProbe?.GetCurrentAcquisitionProfile());
            if ((probingActionProfile?.ActionType == InstrumentAction.AcType.SpatialScan) ||
                (probingActionProfile?.ActionType == InstrumentAction.AcType.TemporalScan))
                iProbe?.OnPointScanStopped();

            UpdateHUDStatusBeamState(true);
        }
        #endregion
        #region Scanning
        /// <summary>
        /// Converts Cartesian to spherical and wraps both angles into 0 to 360, e.g. theta -30
        /// becomes 330; a zero-length vector returns false with dhv still set.
        /// </summary>
        private bool SetDHVfromScannerXYZ(NVector xyz, out NVectorSpheric dhv)
        {
            dhv = new NVectorSpheric();
            dhv.SetCartesian(xyz);
            if (xyz.Length() <= 0)
                return (false);
            while (dhv.theta > 360) dhv.theta -= 360;
            while (dhv.theta < 0) dhv.theta += 360;
            while (dhv.phi > 360) dhv.phi -= 360;
            while (dhv.phi < 0) dhv.phi += 360;
            return (true);
        }
        #endregion

        #region DEPRECATED
        /// <summary>
        /// Poses the tracker model from the scanner frame of the first cloud line instead of from a
        /// live position; nothing happens when that frame is missing.
        /// </summary>
        public void SendModelUpdateFromScanner(Measurement saMeas)
        {
            // Must set the model to the scanner pose
            NVector earlyXYZ = saMeas?.cloudData?.Lines[0]?.scannerFrame?.GetTranslation();
            if (earlyXYZ == null)
                return;

            NVectorSpheric dhvSC = new NVectorSpheric();
            SetDHVfromScannerXYZ(earlyXYZ, out dhvSC);

            AlrinorATScannerModeling iModel = _modeling as AlrinorATScannerModeling;  // geometry model
            IList<NTransform> LinkTransforms = iModel.GetLinkTransforms();
            if (LinkTransforms.Count >= 4)
            {
                int index = 2;
                LinkTransforms[index++].SetRotationComponent(NAngleVector.Component.Theta, dhvSC.theta);
                LinkTransforms[index++].SetRotationComponent(NAngleVector.Component.Phi, dhvSC.phi - 90);
                iModel.UpdateAndPushModelTransforms();
            }
        }
        #endregion
    }
}
