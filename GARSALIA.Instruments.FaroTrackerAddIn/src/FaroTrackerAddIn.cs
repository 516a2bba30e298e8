/*
 * Connects a laser tracker to the host through the tracker SDK (FARO.DeviceInterface) and turns
 * its events into host measurements and HUD states. Connect brings the tracker up in a fixed
 * order: it sets the JRE install folder, creates and connects the static Tracker, registers
 * listeners, initializes the tracker or switches its motors on, and starts a 10 Hz background
 * measurement. The nested listener classes run on SDK callback threads and write shared fields on
 * this object, such as measDataStatusCode, isMeasuring, isStable, eProcWaiting and the selected
 * target. Host calls and the async wait loops read those fields to decide when to start, stop or
 * restart a measurement. Results reach the host through _hostConnectEventHandlers and through the
 * probing, weather and modeling sub-views. Target selection keeps selectableTargs,
 * selectedTargetIdx and the tracker's own target type in step.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Timers;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Instruments.AddInFramework;
using FARO.DeviceInterface;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.FaroTrackerAddIn
{
    /// <summary>
    /// The add-in class the host loads. It owns one set of sub-views and hands them out through the
    /// Get...Interface methods, and every nested listener holds a back reference to it. Most fields
    /// below are written from SDK callback threads and read from host calls and async loops without
    /// locks, so changing when a field is set can change what another thread sees.
    /// </summary>
    [AddInAttribute("Faro Tracker", Version = "1.0.0.0", Publisher = "Example Metrology", Description = "Faro Tracker Instrument Interface ")]
    public class FaroTrackerAddIn : InstrumentConnectAddInView
    {
        /// <summary>
        /// Static so the nested listeners can reach it as FaroTrackerAddIn.tkr. It stays null until
        /// Connect gets past address validation. Connect assigns a new Tracker each time it gets
        /// that far, so every instance of the add-in shares whichever tracker was created last.
        /// </summary>
        static public Tracker tkr = null;
        /// <summary>
        /// The five sub-views are created with the add-in and never reassigned. Connect calls
        /// SetParent on each before any listener is registered. The listener constructors cast
        /// _probing to FaroTrackerProbing, so a view of another type would leave those listeners
        /// with a null iProbe.
        /// </summary>
        private ProbeAddInView _probing = new FaroTrackerProbing();
        private DriveAddInView _driving = new FaroTrackerDriving();
        private WeatherStationAddInView _weather = new FaroTrackerWeather();
        private LevelAddInView _level = new FaroTrackerLevel();
        private ModelAddInView _modeling = new FaroTrackerModeling();
        /// <summary>
        /// Last beam status taken from the background stream. It starts at -1, which matches
        /// neither the ready value 0 nor the waiting values 1 and 2. So the first background point
        /// always counts as a change, and UpdateHUDStatusBeamState sends nothing until then. Every
        /// wait loop and the restart logic branch on this value.
        /// </summary>
        public int measDataStatusCode = -1;
        private static double pos3dUpdateTolerance = 1.27e-05;
        public bool isVantage = false;
        /// <summary>
        /// isMeasuring mirrors the tracker's measure state and is written only by ABusyListener and
        /// StopMeasuring. wasMeasuring records that the beam broke during a scan or a stable-point
        /// run. The background listener reads it when the beam comes back to decide whether to
        /// restart.
        /// </summary>
        public bool isMeasuring = false;
        public bool wasMeasuring = false;
        /// <summary>
        /// Set by the foreground data listener after a single-point result. ABusyListener clears it
        /// when the measurement stops and then sends the measure-stopped HUD state.
        /// </summary>
        public bool notifySinglePtDone = false;
        public bool lastCommandWasDrive = false;
        /// <summary>
        /// Becomes true only as the last step of a successful Connect. The capability queries,
        /// GetProbeBatteryLevel, ReadWeather, GetSystemInfo and the background listener all test
        /// it.
        /// </summary>
        bool isConnected = false;

        /// <summary>
        /// Loop-closure state for distance-stepped scans. The foreground data listener resets
        /// firstLoopPosSet and loopPtsTaken when it records a loop's first point. firstLoopPosSet
        /// is cleared again before each wait for motion, so the next scan starts a new loop.
        /// </summary>
        private bool firstLoopPosSet = false;
        public int loopPtsTaken = 0;
        /// <summary>
        /// Measure turns this on only when a spatial-scan profile asks to loop and has an
        /// Increment. loopVal then holds the closing distance, in the same units as the Increment.
        /// </summary>
        public bool loopCheckOn = false;
        /// <summary>
        /// Handshake with the background listener. The min-motion loop sets checkMinMotion, and the
        /// listener then writes minMotionAchieved for each 3D point. The loop clears both once
        /// motion is seen or the wait is cancelled.
        /// </summary>
        private bool checkMinMotion = false;
        private bool minMotionAchieved = false;
        /// <summary>
        /// TrackerCmdCompleteListener changes this only while it equals pw_waiting, moving it to
        /// done-success, done-abort or done-fail. While it is pw_waiting, the background listener
        /// holds back the waiting-for-target HUD state.
        /// </summary>
        public procWaitStatus eProcWaiting = procWaitStatus.pw_donesuccess;
        /// <summary>
        /// Written by the background listener from MeasurementUtilities.IsStable for each good
        /// point. The wait loops force it to true to begin a wait-for-move phase. On both sides,
        /// true means the target is holding still.
        /// </summary>
        public bool isStable { get; private set; }
        /// <summary>
        /// IsStable uses the default pair between stable-point waits.
        /// WaitForLock_Move_Stable_Then_Go copies profile values into stableSpace and stableTime
        /// for one wait and then restores these defaults.
        /// </summary>
        double defaultStableSpace = .0001;
        double defaultStableTime = 1.0;
        double stableSpace = .0001;
        double stableTime = 1.0;

        ABusyListener busyListener = null;
        /// <summary>
        /// Position of the first point of the current scan loop. Later points are compared with it
        /// to detect closure.
        /// </summary>
        GARSALIA.Core.NVector firstPosForLoop = new GARSALIA.Core.NVector();
        /// <summary>
        /// Loop closing distance. Measure overwrites this 0.006 default from the profile's
        /// Increment in the same step that sets loopCheckOn, so the default is never used for a
        /// loop check.
        /// </summary>
        public double loopVal = .006;

        /// <summary>
        /// The listener objects are kept in fields so RemoveListeners can pass the same instances
        /// back to the tracker.
        /// </summary>
        private TrackerCmdCompleteListener cmdCompleteListener = null;
        private SearchCmdCompleteListener searchCmdCompleteListener = null;
        private TrackerApplicationListener faroApplicationListener = null;
        private ForegndCmdCompleteListener foregndCmdCompleteListener = null;
        private TrackerMeasureDataListener measureDataListener = null;
        private TrackerBkndMeasureDataListener bkndMeasureDataListener = null;
        private ChangeListener probeChangeListener = null;
        private ProbeButtonListener probe6ButtonListener = null;
        /// <summary>
        /// Auto-stop timer for distance-stepped scans. StartAutoStopTimer arms it for 2.5 s, and
        /// each new scan data event disarms it and arms it again.
        /// </summary>
        private System.Timers.Timer autoStopTimer = new System.Timers.Timer();
        /// <summary>
        /// Last scan position, written by the foreground listener after each spatial-scan batch.
        /// Once checkMinMotion is set, the background listener measures minMotionDistance from
        /// here. Example: with the default 0.05, the target must move 0.05 from where the scan
        /// stopped before the min-motion wait ends.
        /// </summary>
        private GARSALIA.Core.NVector fixedPosForMotionCheck = new GARSALIA.Core.NVector();
        private double minMotionDistance = .05;

        /// <summary>
        /// Starts at DateTime.MinValue, so the first rate-limited battery read is never skipped for
        /// time.
        /// </summary>
        DateTime lastProbeBatteryUpdateTime; 

        /// <summary>
        /// Index into selectableTargs.targets of the active target. LoadTargets compares it with
        /// SDK list indexes when it restores the choice.
        /// </summary>
        public int selectedTargetIdx = 0;

        /// <summary>
        /// Name of the last reflector SetActiveTarget sent to the tracker.
        /// SetReflectorBackTo3DAndUpdate selects it again when a 6DoF probe is taken off. The
        /// default matches the name LoadTargets builds for a 0.0381 m SMR.
        /// </summary>
        public String lastSet3DReflector = "SMR 1.500 in";
        /// <summary>
        /// Opens the probe management application from a thread-pool thread. OnRunProbeMgrTimer
        /// stops the timer on its first tick, so each Start gives one run.
        /// </summary>
        private readonly System.Timers.Timer runProbeMgrTimer = new System.Timers.Timer();
        /// <summary>
        /// Set when a probe connects. OnRunProbeMgrTimer clears it on every exit path, and
        /// AProbeChangeListener ignores all changes while it is true.
        /// </summary>
        public bool probeMgmntUIRunning = false;
        public double pending6ProbeRadius = 0d;


        /// <summary>
        /// The host-facing list of targets that LoadTargets rebuilds. SetActiveTarget, the change
        /// listeners and OnRunProbeMgrTimer all select within it by name and update its offsets in
        /// place.
        /// </summary>
        public SelectableTargets selectableTargs = new SelectableTargets();
        /// <summary>
        /// Last weather reading. CheckAndSendWeather compares a new reading with it and then
        /// replaces it.
        /// </summary>
        private WeatherStationData ws = new WeatherStationData();


        /// <summary>
        /// Registers the SDK listeners on the connected tracker and starts asynchronous event
        /// delivery. Connect calls it after the tracker is connected and before initialization. On
        /// any SDK failure it logs, sends a HUD error and returns false, and Connect then fails
        /// with "Could not Add Listeners".
        /// </summary>
        public bool AddListeners()
        {
           try
            {
                // Every listener object is created before any registration. So RemoveListeners
                // always has non-null instances for the ones it removes on a 6DoF tracker.
                searchCmdCompleteListener = new SearchCmdCompleteListener(this);
                measureDataListener = new TrackerMeasureDataListener(this);
                bkndMeasureDataListener = new TrackerBkndMeasureDataListener(this);
                cmdCompleteListener = new TrackerCmdCompleteListener(this);
                faroApplicationListener = new TrackerApplicationListener(this);
                busyListener = new ABusyListener(this);
                probeChangeListener = new AProbeChangeListener(this);
                probe6ButtonListener = new A6ProbeButtonListener(this);

                // Listeners are registered and startAsync is called in blocking mode. Blocking is
                // only turned off once every call has gone through.
                tkr.setBlocking(true);
                tkr.addBusyListener(busyListener);
                tkr.addCommandCompleteListener(cmdCompleteListener);
                tkr.addApplicationListener(faroApplicationListener);
                tkr.addBkndMeasureDataListener(bkndMeasureDataListener);
                tkr.addMeasureDataListener(measureDataListener);
             
                tkr.startAsync();

                // The probe change and button listeners are added only on 6DoF-capable trackers.
                // RemoveListeners uses the same test.
                if (tkr.sixDofCapable())
                {
                    tkr.addChangeListener(probeChangeListener);
                    tkr.addProbeButtonListener(probe6ButtonListener);
                }
                
                tkr.setBlocking(false);
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                return false;
            }
            catch (JException e)
            {
                // The message adds the same JRE folder and jar file hint that Connect gives for
                // this exception type.
                string errMsg = e.Message + " Please check that the JRE folder and the jar files\nare installed, and restart the application.";
                logger.Debug(errMsg); 
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                return false;
            }
            catch (Exception except)
            {
                logger.Debug(except.Message);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, except.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Called only from Disconnect, before tkr.disconnect.
        /// </summary>
        public void RemoveListeners()
        {
            // tkr is used here without a null check, so a null tracker throws before the
            // null-conditional removals below.
            if(tkr.sixDofCapable())
            {
                tkr.removeChangeListener(probeChangeListener);
                tkr.removeProbeButtonListener(probe6ButtonListener);
                probeChangeListener = null; 
                probe6ButtonListener = null;
            }
            
            // The busy, application and measure-data listeners are not removed here. Only their
            // fields are cleared below.
            tkr?.removeCommandCompleteListener(cmdCompleteListener);
            tkr?.removeBkndMeasureDataListener(bkndMeasureDataListener);
            searchCmdCompleteListener = null;
            foregndCmdCompleteListener = null;
            measureDataListener = null;
            bkndMeasureDataListener = null;
            cmdCompleteListener = null;
            busyListener = null;
        }

        /// <summary>
        /// Poses the tracker's graphic model from a measured position whose angles are already in
        /// degrees. The background listener calls it for each position that passes its movement
        /// filter.
        /// </summary>
        public void UpdateGraphicModel(NVectorSpheric posDHV)
        {

            FaroTrackerModeling model = _modeling as FaroTrackerModeling;

            // links comes from the modeling view, and the count test guards the two indexes used
            // below. With fewer than four transforms, nothing is pushed.
            IList<NTransform> links = model.GetLinkTransforms();
            if (links.Count >= 4)
            {
                // Links 0 and 1 stay untouched. Link 2 turns about Z with the azimuth, and link 3
                // turns about Y with the zenith minus 90. Example: a zenith of 90 degrees gives a
                // 0 degree tilt.
                int ptr = 2;
                links[ptr++].SetRotationComponent(NAngleVector.Component.Z, posDHV.theta, false);
                links[ptr++].SetRotationComponent(NAngleVector.Component.Y, (posDHV.phi - 90), false);
                model.UpdateAndPushModelTransforms();
            }

        }
               
        /// <summary>
        /// Returns the attributes the host uses to connect to this model: saved parameters when
        /// they load, otherwise a single default address parameter. Discovery is marked as
        /// unavailable.
        /// </summary>
        public override ConnectionAttributes GetConnectionParameters(string forThisModelID)
        {
            ConnectionAttributes results = new ConnectionAttributes();

            results.modelID = forThisModelID;
            results.hasConnectionParameters = true;
            results.canDiscoverParameters = false;

            // DeSerialize loads parameters saved by an earlier successful Connect for this
            // modelID, and its result says whether that worked.
            bool ok = results.DeSerialize();
            if (!ok)
            {
                // Used when no saved parameters can be loaded: the list is reset to one default
                // tracker IP address.
                results.parameters.Clear();

                IPAddressConnectionParameter par1 = new IPAddressConnectionParameter("128.128.128.100");
                results.parameters.Add(par1);
            }

            results.okToConnectMultipleInstruments = true;

            return results;
        }

        /// <summary>
        /// Returns an empty list, which matches canDiscoverParameters = false in
        /// GetConnectionParameters.
        /// </summary>
        public override List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID)
        {
            return new List<ConnectionAttributes>();
        }

        /// <summary>
        /// Runs the bring-up in a fixed order. Sub-view parents come first, then the JRE folder
        /// check and SDK install directory, the result attributes, the address check, Tracker
        /// creation and a blocking connect. Then come listener registration, initialization or
        /// motors-on, the background measurement, host notices, saving the attributes and weather,
        /// and finally isConnected. Each failing step returns false at once with an error HUD
        /// message. Failures after the result attributes are built return them rather than null.
        /// </summary>
        public override bool Connect(ConnectionAttributes inputConnectionAttributes, out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus)
        {
            // Null so that any return before the result attributes are built hands the caller
            // nothing.
            connectedConnectionAttributes = null;
            (_modeling as FaroTrackerModeling).SetParent(this);
            (_probing as FaroTrackerProbing).SetParent(this);
            (_driving as FaroTrackerDriving).SetParent(this);
            (_level as FaroTrackerLevel).SetParent(this);
            FaroTrackerWeather wsencoder = _weather as FaroTrackerWeather;
            wsencoder.SetParent(this);
            // conStatus starts as a default StatusChangedEventArgs. Each failure path fills in
            // hudStat, and usually generalStatusMsg, before it returns.
            conStatus = new StatusChangedEventArgs();

            logger.Debug("ConnectionAttributes modelID = " + inputConnectionAttributes.modelID);
            // This flag allows gesture queries; IsGestureRecognitionOn returns false for any model
            // without "Vantage" in its ID.
            if(inputConnectionAttributes.modelID.Contains("Vantage"))
            {
                 isVantage = true;
            }

            //Must set the location of the JRE. C# dll is 64 bit, so typically need to install 64 bit java 
            //and point to that installation
            String rootPath = @"C:\FaroJRE64bit";

            // The SDK needs this JRE folder. Its absence is reported before setInstallDir, which
            // has to run before any Tracker object is made.
            if (!Directory.Exists(rootPath))
            {
                string errMsg = "Please check that the JRE folder and the jar files are in\n" 
                    + rootPath + "\nand try again.";
                logger.Debug(errMsg);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                conStatus.hudStat = hudStatusType.error;
                conStatus.generalStatusMsg = errMsg;
                return false;
            }

            try
            {
                // setInstallDir points the SDK at the JRE folder. It has its own try, so a failure
                // here is reported before any Tracker exists.
                Cfg.setInstallDir(rootPath);
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                conStatus.hudStat = hudStatusType.error;
                conStatus.generalStatusMsg = trex.getText();
                return false;
            }
            catch (JException e)
            {
                string errMsg = e.Message + " Please check that the JRE folder and the jar files are in\n"
                    + rootPath + "\nand try again.";
                logger.Debug(errMsg);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                conStatus.hudStat = hudStatusType.error;
                conStatus.generalStatusMsg = errMsg;
                return false;
            }
            catch (Exception except)
            {
                logger.Debug(except.Message);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, except.Message);
                conStatus.hudStat = hudStatusType.error;
                conStatus.generalStatusMsg = except.Message;
                return false;
            }

            // These attributes are returned to the caller with a normalized modelID. Example: an
            // ID containing both "Ion" and "X" becomes Faro_Ion, and an ID containing none of
            // "Vantage", "Ion" or "X" is returned unchanged.
            connectedConnectionAttributes = new ConnectionAttributes(inputConnectionAttributes);
            // The order matters: "Vantage" and "Ion" are tested before the looser "X" test. A
            // model ID matching none of them keeps its own value.
            if(inputConnectionAttributes.modelID.Contains("Vantage"))
            {
                connectedConnectionAttributes.modelID = "Faro_Vantage";
            }
            else if (inputConnectionAttributes.modelID.Contains("Ion"))
            {
                connectedConnectionAttributes.modelID = "Faro_Ion";
            }
            else if (inputConnectionAttributes.modelID.Contains("X"))
			{
				connectedConnectionAttributes.modelID = "Faro_X";
			}
			
            // Only parameters[0] is read, and it must be an IPAddressConnectionParameter holding a
            // parsable address.
            IPAddressConnectionParameter par1 = connectedConnectionAttributes.parameters[0] as IPAddressConnectionParameter;
            // Only a placeholder for the out argument of TryParse. The tracker is created and
            // connected with the string par1.ipAddress, so only the parse result matters here. An
            // address that fails to parse sends an error HUD message but leaves generalStatusMsg
            // unset.
            IPAddress iP = new IPAddress(200);
            if (par1 == null || par1.ipAddress == null || !IPAddress.TryParse(par1.ipAddress, out iP))
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, par1?.ipAddress + " is not a valid IP address");
                conStatus.hudStat = hudStatusType.error;
                return false;
            }

            try
            {
                 // A failure here leaves tkr as it was before this call, because the assignment
                 // never happens.
                 tkr = new Tracker(par1.ipAddress);
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                conStatus.hudStat = hudStatusType.error;
                conStatus.generalStatusMsg = trex.getText();
                return false;
            }
            catch (JException e)
            {
                string errMsg = e.Message + " Please check that the JRE folder and the jar files are in\n"
                    + rootPath + "\nand try again.";
                logger.Debug(errMsg);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                conStatus.hudStat = hudStatusType.error;
                conStatus.generalStatusMsg = errMsg;
                return false;
            }
            catch (Exception except)
            {
                logger.Debug(except.Message);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, except.Message);
                conStatus.hudStat = hudStatusType.error;
                conStatus.generalStatusMsg = except.Message;
                return false;
            }

            try
            {
                // connect runs in blocking mode, so the listener registration and initialization
                // checks below see a connected tracker.
                tkr.setBlocking(true);
                tkr.connect(par1?.ipAddress, "user","");
                tkr.setBlocking(false);
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                conStatus.hudStat = hudStatusType.error;
                conStatus.generalStatusMsg = trex.getText();
                return false;
            }
            catch (JException e)
            {
                string errMsg = e.Message;
                logger.Debug(errMsg);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                conStatus.hudStat = hudStatusType.error;
                conStatus.generalStatusMsg = errMsg;
                return false;
            }
            catch (Exception except)
            {
                logger.Debug(except.Message);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, except.Message);
                conStatus.hudStat = hudStatusType.error;
                conStatus.generalStatusMsg = except.Message;
                return false;
            }

            // Listeners have to be in place before initialization and before the background
            // measurement, so that busy and data events from those steps are caught.
            if (AddListeners() == false)
            {
                conStatus.hudStat = hudStatusType.error;
                conStatus.generalStatusMsg = "Could not Add Listeners";
                return false;
            }

            // An uninitialized tracker must pass readyToInitialize before initializeSmart runs. On
            // success, the host is told completedInitialize.
            if (!tkr.initialized())
			{
				try
				{
					// Returns false without setting conStatus to an error, so the caller still
					// sees the default status.
					if(!tkr.readyToInitialize(false))
					{
						SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Tracker is Not Ready to Initialize. Leave the tracker on for a few minutes, and then try again.", true);
						return false; 
					}
					
					SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForInitialize, "WAIT! Tracker Initializing...", true);
					tkr.setBlocking(true);
					// Blocks the calling thread until initialization completes.
					tkr.initializeSmart(false);
					tkr.setBlocking(false);
				}
				catch (TrackerException trex)
				{
					logger.Debug(trex.Message);
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.Message);
                    conStatus.hudStat = hudStatusType.error;
                    conStatus.generalStatusMsg = trex.Message;
                    return false;
				}
				// A tracker that was already initialized skips startup and only has its motors
				// turned on.
				SendHUDStatusMsg(hudStatusType.completedInitialize);
			}
			else
			{
				// An initialized tracker with its motors off has them switched on, also in
				// blocking mode.
				if (!tkr.motorsOn())
				{
					tkr.setBlocking(true);
					tkr.changeMotorState(true);
					tkr.setBlocking(false);
				}
			}

            tkr.setBlocking(true);
            AverageFilter avgFilter = new AverageFilter();
            NullStartTrigger nullStart = new NullStartTrigger();
            // The background stream averages one sample every 0.1 s with one point per event. It
            // feeds the beam status, stability checks and live position updates.
            IntervalTrigger intervalcont = new IntervalTrigger(0.1); // 100 milliseconds
            MeasureCfg measCfg = new MeasureCfg(1, avgFilter, nullStart, intervalcont);
            // The event rate set here is the one Measure changes later. Both data listeners read
            // it back with getMeasureEventRate to size their reads, so a foreground scan also
            // changes how many background points each read asks for.
            tkr.setMeasureEventRate(1);
            tkr.startBkndMeasurePoint(measCfg);
		
            tkr.setBlocking(false);
			
            // The instrument name and the connected state go only to a registered host handler.
            // The name ends with today's date in the current culture's format.
            if (_hostConnectEventHandlers != null)
            {
                SendInstrumentName("Faro|Tracker|" + DateTime.Today.Date.ToString());
                SendHUDStatusMsg(hudStatusType.connected);
            }

            // The input attributes are only saved after a successful connection, so a failed IP is
            // not remembered.
            inputConnectionAttributes.Serialize();

            // ReadWeather writes ws even when it returns false, so ws afterwards is the baseline
            // that CheckAndSendWeather compares against.
            if (ReadWeather(out ws))
            {
                wsencoder.OnWeatherConditionsChanged(ws);
            }

            // Sends a beam HUD state only if a background point has already set measDataStatusCode
            // to 0, 1 or 2. At -1 nothing is sent.
            UpdateHUDStatusBeamState();

            conStatus.hudStat = hudStatusType.connected;
            conStatus.generalStatusMsg = "Connected";

            // isConnected is set last. The capability queries and the background listener wait for
            // it, so they never see a tracker that is half set up.
            isConnected = true;

            return true;

        }

        /// <summary>
        /// Rebuilds selectableTargs from the tracker's available target types and restores a
        /// selection. SMR, mirror, windowed SMR and 6DoF entries become host targets with offsets
        /// in meters, and any other type is skipped. The tracker queries outside the loop are not
        /// caught here, so a failure there reaches the caller.
        /// </summary>
        public void LoadTargets()
        {
            JObjectArray avTargetTypes = tkr.availableTargetType();

            bool bFound = false;
            // The list is cleared before the loop, so a failure partway through leaves only the
            // targets read so far.
            selectableTargs.targets.Clear();
            TargetType currTargType = tkr.targetType();
            // Each element is read in its own try, so a TrackerException for one element is logged
            // and the loop moves on.
            for (int i = 0; i < avTargetTypes.numElements; i++)
            {
                try
                {
                    SMRTargetType smrTarg = avTargetTypes.getElement(i) as SMRTargetType;
                     if(smrTarg != null)
                    {
                        
                        SelectableTarget selTarg = new SelectableTarget(targetType.tt_reflector_default, true);
                        double diameter = smrTarg.getDiameter(); //in meters
                        // Diameter is in meters and the name is in inches. Example: 0.0381 m gives
                        // 1.5 in. SetActiveTarget and the change listener match the name exactly.
                        selTarg.name = "SMR " + ((diameter * 1000 / 25.4).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture)) + " in";
                        // Both offsets are the radius. Example: 0.0381 m gives 0.01905, and
                        // SetActiveTarget doubles it back to 0.0381 when it sends the target to
                        // the tracker.
                        selTarg.radialOffset = diameter / 2;
                        selTarg.planarOffset = diameter / 2;
                        selTarg.lastSelected = false;
                        // selectedTargetIdx is compared with the index in the SDK list, but
                        // targets of unknown type are skipped. Once one is skipped, the SDK index
                        // no longer lines up with the index in selectableTargs.
                        if (i == selectedTargetIdx)
                        {
                            selTarg.lastSelected = true;
                            bFound = true;
                        }
                        selectableTargs.targets.Add(selTarg);
                    }
                    else if (avTargetTypes.getElement(i) is MirrorTargetType )
                    {
                        // Mirror targets have no size, so both offsets are zero and the name is
                        // fixed.
                        SelectableTarget selTarg = new SelectableTarget(targetType.tt_reflector_mirror,false);
                        selTarg.name = "SMM" ;
                        selTarg.radialOffset = 0.0;
                        selTarg.planarOffset = 0.0;
                        selTarg.lastSelected = false;
                        if (i == selectedTargetIdx)
                        {
                            selTarg.lastSelected = true;
                            bFound = true;
                        }
                        selectableTargs.targets.Add(selTarg);
                    }
                    else
                    {
                        WindowedSMRTargetType windSmrTarg = avTargetTypes.getElement(i) as WindowedSMRTargetType;
                       if (windSmrTarg != null)
                        {
                            SelectableTarget selTarg = new SelectableTarget(targetType.tt_reflector_windowed, true);
                            double diameter = windSmrTarg.getDiameter(); //in meters
                            // Unlike the SMR name, this one uses the default ToString. Its digits
                            // and decimal separator therefore follow the current culture instead
                            // of a fixed three decimals.
                            selTarg.name = "Windowed SMR " + ((diameter * 1000 / 25.4).ToString()) + " in";
                            selTarg.radialOffset = diameter / 2;
                            selTarg.planarOffset = diameter / 2;
                            // The windowed target also keeps the radius offset the SDK gives for
                            // ADMOnly, and it is flagged so that this offset is applied manually.
                            selTarg.manualADMOffset = windSmrTarg.getRadiusOffset(new ADMOnly());
                            selTarg.needsManualADMOffsetSet = true;
                            selTarg.lastSelected = false;
                            if (i == selectedTargetIdx)
                            {
                                selTarg.lastSelected = true;
                                bFound = true;
                            }
                            selectableTargs.targets.Add(selTarg);
                        }
                       else if (avTargetTypes.getElement(i) is SixDofTargetType)
                        {
                            SelectableTarget selTarg = new SelectableTarget(targetType.tt_6D_Faro6Probe, true);
                            // The fixed name "6Probe" is the one GetInfoFromProbeAndUpdate
                            // searches for.
                            selTarg.name = "6Probe";
                            // The 6Probe starts with a 3 mm offset. The probe's own diameter
                            // replaces it once the probe has been read.
                            selTarg.radialOffset = .0030;
                            selTarg.planarOffset = .0030;
                            selTarg.lastSelected = false;
                            if (i == selectedTargetIdx)
                            {
                                selTarg.lastSelected = true;
                                bFound = true;
                            }
                            selectableTargs.targets.Add(selTarg);
                        }
                    }

                }
                catch (TrackerException trex)
                {
                    logger.Debug(trex.getText());
                }
            }

            // A 6DoF target takes its tip size from the probe. Otherwise the remembered selection
            // is restored, or else the default 1.5 in SMR is set.
            if (currTargType as SixDofTargetType != null)
            {
                GetInfoFromProbeAndUpdate();
            }
            else if (bFound)
            {
                // bFound means an entry above was flagged lastSelected. Its tip is sent to the
                // probing view without changing the tracker's target.
                SelectableTarget selTarg = selectableTargs.GetSelected();
                (_probing as FaroTrackerProbing).OnTipChange(selTarg.planarOffset, selTarg.name, true, selTarg.targAtt);
            }
            else
            {
                // SetSelected reports whether that name exists. If no 1.5 in SMR is available, no
                // target is selected or sent.
                if (selectableTargs.SetSelected("SMR 1.500 in"))
                {
                    SelectableTarget selTarg = selectableTargs.GetSelected();
                    SetActiveTarget(selTarg.name);
                }
            }
        }

        /// <summary>
        /// Returns the application names the tracker offers. The result is an empty array when
        /// there is no tracker, the list is null or the query throws. HasSettingsToShow appends
        /// these names to its menu.
        /// </summary>
        public String[] GetAvailableFaroApplications()
        {
            String[] mainArry = {};  

            if (tkr == null) 
                return mainArry;
            JObjectArray appNames = null;
            try
            {
                appNames = tkr.availableApplications();
                if (appNames != null)
                {
                    logger.Debug("Available Apps:");
                    String[] retArry = new String[appNames.numElements];
                    for (int i = 0; i < appNames.numElements; i++)
                    {
                        retArry[i] = (string)appNames.getElement(i);
                        logger.Debug(retArry[i]);
                    }
                    return retArry;
                }
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
            }

            return mainArry;
        }

        /// <summary>
        /// Launches a tracker application by name. With waitForAppCompletion, the launch and the
        /// polling run in blocking mode, and the method returns only once the application list is
        /// empty again. OnRunProbeMgrTimer relies on this to read the probe afterwards.
        /// </summary>
        public void RunFaroApplication(String appName, String appParams, bool waitForAppCompletion = false )
        {
            JObjectArray appNames = null;
        
            // Called before the try, so a TrackerException from this first query reaches the
            // caller.
            appNames = tkr.startedApplications();
            // Nothing is started while another application is already running on the tracker.
            if (appNames != null )
                return;

            try
                {
                if(waitForAppCompletion)
                    tkr.setBlocking(true);

                tkr.startApplicationFrame(appName, appParams);
     
                if (waitForAppCompletion)
                {
                    appNames = tkr.startedApplications();
                    // When waiting is requested, the tracker is polled every 500 ms until no
                    // application is running. There is no timeout.
                    while(appNames != null)
                    {
                        InsertDelay(500); 
                        appNames = tkr.startedApplications();
                    }
                }

                if(waitForAppCompletion)
                    tkr.setBlocking(false);
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
            }
        }

        /// <summary>
        /// Always false, because this add-in does not offer reinitialization.
        /// </summary>
        public override bool Reinitialize()
        {
            return false;
        }

        /// <summary>
        /// Empty, because the model is pushed from UpdateGraphicModel on each background position
        /// rather than on request.
        /// </summary>
        public override void RequestModelUpdate()
        {
            
        }

        /// <summary>
        /// Stores the host callbacks. The Send... helpers skip when none is registered.
        /// UpdateProbeBatteryStatus,
        /// StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas, ShowSettings and the
        /// background listener call it directly, so it must be registered before those run.
        /// </summary>
        public override void RegisterConnectionEventHandler(InstrumentConnectionHostEventHandlers handler)
        {
            _hostConnectEventHandlers = handler;
        }

        /// <summary>
        /// Same as the two-argument overload, but also logs the message at Info level.
        /// </summary>
        public void SendHUDStatusMsgwGenStatStrg(hudStatusType hudStatus, string genStat, bool preserveStatusState = false)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs status = new StatusChangedEventArgs();
                status.hudStat = hudStatus;
                status.generalStatusMsg = genStat;
                _hostConnectEventHandlers.OnStatusChangedHandler(status);
                logger.Info("Faro Tkr Sending HUD status type: " + hudStatus.ToString() + " w/GenStatString: " + genStat);
            }
       }

        /// <summary>
        /// Maps the stored beam status to a HUD state. 0 sends ready, 1 or 2 sends
        /// waitingForTarget, and any other value, including the initial -1, sends nothing.
        /// </summary>
        public void UpdateHUDStatusBeamState()
        {
             if(measDataStatusCode == 0)
			{
				SendHUDStatusMsg(hudStatusType.ready);
			}
			else if(measDataStatusCode == 1 || measDataStatusCode == 2)
			{
                SendHUDStatusMsg(hudStatusType.waitingForTarget); 
			}
        }

        /// <summary>
        /// Reports the 6DoF probe battery to the host. Whenever GetProbeBatteryLevel gives up,
        /// including under the two-minute limit, the host still gets a PowerSource built on a null
        /// power object, so it receives an update on every call.
        /// </summary>
        public void UpdateProbeBatteryStatus(bool checkTimeSinceLastUpdate)
        {
            // The power level starts at 0.0 and is replaced by the reading on success.
            PowerObject takedU = new PowerObject("6Probe", PowerType.Battery, 0.0);
            double battLevel = 0.0;
            if (GetProbeBatteryLevel(checkTimeSinceLastUpdate, out battLevel))
            {
                takedU.SetPowerLevel(battLevel);
            }
            else
            {
               takedU = null;
            }


            // A failed read passes a null power object to PowerSource.
            PowerSource beBattery = new PowerSource(takedU); 
            _hostConnectEventHandlers.OnPowerSourceInfo(beBattery);
        }

        /// <summary>
        /// At most one read every two minutes when checkTimeSinceLastUpdate is set. Only a
        /// connected 6DoF target with its adapter attached and an idle tracker is read.
        /// </summary>
        private bool GetProbeBatteryLevel(bool checkTimeSinceLastUpdate, out double battLevel)
        {
            // battLevel stays -1.0 on every false return, and only a successful read overwrites
            // it.
            battLevel = -1.0;
            SelectableTarget defBest = selectableTargs.GetSelected();
            if (!isConnected)
                return false;

            if (defBest.targAtt.targType != targetType.tt_6D_Faro6Probe)
                return false;


            if (checkTimeSinceLastUpdate)
            {
                // Example: a read 90 s ago gives 1.5 minutes, which is under 2, so nothing is
                // read. With the default MinValue time stamp, the span is always large enough.
                TimeSpan span = DateTime.Now.Subtract(lastProbeBatteryUpdateTime);
                if (span.TotalMinutes < 2)
                    return false;
            }

		    try
            {
                // Both checks run before the switch to blocking mode, so an absent adapter or a
                // busy tracker is skipped without waiting.
                bool adapterStatus = tkr.probeAdapterConnected();
                bool canRead = !tkr.busy();
                if ( (!adapterStatus) || (!canRead) )
                {
                    return false;
                }

                tkr.setBlocking(true);
                battLevel = tkr.probeBatteryChargeRemaining();
                tkr.setBlocking(false);

                // The time stamp is set only after a successful read, so a failure is retried on
                // the next call without the two-minute wait.
                lastProbeBatteryUpdateTime = DateTime.Now;
                return true;
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
                return false;
            }
            catch (JException e)
            {
                string errMsg = e.Message + " FARO.DeviceInterface.JException thrown";
                logger.Debug(errMsg);
                return false;
            }
            catch (Exception except)
            {
                logger.Debug(except.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends a status that carries only a general message, so the other fields keep their
        /// defaults.
        /// </summary>
        public void SendGeneralStatusMsg(string msg)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs status = new StatusChangedEventArgs();
                status.generalStatusMsg = msg;
                _hostConnectEventHandlers.OnStatusChangedHandler(status);
            }
        }

        /// <summary>
        /// Connect sends this once with the instrument name.
        /// </summary>
        public void SendInstrumentName(string name)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs status = new StatusChangedEventArgs();
                status.instrumentName = name;
                _hostConnectEventHandlers.OnStatusChangedHandler(status);
            }
        }

        /// <summary>
        /// Sets only measStatusMsg and also logs the message at Debug level.
        /// </summary>
        public void SendMeasurementStatusMsg(string msg)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs status = new StatusChangedEventArgs();
                status.measStatusMsg = msg;
                logger.Debug("Sending MEASURE status msg: " + msg);
                _hostConnectEventHandlers.OnStatusChangedHandler(status);
            }
        }

        public void SendHUDStatusMsg(hudStatusType hudStatus)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs status = new StatusChangedEventArgs();
                status.hudStat = hudStatus;
                _hostConnectEventHandlers.OnStatusChangedHandler(status);
            }
        }

        /// <summary>
        /// Carries a HUD state with one number in value1.
        /// </summary>
        public void SendHUDStatusMsgwDbl(hudStatusType hudStatus, double value)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs status = new StatusChangedEventArgs();
                status.hudStat = hudStatus;
                status.value1 = value;
                _hostConnectEventHandlers.OnStatusChangedHandler(status);
            }
        }

        public void SendHUDStatusMsgwGenStatStrg(hudStatusType hudStatus, string genStat)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs status = new StatusChangedEventArgs();
                status.hudStat = hudStatus;
                status.generalStatusMsg = genStat;
                _hostConnectEventHandlers.OnStatusChangedHandler(status);
            }
        }

       /// <summary>
       /// Asks the tracker whether it supports 6DoF targets, first waiting briefly for Connect on
       /// the calling thread through InsertDelay. Any exception is shown on the HUD and answered
       /// with false.
       /// </summary>
       public bool IsSixDofCapable()
        {
            if (isConnected == false)
            {
                logger.Debug("Faro IsSixDofCapable called before connected!");

                // Waits up to about 400 ms in total for Connect to finish before giving up.
                InsertDelay(50);
                if (isConnected == false)
                    InsertDelay(250);
                if (isConnected == false)
                    InsertDelay(100);
                if (isConnected == false)
                    return false;
            }

            try
            {
                return tkr.sixDofCapable();
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                 return false;
            }
              catch (JException e)
            {
                string errMsg = e.Message + " Could not query sixDofCapable. FARO.DeviceInterface.JException thrown";
                logger.Debug(errMsg);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                 return false;
            }
            catch (Exception except)
            {
                logger.Debug(except.Message);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, except.Message);
                 return false;
            }
        }

        /// <summary>
        /// Unlike IsSixDofCapable, this goes on after the wait even if Connect has not finished. A
        /// tracker that is still null then throws inside the try, which is reported and answered
        /// with false. The query itself runs in blocking mode.
        /// </summary>
        public bool IsGestureRecognitionOn()
        {
            if (isConnected == false)
            {
                logger.Debug("Faro IsGestureRecotnitionOn called before connected!");

                InsertDelay(50);
                if (isConnected == false)
                    InsertDelay(250);
                if (isConnected == false)
                    InsertDelay(100);
            }

            if (!isVantage)
                return false;

            bool retVal = false;
            try
            {
                tkr.setBlocking(true);
                retVal = tkr.gestureRecognitionOn();
                tkr.setBlocking(false);
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                return false;
            }
            catch (JException e)
            {
                string errMsg = e.Message + " Could not query gestureRecognitionOn. FARO.DeviceInterface.JException thrown";
                logger.Debug(errMsg);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                return false;
            }
            catch (Exception except)
            {
                logger.Debug(except.Message);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, except.Message);
                return false;
            }

            return retVal;
        }

        /// <summary>
        /// Same pattern as IsGestureRecognitionOn, with the delays in a different order, still
        /// about 400 ms in total, and with no model check.
        /// </summary>
        public bool IsLevelCapable()
        {

            if (isConnected == false)
            {
                logger.Debug("Faro IsLevelCapable called before connected!");

                InsertDelay(100);
                if (isConnected == false)
                    InsertDelay(50);
                if (isConnected == false)
                    InsertDelay(250);
            }

            bool retVal = false;
            try
            {
                tkr.setBlocking(true);
                retVal = tkr.levelCapable();
                tkr.setBlocking(false);
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                return false;
            }
            catch (JException e)
            {
                string errMsg = e.Message + " Could not query levelCapable. FARO.DeviceInterface.JException thrown";
                logger.Debug(errMsg);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                return false;
            }
            catch (Exception except)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, except.Message);
                return false;
            }

            return retVal;
        }

        /// <summary>
        /// Selects a host target by exact name and tells the tracker the matching SDK target type.
        /// Reflectors are recorded in lastSet3DReflector. The 6DoF path either schedules the probe
        /// management application or enables 6DoF and reads the probe size. On success it stores
        /// the index and sends the tip to the probing view. SDK exceptions and unknown types return
        /// false without that update.
        /// </summary>
        public bool SetActiveTarget(string name, bool runProbeManager = false)
        {

            // If no name matches, idx stays 0 while the previous selection stays active, so the
            // tip reported below can be for a different target.
            int idx = 0;
            for (int i = 0; i < selectableTargs.targets.Count; i ++ )
            {
                if (selectableTargs.targets[i].name == name)
                {
                    selectableTargs.SetSelected(name);
                    idx = i;
                }
            }

            SelectableTarget selTarg = selectableTargs.GetSelected();
            try
            {
                // Example: an SMR entry with planarOffset 0.01905 sends a diameter of 0.0381.
                if (selTarg.targAtt.targType == targetType.tt_reflector_default)
                {
                    //Note: Faro Open Platform API wants the ***DIAMETER *** of the smr in Meters, not it's radius
                    SMRTargetType smr = new SMRTargetType(selTarg.planarOffset * 2);
                    tkr.changeTargetType(smr);
                    // Recorded so SetReflectorBackTo3DAndUpdate can return to this reflector when
                    // a 6DoF probe is taken off.
                    lastSet3DReflector = name;
                }
                else if (selTarg.targAtt.targType == targetType.tt_reflector_mirror)
                {
                    MirrorTargetType smm = new MirrorTargetType();
                    tkr.changeTargetType(smm);
                    lastSet3DReflector = name;
                }
                else if (selTarg.targAtt.targType == targetType.tt_reflector_windowed)
                {
                    //Note: Faro Open Platform API wants the ***DIAMETER *** of the smr in Meters, not it's radius
                    WindowedSMRTargetType window = new WindowedSMRTargetType(selTarg.planarOffset * 2);
                    tkr.changeTargetType(window);
                    lastSet3DReflector = name;
                }
                else if (selTarg.targAtt.targType == targetType.tt_6D_Faro6Probe)
                {
                    // The probe manager opens from a 500 ms timer so that it runs off the caller's
                    // thread. The target index and tip are not updated on this path.
                    if (runProbeManager)
                    {
                        runProbeMgrTimer.Interval = 500;
                        runProbeMgrTimer.Elapsed -= OnRunProbeMgrTimer;
                        runProbeMgrTimer.Elapsed += OnRunProbeMgrTimer;
                        runProbeMgrTimer.Start(); //Used to get multi-threading to work with Probe Pop - kludgy, but works!
                        return true;
                    }
                    if (tkr.sixDofEnabled() == false)
                        tkr.changeSixDofEnableState(true);

                    // The probe's radius replaces the 3 mm starting offset only when a probe is
                    // present. probe() is called twice, once to test and once to read.
                    if (tkr.probe() != null)
                        selectableTargs.targets[idx].planarOffset = tkr.probe().getDiameter() / 2;
                }
                else
                {
                    return false;
                }
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                return false;
            }
            catch (JException e)
            {
                string errMsg = e.Message + "Could not set Active Target. FARO.DeviceInterface.JException thrown";
                logger.Debug(errMsg);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                return false;
            }
            catch (Exception except)
            {
                logger.Debug(except.Message);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, except.Message);
                return false;
            }
            this.selectedTargetIdx = idx;
            (_probing as FaroTrackerProbing).OnTipChange(selectableTargs.targets[idx].planarOffset, selectableTargs.targets[idx].name, true, selectableTargs.targets[idx].targAtt);
            return true;
        }

        /// <summary>
        /// Refreshes the 6Probe entry from the attached probe and sends its tip to the probing
        /// view. It returns false when the tracker's current target is not 6DoF or no entry is
        /// named "6Probe". A null probe makes getDiameter throw, and the last catch reports that
        /// and returns false. selectedTargetIdx is not changed here.
        /// </summary>
        public bool GetInfoFromProbeAndUpdate()
        {
            try
            {
                if (tkr.targetType() as SixDofTargetType == null)
                    return false;
                int idx = 0;
                for (int i = 0; i < selectableTargs.targets.Count; i++)
                {
                    if (selectableTargs.targets[i].name == "6Probe")
                    {
                        selectableTargs.SetSelected("6Probe");
                        idx = i;

                        selectableTargs.targets[idx].planarOffset = tkr.probe().getDiameter() / 2;
                        (_probing as FaroTrackerProbing).OnTipChange(selectableTargs.targets[idx].planarOffset, selectableTargs.targets[idx].name, true, selectableTargs.targets[idx].targAtt);
                        return true;
                    }
                }
                return false;
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                return false;
            }
            catch (JException e)
            {
                string errMsg = e.Message + "Could not set Active Target. FARO.DeviceInterface.JException thrown";
                logger.Debug(errMsg);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                return false;
            }
            catch (Exception except)
            {
                logger.Debug(except.Message);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, except.Message);
                return false;
            }

        }

        /// <summary>
        /// Restores the host selection to the last reflector SetActiveTarget set and sends its tip
        /// to the probing view. No target type is sent to the tracker. AProbeChangeListener calls
        /// this after the tracker itself has reported a non-6DoF target.
        /// </summary>
        public void SetReflectorBackTo3DAndUpdate()
        {
            selectableTargs.SetSelected(this.lastSet3DReflector);
            int idx = selectableTargs.GetLastSelectedIndex();
            (_probing as FaroTrackerProbing).OnTipChange(selectableTargs.targets[idx].planarOffset, selectableTargs.targets[idx].name, true, selectableTargs.targets[idx].targAtt);
        }

        /// <summary>
        /// Runs on a timer thread once per Start. It stops the timer so it does not repeat, then
        /// runs the probe management application and waits until it closes. It then reads the probe
        /// diameter and writes the radius into every 6DoF entry, selecting each and sending its
        /// tip. probeMgmntUIRunning is cleared on both the success path and the probe-read failure
        /// path, so AProbeChangeListener handles changes again.
        /// </summary>
        private void OnRunProbeMgrTimer(object sender, EventArgs e)
        {
            runProbeMgrTimer.Stop();
            SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Wait! Popping Faro Probe Management UI.");
            String appName = "TrackerPad";
            String appParams = "-a probe_management";
            RunFaroApplication(appName, appParams, true);
           
            FaroTrackerProbing iProbe = _probing as FaroTrackerProbing;
            
            SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "Wait. Getting Info From 6Probe");

            double probeRad = 0d;
            try
            {
                // Read only after the application has closed, since RunFaroApplication was told to
                // wait.
                probeRad = tkr.probe().getDiameter() / 2;
            }
            catch (Exception except)
            {
                logger.Debug(except.Message);
                probeMgmntUIRunning = false;
                return;
            }
            SendHUDStatusMsg(hudStatusType.waitingForStable);
            logger.Info("PROBE RADIUS = " + probeRad.ToString());
            
            // Every 6DoF entry is updated, and selectedTargetIdx ends on the last one found.
            for (int i = 0; i < selectableTargs.targets.Count; i++)
            {
                if (selectableTargs.targets[i].targAtt.targType == targetType.tt_6D_Faro6Probe)
                {
                    selectableTargs.targets[i].planarOffset = probeRad;
                    selectableTargs.targets[i].radialOffset = probeRad;
                    selectableTargs.SetSelected(selectableTargs.targets[i].name);
                    selectedTargetIdx = i;
                    iProbe.OnTipChange(probeRad, selectableTargs.targets[i].name, true, selectableTargs.targets[i].targAtt);
                    
                }
            }
            
            probeMgmntUIRunning = false;
        }

        /// <summary>
        /// Example: rotations of 180, 90 and 0 degrees give local angles of 0, 0 and 0, so the
        /// result is the 90 degree rotation about global Z alone. Both data listeners pass angles
        /// already converted from radians to degrees.
        /// </summary>
        private NAngleVector Adjust6DMeasRotationAngles(double fRotX, double fRotY, double fRotZ)
        {
            NTransform localTransfX = new NTransform();
            // Maps the tracker's 6DoF angles into the host frame. X is measured from 180, Y is
            // offset by -90 and Z is negated, then the result is rotated 90 degrees about global
            // Z.
            NAngleVector localPt = new NAngleVector((180.0 - fRotX), fRotY - 90.0, -fRotZ);
            localTransfX.SetRotation(localPt);
            NTransform globTransfX = new NTransform(0, 0, 90);
            NTransform cleanedUpTransfX = globTransfX * localTransfX;
            return cleanedUpTransfX.GetRotation();
        }

        /// <summary>
        /// The background listener calls this when the beam returns during a scan. The weather
        /// check comes first, so a temperature change reaches the weather view before measuring
        /// restarts.
        /// </summary>
        public void BeginWaitForStableAndRestartMeas()
        {
            CheckAndSendWeather();
            StartWaitForStableAndRestartMeas();
        }

        /// <summary>
        /// Arms the 2.5 s auto-stop and resets minMotionDistance to 0.05 for the min-motion wait
        /// that follows an auto-stop.
        /// </summary>
        public void StartAutoStopTimer()
        {
            minMotionDistance = 0.05;
            // Removing the handler before adding it keeps the handler subscribed once, even when
            // StartAutoStopTimer is called many times.
            autoStopTimer.Elapsed -= OnAutoStopTimer;
            autoStopTimer.Elapsed += OnAutoStopTimer;
            autoStopTimer.Interval = 2500;
            autoStopTimer.Enabled = true;
        }

        public void StopAutoStopTimer()
        {
            autoStopTimer.Enabled = false;
        }

        /// <summary>
        /// Fires 2.5 s after the last iteration data event, because each data event calls
        /// StopAutoStopTimer and StartAutoStopTimer again. This stops a distance-stepped scan once
        /// the target has held still that long, then waits for motion and stability before starting
        /// again.
        /// </summary>
        private void OnAutoStopTimer(object sender, ElapsedEventArgs e)
        {
            FaroTrackerProbing iProbe = _probing as FaroTrackerProbing;
            if (iProbe != null)
            {
                // The timer acts only while a measurement runs. It then stops the scan, tells the
                // probing view, and hands over to the wait for motion, which ends in the stable
                // wait that restarts measuring.
                if (isMeasuring)
                {
                    StopMeasuring();
                    iProbe?.OnPointScanStopped();
                    StopAutoStopTimer();
                    StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas();
                }
            }

        }

        /// <summary>
        /// Starts the chain that runs after a scan stops. It tells the host the feature is done,
        /// waits until the target has moved, then waits until it is stable and measures again. It
        /// is async void, so callers do not wait for it, and the awaited loop catches its own
        /// exceptions.
        /// </summary>
        public async void StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas()
        {
            SendHUDStatusMsg(hudStatusType.waitingForMove);
            _hostConnectEventHandlers.OnNextFeature();
            // Clears the first loop position so that the next iteration scan records a fresh start
            // point for loop closure.
            firstLoopPosSet = false;

            // minMotionLoopCheck is raised before the await, so a StopWaitForMinMotion call at any
            // later point ends the loop.
            minMotionLoopCheck = true;
            // Reuses the token source unless it has already been cancelled, in which case it is
            // disposed and replaced. A cancelled token would make the first Task.Delay throw at
            // once.
            if (waitForMinMotionTokenSource == null)
                waitForMinMotionTokenSource = new CancellationTokenSource();
            else if (waitForMinMotionTokenSource.IsCancellationRequested)
            {
                waitForMinMotionTokenSource.Dispose();
                waitForMinMotionTokenSource = new CancellationTokenSource();
            }
            await WaitForMinMotionAndThenWaitForStableAndRestartMeas(waitForMinMotionTokenSource.Token);
        }

        /// <summary>
        /// Only lowers the loop flag. The running loop notices it on its next pass and still hands
        /// over to StartWaitForStableAndRestartMeas. CancelWaitForMinMotion ends the chain without
        /// the stable wait.
        /// </summary>
        public void StopWaitForMinMotion()
        {
            minMotionLoopCheck = false;
        }

        /// <summary>
        /// Cancels the token the min-motion loop awaits on. The loop's next Task.Delay then throws,
        /// the three motion flags are cleared and the stable wait is skipped. The empty catch
        /// covers a token source that the cancel handler has already disposed, since Cancel then
        /// throws ObjectDisposedException.
        /// </summary>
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
        /// Loop flag read on every pass of the min-motion loop. Its start method sets it.
        /// StopWaitForMinMotion, StopMeasuring through it, and the loop itself clear it.
        /// </summary>
        private bool minMotionLoopCheck = false;
        /// <summary>
        /// Created with the object. The start method swaps it for a new one after a cancel.
        /// </summary>
        private CancellationTokenSource waitForMinMotionTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Each delay takes ct, so cancellation takes effect within one delay. Clearing
        /// minMotionLoopCheck instead is seen on the next pass.
        /// </summary>
        private async Task WaitForMinMotionAndThenWaitForStableAndRestartMeas(CancellationToken ct )
        {
            try
            {
                logger.Debug(">>>>>>>>>>>>>>>>>entering loop WaitForMinMotionAndThenWaitForStableAndRestartMeas");
                // Waits for the tracker to go idle and the beam to become good, then sets
                // checkMinMotion. From then on the background listener sets minMotionAchieved once
                // the target has moved minMotionDistance from fixedPosForMotionCheck.
                while (minMotionLoopCheck)
                {


                    if (isMeasuring)
                    {
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas to finish WaitForMinMotionAndThenWaitForStableAndRestartMeas");
                        await Task.Delay(50, ct);
                        continue;
                    }

                    // Motion is tested only while the beam reads 0. Statuses 1 and 2 just wait in
                    // 50 ms steps.
                    if (measDataStatusCode == 1 || measDataStatusCode == 2)
                    {
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas status to change from not ready WaitForMinMotionAndThenWaitForStableAndRestartMeas");
                        await Task.Delay(50, ct);
                        continue;
                    }
                    else if (measDataStatusCode != 0)
                    {
                        // A status other than 0, 1 or 2 continues without any await, so this loop
                        // spins without yielding until the status changes.
                        continue;
                    }
                    else
                    {
                        if (minMotionLoopCheck == false)
                            break;

                        if (measDataStatusCode == 1 || measDataStatusCode == 2)
                            continue;
                        else
                        {
                            await Task.Delay(50, ct);
                            // checkMinMotion is set only after the first delay with a good beam,
                            // and it stays set on later passes. So the background listener keeps
                            // updating minMotionAchieved for each 3D point until the loop clears
                            // it.
                            checkMinMotion = true;
                            SendHUDStatusMsg(hudStatusType.waitingForMove);
 
                            if (minMotionLoopCheck == false)
                                break;

                            await Task.Delay(50, ct);
                            // Each pass waits two 50 ms delays, so motion is checked about every
                            // 100 ms while the beam is good.
                            if (minMotionAchieved)
                            {
                                logger.Debug(">>>>>>>>>>>>>>>>>minMotionAchieved loop DONE in WaitForMinMotionAndThenWaitForStableAndRestartMeas");
                                // All three flags are cleared together so that the next min-motion
                                // wait starts from a clean state.
                                minMotionLoopCheck = false;
                                checkMinMotion = false;
                                minMotionAchieved = false;
                                break;
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                }
                logger.Debug(">>>>>>>>>>>>>>>>>WaitForMinMotion ending and calling BeginWaitForStableAndRestartMeas");
                // Once enough motion has been seen, or the loop was stopped from outside, control
                // passes to the stable-wait loop.
                StartWaitForStableAndRestartMeas();
            }
            catch (OperationCanceledException except)
            {
                // Cancellation clears the flags and disposes the token source but leaves the field
                // pointing at it. The next start sees IsCancellationRequested and creates a new
                // one.
                minMotionLoopCheck = false;
                checkMinMotion = false;
                minMotionAchieved = false;
                waitForMinMotionTokenSource.Dispose();
                logger.Debug("WaitForMinMotionAndThenWaitForStableAndRestartMeas Cancelled... " + except.Message);
            }
            catch (Exception except)
            {
                // Any other exception also clears the flags but keeps the token source. Neither
                // catch path starts the stable wait.
                minMotionLoopCheck = false;
                checkMinMotion = false;
                minMotionAchieved = false;
                logger.Debug("WaitForMinMotionAndThenWaitForStableAndRestartMeas Exception..." + except.Message);
            }
        }

        /// <summary>
        /// Shared by every running stable-wait loop, so StopWaitForStable ends all of them on their
        /// next check.
        /// </summary>
        private bool stableLoopCheck = false;
        /// <summary>
        /// Each call starts a new stable-wait loop and does not stop an existing one.
        /// waitForStableTokenSource is never cancelled or replaced in this class. Loops therefore
        /// end only through stableLoopCheck, the single-measurement exit or an exception.
        /// </summary>
        public async void StartWaitForStableAndRestartMeas()
        {
            stableLoopCheck = true;
            // If waitForStableTokenSource is null this returns without a wait, but stableLoopCheck
            // has already been set to true.
            if (waitForStableTokenSource == null)
                return;
            await WaitForLock_Move_Stable_Then_Go(waitForStableTokenSource.Token);
        }

        public void StopWaitForStable()
        {
            stableLoopCheck = false;
        }



        private CancellationTokenSource waitForStableTokenSource = new CancellationTokenSource();

        /// <summary>
        /// One restart cycle. It waits for any measurement to end and for a good beam, then treats
        /// the target as stable after 1.5 s and waits until the background listener reports motion,
        /// then stability. It may hold for the profile's stable time before calling Measure. A
        /// broken beam during the move or stable wait goes back to the top, and the cycle repeats
        /// only in stable-point mode.
        /// </summary>
        private async Task WaitForLock_Move_Stable_Then_Go(CancellationToken ct)
        {
            FaroTrackerProbing iProbe = _probing as FaroTrackerProbing;
            try
            {
                while (stableLoopCheck)
                {

                    //wait for measure to finish
                    if (isMeasuring && measDataStatusCode == 0)
                    {
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas to finish WaitForStableWhileWaitVal");
                        await Task.Delay(50, ct);
                        continue;
                    }

                    //wait for meas status not to be in a bad state
                    if (measDataStatusCode == 2 || measDataStatusCode == 1)
                    {
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas status to change from not ready WaitForStableWhileWaitVal");
                        await Task.Delay(50, ct);
                        continue;
                    }


                    //if data is good, wait for lock onto stable point then wait for move & stable - count time when stable again.
                    if (measDataStatusCode == 0)
                    {
                        SendHUDStatusMsg(hudStatusType.waitingForMove);
                        // Waits 1.5 s after a good beam before setting isStable, so the background
                        // listener's IsStable result can replace this value before the motion wait
                        // tests it.
                        await Task.Delay(1500, ct);
                        isStable = true;

                        // Waits for the target to move: the background listener clears isStable
                        // once the position stops holding still. The loop also ends if the loop is
                        // stopped or the beam breaks (status 1 or 2).
                        while (isStable)
                        {
                            if ((stableLoopCheck == false) || (measDataStatusCode == 2) || (measDataStatusCode == 1))
                                break;

                            await Task.Delay(10, ct);
                        }

                        if (stableLoopCheck == false)
                            break;

                        if ((measDataStatusCode != 2) && (measDataStatusCode != 1))
                        {
                            SendHUDStatusMsg(hudStatusType.waitingForStable);

                            // Waits until the target settles again. The measurement below starts
                            // only after this second stable reading.
                            while (isStable == false)
                            {
                                if ((stableLoopCheck == false) || (measDataStatusCode == 2) || (measDataStatusCode == 1))
                                    break;

                                await Task.Delay(10, ct);
                            }

                            //MEASURE!!

                            if (stableLoopCheck == false)
                                break;

                            if ((measDataStatusCode == 2) || (measDataStatusCode == 1))
                                continue;
                            if ((stableLoopCheck) && (measDataStatusCode == 0))
                            {
                                logger.Debug(">>>>>>>>>>>>>>>>>starting meas WaitForStable");

                                // The profile is looked up by its current name on each cycle, so a
                                // profile change between measurements takes effect on the next
                                // cycle. Scan profiles notify the probing view that a point scan
                                // is starting.
                                InstrumentAction currAction = iProbe?.GetAcquisitionProfiles()?.GetActionByName(iProbe?.GetCurrentAcquisitionProfile());
                                if (currAction?.ActionType == InstrumentAction.AcType.SpatialScan || currAction?.ActionType == InstrumentAction.AcType.TemporalScan)
                                {
                                    iProbe?.OnPointScanStarted();
                                }

                                if (iProbe?.isStablePtMeasuring == true)
                                {
                                    // Stable-point settings come from the profile named "Stable
                                    // Points", and missing parameters fall back to the defaults.
                                    InstrumentAction stabAction = iProbe?.GetAcquisitionProfiles()?.GetActionByName("Stable Points");
                                    ActionParamDoubleWithRange stablSpacePar = stabAction?.GetParameterByName("Stable Space") as ActionParamDoubleWithRange;
                                    // stableSpace and stableTime are read by the background
                                    // listener's IsStable check, so the profile values only apply
                                    // during this wait. They are put back to the defaults after
                                    // it.
                                    stableSpace = (stablSpacePar != null) ? stablSpacePar.value : defaultStableSpace;

                                    ActionParamDoubleWithRange stablTimerPar = stabAction?.GetParameterByName("Stable Time") as ActionParamDoubleWithRange;
                                    stableTime = (stablTimerPar != null) ? stablTimerPar.value : defaultStableTime;
                                    // Converted to milliseconds on the next line. The profile
                                    // value is taken as seconds and falls back to
                                    // defaultStableTime when the parameter is missing.
                                    double stableTimerToWait = (stablTimerPar != null) ? stablTimerPar.value : defaultStableTime;
                                    stableTimerToWait *= 1000;
                                    // When both the profile's stable time and stable space are at
                                    // least the defaults, one default stable time (1000 ms) is
                                    // taken off the wait. Example: a Stable Time of 3.0 s gives
                                    // 3000 - 1000 = 2000 ms of extra wait here.
                                    if ((stableTime >= defaultStableTime) & (stableSpace >= defaultStableSpace))
                                    {
                                        stableTimerToWait = stableTimerToWait - (defaultStableTime * 1000);
                                    }

                                    var stableWatch = new System.Diagnostics.Stopwatch();
                                    stableWatch.Start();
                                    // Runs the remaining stable-time wait, stopping early if the
                                    // target moves, the loop is stopped or the beam breaks; the
                                    // measure below still starts whenever stableLoopCheck is true
                                    // and the beam reads 0.
                                    while ((stableWatch.ElapsedMilliseconds < stableTimerToWait) && (isStable) && (stableLoopCheck) && (measDataStatusCode != 2) && (measDataStatusCode != 1))
                                    {
                                        await Task.Delay(10, ct);
                                    }

                                    stableWatch.Stop();
                                    stableSpace = defaultStableSpace;
                                    stableTime = defaultStableTime;
                                    stableWatch = null;
                                }

                                
                                Measure(currAction);
                                // Repeats only while stable-point mode stays on. Otherwise the
                                // loop ends after one measurement.
                                if (iProbe.isStablePtMeasuring == false)
                                    break;

                                // A short pause before the next cycle checks isMeasuring again,
                                // which ABusyListener sets once the tracker reports the
                                // measurement running.
                                await Task.Delay(50, ct);
                                currAction = null;
                            }
                        }
                    }
                    if (stableLoopCheck == false)
                        break;
                }

                logger.Debug(">>>>>>>>>>>>>>>>>leaving loop WaitForStable");

            }
            catch (OperationCanceledException except)
            {
                logger.Debug("MeasureStablePoint Cancelled... " + except.Message);
            }
            catch (Exception except)
            {
                logger.Debug("MeasureStablePoint Exception..." + except.Message);
            }
        }

        /// <summary>
        /// Blocking form of the same wait-for-move then wait-for-stable sequence, driven by
        /// InsertDelay on the calling thread. It does not measure. It returns where the async loop
        /// would call Measure, or when waitVal is cleared, and reports true only if the beam reads
        /// 0. waitVal is taken by ref, so a change to the caller's variable during the wait is seen
        /// here.
        /// </summary>
        public bool WaitForStableWhileWaitVal(ref bool waitVal)
        {
            try
            {
                
                while (waitVal)
                {
                    if (isMeasuring && measDataStatusCode == 0)
                    {
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas to finish WaitForStableWhileWaitVal");
                        InsertDelay(50);
                        continue;
                    }

                    if (measDataStatusCode == 2 || measDataStatusCode == 1)
                    {
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas status to change from not ready WaitForStableWhileWaitVal");
                        InsertDelay(50);
                        continue;
                    }
                    else if (measDataStatusCode != 0)
                    {
                        continue;
                    }
                    else
                    {
                        if (waitVal == false)
                            break;

                        if (measDataStatusCode == 2 || measDataStatusCode == 1)
                            continue;
                        else
                        {
                            SendHUDStatusMsg(hudStatusType.waitingForMove);
                            InsertDelay(50);

                            // The blocking form waits only 50 ms before forcing isStable, where
                            // the async loop waits 1.5 s.
                            isStable = true;
                            while (isStable)
                            {
                                if (waitVal == false)
                                    break;

                                if (measDataStatusCode == 2 || measDataStatusCode == 1)
                                    break;

                                InsertDelay(10);
                            }

                            if (waitVal == false)
                                break;

                            if (measDataStatusCode != 2 && measDataStatusCode != 1)
                            {
                                SendHUDStatusMsg(hudStatusType.waitingForStable);

                                while (isStable == false)
                                {
                                    if (waitVal == false)
                                        break;

                                    if (measDataStatusCode == 2 || measDataStatusCode == 1)
                                        break;

                                    InsertDelay(10);
                                }

                                //MEASURE!!
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception except)
            {
                logger.Debug("WaitForStableWhileWaitVal Exception..." + except.Message);
            }

            // The HUD is set to the beam state on every exit, including after an exception.
            UpdateHUDStatusBeamState();
            logger.Debug(">>>>>>>>>>>>>>>>>DONE WaitForStableWhileWaitVal");

            return measDataStatusCode == 0;
        }

        /// <summary>
        /// Builds a MeasureCfg for the profile type and starts a foreground measurement. Single and
        /// stable points take Samples readings through a StdDevFilter over Samples / Frequency
        /// seconds. Spatial scans take one point through an AverageFilter for each Increment of
        /// travel. Temporal scans take one point through a NullFilter every 1 / Frequency seconds.
        /// isMeasuring is not set here; ABusyListener sets it when the tracker reports the
        /// measurement running.
        /// </summary>
        public bool Measure(InstrumentAction profile)
        {
            // Only reports MEAS_POINT if a measurement is already running, and never starts a
            // second one.
            if (isMeasuring)
            {
                SendHUDStatusMsg(hudStatusType.measuring);
                return true;
            }

            MeasureCfg cfg = null;

            if (profile.ActionType == InstrumentAction.AcType.SinglePt)
            {
                ActionParamInt samplesParam = profile.GetParameterByName("Samples") as ActionParamInt;
                ActionParamDoubleWithRange frequency = profile.GetParameterByName("Frequency") as ActionParamDoubleWithRange;

                StdDevFilter stdFilter = new StdDevFilter();
                NullStartTrigger nullStart = new NullStartTrigger();
                // The interval equals Samples / Frequency. Example: 100 samples at 1000 Hz gives
                // 0.1. The division uses samplesParam before the null check on the next line.
                IntervalTrigger intervalcont = new IntervalTrigger(samplesParam.value / frequency.value);
                if (samplesParam != null)
                    cfg = new MeasureCfg(samplesParam.value, stdFilter, nullStart, intervalcont);
            }
            if (profile.ActionType == InstrumentAction.AcType.StablePt)
            {
                InstrumentAction stable = (_probing as FaroTrackerProbing)?.GetAcquisitionProfiles()?.
                                                GetActionByType(InstrumentAction.AcType.SinglePt);
                // One stable point borrows the Samples and Frequency settings of the
                // JUST_ONE_POINT profile, and returns false when that profile is missing.
                if (stable?.ActionType != InstrumentAction.AcType.SinglePt)
                    return false;
                
                ActionParamInt samplesParam = stable?.GetParameterByName("Samples") as ActionParamInt;
                ActionParamDoubleWithRange frequency = stable?.GetParameterByName("Frequency") as ActionParamDoubleWithRange;

                StdDevFilter stdFilter = new StdDevFilter();
                NullStartTrigger nullStart = new NullStartTrigger();
                IntervalTrigger intervalcont = new IntervalTrigger(samplesParam.value / frequency.value);
                if (samplesParam != null)
                    cfg = new MeasureCfg(samplesParam.value, stdFilter, nullStart, intervalcont);
            }

            // Single and stable points keep an event rate of 1.
            int rate = 1;
            if (profile.ActionType == InstrumentAction.AcType.SpatialScan)
            {
                ActionParamDoubleWithRange incParam = profile.GetParameterByName("Increment") as ActionParamDoubleWithRange;

                AverageFilter averageFilter = new AverageFilter();
                NullStartTrigger nullStart = new NullStartTrigger();
                DistanceTrigger distance = new DistanceTrigger(incParam.value);
                cfg = new MeasureCfg(1, averageFilter, nullStart, distance);

                // loopCheckOn is cleared first so that a previous profile's loop closure never
                // carries over.
                loopCheckOn = false;
                // With loop closure on, the rate stays 1, so each step point arrives in its own
                // event.
                ActionParamBool loopParameter = profile.GetParameterByName("Loop to Iterate for SMR") as ActionParamBool;
                if (loopParameter?.value == true)
                {
                    ActionParamDoubleWithRange closeDistance = profile.GetParameterByName("Increment") as ActionParamDoubleWithRange;
                    if (closeDistance != null)
                    {
                        // The loop-closure distance is the step increment. Example: a 0.0015 m
                        // step is below 0.002, so the closure distance becomes 0.003 m.
                        loopVal = closeDistance.value;
                        loopCheckOn = true;

                        //For small step sizes, expand the loop closing distance for stability
                        if (loopVal < 0.002)
                            loopVal = 2 * loopVal;
                    }
                }
                else
                {
                    // Converts the step from meters to inches. Example: a 0.001 m step is about
                    // 0.03937 in, so rate = (int)(0.10 / 0.03937) = 2 points per event. A step of
                    // 0.1 in or more gives a rate below 1, which is raised to 1.
                    double inches = (incParam.value * 1000.0) / 25.4;
                    rate = (int)(0.10 / inches);
                    if (rate < 1)
                        rate = 1;
                }
            }
            if (profile.ActionType == InstrumentAction.AcType.TemporalScan)
            {
                ActionParamDoubleWithRange frequency = profile.GetParameterByName("Frequency") as ActionParamDoubleWithRange;
 
                NullFilter nullFilter = new NullFilter();
                NullStartTrigger nullStart = new NullStartTrigger();
                // Example: 100 Hz gives an interval of 0.01 s. Since that is at least 60 Hz, the
                // rate is (int)(100 / 60) = 1 point per event.
                IntervalTrigger intervalcont = new IntervalTrigger(1/frequency.value);

                rate = 1;
                // Groups points per event once the rate reaches 60 Hz. Example: 250 Hz gives
                // (int)(250 / 60) = 4 points per event. Below 60 Hz there is one point per event.
                if (frequency.value >= 60)
                {
                    rate = (int)(frequency.value / 60.0);
                    if (rate < 1)
                        rate = 1;
                }
                
                // If the profile type matches none of the branches above, cfg stays null and is
                // still passed to startMeasurePoint.
                cfg = new MeasureCfg(1, nullFilter, nullStart, intervalcont);
            }

            try
            {
                // The rate is set before starting, so the foreground listener reads back the same
                // value to size each readMeasurePointData call.
                tkr.setMeasureEventRate(rate);
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
                return false;
            }
            catch (JException e)
            {
                string errMsg = e.Message + " Could not set measure event rate to 1. FARO.DeviceInterface.JException thrown";
                logger.Debug(errMsg);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                return false;
            }
            catch (Exception except)
            {
                logger.Debug(except.Message);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, except.Message);
                 return false;
            }

            try
            {
                tkr.startMeasurePoint(cfg);
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                return false;
            }
            catch (JException e)
            {
                string errMsg = e.Message + " Could not start measurement. FARO.DeviceInterface.JException thrown";
                logger.Debug(errMsg);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                 return false;
            }
             catch (Exception except)
            {
                logger.Debug(except.Message);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, except.Message);
                 return false;
            }
            // Success only means the start command was accepted, and the measuring HUD state is
            // sent before any data arrives.
            SendHUDStatusMsg(hudStatusType.measuring);

            return true;
            
        }

        /// <summary>
        /// Stops a running foreground measurement and resets the add-in's measuring state. An SDK
        /// failure returns false before any of the reset below.
        /// </summary>
        public bool StopMeasuring()
        {
            if(isMeasuring)
            {
                try
                {
                    tkr.stopMeasurePoint();
                }
                catch (TrackerException trex)
                {
                    logger.Debug(trex.getText());
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                     return false;
                }
                catch (JException e)
                {
                    string errMsg = e.Message + " Could not stop measurement. FARO.DeviceInterface.JException thrown";
                    logger.Debug(errMsg);
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                    return false;
                }
                catch (Exception except)
                {
                    logger.Debug(except.Message);
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, except.Message);
                     return false;
                }
            }
            
            // This cleanup runs whether or not a measurement was active. So StopMeasuring also
            // ends a pending min-motion loop, which then passes on to the stable wait.
            StopWaitForMinMotion();
            StopAutoStopTimer();

            isMeasuring = false;
            wasMeasuring = false;
            return true;
        }

        /// <summary>
        /// Only the SDK abort is sent. The add-in's flags and wait loops are not touched here.
        /// </summary>
        public bool AbortAction()
        {
            try
            {
                tkr.abort();
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                return false;
            }
            catch (JException e)
            {
                string errMsg = e.Message + " Could not abort tracker action. FARO.DeviceInterface.JException thrown";
                logger.Debug(errMsg);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                 return false;
            }
            catch (Exception except)
            {
                logger.Debug(except.Message);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, except.Message);
                 return false;
            }
            return true;
        }

        public override UnitsProfile GetInstrumentUnitsProfile()
        {
            return new UnitsProfile()
            {
                AngleUnits = UnitOfAngle.UnitType.Degree,
                LengthUnits = UnitOfLength.UnitType.Inch,
                TemperatureUnits = UnitOfTemperature.UnitType.Fahrenheit,
                PressureUnits = UnitOfPressure.UnitType.Kilopascal,
            };
        }

        /// <summary>
        /// Returns true once connected, with a list that may be empty. Example: version 1.7 or 2.0
        /// adds the serial number, and 1.6 does not. Any exception returns false with a null list.
        /// </summary>
        public override bool GetSystemInfo(out List<string> sysInfo)
        {
            sysInfo = null;
            if (!isConnected) return false;

            try
            {
                if (tkr == null) { return false; }
                sysInfo = new List<string>();

                // They added getSerialNumber() in 3.7
                if (tkr.version().majorNumber() > 1 || tkr.version().minorNumber() >= 7)
                {
                    sysInfo.Add("Tracker S/N " + tkr.getSerialNumber());
                }
                return true;
            }
            catch (Exception except)
            {
                logger.Debug("GetSystemInfo Exception..." + except.Message);
                sysInfo = null;
                return false;
            }
        }

        /// <summary>
        /// Automation mode is not supported, so this always returns false.
        /// </summary>
        public override bool SetAutomationMode(bool on)
        {
            return false;
        }

        /// <summary>
        /// Lists the settings the host may show: active seek when the tracker supports it, the
        /// gesture toggle when gestures are available, and every application name. ShowSettings
        /// must receive these names back unchanged. tkr is used without a null check, so this needs
        /// a created tracker.
        /// </summary>
        public override bool HasSettingsToShow(out List<string> settingsNames)
        {
            settingsNames = new List<string>();
            if (tkr.isFollowMeCapable())
            {
                settingsNames.Add("Set Active Seek Radius");
            }

            if (tkr.gesturesCapable())
            {
                settingsNames.Add("Toggle Find Me (Gestures)");
            }

            String[] apps = GetAvailableFaroApplications();
            //Convert to List<String>
            settingsNames.AddRange(apps);

            return settingsNames.Count > 0;
        }

        /// <summary>
        /// Dispatches a name from HasSettingsToShow. The two fixed strings are matched exactly, and
        /// any other name is started as a tracker application without waiting.
        /// </summary>
        public override bool ShowSettings(string settingsName, out InstrumentAction results)
        {
            if (settingsName == "Set Active Seek Radius")
            {
                // Simply hijack the action infrastructure to create the user interface and return it to the host
                InstrumentAction action = new InstrumentAction(InstrumentAction.AcType.Custom);
                action.name = "Active Seek";
                double radiusVal = tkr.getFollowMeSearchRadius();
                // The range is 0 to 10 in length units. The host edits the value and returns it
                // through ApplyUIwithOkButton.
                ActionParamDoubleWithRange radius = new ActionParamDoubleWithRange("Radius", radiusVal, 0, 10, InstrumentActionParameter.UnitType.length);
                action.parameters.Add(radius);

                _hostConnectEventHandlers.OnPopUIwithOkButton(action, "Set Active Seek Radius");
            }
            else if (settingsName == "Toggle Find Me (Gestures)")
            {
               if (tkr.gestureRecognitionOn() == true)
                {
                    tkr.changeGestureState(false);
                }
                else
                {
                    tkr.changeGestureState(true);
                }
            }
            else
            {
                RunFaroApplication(settingsName, "");
            }

            // results is always null and the return value is always true. Any SDK exception above
            // is not caught here and reaches the caller.
            results = null;
            return true;
        }

        /// <summary>
        /// Only the "Active Seek" dialog is handled, and only when it was closed with OK; other
        /// names are ignored.
        /// </summary>
        public override void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK)
        {
            if (settings.name == "Active Seek")
            {
                if (!closedWithOK)
                    return;

                ActionParamDoubleWithRange radiusParm = settings.GetParameterByName("Radius") as ActionParamDoubleWithRange;
                if (radiusParm != null)
                {
                    try
                    {
                        tkr.changeFollowMeSearchRadius(radiusParm.value);
                    }
                    catch (TrackerException trex)
                    {
                        logger.Debug(trex.getText());
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                    }
                    catch (JException e)
                    {
                        string errMsg = e.Message + "Could not set Active Seek Radius. FARO.DeviceInterface.JException thrown";
                        logger.Debug(errMsg);
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                    }
                    catch (Exception except)
                    {
                        logger.Debug(except.Message);
                        SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Could not set Active Seek Radius. " + except.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Restarts measuring after Home. It runs once on a thread-pool thread, blocks in
        /// InsertDelay while it polls isStable, then turns off stable-point mode and asks the
        /// probing view to measure its current profile.
        /// </summary>
        private void ReMeasTimerCallback(Object state)
        { 
             _reMeasTimer.Dispose();
 
            // Polls every 10 ms for up to 300 tries (about 3 s) for the target to be stable again
            // after homing. It gives up if the beam is not good.
            int max = 300;
            int count = 0;
            while (!isStable)
            {
                InsertDelay(10);

                if (measDataStatusCode != 0)
                    return;

                count++;
                if (count >= max)
                    return;
            }
            
            FaroTrackerProbing iProbe = _probing as FaroTrackerProbing;
            if (iProbe != null)
            {
                iProbe.isStablePtMeasuring = false;
                iProbe.Measure(iProbe.GetCurrentAcquisitionProfile());
            }
            
        }

        /// <summary>
        /// Home sets this only when a measurement was interrupted, and the callback disposes it.
        /// </summary>
        System.Threading.Timer _reMeasTimer;
        public override bool HasHomeCommand()
        {
            return true;
        }

        /// <summary>
        /// Homes the tracker, stopping any measurement first and scheduling a re-measure 2 s later
        /// if one was running. The motors-on step runs outside the try, so its exceptions reach the
        /// caller. The success path and every caught failure end with the waitingForStable HUD
        /// state.
        /// </summary>
        public override bool Home()
        {
            SendHUDStatusMsgwGenStatStrg(hudStatusType.warning,"Homing");
            if (!tkr.motorsOn())
            {
                tkr.setBlocking(true);
                tkr.changeMotorState(true);
                tkr.setBlocking(false);
            }
            
            try
			{
				FaroTrackerProbing iProbe = _probing as FaroTrackerProbing;
				bool isMeasuringSomething = (iProbe.isStablePtMeasuring) || (this.isMeasuring);
				if (isMeasuringSomething)
					StopMeasuring();

				tkr.setBlocking(true);
				// The finally puts the tracker back in non-blocking mode even when home throws,
				// before the outer catch reports the error.
				try
				{
					tkr.home(false);
				}
				finally
				{
					tkr.setBlocking(false);
				}
				
				if (isMeasuringSomething)
				{
					// The measurement that homing interrupted is restarted 2 s after homing. The
					// long period keeps it one-shot, since the callback disposes the timer.
					_reMeasTimer = new System.Threading.Timer(ReMeasTimerCallback, this, 2000, 1000000);
				}
			}		
			catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
                SendHUDStatusMsg(hudStatusType.waitingForStable);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                return false;
            }
            catch (JException e)
            {
                string errMsg = e.Message + "Could not Home tracker. FARO.DeviceInterface.JException thrown";
                logger.Debug(errMsg);
                SendHUDStatusMsg(hudStatusType.waitingForStable);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                return false;
            }
            catch (Exception except)
            {
                logger.Debug(except.Message);
                SendHUDStatusMsg(hudStatusType.waitingForStable);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, except.Message);
                return false;
            }

            SendHUDStatusMsg(hudStatusType.waitingForStable);
            return true;
        }

         public override bool Disconnect()
        {
            try
            {
                RemoveListeners();
                tkr?.disconnect();
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                // Disconnect reports success even when listener removal or disconnect throws.
                return true;
            }
            catch (JException e)
            {
                string errMsg = e.Message + "RemoveListeners, FARO.DeviceInterface.JException thrown";
                logger.Debug(errMsg);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                return true;
            }
            catch (Exception except)
            {
                logger.Debug(except.Message);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, except.Message);
                return true;
            }

            return true;
        }

        /// <summary>
        /// Returns the tracker image from the project's resources for the host to show.
        /// </summary>
        public override ImageTransferWrapper GetBitmap()
        {
            return new ImageTransferWrapper(Properties.Resources.Faro_Tracker_Vantage);
        }

        /// <summary>
        /// Each sub-view is created with the add-in and never reassigned, so these getters return
        /// the same object on every call.
        /// </summary>
        public override ProbeAddInView GetProbingInterface()
        {
            return _probing; // this may be null if the instrument does not support probing
        }

        public override ScannerAddInView GetScanningInterface()
        {
            return null;
        }

        public override DriveAddInView GetDrivingInterface()
        {
            return _driving; // this may be null if the instrument does not support drive
        }
        
        public override WeatherStationAddInView GetWeatherStationInterface()
        {
            return _weather; // this may be null if the instrument does not have a weather station
        }

        public override LevelAddInView GetLevelInterface()
        {
            return _level; // this may be null if the instrument does not have a leveling interface
		}

        public override RemoteGuiAddInView GetRemoteGuiInterface()
        {
            return null; // this may be null if the instrument does not have a remoting UI interface
        }

        public override ModelAddInView GetModelingInterface()
        {
            return _modeling; // this may be null if the instrument does not have a moving graphical model
        }

        public override System.Windows.FrameworkElement GetAddInUI()
        {
            return null;
            
        }

        /// <summary>
        /// Switches the probing view to a named acquisition profile. An unknown name returns false
        /// and leaves the current profile. The wait loops and data listeners look the profile up by
        /// this current name each time.
        /// </summary>
        public bool SetActiveAcProfile(string acProfileName)
        {
            FaroTrackerProbing iProbe = _probing as FaroTrackerProbing;
            if (!iProbe.GetAcquisitionProfiles().HasActionByName(acProfileName))
                return false;

            iProbe.SetCurrentAcquisitionProfile(acProfileName);

            return true;
        }


        /// <summary>
        /// Reads air pressure, humidity and temperature from the tracker, plus a material
        /// temperature when one is returned. weather is always a new record named for this source,
        /// even when the read fails, and it is filled only while connected.
        /// </summary>
        public bool ReadWeather(out WeatherStationData weather)
        {
            weather = new WeatherStationData();
            weather.sourceName = "Faro Tracker Weather";
            if (!isConnected)
                return false;

            try
            {
                WeatherInformation conditions = tkr.getWeatherInfo();
                weather.pressure.Value = conditions.getAirPressure();
                // Humidity from the tracker is a fraction and is scaled to percent here.
                weather.humidity.Value = conditions.getHumidity() * 100;
                weather.temperature.Value = conditions.getAirTemperature();

                MaterialTemperatureData temp = tkr.measureMaterialTemperature();
                if (temp == null)
                {
                    // partTemperature is set to null when no material sensor reading is returned,
                    // so code that later sets its Value has to expect that.
                    weather.partTemperature = null;
                }
                else
                {
                    weather.partTemperature.Value = temp.temperature();
                }

                return true;
            }
            catch (TrackerException trex)
            {
                logger.Debug(trex.getText());
                return false;
            }
            catch (JException e)
            {
                string errMsg = e.Message + " Could not read weather information. FARO.DeviceInterface.JException thrown";
                logger.Debug(errMsg);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, errMsg);
                return false;
            }
            catch (Exception except)
            {
                logger.Debug(except.Message);
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, except.Message + " Could not read weather information.");
                 return false;
            }
        }
        
        /// <summary>
        /// Example: a previous 20.00 and a new 20.04 are not sent, but 20.10 is. ws is replaced on
        /// every call, so the comparison is with the previous reading rather than the last one
        /// sent. While reads succeed, readings that each rise 0.04 above the last are never
        /// forwarded.
        /// </summary>
        public void CheckAndSendWeather()
        {
            FaroTrackerWeather wsencoder = _weather as FaroTrackerWeather;
            WeatherStationData wsold = ws;
            bool gotWeather = ReadWeather(out ws);
            // Weather is forwarded only when the air temperature changed by more than 0.05 units.
            if (gotWeather && Math.Abs(ws.temperature.Value - wsold.temperature.Value) > 0.05)
            {
                wsencoder.OnWeatherConditionsChanged(ws);
            }
        }

        public void InsertDelay(int ms)
        {
            // Blocks the calling thread until a timer fires. The async loops use Task.Delay
            // instead so that they stay cancellable.
            var waiter = new AutoResetEvent(false);
            // Elapsed runs on a thread-pool thread, so the wait does not depend on the calling
            // thread. The timer is disposed after the first signal, which ends its repeating.
            var timer = new System.Timers.Timer(ms);
            
            timer.Elapsed += (object sender, ElapsedEventArgs args) =>
            {
                waiter.Set();
            };

            timer.Start();
            waiter.WaitOne();
            timer.Dispose();
        }

        /// <summary>
        /// Static so the nested listener classes log through FaroTrackerAddIn.logger.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("FaroTrackerAddIn");

        //***************Listeners************************

        internal class TrackerConnectListener : ConnectListener
        {
            FaroTrackerAddIn parent = null;

            public TrackerConnectListener(FaroTrackerAddIn _parent)
            {
                parent = _parent;
                
            }
      
            /// <summary>
            /// Maps a connection event to the connected or notReady HUD state.
            /// </summary>
            public override void connectionChanged(ConnectEvent cEvent)
            {
                if (cEvent.isConnected())
                {
                    parent.SendHUDStatusMsg(hudStatusType.connected);
                }
                else
                {
                    parent.SendHUDStatusMsg(hudStatusType.notReady);
                }
            }
        }

        /// <summary>
        /// Turns command completions into the eProcWaiting result and shows other failures on the
        /// HUD.
        /// </summary>
        internal class TrackerCmdCompleteListener : CommandCompleteListener
        {
            FaroTrackerAddIn parent = null;
            bool showExp = false;
            public TrackerCmdCompleteListener(FaroTrackerAddIn _parent)
            {
                parent = _parent;

            }

            public void showCmdCompleteExp(bool flag)
            {
                showExp = flag;
            }

            /// <summary>
            /// Example: an aborted command while eProcWaiting is pw_waiting sets pw_doneabort, and
            /// the final check leaves it because it is no longer pw_waiting. A completion with no
            /// exception while waiting goes straight to pw_donesuccess.
            /// </summary>
            public override void commandComplete(CommandCompleteEvent cmdCompleteEvent)
            {
                TrackerException trackerEx = cmdCompleteEvent.getRelatedException();
                if (trackerEx != null)
                {
                    string text = trackerEx.getText();
                    try
                    {
                        // The related exception is thrown again so that catch order can tell an
                        // abort from other failures. AbortedException must stay first, because it
                        // would also match TrackerException.
                        throw trackerEx;
                    }
                    catch (AbortedException )
                    {
                        FaroTrackerAddIn.logger.Trace("commandComplete - aborted");
                        text = trackerEx.getText();  
                        if (parent.eProcWaiting == procWaitStatus.pw_waiting)
                        {
                            parent.eProcWaiting = procWaitStatus.pw_doneabort;
                        }
                    }
                    catch (TrackerException )
                    {
                        FaroTrackerAddIn.logger.Trace("commandComplete - failed");
                        text = trackerEx.getText();
                        if (parent.eProcWaiting == procWaitStatus.pw_waiting)
                        {
                            parent.eProcWaiting = procWaitStatus.pw_donefail;
                        }
                        else
                        {
                            // Failures with these two texts are never shown on the HUD when no
                            // wait is in progress.
                            if (!text.Contains("Sensor not found"))
                            {
                                if (!text.Contains("223 Video port closed"))
                                {
                                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, text);
                                }
                            }
                        }
                    }
                }

                // Any completion with no wait failure recorded ends an in-progress wait as a
                // success.
                if (parent.eProcWaiting == procWaitStatus.pw_waiting)
                {
                    FaroTrackerAddIn.logger.Trace("commandComplete - succeeded");
                    parent.eProcWaiting = procWaitStatus.pw_donesuccess;
                }
            }
        }
        
        /// <summary>
        /// Watches tracker status events and reports one of them on the HUD.
        /// </summary>
        internal class TrackerStatuslistener : StatusListener
        {
            FaroTrackerAddIn parent = null;
            FaroTrackerProbing iProbe;

            public TrackerStatuslistener(FaroTrackerAddIn _parent)
            {
                parent = _parent;
                iProbe = parent._probing as FaroTrackerProbing;
            }

            public override void statusChanged(StatusEvent statusEvent)
            {
                Status tkrStatus = statusEvent.getStatus();
                // Status code 6 with state true reports "Motors Off" as a serious error.
                if (tkrStatus.getCode() == 6)
                {
                    bool onOrOff = tkrStatus.getState();
                    if (onOrOff == true)
                        parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Motors Off"); 
                }
            }
        }
        
        /// <summary>
        /// Keeps the host selection in step when the tracker reports a reflector change with code
        /// 4. SMR and windowed SMR entries are matched by diameter, and a mirror by type alone. A
        /// change to a 6DoF target, or to a size with no entry, leaves the selection as it was.
        /// </summary>
        internal class TrackerChangelistener : ChangeListener
        {
            FaroTrackerAddIn parent = null;
            FaroTrackerProbing iProbe;

            public TrackerChangelistener(FaroTrackerAddIn _parent)
            {
                parent = _parent;
                iProbe = parent._probing as FaroTrackerProbing;
            }

            public override void changeOccurred(ChangeEvent changeEvent)
            {
                 if(iProbe == null)
                    return;

                Change change = changeEvent.getChange();
                int changeCode = change.getCode();

                if (changeCode == 4)
                {
                    TargetType tgType = (TargetType)(Object)change.getRelatedData();
                    if((tgType as SMRTargetType) != null)
                    {
                        SMRTargetType smrTarg = (SMRTargetType)(Object)tgType;
                        if(smrTarg != null)
                        {
                            double diameter = smrTarg.getDiameter();
                            for(int i = 0; i < parent.selectableTargs.targets.Count; i++)
                            {
                                if(parent.selectableTargs.targets[i].targAtt.targType == targetType.tt_reflector_default)
                                {
                                    // A reflector is matched by exact equality of the diameter in
                                    // meters, so a target whose offset was rounded or computed
                                    // differently is not matched.
                                    if(parent.selectableTargs.targets[i].planarOffset * 2 == diameter)
                                    {
                                        parent.selectedTargetIdx = i;
                                        parent.selectableTargs.SetSelected(parent.selectableTargs.targets[i].name);
                                        iProbe.OnTipChange(diameter / 2, parent.selectableTargs.targets[i].name, true, parent.selectableTargs.targets[i].targAtt);
                                        break;
                                    }
                                }
                            }
                            
                        }
                    }
                    else if ((tgType as MirrorTargetType) != null)
                    {
                        // The first mirror entry is taken, with a zero tip offset.
                        MirrorTargetType mirr = (MirrorTargetType)(Object)tgType;
                        if(mirr != null)
                        {
                            for(int i = 0; i < parent.selectableTargs.targets.Count; i++)
                            {
                                 if(parent.selectableTargs.targets[i].targAtt.targType == targetType.tt_reflector_mirror)
                                {
                                    parent.selectedTargetIdx = i;
                                    parent.selectableTargs.SetSelected(parent.selectableTargs.targets[i].name);
                                    iProbe.OnTipChange(0.0, parent.selectableTargs.targets[i].name, true, parent.selectableTargs.targets[i].targAtt);
                                    break;
                                }
                            }
                        }
                    }
                    else if((tgType as WindowedSMRTargetType) != null)
                    {
                        WindowedSMRTargetType windTarg = (WindowedSMRTargetType)(Object)tgType;
                        if(windTarg != null)
                        {
                             double diameter = windTarg.getDiameter();
                            for(int i = 0; i < parent.selectableTargs.targets.Count; i++)
                            {
                                if(parent.selectableTargs.targets[i].targAtt.targType == targetType.tt_reflector_windowed)
                                {
                                    if(parent.selectableTargs.targets[i].planarOffset * 2 == diameter)
                                    {
                                        parent.selectedTargetIdx = i;
                                        parent.selectableTargs.SetSelected(parent.selectableTargs.targets[i].name);
                                        iProbe.OnTipChange(diameter / 2, parent.selectableTargs.targets[i].name, true, parent.selectableTargs.targets[i].targAtt);
                                        break;
                                    }
                                }
                            }
                            
                        }
                    }
                }
            } 
        }

        /// <summary>
        /// Shows the text of a completed command's exception on the HUD, and treats aborts and
        /// other failures alike.
        /// </summary>
        internal class SearchCmdCompleteListener : CommandCompleteListener
        {
            FaroTrackerAddIn parent = null;

            public SearchCmdCompleteListener(FaroTrackerAddIn _parent)
            {
                parent = _parent;
            }

            public override void commandComplete(CommandCompleteEvent cmdCompleteEvent)
            {
               TrackerException trackerEx =  cmdCompleteEvent.getRelatedException();
                // getText is called on the related exception without a null check, unlike the
                // other command listeners.
                String text = trackerEx.getText();

                    try
                    {
                        throw trackerEx;
                    }
                    catch (AbortedException e)
                    {
                       text = e.getText();
                       parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, text);
                    }
                    catch (TrackerException e)
                    {
                        text = e.getText();
                        parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, text);
                    }
               
            }
        }

        /// <summary>
        /// Sends the application's name as a general status on every state change, whether it
        /// started or stopped.
        /// </summary>
        internal class TrackerApplicationListener : ApplicationListener
        {
            FaroTrackerAddIn parent = null;

            public TrackerApplicationListener(FaroTrackerAddIn _parent)
            {
                parent = _parent;
            }

            public override void stateChanged(ApplicationEvent appEvent)
            {
                String appName = appEvent.getAppName();
                appEvent.isAppRunning();
                parent.SendGeneralStatusMsg(appName);
            }
        }

        /// <summary>
        /// A failed command is shown on the HUD and leaves this listener registered.
        /// </summary>
        internal class ForegndCmdCompleteListener : CommandCompleteListener
        {
            FaroTrackerAddIn parent = null;

            public ForegndCmdCompleteListener(FaroTrackerAddIn _parent)
            {
                parent = _parent;
            }

            public override void commandComplete(CommandCompleteEvent cmdCompleteEvent)
            {
               cmdCompleteEvent.getSource();
               TrackerException trackerEx = cmdCompleteEvent.getRelatedException();
               if (trackerEx != null)
               {
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trackerEx.getText());
               }
                else
                {
                    // This listener removes itself after the first command that completes without
                    // an exception.
                    FaroTrackerAddIn.tkr.removeCommandCompleteListener(parent.foregndCmdCompleteListener);
                }
            }
        }

        /// <summary>
        /// Receives the foreground measurement batches that Measure starts.
        /// </summary>
        internal class TrackerMeasureDataListener : MeasureDataListener
        {
            FaroTrackerAddIn parent = null;
            FaroTrackerProbing iProbe = null;

            public TrackerMeasureDataListener(FaroTrackerAddIn _parent)
            {
                parent = _parent;
                iProbe = parent._probing as FaroTrackerProbing;
            }

            /// <summary>
            /// Reads a batch sized by the current event rate and handles each point in order. Good
            /// points (status 0) are converted to degrees and Cartesian form and sent to the
            /// probing view as 3D or 6DoF measurements. Single and stable points carry a tolerance
            /// and end the measurement after their first point, good or not. Spatial scans also run
            /// loop closure per point, then record the motion reference and re-arm auto-stop after
            /// the batch.
            /// </summary>
            public override void dataAvailable(MeasureDataEvent dataEvent)
            {
                if (iProbe == null)
                    return;

                JObjectArray array = null;
                MeasurePointData cmdData = null;

                Measurement meas = new Measurement();

                try
                {
                    int usePointsRate = FaroTrackerAddIn.tkr.getMeasureEventRate();
                    array = FaroTrackerAddIn.tkr.readMeasurePointData(usePointsRate);

                    if (array != null)
                    {
                        InstrumentAction currAction = iProbe?.GetAcquisitionProfiles()?.GetActionByName(iProbe?.GetCurrentAcquisitionProfile());

                        NVectorSpheric pos = new NVectorSpheric();
                        int count = array.numElements;

                        if (count > 0)
                        {
                            // One time stamp serves the whole batch, and each point adds only its
                            // sub-second offset.
                            DateTime dateTime = DateTime.Now;
                            bool alreadyLooped = false;
                            
                            for (int i = 0; i < count; ++i)
                            {
                                cmdData = (MeasurePointData)array.getElement(i);
                                if ((cmdData != null) && (cmdData.status() == 0))
                                {
                                    pos.r = cmdData.distance();
                                    // Converts radians to degrees by dividing by pi/180.
                                    pos.theta = cmdData.azimuth() / (Math.PI / 180.0);
                                    pos.phi = cmdData.zenith() / (Math.PI / 180.0);

                                    FaroTrackerAddIn.logger.Info("Meas Pos: r=" + pos.r.ToString() + " theta=" + pos.theta.ToString() + " phi=" + pos.phi.ToString());
                                    //modification for 6D angle return
                                    NAngleVector rotations = new NAngleVector();
                                    if (cmdData.sixDofData())
                                    {
                                        rotations = parent.Adjust6DMeasRotationAngles((cmdData.rotationA() / (Math.PI / 180.0)),
                                            (cmdData.rotationB() / (Math.PI / 180.0)),
                                            (cmdData.rotationC() / (Math.PI / 180.0)));
                                    }

                                    // Only the fractional seconds of the device time stamp are
                                    // added to the current time. Example: 12.347 s adds 347 ms.
                                    double dTickSec = cmdData.time();
                                    double dblSec = Math.Truncate(dTickSec);
                                    double dTicks = dTickSec - dblSec;
                                    dTicks *= 1000.0;
                                    DateTime pointTime = dateTime.AddMilliseconds((int)dTicks);

                                    NUnitVector approach = MeasurementUtilities.GetApproachVector(pos.GetCartesian(), .004);

                                    // Scans send no tolerance. Only single and stable points get
                                    // one, from the point statistics.
                                    double? posTol = null;
                                    
                                    if (currAction?.ActionType == InstrumentAction.AcType.SinglePt || currAction?.ActionType == InstrumentAction.AcType.StablePt)
                                    {
                                        MeasurePointStdDev statistics = (MeasurePointStdDev)cmdData.statistics();
                                        double distStdDev = statistics.distanceStdDev();

                                        double eastComp = Math.Sin(statistics.azimuthStdDev());
                                        double northComp = Math.Sin(statistics.zenithStdDev());

                                        // The tolerance combines sin(azimuth std dev), sin(zenith
                                        // std dev) and the distance std dev in quadrature. The
                                        // angle terms are unitless sines, not scaled by range.
                                        posTol = Math.Sqrt(eastComp * eastComp + northComp * northComp + distStdDev * distStdDev);
                                        // Single and stable points are stamped with the time they
                                        // were processed, replacing the batch time plus offset.
                                        pointTime = DateTime.Now;
                                    }

                                    if (cmdData.sixDofData())
                                    {
                                        NTransform trans = new NTransform();
                                        trans.SetRotation(rotations);
                                        trans.SetTranslation(pos.GetCartesian());
                                        meas.Add6dProbeMeas(trans, approach, pointTime, null, null, null, posTol, null);
                                    }
                                    else
                                    {
                                        if (currAction?.ActionType == InstrumentAction.AcType.SpatialScan)
                                        {
                                            // Each iteration data event stops the auto-stop timer,
                                            // and it is started again below when "Stable to
                                            // Iterate for SMR" is on. It therefore fires only
                                            // after 2.5 s with no new step points.
                                            parent.StopAutoStopTimer();
                                            // Example: the first scan point records the start and
                                            // sets loopPtsTaken to 0, which the increment below
                                            // raises to 1. The fourth point is the first with
                                            // loopPtsTaken above 2, and it closes the loop if it
                                            // lies within loopVal of the start.
                                            if (parent.loopCheckOn)
                                            {
                                                if (parent.firstLoopPosSet == false)
                                                {
                                                    parent.firstPosForLoop = pos.GetCartesian();
                                                    parent.firstLoopPosSet = true;
                                                    parent.loopPtsTaken = 0;
                                                }
                                                else
                                                {
                                                    // Loop closure is only tested after more than two
                                                    // points have been counted since the first position
                                                    // was recorded, so the points right after the start
                                                    // cannot close the loop at once.
                                                    if (parent.loopPtsTaken > 2)
                                                    { 
                                                        double diff = (pos.GetCartesian() - parent.firstPosForLoop).Length();
                                                        
                                                        // alreadyLooped keeps one event array from stopping
                                                        // and restarting more than once. The return skips
                                                        // the remaining points in the array and the
                                                        // auto-stop re-arm below.
                                                        if ((!alreadyLooped) && (diff <= parent.loopVal))
                                                        {
                                                            alreadyLooped = true;
                                                            parent.StopMeasuring();
                                                            iProbe?.OnPointScanStopped();
                                                            parent.minMotionDistance = .05;
                                                            parent.StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas();
                                                            return;
                                                        }
                                                    }
                                                }
                                                parent.loopPtsTaken = parent.loopPtsTaken + 1;
                                            }
                                        }
                                        meas.Add3dProbeMeas(pos.GetCartesian(), approach, pointTime, null, null, null, posTol);
                                    }

                                    // OnMeasurement is called once per good point, with the same
                                    // Measurement object that this batch keeps adding to.
                                    iProbe.OnMeasurement(meas);

                                    if (currAction?.ActionType == InstrumentAction.AcType.SinglePt)
                                    {
                                        parent.notifySinglePtDone = true;
                                    }

                                    if ((currAction?.ActionType == InstrumentAction.AcType.SinglePt) ||
                                        (currAction?.ActionType == InstrumentAction.AcType.StablePt))
                                    {
                                        parent.StopMeasuring();
                                    }
                                }
                                else
                                {
                                    // A point with a bad status still ends a single or stable
                                    // point, and the probing view gets no measurement for it.
                                    if (currAction?.ActionType == InstrumentAction.AcType.SinglePt)
                                    {
                                        parent.notifySinglePtDone = true;
                                    }

                                    if ((currAction?.ActionType == InstrumentAction.AcType.SinglePt) ||
                                        (currAction?.ActionType == InstrumentAction.AcType.StablePt))
                                    {
                                        parent.StopMeasuring();
                                    }
                                }
                            }
                        }
                        // Runs after the batch. If no point in it was good, pos is still the empty
                        // NVectorSpheric created above.
                        if (currAction?.ActionType == InstrumentAction.AcType.SpatialScan)
                        {
                            parent.fixedPosForMotionCheck = pos.GetCartesian();
                            ActionParamBool stablePtParameter = currAction?.GetParameterByName("Stable to Iterate for SMR") as ActionParamBool;
                            if (stablePtParameter != null)
                            {
                                if (stablePtParameter?.value == true)
                                {
                                    parent.minMotionDistance = 0.05;
                                    parent.StartAutoStopTimer();
                                }
                            }
                        }
                    }
                }
                catch (TrackerException trex)
                {
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                }
            }
        }

        /// <summary>
        /// Handles the continuous 10 Hz background stream that Connect starts. It keeps the beam
        /// status, isStable and the min-motion result current, and sends live positions to the
        /// host.
        /// </summary>
        internal class TrackerBkndMeasureDataListener : BkndMeasureDataListener
        {
            FaroTrackerAddIn parent = null;
            FaroTrackerProbing iProbe;

            public TrackerBkndMeasureDataListener(FaroTrackerAddIn _parent)
            {
                parent = _parent;
                 iProbe = parent._probing as FaroTrackerProbing;
                
            }

            /// <summary>
            /// Uses only the last point of each read. A good point updates stability, handles a
            /// status change such as restarting an interrupted scan, and, if it moved enough, goes
            /// to the host and the graphic model. A bad point records the new status once, switches
            /// the HUD to waiting for the target, and stops a running scan with wasMeasuring set
            /// for the restart.
            /// </summary>
            public override void dataAvailable(BkndMeasureDataEvent dataEvent)
            {
                if (FaroTrackerAddIn.tkr == null || parent.isConnected == false)
                    return;
                 
                JObjectArray array = null;
                MeasurePointData cmdData = null;

                iProbe.GetTipRad();

                iProbe.GetTipRad();
                
                Measurement meas = new Measurement();

                try
                {
                    int backGroundRate = FaroTrackerAddIn.tkr.getMeasureEventRate();
                    array = FaroTrackerAddIn.tkr.readBkndMeasurePointData(backGroundRate);
                    if (array != null)
                    {

                        int count = array.numElements;
                        if (count > 0)
                        {
                            // Only the newest point of the batch is used. Older background points
                            // are skipped.
                            int lastIndex = count - 1;
                            cmdData = (MeasurePointData)array.getElement(lastIndex);
                            DateTime dateTime = DateTime.Now;
                            if (cmdData != null)
                            {
                                if (cmdData.status() == 0)
                                {
                                    NVectorSpheric pos = new NVectorSpheric();
                                    pos.r = cmdData.distance();
                                    pos.theta = cmdData.azimuth() / (Math.PI / 180.0);
                                    pos.phi = cmdData.zenith() / (Math.PI / 180.0);
                                    
                                    //modification for 6D angle return
                                    NAngleVector rotations = new NAngleVector();
                                    if (cmdData.sixDofData())
                                    {
                                        rotations = parent.Adjust6DMeasRotationAngles((cmdData.rotationA() / (Math.PI / 180.0)),
                                            (cmdData.rotationB() / (Math.PI / 180.0)),
                                            (cmdData.rotationC() / (Math.PI / 180.0)));
                                    }

                                    //Check for stability 
                                    parent.isStable = MeasurementUtilities.IsStable(pos.GetCartesian(), parent.stableSpace, parent.stableTime);

                                    // Unlike the foreground listener, this adds the whole device
                                    // time. Example: 12.347 s adds 12.347 s to the read time.
                                    DateTime pointTime = dateTime.AddSeconds(cmdData.time());
                                    
                                    NUnitVector approach;
                                    // Status changes are handled before the movement filter below,
                                    // so beam-state changes reach the HUD and the restart logic
                                    // even when the target is still.
                                    if ((parent.measDataStatusCode != cmdData.status()))
                                    {
                                        parent.measDataStatusCode = cmdData.status();
                                        FaroTrackerAddIn.logger.Info("BkndMeasureDataEvent setting READY status= " + parent.measDataStatusCode.ToString());
                                        // wasMeasuring was set when the beam broke during a scan.
                                        // When the beam comes back, iteration and averaging scans
                                        // wait for stability and start again, and a
                                        // one-stable-point scan only shows the wait-for-motion
                                        // state.
                                        if (parent.wasMeasuring == true)
                                        {
                                            InstrumentAction currAction = parent._probing.GetAcquisitionProfiles().GetActionByName(parent._probing.GetCurrentAcquisitionProfile());
                                            if ((currAction.ActionType == InstrumentAction.AcType.SpatialScan) || (currAction.ActionType == InstrumentAction.AcType.TemporalScan))
                                            {
                                                parent.BeginWaitForStableAndRestartMeas();
                                            }
                                            else if (currAction.ActionType == InstrumentAction.AcType.StablePt)
                                            {
                                                parent.SendHUDStatusMsg(hudStatusType.waitingForMove); 
                                            }
                                            else
                                            {
                                                parent.SendHUDStatusMsg(hudStatusType.ready);
                                            }
                                            parent.wasMeasuring = false;
                                        }
                                        else
                                        {
                                            parent.SendHUDStatusMsg(hudStatusType.ready);
                                        }
                                    }
                                    
                                    // Positions that have moved less than pos3dUpdateTolerance
                                    // (1.27e-05) are dropped, which limits host updates and model
                                    // redraws. Status handling has already run above.
                                    if (!MeasurementUtilities.Moved3dBeyondTolerance(pos.GetCartesian(), pos3dUpdateTolerance))
                                    {
                                        return;
                                    }
                                
                                    approach = MeasurementUtilities.GetApproachVector(pos.GetCartesian(), .004);
                                    
                                    if (cmdData.sixDofData())
                                    {
                                        NTransform trans = new NTransform();
                                        trans.SetRotation(rotations);
                                        trans.SetTranslation(pos.GetCartesian());
                                        meas.Add6dProbeMeas(trans, approach, pointTime, null, null, null, null, null);
                                    }
                                    else
                                    {
                                        meas.Add3dProbeMeas(pos.GetCartesian(), approach, pointTime, null, null, null, null);
                                        // Min motion is evaluated only for 3D targets, and only
                                        // for points that passed the movement filter above.
                                        if (parent.checkMinMotion)
                                            parent.minMotionAchieved = MeasurementUtilities.MovedFromFixed3dBySetDistance(parent.fixedPosForMotionCheck, pos.GetCartesian(), parent.minMotionDistance);
                                    }

                                    parent._hostConnectEventHandlers.OnUpdate(meas);
                                    parent.UpdateGraphicModel(pos);
                                }
                                else
                                {
                                    if (parent.measDataStatusCode != cmdData.status())
                                    {
                                        parent.measDataStatusCode = cmdData.status();
                                        FaroTrackerAddIn.logger.Info("BkndMeasureDataEvent setting NOTREADY status= " + parent.measDataStatusCode.ToString());
                                        // While a command wait is pending, the waiting-for-target
                                        // HUD state is held back.
                                        if(parent.eProcWaiting != procWaitStatus.pw_waiting)
                                        {
                                            parent.SendHUDStatusMsg(hudStatusType.waitingForTarget);
                                        }

                                        if(parent.isMeasuring == true)
                                        {
                                            InstrumentAction currAction = parent._probing.GetAcquisitionProfiles().GetActionByName(parent._probing.GetCurrentAcquisitionProfile());
                                            if ((currAction.ActionType == InstrumentAction.AcType.SpatialScan) || (currAction.ActionType == InstrumentAction.AcType.TemporalScan))
                                            {
                                                parent.StopMeasuring();
                                                (parent._probing as FaroTrackerProbing)?.OnPointScanStopped();
                                                parent.wasMeasuring = true;
                                            }

                                            // A stable-point run is only flagged, not stopped. The
                                            // foreground listener ends it when its next point
                                            // arrives.
                                            if (currAction.ActionType == InstrumentAction.AcType.StablePt)
                                            {
                                                parent.wasMeasuring = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        FaroTrackerAddIn.logger.Info("Data array is null");
                    }
                }
                catch (TrackerException trex)
                {
                    // If the exception comes after a point with a bad status was read, the
                    // beam-lost handling runs again without the status-change test. Otherwise the
                    // exception text goes to the HUD, or a missing point is only logged.
                    if (cmdData == null)
                    {
                        FaroTrackerAddIn.logger.Info("bkgndData is null");
                    }
                    else if (cmdData.status() != 0)
                    {
                        FaroTrackerAddIn.logger.Info("beam broken!");
                        parent.measDataStatusCode = cmdData.status();
                        FaroTrackerAddIn.logger.Info("BkndMeasureDataEvent setting NOTREADY status= " + parent.measDataStatusCode.ToString());
                        if (parent.eProcWaiting != procWaitStatus.pw_waiting)
                        {
                            parent.SendHUDStatusMsg(hudStatusType.waitingForTarget);
                        }

                        if (parent.isMeasuring == true)
                        {
                            InstrumentAction currAction = parent._probing.GetAcquisitionProfiles().GetActionByName(parent._probing.GetCurrentAcquisitionProfile());
                            if ((currAction.ActionType == InstrumentAction.AcType.SpatialScan) || (currAction.ActionType == InstrumentAction.AcType.TemporalScan))
                            {
                                parent.StopMeasuring();
                                (parent._probing as FaroTrackerProbing)?.OnPointScanStopped();
                                parent.wasMeasuring = true;
                            }

                            if (currAction.ActionType == InstrumentAction.AcType.StablePt)
                            {
                                parent.wasMeasuring = true;
                            }
                        }
                    }
                    else
                    {
                        parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, trex.getText());
                    }
                }
            }
        }

        /// <summary>
        /// Registered only on 6DoF-capable trackers. It follows target changes, probe connection
        /// and probe changes.
        /// </summary>
        internal class AProbeChangeListener : ChangeListener
        {
            FaroTrackerAddIn parent = null;
            FaroTrackerProbing iProbe;

            public AProbeChangeListener(FaroTrackerAddIn _parent)
            {
                parent = _parent;
                iProbe = parent._probing as FaroTrackerProbing;
            }

            public override void changeOccurred(ChangeEvent changeEvent)
            {

                // Probe changes are ignored while the probe management application runs.
                // OnRunProbeMgrTimer reads the probe after that application has closed.
                if (parent.probeMgmntUIRunning)
                {
                    return;
                }
                
                Change change = changeEvent.getChange();

                int changeCode = change.getCode();
                if (changeCode == 4)
                {
                    // A change to a 6DoF target re-reads the probe. Any other target type restores
                    // the last 3D reflector in the host list.
                    TargetType tgType = (Object)change.getRelatedData() as TargetType;
                    if (tgType == null)
                     return;

                    if (tgType as SixDofTargetType != null)
                    {
                        FaroTrackerAddIn.logger.Info("Probe changed - IS 6D Target\\n");
                        parent.GetInfoFromProbeAndUpdate();
                    }
                    else if (tgType != null)
                    {
                        FaroTrackerAddIn.logger.Info("Probe changed - NOT 6D Target\\n");
                        parent.SetReflectorBackTo3DAndUpdate();
                        return;
                    }
                }
                else if (changeCode == 5)
                {
                    if ( ((JBoolean)(Object)change.getRelatedData()).getBoolean() == true)
                    {
                        // The flag is set before the timer starts, so change events raised by the
                        // management UI are ignored until OnRunProbeMgrTimer clears it.
                        parent.probeMgmntUIRunning = true;
                        //Probe has just been connected -> so pop out the Adapters, etc.
                        FaroTrackerAddIn.logger.Info("Probe Connected");
                        for (int i = 0; i < parent.selectableTargs.targets.Count; i++)
                        {
                            if (parent.selectableTargs.targets[i].targAtt.targType == targetType.tt_6D_Faro6Probe)
                            {
                                // runProbeManager is false, so SetActiveTarget enables 6DoF and
                                // sends the tip at once, and the timer opens the management
                                // application 500 ms later.
                                parent.SetActiveTarget(parent.selectableTargs.targets[i].name, false);
                                parent.runProbeMgrTimer.Interval = 500;
                                parent.runProbeMgrTimer.Elapsed -= parent.OnRunProbeMgrTimer;
                                parent.runProbeMgrTimer.Elapsed += parent.OnRunProbeMgrTimer;
                                parent.runProbeMgrTimer.Start(); //Used to get multi-threading to work with Probe Pop - kludgy, but works!
                            }
                        }
                    }
                    else
                    {
                        FaroTrackerAddIn.logger.Info("Probe NOT Connected");
                    }
                }
                else if (changeCode == 6)
                {
                    // Code 6 carries the probe. Its radius is written to every 6DoF entry, and
                    // each entry is selected and sent as the tip in turn.
                    Probe probe = (Object)change.getRelatedData() as Probe;

                    if (probe != null)
                    {
                        double radius = probe.getDiameter() / 2;
                        FaroTrackerAddIn.logger.Info("PROBE RADIUS = " + radius.ToString());
                        for (int i = 0; i < parent.selectableTargs.targets.Count; i++)
                        {
                            if (parent.selectableTargs.targets[i].targAtt.targType == targetType.tt_6D_Faro6Probe)
                            {
                                parent.selectableTargs.targets[i].planarOffset = radius;
                                parent.selectableTargs.targets[i].radialOffset = radius;
                                parent.selectableTargs.SetSelected(parent.selectableTargs.targets[i].name);
                                parent.selectedTargetIdx = i;
                                iProbe.OnTipChange(radius, parent.selectableTargs.targets[i].name, true, parent.selectableTargs.targets[i].targAtt);

                            }
                        }
                       
                    }
                }
            }
        }

        /// <summary>
        /// Forwards probe button presses to the probing view and ignores ids other than 0 to 3.
        /// Example: id 2 with status 1 is sent as button 3.
        /// </summary>
        internal class A6ProbeButtonListener : ProbeButtonListener
        {
            FaroTrackerAddIn parent = null;
            FaroTrackerProbing iProbe = null;

            public A6ProbeButtonListener(FaroTrackerAddIn _parent)
            {
                parent = _parent;
                iProbe = parent._probing as FaroTrackerProbing;
                
            }

             public override void buttonStatusChanged(ProbeButtonEvent probeButtonEvent)
            {
                int buttonStatus = probeButtonEvent.getStatus();
                int buttonCode = probeButtonEvent.getId();
                // Only status 1 is forwarded. Probe buttons 0 to 3 are reported to the host as
                // buttons 1 to 4.
                if(buttonStatus == 1)
                {
                    if (buttonCode == 0)
                    {
                        iProbe.OnButtonEvent(1, 0);
                    }
                    else if (buttonCode == 1)
                    {
                        iProbe.OnButtonEvent(2, 0);
                    }
                    else if (buttonCode == 2)
                    {
                        iProbe.OnButtonEvent(3, 0);
                    }
                    else if (buttonCode == 3)
                    {
                        iProbe.OnButtonEvent(4, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the tracker's measure state into isMeasuring and into probing start and stop
        /// notices.
        /// </summary>
        internal class ABusyListener : BusyListener
        {
            FaroTrackerAddIn parent = null;
            FaroTrackerProbing iProbe = null;

            bool lastStateMeasuring = false;

            public ABusyListener(FaroTrackerAddIn _parent)
            {
                parent = _parent;
                iProbe = parent._probing as FaroTrackerProbing;
            }

            /// <summary>
            /// lastStateMeasuring makes the start notice fire once per measurement. Every
            /// not-measuring event clears both flags and calls OnProbingStopped again. After a
            /// stop, a finished single point sends measureStopped and the beam state, and
            /// stable-point mode with a good beam shows the wait for motion.
            /// </summary>
            public override void stateChanged(BusyEvent evt)
            {
                if (evt.getMeasureState() == true)
                {
                    // isMeasuring is only set when the beam is good (status 0). Starting a
                    // measurement on a broken beam never marks the add-in as measuring.
                    if ((lastStateMeasuring == false) && (parent.measDataStatusCode == 0))
                    {
                        lastStateMeasuring = true;

                        parent.isMeasuring = true;

                        iProbe.OnProbingStarted();
                    }
                }
                else
                {
                    lastStateMeasuring = false;
                    parent.isMeasuring = false;

                    iProbe.OnProbingStopped();

                    
                    // Clears the single-point flag set by the data listener, so that READY_STOP is
                    // sent once per point.
                    if (parent.notifySinglePtDone)
                    {
                        parent.notifySinglePtDone = false;
                        FaroTrackerAddIn.logger.Trace("sending meas stopped notification...");
                        parent.SendHUDStatusMsg(hudStatusType.measureStopped);
                        parent.UpdateHUDStatusBeamState();
                    }

                    if (iProbe?.isStablePtMeasuring == true)
                    {
                        if (parent.measDataStatusCode == 0)
                            parent.SendHUDStatusMsg(hudStatusType.waitingForMove);
                    }
                }
            }
        }
    }
}
