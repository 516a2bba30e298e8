/*
 * Connects to a laser tracker through a native device interface and presents it to the host as an
 * instrument add-in. Connect checks an IPv4 address and starts the device connection with a static
 * task callback. It then checks the tracker type and starts a 100 ms timer. The timer polls
 * real-time data, follows laser readiness, warm-up, battery and target lock, and streams position
 * updates to the host. Measure picks sigma single points, distance-increment scans or rate scans
 * from the action type, polls the device until done or aborted, and hands batched points to the
 * probing module. Device task completion arrives through static fields set by the callback and
 * polled by WaitForAPITaskID, so ResetAPITaskID must run before each task is started.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Timers;

using GARSALIA.Core;

using System.AddIn;
using GARSALIA.Logging;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Instruments.AddInFramework;

using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Threading;
using System.Net;
using System.Runtime;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections;
using GARSALIA.Instruments;
using System.Windows.Media.TextFormatting;

namespace GARSALIA.Instruments.BralaZa
{
    /// <summary>
    /// Add-in entry point. It owns the device handle and the five module objects, which get this
    /// instance through SetParent in Connect. It also holds the state shared by the real-time
    /// timer, the measurement loops and the asynchronous restart helpers.
    /// </summary>
    [AddIn("API OTII Tracker", Version = "1.0.0.0", Publisher = "Northwind Metrology", Description = "API Tracker OTII Instrument Interface ")]
    public class BralaZa : InstrumentConnectAddInView
    {
        /// <summary>
        /// Runs a device call on the main dispatcher thread. Mono's WindowsBase cannot dispatch across threads
        /// (Invoke never returns there), so under Mono the call runs on the calling thread.
        /// </summary>
        private int OnMainThread(Func<int> call) => Type.GetType("Mono.Runtime") != null ? call() : OnMainDispatcher(call);

        /// <summary>
        /// Runs the call through MainDispatcher.Invoke, blocking until the int result comes back;
        /// Home routes HomeFunc through OnMainThread, which chooses between this and a direct call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int OnMainDispatcher(Func<int> call) => MainDispatcher.Invoke(call);

        /// <summary>
        /// Static, so every instance of the add-in writes to the same named logger.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("MELLENEXAddIn");

        /// <summary>
        /// Created anew on each Connect and null before it. Every device command below goes through
        /// it, so any member that touches dev throws NullReferenceException if called before
        /// Connect gets past this assignment.
        /// </summary>
        public BrivoRio.InterfaceAPIDevice dev = null;

        /// <summary>
        /// Passed by reference to startSigmaMeasure on each sigma measurement and kept between
        /// calls, so whatever the device writes into it carries over.
        /// </summary>
        private IntPtr ptr = new IntPtr(0);

        /// <summary>
        /// Called by the device with a pointer to a task result block. It copies the fields out at
        /// fixed byte offsets: size at 0, task id at 4, success byte at 8, error code at 12, two
        /// results at 16 and 20, vector parts at 24, 28 and 32. Only the id, success flag and error
        /// code are published, into static fields that WaitForAPITaskID polls. Because those fields
        /// are static, all instances see the same values.
        /// </summary>
        public static void taskDelegateMethod(IntPtr taskResultPtr, IntPtr ptr)
        {
            BrivoRio.TASK_RESULT task_result = new BrivoRio.TASK_RESULT();
            task_result.dwSize = (uint)Marshal.ReadInt32(taskResultPtr, 0);
            task_result.iTaskID = Marshal.ReadInt32(taskResultPtr, 4);
            // Only a byte value of exactly 1 reads as success; 0 or any other value reads as
            // failure.
            task_result.bSuccess = (Marshal.ReadByte(taskResultPtr, 8) == 1) ? true : false;
            task_result.iErrorCode = Marshal.ReadInt32(taskResultPtr, 12);
            task_result.iResult1 = Marshal.ReadInt32(taskResultPtr, 16);
            task_result.iResult2 = Marshal.ReadInt32(taskResultPtr, 20);
            task_result.fv3.x = Marshal.ReadInt32(taskResultPtr, 24);
            task_result.fv3.y = Marshal.ReadInt32(taskResultPtr, 28);
            task_result.fv3.z = Marshal.ReadInt32(taskResultPtr, 32);

            taskEID = (BrivoRio.APIDEVICE_TASK)task_result.iTaskID;
            taskSuccess = task_result.bSuccess;
            taskErrorCode = task_result.iErrorCode;
            // Connect and accessory-search completions also raise connectTaskIdReceived, which
            // lets Connect skip its wait when the callback arrives before ConnectFunc returns.
            if (taskEID == BrivoRio.APIDEVICE_TASK.APIDEVICE_CONNECT ||
                taskEID == BrivoRio.APIDEVICE_TASK.APIDEVICE_ACC_SEARCH)
            {
                connectTaskIdReceived = true;
                Thread.Sleep(1500);
            }
        }
        /// <summary>
        /// ResetAPITaskID sets this to IDLE before each task starts; WaitForAPITaskID loops until
        /// it equals the task it expects.
        /// </summary>
        public static BrivoRio.APIDEVICE_TASK taskEID;

        /// <summary>
        /// Connect clears this before ConnectFunc; if it is already true when ConnectFunc returns,
        /// the wait for the CONNECT task is skipped.
        /// </summary>
        static bool connectTaskIdReceived = false;

        public static bool taskSuccess = false;
        public static int taskErrorCode = 0;
        /// <summary>
        /// Static stopwatch shared by the scan loops; each loop flushes its pending points and
        /// restarts it once 250 ms have passed. StopMeasurement stops it.
        /// </summary>
        static Stopwatch probeScanUpdateSW = new Stopwatch();

        /// <summary>
        /// Set by Abort. The scan loops, DoSingleVProbeMeasurement and WaitForAPITaskID leave when
        /// they see it true. Measure and WaitForAPITaskID clear it when they start.
        /// </summary>
        public bool taskAborted { get; private set; }
        /// <summary>
        /// Set only when WaitForAPITaskID runs past its timeout; TargetSearch reads it to choose
        /// its failure message.
        /// </summary>
        public bool taskTimedOut { get; private set; }

        /// <summary>
        /// In meters, matching the units profile; the timer only sends a live position once
        /// Moved3dBeyondTolerance reports movement past this value.
        /// </summary>
        static double pos3dUpdateTolerance = 0.0127; // 1/2 inch
        /// <summary>
        /// Only exposed through GetRotationUpdateTolerance; nothing in this class compares against
        /// it.
        /// </summary>
        static double rotationUpdateTolerance = 0.1;

        /// <summary>
        /// Held in an instance field, so the delegate handed to ConnectFunc stays reachable for the
        /// garbage collector as long as this add-in object is.
        /// </summary>
        private BrivoRio.MyCallBackDelegate delObj = new BrivoRio.MyCallBackDelegate(taskDelegateMethod);

        /// <summary>
        /// Refreshed by GetRTData on every timer tick and in UpdateLaserStatus. The wait loops read
        /// its error and lock flags without calling the device themselves, so they see data at most
        /// about one tick old.
        /// </summary>
        public BrivoRio.REALTIME_INFO rtInfo = new BrivoRio.REALTIME_INFO();

        /// <summary>
        /// Static. False while the real-time data shows a distance or path error. The timer only
        /// sends HUD status when this flag changes, while UpdateLaserStatus sends status on every
        /// call.
        /// </summary>
        public static bool laserReady = false;

        /// <summary>
        /// Starts at 100, so the first tick whose battery reading differs from 100 triggers a power
        /// update.
        /// </summary>
        private ushort lastBatteryStatus = 100;

        /// <summary>
        /// Debounces a return from probe lock to reflector lock. The first tick that sees the
        /// change only flips this to false and returns. The next tick with the same state handles
        /// it and sets this back to true, so the change must hold for two ticks, about 200 ms.
        /// </summary>
        static bool passThrough = true;

        /// <summary>
        /// Replaced on every successful Connect, stopped by Disconnect, and stopped and disposed by
        /// its own handler after too many stale ticks.
        /// </summary>
        private System.Timers.Timer rtdTimer = new System.Timers.Timer();
        /// <summary>
        /// Makes the warm-up warning go out once when warm-up starts, and one ready status once
        /// when it ends.
        /// </summary>
        static bool laserWarmUpMsgPosted = false;

        /// <summary>
        /// The default* pair restores stableSpace and stableTime after the stable-point wait
        /// changes them; the working pair goes into MeasurementUtilities.IsStable on every tick.
        /// </summary>
        double defaultStableSpace = 0.1;
        double defaultStableTime = 1.0;
        double stableSpace = 0.1;
        double stableTime = 1.0;
        /// <summary>
        /// Written on every tick that reaches the tracking branch, from IsStable. The wait loops
        /// also force it to true so they can then wait for the timer to report motion.
        /// </summary>
        public bool isStable { get; private set; } = false;

        /// <summary>
        /// Serializes the device read calls inside the scan loops.
        /// </summary>
        private object scanLock = new object();

        /// <summary>
        /// This instance's timer compares it against each tick's Time_Stamp; an unchanged stamp counts as a
        /// missed update.
        /// </summary>
        uint lastTimeStamp = 0;
        /// <summary>
        /// Counts consecutive ticks with an unchanged timestamp. The 101st consecutive miss, about
        /// 10 s at 100 ms per tick, reports the connection as lost and stops the timer.
        /// </summary>
        int missedConsecutiveRTInfoIterations = 0;

        /// <summary>
        /// Recomputed at the start of each scan. Buffered points go out to probing whenever the
        /// point count reaches a multiple of this value.
        /// </summary>
        int probeScanBufferSize = 25;
        bool bufferProbeScanData = true;
        /// <summary>
        /// Set by GetModel during Connect; GetActiveProbeStylus uses it to choose the stylus name,
        /// target type and whether to query the tip diameter.
        /// </summary>
        public BrivoRio.APIDEVICE_MODEL accessoryAttached = BrivoRio.APIDEVICE_MODEL.APIDEVICE_TRACKER;

        /// <summary>
        /// True while the last handled tick saw bIsLaserLockonIP false, meaning reflector rather
        /// than probe lock. The timer flips it on each confirmed change, and the scan stop and
        /// restart logic only acts while it is true.
        /// </summary>
        bool lastLockedOnSMR = true;

        bool isMeasuring = false;
        /// <summary>
        /// Set before a spatial or temporal scan starts and cleared by StopMeasurement or a failed
        /// start; the timer and the auto-stop handler only stop a scan while it is true.
        /// </summary>
        public bool isPointScanning = false;

        /// <summary>
        /// Set when the timer stops a scan because the beam broke. When readiness returns under
        /// reflector lock, it triggers the stable-then-restart wait and is cleared.
        /// </summary>
        public bool wasPointScanning = false;

        /// <summary>
        /// Filled by getTrackerType during Connect; a value other than TRACKER_OT_TWO fails the
        /// connection.
        /// </summary>
        private BrivoRio.TRACKER_TYPE tkrType;

        /// <summary>
        /// True for the duration of DoSingleVProbeMeasurement. The timer uses it to show measuring
        /// status, and to stop that measurement when lock returns to the reflector.
        /// </summary>
        private bool performingVProbePtMeas = false;

        /// <summary>
        /// First point of a looped spatial scan; later points are measured against it to close the
        /// loop.
        /// </summary>
        NVector firstPosForLoop = new NVector();

        /// <summary>
        /// Stops a spatial scan after a quiet period. Its handler disables it first, so each
        /// StartAutoStopTimer call gives one firing.
        /// </summary>
        System.Timers.Timer autoStopTimer = new System.Timers.Timer();

        /// <summary>
        /// Reference point for the minimum-motion check. A scan sets it from its last point before
        /// the auto-stop timer starts, or from the point that closes a loop.
        /// </summary>
        NVector fixedPosForMotionCheck = new NVector();
        double minMotionDistance = 50.0; //mm

        /// <summary>
        /// Created by Home only when homing cancelled a measurement; its callback disposes it on
        /// the first run.
        /// </summary>
        private System.Threading.Timer _reMeasTimer;

       #region Modules
        /// <summary>
        /// Module views handed to the host through the Get*Interface methods. Connect calls
        /// SetParent on each, so they must not be used before Connect.
        /// </summary>
        ProbeAddInView _probing = new MELLENEXProbing();
        DriveAddInView _driving = new MELLENEXDriving();
        WeatherStationAddInView _weather = new MELLENEXWeatherStation();

        LevelAddInView _level = new MELLENEXLevel();

        ModelAddInView _modeling = new MELLENEXModeling();
        #endregion

        /// <summary>
        /// Inch sizes converted to meters with 0.0254, e.g. 1.500 in becomes 0.0381 m. Entries line
        /// up by index with targetTypes, and SetActiveTarget relies on that.
        /// </summary>
        public double[] targetDiameters = { 1.500 * 0.0254, 0.500 * 0.0254, 0.875 * 0.0254 };
        public string[] targetTypes = { "SMR 1.500 in", "SMR 0.500 in", "SMR 0.875 in" };

        /// <summary>
        /// Token sources for the two asynchronous wait loops. The min-motion source is replaced
        /// once it has been cancelled, while the stable-wait source is created once and reused.
        /// </summary>
        private CancellationTokenSource waitForStableTokenSource = new CancellationTokenSource();
        private CancellationTokenSource waitForMinMotionTokenSource = new CancellationTokenSource();

        public double GetPos3dUpdateTolerance()
        {
            return pos3dUpdateTolerance;
        }
        
        public double GetRotationUpdateTolerance()
        {
            return rotationUpdateTolerance;
        }

        /// <summary>
        /// Loads the saved attributes for the model id. If deserialization fails, the list is
        /// replaced with a single default IP address parameter. Connect only reads parameters[0],
        /// so the address has to stay first.
        /// </summary>
        public override ConnectionAttributes GetConnectionParameters(string forThisModelID)
        {
            ConnectionAttributes atts = new ConnectionAttributes();

            atts.modelID = forThisModelID;
            bool ok = atts.DeSerialize();
            if (!ok)
            {
                atts.parameters.Clear();
                IPAddressConnectionParameter ipAddress = new IPAddressConnectionParameter("192.168.0.168");
                atts.parameters.Add(ipAddress);
            }

            // Marks that the host should ask the user for parameters, cannot discover them, and
            // may connect several trackers at once.
            atts.hasConnectionParameters = true;
            atts.canDiscoverParameters = false;
            atts.okToConnectMultipleInstruments = true;
            return atts;
        }

        /// <summary>
        /// Always empty, consistent with canDiscoverParameters being false.
        /// </summary>
        public override List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID)
        {
            return new List<ConnectionAttributes>();
        }

        /// <summary>
        /// Tells the host that all values from this add-in are in meters, degrees, Celsius and
        /// pascals. The conversions in this class, such as target diameters in meters and radii
        /// reported in mm to OnTipChange, follow from these units.
        /// </summary>
        public override UnitsProfile GetInstrumentUnitsProfile()
        {
            UnitsProfile up = new UnitsProfile();
            up.AngleUnits = UnitOfAngle.UnitType.Degree;
            up.LengthUnits = UnitOfLength.UnitType.Meter;
            up.TemperatureUnits = UnitOfTemperature.UnitType.Celsius;
            up.PressureUnits = UnitOfPressure.UnitType.Pascal;
            
            return up;
        }

        public override bool Connect(ConnectionAttributes inputConnectionAttributes, out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus)
        {
            // The out parameter stays null on every early return, so callers must check the result
            // before using it.
            connectedConnectionAttributes = null;

            (_modeling as MELLENEXModeling).SetParent(this);
            (_probing as MELLENEXProbing).SetParent(this);
            (_driving as MELLENEXDriving).SetParent(this);

            (_level as MELLENEXLevel).SetParent(this);

            // Kept in a local because the weather station is also read once after the connection
            // succeeds.
            var wStation = _weather as MELLENEXWeatherStation;
            wStation.SetParent(this);

            logger.Debug("ConnectionAttributes modelID = " + inputConnectionAttributes.modelID);

            // A new device object on every Connect; state inside a device object from an earlier
            // connection is not reused.
            dev = new BrivoRio.APIDeviceCSharpClass();

            conStatus = new StatusChangedEventArgs();

            // Returns false with conStatus left at its defaults when the first parameter is not an
            // IP address parameter.
            var ipAddressParam = inputConnectionAttributes.parameters[0] as IPAddressConnectionParameter;
            if (ipAddressParam == null)  //We may receive a different, conflicting type
            { 
                return false; 
            }
            // Only a four-byte IPv4 address passes; an IPv6 address gives 16 bytes and Connect
            // returns false.
            var addressBytes = System.Net.IPAddress.Parse(ipAddressParam.ipAddress)?.GetAddressBytes();
            if (addressBytes == null || addressBytes.Length != 4)
            { 
                return false; 
            }

            dev.PassIP(addressBytes[0], addressBytes[1], addressBytes[2], addressBytes[3]);

            SendHUDStatusMsgwGenStatStrg(hudStatusType.notReady, "Connecting and Performing Accessory Search...");

            int retVal = -1;

            // Clears the connect flag and the shared task state before ConnectFunc. The callback
            // may fire before ConnectFunc returns, and values left from an earlier task would
            // otherwise satisfy the wait.
            connectTaskIdReceived = false;
            ResetAPITaskID();
            retVal = dev.ConnectFunc(delObj);

            if (retVal == 0)
            {
                SendHUDStatusMsg(hudStatusType.notReady);
                // Possibly wait to get connection task ID.
                if (connectTaskIdReceived == false)
                {
                    // Waits with no timeout, so Connect blocks until the callback reports CONNECT
                    // or Abort sets taskAborted from another thread.
                    WaitForAPITaskID(retVal, BrivoRio.APIDEVICE_TASK.APIDEVICE_CONNECT);
                }

                BrivoRio.APIDEVICE_MODEL model = (BrivoRio.APIDEVICE_MODEL)0;

                // Records the attached accessory in accessoryAttached; the model value itself is
                // not used further here.
                GetModel(ref model);

                connectedConnectionAttributes = new ConnectionAttributes(inputConnectionAttributes);

                // Saves the attributes so GetConnectionParameters can reload them for this model
                // next time.
                connectedConnectionAttributes.Serialize();

                StringBuilder tkrStr = new StringBuilder();

                retVal = dev.getTrackerType(tkrStr, ref tkrType);

                // Any tracker type other than TRACKER_OT_TWO fails the connection. The returned
                // attributes carry the discovered type string as their modelID so the host can
                // show which model was found.
                if (tkrType != BrivoRio.TRACKER_TYPE.TRACKER_OT_TWO)
                {
                    SendHUDStatusMsg(hudStatusType.ready);
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Discovered tracker, " + tkrStr.ToString() + ", does not match." + Environment.NewLine + "You must add a " + tkrStr.ToString() + " and reconnect to it in order to run it.");

                    connectedConnectionAttributes.modelID = tkrStr.ToString();
                    conStatus.hudStat = hudStatusType.error;
                    conStatus.generalStatusMsg = "API Connect - Wrong Model Chosen";
                    return false;
                }

                conStatus.hudStat = hudStatusType.connected;
                SendHUDStatusMsg(hudStatusType.connected);

                // Disposes the timer from any earlier connection before replacing it, so a
                // reconnect does not leave a second handler polling the device.
                rtdTimer.Dispose();
                rtdTimer = new System.Timers.Timer();
                rtdTimer.Elapsed += OnRTDTimedEvent;
                // 100 ms per tick; the lost-connection check and the passThrough debounce are both
                // counted in these ticks.
                rtdTimer.Interval = 100;
                rtdTimer.Start();

                // Sets laserReady from one synchronous read before the timer's first tick, and the
                // weather station reads its values once before ready is posted.
                UpdateLaserStatus();

                wStation.ReadAndUpdateWeather();

                SendHUDStatusMsg(hudStatusType.ready);

                return true;
            }
            else
            {
                // Failure path: ready clears the connecting status, then the error is shown.
                // DisplayAPIErrorMessageIfWarranted only adds a device message if the callback had
                // already recorded a CONNECT task.
                SendHUDStatusMsg(hudStatusType.ready);
                conStatus.hudStat = hudStatusType.error;
                conStatus.generalStatusMsg = "Failed to Connect";
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Failed to Connect");
                DisplayAPIErrorMessageIfWarranted();
            }

            return false;

        }

        /// <summary>
        /// Returns false and leaves accessoryAttached unchanged when the device call fails.
        /// Otherwise it stores the model, and every switch case only breaks, so any model value
        /// returns true.
        /// </summary>
        bool GetModel( ref BrivoRio.APIDEVICE_MODEL eModel)
        {
            if (dev.getModel(ref eModel) != 0)
            {
                return false;
            }

            accessoryAttached = eModel;
            switch (eModel)
            {
                case BrivoRio.APIDEVICE_MODEL.APIDEVICE_TRACKER:
                    break;
                case BrivoRio.APIDEVICE_MODEL.APIDEVICE_IPROBE:
                    break;
                case BrivoRio.APIDEVICE_MODEL.APIDEVICE_IPROBE3:
                    break;
                case BrivoRio.APIDEVICE_MODEL.APIDEVICE_STS:
                    break;
                case BrivoRio.APIDEVICE_MODEL.APIDEVICE_ISCANNER:
                    break;
                default:
                    break;
            }
                return true;
        }

        /// <summary>
        /// Must run before each task is started, so an old task id or success flag cannot end the
        /// next wait; taskErrorCode is left as it was.
        /// </summary>
        public void ResetAPITaskID()
        {
            taskEID = BrivoRio.APIDEVICE_TASK.APIDEVICE_IDLE;
            taskSuccess = false;
        }

        /// <summary>
        /// Takes the return code of the call that started the task. A nonzero code fails at once,
        /// and 819 also posts the homing message. With zero, it polls every 10 ms until taskEID
        /// matches. A positive timeOutMS aborts after that long, e.g. 5000 gives about 500 polls.
        /// Zero waits with no limit. The result is the callback's success flag.
        /// </summary>
        public bool WaitForAPITaskID(int returnVal, BrivoRio.APIDEVICE_TASK taskID, double timeOutMS = 0)
        {
            taskAborted = false;
            taskTimedOut = false;
            Stopwatch sw = new Stopwatch();

            if (timeOutMS > 0)
            {
                sw.Start();
            }

            if (returnVal == 0)
            {
                // taskEID and taskAborted are written by the callback and by Abort on other
                // threads; this loop only observes them between delays.
                while (taskEID != taskID)
                {
                    if (taskAborted) { return false; }
                    if (timeOutMS > 0)
                    {
                        if (sw.ElapsedMilliseconds >= timeOutMS)
                        {
                            Abort();
                            taskTimedOut = true;
                            return false;
                        }
                    }
                    InsertDelay(10);
                }
                if (taskSuccess) { return true; }
            }
            else
            {
                if (returnVal == 819)
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "The Tracker Must Be Homed");
                }
                return false;
            }
            // Reached only when the expected task finished but reported failure.
            DisplayAPIErrorMessageIfWarranted();
            return false;
        }

        /// <summary>
        /// Shows the device's own message for the last callback error code only when the last task
        /// was connect, home or virtual level. All other tasks, and the IDLE state left by
        /// ResetAPITaskID, show nothing.
        /// </summary>
        public void DisplayAPIErrorMessageIfWarranted()
        {
            BrivoRio.APIDEVICE_TASK task = taskEID;
            switch (task)
            {
                case BrivoRio.APIDEVICE_TASK.APIDEVICE_CONNECT:
                case BrivoRio.APIDEVICE_TASK.APIDEVICE_HOME:
                case BrivoRio.APIDEVICE_TASK.APIDEVICE_VIRTUAL_LEVEL:
                    dev.DisplayAPIErrorMessage(taskErrorCode);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets taskAborted whatever the device returns, so every polling loop stops even if the
        /// abort call fails. Return codes 0 and 361 count as success.
        /// </summary>
        public bool Abort()
        {
            int retVal = dev.AbortTask();
            taskAborted = true;
            if (retVal == 0 || retVal == 361)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// One synchronous real-time read that sets laserReady and sends notReady or ready every
        /// time. This differs from the timer, which only sends status on a change.
        /// </summary>
        private void UpdateLaserStatus()
        {
            dev.GetRTData(ref rtInfo);

            if (rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
            {
                laserReady = false;
                SendHUDStatusMsg(hudStatusType.notReady);
                return;
            }

            laserReady = true;
            SendHUDStatusMsg(hudStatusType.ready);
        }

        /// <summary>
        /// Raised on a thread-pool thread every 100 ms, concurrently with the measurement loops.
        /// Each tick runs in order: staleness check, warm-up message, battery, beam errors, probe
        /// and reflector lock changes, readiness recovery, then a live position update in tracking
        /// mode.
        /// </summary>
        private void OnRTDTimedEvent(Object source, ElapsedEventArgs e)
        {
            dev.GetRTData(ref rtInfo);

            if (lastTimeStamp == rtInfo.Time_Stamp)
            {
                missedConsecutiveRTInfoIterations++;
                logger.Info(">>>>>>>>>>>>>>>>missedConsecutiveRTInfoIterations = " + missedConsecutiveRTInfoIterations.ToString());
                // After stopping the timer, the rest of this tick still runs on the stale data.
                if (missedConsecutiveRTInfoIterations > 100)
                {
                    rtdTimer.Stop();
                    rtdTimer.Dispose();
                    missedConsecutiveRTInfoIterations = 0;
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Tracker Connection Lost!");
                    SendHUDStatusMsg(hudStatusType.disconnected);
                }
            }
            else
            {
                missedConsecutiveRTInfoIterations = 0;
            }

            lastTimeStamp = rtInfo.Time_Stamp;

            // Sends the warning on the first tick of warm-up and ready on the first tick after it
            // ends, using the posted flag to avoid repeats.
            if (rtInfo.Warm_Up_Time && laserWarmUpMsgPosted == false)
            {
                laserWarmUpMsgPosted = true;
                SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForController, "WAIT! Laser is Warming Up");
            }
            else if (rtInfo.Warm_Up_Time == false && laserWarmUpMsgPosted == true)
            {
                SendHUDStatusMsg(hudStatusType.ready);
                laserWarmUpMsgPosted = false;
            }

            ushort batteryStatus = rtInfo.usBatteryStatus;

            // Charging is inferred from the direction of change: 80 to 82 reports charging, and 82
            // to 80 does not.
            if (lastBatteryStatus != batteryStatus)
            {
                UpdatePowerSourceInfo(batteryStatus, lastBatteryStatus < batteryStatus);
            }
            lastBatteryStatus = batteryStatus;

            MELLENEXProbing apiProbing = _probing as MELLENEXProbing;

            // Only the transition from ready to error acts. A running scan under reflector lock is
            // stopped without a measureStopped status (updateUI false) and marked for restart once
            // the beam returns.
            if (rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
            {
                if (laserReady == true)
                {
                    laserReady = false;
                    SendHUDStatusMsg(hudStatusType.notReady);

                    if (isPointScanning && lastLockedOnSMR == true)
                    {
                        StopMeasurement(false);
                        wasPointScanning = true;
                    }
                }
            }
            else
            {
                // Switch to probe lock: record it, then ask probing for the current target and
                // pass it to OnTipChange when it returns true.
                if (rtInfo.bIsLaserLockonIP == true && lastLockedOnSMR == true)
                {
                    lastLockedOnSMR = false;

                    double dTipRadMM = 0.0;
                    string stype = "";
                    bool sphere = true;
                    TargetAttributes tAtt = new TargetAttributes();
                    tAtt.targType = targetType.tt_reflector_default;
                    if (apiProbing != null && apiProbing.GetCurrentTarget(out dTipRadMM, out stype, out sphere, out tAtt) == true)
                    {
                        apiProbing?.OnTipChange(dTipRadMM, stype, sphere, tAtt);
                    }
                }
                else if (rtInfo.bIsLaserLockonIP == false && lastLockedOnSMR == false)
                {
                    if (passThrough == true) 
                    {
                        passThrough = false;
                        return; 
                    }
                    lastLockedOnSMR = true;

                    this.SetActiveTarget(this.selectedTargetIdx);
                    if (this.performingVProbePtMeas == true)
                    {
                        this.StopMeasurement(true); //set to true to close the window since the target change event will be caught by the GUI
                    }

                    passThrough = true;
                }

                // Readiness recovery. While a probe point measurement is running under probe lock
                // the HUD shows measuring, otherwise ready.
                if (laserReady == false)
                {
                    laserReady = true;
                    if (lastLockedOnSMR == false && performingVProbePtMeas == true)
                    {
                        SendHUDStatusMsg(hudStatusType.measuring);

                    }
                    else
                    {
                        SendHUDStatusMsg(hudStatusType.ready);
                    }

                    // A scan that the beam break stopped is resumed through the stable wait, not
                    // at once, and only under reflector lock.
                    if (wasPointScanning && lastLockedOnSMR == true)
                    {
                        wasPointScanning = false;
                        BeginWaitForStableAndRestartMeas();
                    }
                }

                // Live updates and stability tracking only run in OP_Track mode; in any other mode
                // isStable keeps its last value.
                if (rtInfo.Operation_Mode != BrivoRio.OPERATION_MODE.OP_Track)
                {
                    return;
                }

                if (apiProbing == null)
                {
                    return;
                }

                Measurement meas = new Measurement();

                // RTDATA position is in spherical coordinates
                // r, theta (3D-polar angle), phi (azimuth)
                NVectorSpheric posDHV = new NVectorSpheric();

                // Elevation becomes the polar angle: 0 degrees elevation (level) gives phi 90, and
                // 30 degrees gives phi 60. Azimuth goes straight into theta.
                posDHV.r = rtInfo.Laser_Distance;
                posDHV.theta = rtInfo.Current_Position_AZ;
                posDHV.phi = 90.0 - rtInfo.Current_Position_EL;

                // Runs on every tracking tick, before the movement filter, so stability keeps
                // updating even when the target barely moves.
                isStable = MeasurementUtilities.IsStable(posDHV.GetCartesian(), stableSpace, stableTime);

                // Only movement beyond pos3dUpdateTolerance sends a live point. The minimum-motion
                // check and the graphic model update also happen only inside this branch.
                if (MeasurementUtilities.Moved3dBeyondTolerance(posDHV.GetCartesian(), pos3dUpdateTolerance) == true)
                {
                    NUnitVector approachVec = new NUnitVector();

                    approachVec = MeasurementUtilities.GetApproachVector(posDHV.GetCartesian(), 4);

                    meas.Add3dProbeMeas(posDHV.GetCartesian(), approachVec, DateTime.Now, rtInfo.Air_Temperature, rtInfo.Air_Pressure, rtInfo.Air_Humidity);

                    // Enabled by the min-motion loop. It sets minMotionAchieved from the distance
                    // between fixedPosForMotionCheck and the current point, and the loop polls
                    // that flag.
                    if (checkMinMotion)
                    {
                        minMotionAchieved = MeasurementUtilities.MovedFromFixed3dBySetDistance(fixedPosForMotionCheck, posDHV.GetCartesian(), minMotionDistance);
                        logger.Debug(">>>>>>>>>>>>>>>>>Checking minMotion: fixedPos=" + fixedPosForMotionCheck.ToString() + " checkPos=" + posDHV.GetCartesian().ToString() + " minMotionAchieved=" + minMotionAchieved.ToString());
                    }
                    // Sends the live point to the host, then turns the drawn tracker head to the
                    // new angles.
                    _hostConnectEventHandlers.OnUpdate(meas);
                    UpdateGraphicModel(posDHV);
                }
            }
        }

        /// <summary>
        /// A reading of 100 or more replaces the power object with null before it is wrapped, so a
        /// full reading goes out without a charge object. Below 100, a rising reading marks it as
        /// charging.
        /// </summary>
        public void UpdatePowerSourceInfo(ushort batteryStatusValue, bool isCharging)
        {
            PowerObject po = new PowerObject("Power", PowerType.Battery, batteryStatusValue);  //This Should Be CHARGE%

            // Placeholder until better battery status is available
            if (batteryStatusValue >= 100)
            {
                po = null;
            }
            else if (isCharging)
            {
                po.SetChargingStateOn();
            }

            PowerSource ps = new PowerSource(po);

            _hostConnectEventHandlers.OnPowerSourceInfo(ps);
        }
        /// <summary>
        /// Acts only when the model has at least four link transforms. The third gets the azimuth
        /// and the fourth gets bearing phi minus 90, which is minus the elevation: 30 degrees
        /// elevation gives phi 60 and bearing −30.
        /// </summary>
        public void UpdateGraphicModel(NVectorSpheric posDHV)
        {
            // Update graphic model
            MELLENEXModeling model = _modeling as MELLENEXModeling;
            IList<NTransform> linkTransforms = model.GetLinkTransforms();
            if (linkTransforms.Count >= 4)
            {
                int i = 2; // Skip First Two Transforms

                //  Rotation AZ
                linkTransforms[i++].SetRotationComponent(NAngleVector.Component.Azimuth, posDHV.theta, false);
                //  Rotation EL
                linkTransforms[i++].SetRotationComponent(NAngleVector.Component.Bearing, posDHV.phi - 90, false);

                model.UpdateAndPushModelTransforms();
            }
        }

        /// <summary>
        /// Fills the stylus name and target type from accessoryAttached, defaulting to SMR for any
        /// model not listed. STS and iScanner set a radius of 0 and skip the device. Every other
        /// model queries the stylus and halves its diameter, e.g. 12.7 mm gives a 6.35 mm radius.
        /// mountType is always 0.
        /// </summary>
        public bool GetActiveProbeStylus(ref double tipRadMM, out string name, out int mountType, out targetType ttype)
        {
            bool getRadData = true;
            name = "SMR";
            ttype = targetType.tt_reflector_default;
            mountType = 0;

            switch (accessoryAttached)
            {
                case BrivoRio.APIDEVICE_MODEL.APIDEVICE_TRACKER:
                    name = "SMR";
                    ttype = targetType.tt_reflector_default;
                    break;
                case BrivoRio.APIDEVICE_MODEL.APIDEVICE_IPROBE:
                    name = "iProbe";
                    ttype = targetType.tt_6D_iprobe;
                    break;
                case BrivoRio.APIDEVICE_MODEL.APIDEVICE_IPROBE3:
                    name = "iProbe";
                    ttype = targetType.tt_6D_iprobe;
                    break;
                case BrivoRio.APIDEVICE_MODEL.APIDEVICE_STS:
                    name = "STS";
                    ttype = targetType.tt_activetarget_minime;
                    getRadData = false;
                    tipRadMM = 0;
                    break;
                case BrivoRio.APIDEVICE_MODEL.APIDEVICE_ISCANNER:
                    name = "iScan";
                    ttype = targetType.tt_linescanner_iscan;
                    getRadData = false;
                    tipRadMM = 0;
                    break;
                case BrivoRio.APIDEVICE_MODEL.APIDEVICE_VPROBE:
                    name = "vProbe";
                    ttype = targetType.tt_6D_vprobe;
                    break;
            }
            if (getRadData == true)
            {
                BrivoRio.F_VECTOR4 pos = new BrivoRio.F_VECTOR4();
                float ballDiaMM = 0.0f;
                StringBuilder stylName = new StringBuilder();
                bool bIsSphere = true;
                uint mountTpye = 3;
                // A failed stylus query returns false with name and type already set and tipRadMM
                // unchanged.
                if (dev.getActiveProbeStylus(ref pos, ref ballDiaMM, stylName, ref bIsSphere, ref mountTpye) != 0)
                {
                    return false;
                }
                tipRadMM = (double)ballDiaMM / 2.0;
                mountType = 0;
            }

            return true;
        }

        // UI Events
        public override void RegisterConnectionEventHandler(InstrumentConnectionHostEventHandlers handler)
        {
            // Every Send* method below does nothing until this handler is registered.
            this._hostConnectEventHandlers = handler;
        }

        /// <summary>
        /// Each Send* method builds a fresh StatusChangedEventArgs with only one or two fields set;
        /// fields left at their defaults are part of what the host receives.
        /// </summary>
        public void SendGeneralStatusMsg(string msg)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs args = new StatusChangedEventArgs();
                args.generalStatusMsg = msg;
                this._hostConnectEventHandlers.OnStatusChangedHandler(args);
                logger.Debug("AddIn Sending General Status: " + msg);
            }
        }

        public void SendInstrumentName(string name)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs args = new StatusChangedEventArgs();
                args.instrumentName = name;
                this._hostConnectEventHandlers.OnStatusChangedHandler(args);
                logger.Debug("AddIn Sending Instrument Name: " + name);
            }
        }

        public void SendMeasurementStatusMsg(string msg)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs args = new StatusChangedEventArgs();
                args.measStatusMsg = msg;
                this._hostConnectEventHandlers.OnStatusChangedHandler(args);
                logger.Debug("AddIn Sending Measurement Status: " + msg);
            }
        }

        public void SendHUDStatusMsg(hudStatusType hudStatus)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs args = new StatusChangedEventArgs();
                args.hudStat = hudStatus;
                this._hostConnectEventHandlers.OnStatusChangedHandler(args);
                logger.Debug("AddIn Sending HUD status type: " + hudStatus.ToString());
            }
        }

        /// <summary>
        /// Carries a number in value1 alongside the HUD state.
        /// </summary>
        public void SendHUDStatusMsgwDbl(hudStatusType hudStatus, double value)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs args = new StatusChangedEventArgs();
                args.hudStat = hudStatus;
                args.value1 = value;
                this._hostConnectEventHandlers.OnStatusChangedHandler(args);
            }
        }

        public void SendHUDStatusMsgwGenStatStrg(hudStatusType hudStatus, string genStat)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs args = new StatusChangedEventArgs();
                args.hudStat = hudStatus;
                args.generalStatusMsg = genStat;
                this._hostConnectEventHandlers.OnStatusChangedHandler(args);
            }
        }

        /// <summary>
        /// Index into targetDiameters and targetTypes; Home also passes it to HomeFunc.
        /// </summary>
        public int selectedTargetIdx;

        /// <summary>
        /// Rejects indexes outside targetTypes and leaves the selection unchanged. It passes the
        /// radius in mm to probing: index 2 is 0.875 in, 0.022225 m, times 1000 divided by 2 gives
        /// 11.1125 mm.
        /// </summary>
        public bool SetActiveTarget(int selectIndex)
        {
            if (selectIndex < 0 || selectIndex >= targetTypes.Length) { return false; }
            selectedTargetIdx = selectIndex;
            MELLENEXProbing apiProbing = _probing as MELLENEXProbing;
            TargetAttributes tAtt = new TargetAttributes();
            tAtt.targType = targetType.tt_reflector_default;

            if (apiProbing != null)
            {
                apiProbing.OnTipChange(targetDiameters[selectIndex] * 1000.0 / 2.0, targetTypes[selectIndex], true, tAtt);
            }
            return true;
        }

        /// <summary>
        /// Starts the stable-then-restart wait without awaiting it; control returns to the caller
        /// at the wait's first await.
        /// </summary>
        public void BeginWaitForStableAndRestartMeas()
        {
            StartWaitForStableAndRestartMeas();
        }

        /// <summary>
        /// Run flag for both stable waits. StopWaitForStable clears it, and StopMeasurement calls
        /// that when a wait is active. The loops check it between delays, not only through the
        /// token.
        /// </summary>
        bool stableLoopCheck = false;

        /// <summary>
        /// Sets the run flags, then awaits the loop. The loop runs on the thread that called this
        /// until its first await.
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

        public void StopWaitForStable()
        {
            stableLoopCheck = false;
            isWaitingForStable = false;
        }

        bool isWaitingForStable = false;

        /// <summary>
        /// One cycle per pass while stableLoopCheck holds. It waits for the beam, posts ready, and
        /// allows 1.5 s to settle. It then waits for the timer to report motion, then for it to
        /// report stability again. Finally it restarts the measurement with the current acquisition
        /// profile. Cancellation through the token ends up in the OperationCanceledException
        /// handler.
        /// </summary>
        private async Task WaitForLock_Move_Stable_Then_Go(CancellationToken ct)
        {
            MELLENEXProbing apiProbing = _probing as MELLENEXProbing;
            try
            {
                logger.Debug(">>>>>>>>>>>>>>>>>entering loop WaitForStable");
                while (stableLoopCheck)
                {
                    if (isMeasuring == true)
                    {
                        //we do not know if it was a point scan or other action. await until the stop is detected
                        isMeasuring = false;
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas to finish WaitForStable");
                        await Task.Delay(50, ct); //Wait while measuring turns false
                    }
                    else if (rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
                    {
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas status to change from not ready WaitForStable");
                        await Task.Delay(50, ct); //Wait for lock to return
                    }
                    else
                    {
                        if (stableLoopCheck == false) { break; }  //Cancellation occured

                        //wait till not stable
                        if (!rtInfo.Laser_Dist_Error && !rtInfo.Laser_Path_Error)
                        {
                            SendHUDStatusMsg(hudStatusType.ready);
                            //Wait a second for movement to really stop
                            logger.Debug(">>>>>>>>>>>>>>>>>waiting for move WaitForStable");
                            await Task.Delay(1500, ct);
                            // Forcing true and then waiting for false means the loop only moves on
                            // once a later timer tick reports motion.
                            isStable = true;
                            while (isStable)
                            {
                                if (!stableLoopCheck || rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error) { break; }
                                await Task.Delay(10, ct); // 等待不稳定
                            }

                            if (stableLoopCheck == false) { break; }  //Cancellation occured
                            //wait till stable (then start)
                            if (!rtInfo.Laser_Dist_Error && !rtInfo.Laser_Path_Error)
                            {
                            // Waits for the timer's IsStable to turn true, leaving early if the
                            // beam breaks or the wait is stopped.
                            SendHUDStatusMsg(hudStatusType.waitingForStable);
                                logger.Debug(">>>>>>>>>>>>>>>>>waiting for stable WaitForStable");
                                while (!isStable)
                                {
                                    if (!stableLoopCheck || rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error) { break; }
                                    await Task.Delay(10, ct); //Wait while stable
                                }
                            }
                            
                            if (stableLoopCheck == false) { break; }  //Cancellation occured
                            if (!rtInfo.Laser_Dist_Error && !rtInfo.Laser_Path_Error)
                            {
                                //restart meas
                                logger.Debug(">>>>>>>>>>>>>>>>>starting meas WaitForStable");
                                // Looks up the action for the current profile. Scan actions are
                                // announced to probing before Measure starts them.
                                InstrumentAction acAction = apiProbing?.GetAcquisitionProfiles()?.GetActionByName(apiProbing?.GetCurrentAcquisitionProfile());

                                if (acAction?.ActionType == InstrumentAction.AcType.SpatialScan || acAction?.ActionType == InstrumentAction.AcType.TemporalScan)
                                {
                                    apiProbing?.OnPointScanStarted();
                                }

                                // Stable-point mode reads Stable Space and Stable Time from the
                                // "Stable Points" action, falling back to the defaults. When both
                                // are at least the defaults, one default second is taken off.
                                // Example: time 3 s and space 0.2 give stableTime 2 and an
                                // interval of 3000 − 1000 = 2000 ms. It then waits up to that
                                // interval while the point stays stable, and restores the
                                // defaults.
                                if (apiProbing?.isStablePtMeasuring == true)
                                {
                                    double interval = 2500;
                                    var acStable = apiProbing?.GetAcquisitionProfiles()?.GetActionByName("Stable Points") as InstrumentAction;
                                    stableSpace = (acStable?.GetParameterByName("Stable Space") as ActionParamDoubleWithRange)?.value ?? 
                                                    defaultStableSpace;
                                    double stableTimeVal = (acStable?.GetParameterByName("Stable Time") as ActionParamDoubleWithRange)?.value ?? 
                                                    defaultStableTime;
                                    stableTime = (acStable?.GetParameterByName("Stable Time") as ActionParamDoubleWithRange)?.value ?? 
                                                    defaultStableTime;
                                    interval = stableTimeVal * 1000.0;
                                    if (stableTime >= defaultStableTime && stableSpace >= defaultStableSpace)
                                    {
                                        stableTime = stableTime - defaultStableTime;
                                        interval = interval - defaultStableTime * 1000.0;
                                    }

                                    Stopwatch sw = new Stopwatch();
                                    sw.Start();
                                    while (isStable && stableLoopCheck == true && rtInfo.Laser_Dist_Error == false && rtInfo.Laser_Path_Error == false)
                                    {
                                        await Task.Delay(10, ct); //Wait for interval to stop elapsing

                                        if (sw.ElapsedMilliseconds >= interval)
                                        {
                                            break;
                                        }
                                    }
                                    sw.Stop();
                                    stableSpace = defaultStableSpace;
                                    stableTime = defaultStableTime;
                                    sw = null;
                                }
 
                                // Measure runs on this method's current thread until it returns;
                                // for scans that is when an abort ends the loop.
                                Measure(acAction);  //restart measurement

                                //Write its final point to the file
                                if (apiProbing.isStablePtMeasuring == true)
                                {
                                    await Task.Delay(50, ct); //Wait while measuring turns false
                                }
                                acAction = null;
                            }
                        }
                    }
                }
                logger.Debug(">>>>>>>>>>>>>>>>>leaving loop WaitForStable");
            }
            catch (OperationCanceledException e)
            {
                logger.Debug("MeasureStablePoint Cancelled... " + e.Message);
            }
            catch (Exception e)
            {
                logger.Debug("MeasureStablePoint Exception..." + e.Message);
            }
        }

        /// <summary>
        /// Blocking version of the stable wait, run on the caller's thread with InsertDelay. It
        /// does one move-then-stable cycle and leaves. It only goes on while stableLoopCheck is
        /// true, so if that flag is false it leaves on the first pass that finds the beam clear.
        /// </summary>
        public void WaitForStableWhileWaitVal(ref bool waitVal)
        {
            try
            {
                while (waitVal)
                {
                    if (isMeasuring == true)
                    {
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas to finish WaitForStableWhileWaitVal");
                        InsertDelay(50);
                    }
                    else if (rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
                    {
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas status to change from not ready WaitForStableWhileWaitVal");
                        InsertDelay(50);
                    }
                    else
                    {
                        if (stableLoopCheck == false) { break; }  //Cancellation occured

                        if (!rtInfo.Laser_Dist_Error && !rtInfo.Laser_Path_Error)
                        {
                            SendHUDStatusMsg(hudStatusType.ready);
                            logger.Debug(">>>>>>>>>>>>>>>>>waiting for move WaitForStableWhileWaitVal");
                            // Only 50 ms of settling here, against 1.5 s in the asynchronous loop.
                            InsertDelay(50);
                            isStable = true;
                            while (isStable)
                            {
                                if (!stableLoopCheck || rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error) { break; }
                                InsertDelay(10);
                            }

                            if (stableLoopCheck == false) { break; }  //Cancellation occured
                            if (!rtInfo.Laser_Dist_Error && !rtInfo.Laser_Path_Error)
                            {
                                SendHUDStatusMsg(hudStatusType.waitingForStable);
                                logger.Debug(">>>>>>>>>>>>>>>>>waiting for stable WaitForStableWhileWaitVal");
                                while (!isStable)
                                {
                                    if (!stableLoopCheck || rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error) { break; }
                                    InsertDelay(10);
                                }
                                // Leaves after the first stable result, even if waitVal is still
                                // true.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Debug("WaitForStableWhileWaitVal Exception..." + e.Message);
            }
            logger.Debug(">>>>>>>>>>>>>>>>>DONE WaitForStableWhileWaitVal");
        }

        /// <summary>
        /// checkMinMotion turns on the timer's distance test, and minMotionAchieved is its result;
        /// both are reset when the min-motion loop ends.
        /// </summary>
        bool checkMinMotion = false;
        bool minMotionAchieved = false;

        /// <summary>
        /// Sets a 2.5 s interval and enables the timer. Scan data disables it on every point, so it
        /// only fires after 2.5 s with no new scan points.
        /// </summary>
        public void StartAutoStopTimer()
        {
            minMotionDistance = 50;
            autoStopTimer.Elapsed += OnAutoStopTimer;
            autoStopTimer.Interval = 2500;
            autoStopTimer.Enabled = true;
        }

        public void StopAutoStopTimer()
        {
            autoStopTimer.Enabled = false;
        }

        /// <summary>
        /// Runs on a timer thread. It disables itself first, then, if a scan is still running,
        /// stops it and hands off to the min-motion wait.
        /// </summary>
        void OnAutoStopTimer(object sender, ElapsedEventArgs e)
        {
            StopAutoStopTimer();
            MELLENEXProbing apiProbing = _probing as MELLENEXProbing;

            if (apiProbing == null)
            { return; }

            if (isPointScanning == true)
            {
                StopMeasurement();
                apiProbing?.OnPointScanStopped();
                //Go to drive to next target..
                StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas();
            }
            
        }

        /// <summary>
        /// Cleared when the min-motion wait starts, so the next looped scan records a new first
        /// point.
        /// </summary>
        bool firstLoopPosSet = false;

        /// <summary>
        /// Points taken since the first point of a looped scan.
        /// </summary>
        public int loopPtsTaken = 0;

        /// <summary>
        /// Tells the host to move to its next feature, posts ready, and renews the token source if
        /// an earlier one was cancelled. It then awaits the min-motion loop, which leads into the
        /// stable wait.
        /// </summary>
        public async void StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas()
        {
            SendHUDStatusMsg(hudStatusType.ready);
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

        /// <summary>
        /// Clears the loop flag only; the loop checks it between delays and still goes on to the
        /// stable wait afterwards.
        /// </summary>
        public void StopWaitForMinMotion()
        {
            minMotionLoopCheck = false;
        }

        /// <summary>
        /// Cancels the current min-motion wait through its token; any exception from Cancel is
        /// swallowed.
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
            catch  {  }
        }

        bool minMotionLoopCheck = false;

        /// <summary>
        /// Polls about every 100 ms while the beam is clear and turns on the timer's distance
        /// check. The loop ends when motion is achieved or the flag is cleared. Either way it then
        /// starts the stable-then-restart wait; only cancellation or an exception skips that. Both
        /// handlers reset the motion flags.
        /// </summary>
        private async Task WaitForMinMotionAndThenWaitForStableAndRestartMeas(CancellationToken ct)
        {
            try
            {
                logger.Debug(">>>>>>>>>>>>>>>>>entering loop WaitForMinMotionAndThenWaitForStableAndRestartMeas");
                while (minMotionLoopCheck)
                {
                    if (isMeasuring == true)
                    {
                        //we do not know if it was a point scan or other action. await until the stop is detected
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas to finish WaitForMinMotionAndThenWaitForStableAndRestartMeas");
                        await Task.Delay(50, ct); //Wait while measuring turns false
                    }
                    else if (rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
                    {
                        logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas status to change from not ready WaitForMinMotionAndThenWaitForStableAndRestartMeas");
                        await Task.Delay(50, ct); //Wait for lock to return
                    }
                    else
                    {
                        if (minMotionLoopCheck == false) { break; }  //Cancellation occured
                        if (!rtInfo.Laser_Dist_Error && !rtInfo.Laser_Path_Error)
                        {
                            // minMotionAchieved only changes on timer ticks in tracking mode with
                            // movement past pos3dUpdateTolerance, so a still target keeps this
                            // loop waiting.
                            await Task.Delay(50, ct);
                            checkMinMotion = true;
                            SendHUDStatusMsg(hudStatusType.ready);
                            if (minMotionLoopCheck == false) { break; }  //Cancellation occured

                            await Task.Delay(50, ct); //Wait for minMotionAchieved
                            if (minMotionAchieved == true)
                            {
                                logger.Debug(">>>>>>>>>>>>>>>>>minMotionAchieved loop DONE in WaitForMinMotionAndThenWaitForStableAndRestartMeas");
                                minMotionLoopCheck = false;
                                checkMinMotion = false;
                                minMotionAchieved = false;
                                break;
                            }
                        }
                    }
                    if (minMotionLoopCheck == false) { break; }  //Cancellation occured
                }
                logger.Debug(">>>>>>>>>>>>>>>>>WaitForMinMotion ending and calling BeginWaitForStableAndRestartMeas");
                StartWaitForStableAndRestartMeas();
            }
            catch (OperationCanceledException e)
            {
                minMotionLoopCheck = false;
                checkMinMotion = false;
                minMotionAchieved = false;
                // The source is disposed here; the next StartWaitForMinMotion call replaces it
                // because IsCancellationRequested is still true.
                waitForMinMotionTokenSource.Dispose();
                logger.Debug("WaitForMinMotionAndThenWaitForStableAndRestartMeas Cancelled... " + e.Message);
            }
            catch (Exception e)
            {
                minMotionLoopCheck = false;
                checkMinMotion = false;
                minMotionAchieved = false;
                logger.Debug("WaitForMinMotionAndThenWaitForStableAndRestartMeas Exception..." + e.Message);
            }
        }

        /// <summary>
        /// Always false, so settings that need a reconnect require a full Disconnect and Connect.
        /// </summary>
        public override bool Reinitialize()
        {
            // Alternative to Disconnect and Connect for settings that require reconnect
            return false;
        }

        public override void RequestModelUpdate()
        {
        }

        /// <summary>
        /// Reports the tracker type and attached model as read during Connect; before Connect these
        /// are the enum defaults.
        /// </summary>
        public override bool GetSystemInfo(out List<string> sysInfo)
        {
            try
            {
                sysInfo = new List<string>();
                sysInfo.Add("Tracker " + tkrType.ToString());
                sysInfo.Add("Model " + accessoryAttached.ToString());
                return true;
            }
            catch (Exception e)
            {
                logger.Debug("GetSystemInfo Exception..." + e.Message);
                sysInfo = null;
                return false;
            }
        }


        public override bool SetAutomationMode(bool on)
        {
            return false;
        }

        // Settings UI calls
        public override bool HasSettingsToShow(out List<string> settingsNames)
        {
            settingsNames = new List<string>();
            settingsNames.Add("Virtual Level");
            settingsNames.Add("V-Probe Offsets");
            return true;
        }

        /// <summary>
        /// Virtual Level runs the device task, waits with no timeout, and returns the task result.
        /// V-Probe Offsets opens the device dialog and returns true when it opens. Any other name,
        /// or a failed dialog, returns false.
        /// </summary>
        public override bool ShowSettings(string settingsName, out InstrumentAction results)
        {
            results = null;
            bool diagResult = false;

            if (settingsName == "Virtual Level")
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForController, "Performing Virtual Level");
                SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Performing Virtual Level" + Environment.NewLine + "NOTE: THIS TRANSFORMS ALL SUBSEQUENT TRACKER DATA." 
                    + Environment.NewLine + "If you have taken any measurements at this location, you should add a new tracker AND THEN perform the Virtual Level measurement from that instrument location.");
                int retVal = -1;
                ResetAPITaskID();
                // The assignment inside the argument keeps the start code so its error can be
                // shown after the wait.
                diagResult = WaitForAPITaskID(retVal = dev.VirtualLevel(),
                    BrivoRio.APIDEVICE_TASK.APIDEVICE_VIRTUAL_LEVEL);
                SendHUDStatusMsg(hudStatusType.ready);
                if (retVal != 0)
                {
                   dev.DisplayAPIErrorMessage(retVal);
                }
            }

            if (settingsName == "V-Probe Offsets")
            {
                int retVal = dev.openAccOffsetDlg();
                if (retVal != 0)
                {
                    dev.DisplayAPIErrorMessage(retVal);
                }
                else
                {
                    return true;
                }
            }
            return diagResult;
        }

        public override void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK)
        {
        }
 
        public override bool HasHomeCommand()
        {
            return true;
        }

        /// <summary>
        /// Disposes its timer first so it runs once. It then waits up to 300 polls of at least 10
        /// ms, about 3 s or more, for isStable, and gives up if the laser goes not ready. If
        /// stable, it clears the stable-point flag and measures with the current profile.
        /// </summary>
        private void ReMeasTimerCallback(Object state)
        {
            _reMeasTimer.Dispose();
            int iterationAx = 300;
            int iterationCount = 0;
            while (!isStable)
            {
                InsertDelay(10);
                if (!laserReady) { return; }
                iterationCount++;
                if (iterationCount >= iterationAx) { return; }
            }

            MELLENEXProbing apiProbing = _probing as MELLENEXProbing;

            if (apiProbing != null) { apiProbing.isStablePtMeasuring = false; apiProbing.Measure(apiProbing.GetCurrentAcquisitionProfile()); }
        }

        /// <summary>
        /// Stops any running measurement and marks the laser not ready. It then homes to the
        /// selected target on the main thread, waiting with no timeout. If a measurement was
        /// cancelled, it schedules a restart.
        /// </summary>
        public override bool Home()
        {
            SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForController, "Homing");

            bool cancelledMeas = (_probing as MELLENEXProbing).isStablePtMeasuring ||
                                    isMeasuring;
            if (cancelledMeas == true)
            {
                StopMeasurement();
            }
            laserReady = false;

            int retVal = -1;
            // Reset before HomeFunc so only this home task's callback can end the wait.
            ResetAPITaskID();
            // Possibly get and pick last target.  ie if Scan Wizard was used
            bool success = WaitForAPITaskID(OnMainThread(() => retVal = dev.HomeFunc(selectedTargetIdx)),
                BrivoRio.APIDEVICE_TASK.APIDEVICE_HOME);
            SendHUDStatusMsg(hudStatusType.ready);

            if (cancelledMeas == true)
            {
                // First callback 2 s after homing; the callback disposes the timer before its
                // 1,000,000 ms period comes around.
                _reMeasTimer = new System.Threading.Timer(ReMeasTimerCallback, this, 2000, 1000000);
            }

            return success;
        }

        /// <summary>
        /// Dispatches on the action type: probe lock allows only single points, then sigma points,
        /// distance scans and rate scans. Scans loop on this thread until taskAborted. Any other
        /// type returns false.
        /// </summary>
        public bool Measure(InstrumentAction ac)
        {
            if (ac == null) { return false; }

            taskAborted = taskTimedOut = false;

            if (rtInfo.bIsLaserLockonIP == true)
            {
                if (ac.ActionType == InstrumentAction.AcType.SinglePt)
                {
                    return DoSingleVProbeMeasurement();
                }
                else
                {
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Only Single Point is Supported While Using the Probe");
                    return false;
                }
            }

            MELLENEXProbing apiProbing = _probing as MELLENEXProbing;
            
            //*********MEAS TYPE: SIGMA********
            if (ac.ActionType == InstrumentAction.AcType.SinglePt ||
                ac.ActionType == InstrumentAction.AcType.StablePt)
            {
                //defaults
                double paramdTimeS = 0.5;
                int sigma = 2;

                // Single Point reads its own time and sigma parameters. Stable Point borrows them
                // from the "Single Point" profile.
                if (ac.ActionType == InstrumentAction.AcType.SinglePt)
                {
                    paramdTimeS = (ac.GetParameterByName("MeasTime Sec") as ActionParamDoubleWithRange).value;
                    ActionParamInt psigma = ac.GetParameterByName("Sigma") as ActionParamInt;
                    sigma = psigma.value;
                }
                else if (ac.ActionType == InstrumentAction.AcType.StablePt)
                {
                    var acSingleAction = apiProbing?.GetAcquisitionProfiles()?.GetActionByName("Single Point");
                    var paramdTimeAc = acSingleAction?.GetParameterByName("MeasTime Sec") as ActionParamDoubleWithRange;
                    var psigmaAc = acSingleAction?.GetParameterByName("Sigma") as ActionParamInt;
                    paramdTimeS = paramdTimeAc.value;
                    sigma = psigmaAc.value;
                }

                // Seconds become milliseconds for the device, e.g. 0.5 s gives 500.
                int retVal = dev.startSigmaMeasure((ulong)(paramdTimeS * 1000.0), ref ptr, sigma, false);
                if (retVal != 0)
                {
                    SendHUDStatusMsg(hudStatusType.measureStopped);
                    dev.DisplayAPIErrorMessage(retVal);
                    return false;
                }

                retVal = dev.TrackerCommandTrigger();
                if (retVal != 0)
                {
                    SendHUDStatusMsg(hudStatusType.measureStopped);
                    dev.DisplayAPIErrorMessage(retVal);
                    return false;
                }

                bool bMeasComplete = false;
                bool bSigmaValid = false;
                BrivoRio.D_VECTOR3 dsigmaResult = new BrivoRio.D_VECTOR3();

                double dMaxError = 0, dAvgError = 0, dRMSError = 0;

                int count = 0;

                // Polls about every 20 ms, so the limit is the measurement time in polls plus 25:
                // 2.0 s gives 100 + 25 = 125 polls before abort.
                int iterations = (int)(paramdTimeS / 0.02) + 25;  //add a buffer just in case
                if (iterations < 25) { iterations = 25; }


                SendHUDStatusMsg(hudStatusType.measuring); 
                apiProbing.OnProbingStarted();
                while (!bMeasComplete)
                {
                    retVal = dev.getSigmaMeasurement(ref dsigmaResult, 
                                                            ref bMeasComplete, 
                                                            ref bSigmaValid, 
                                                            ref dAvgError, 
                                                            ref dMaxError, 
                                                            ref dRMSError);
                    // The delay follows each read, so a completed result is acted on without
                    // waiting again.
                    InsertDelay(20);

                    // Handmade timeout
                    count++;
                    if (count > iterations)  // sample expose time is 2000ms by default, AC Profile can change this
                    {
                        Abort();
                        apiProbing.OnProbingStopped();
                        SendHUDStatusMsg(hudStatusType.measureStopped);
                        UpdateLaserStatus();
                        bMeasComplete = true;
                        return false;
                    }
                }
                // A read error or an invalid sigma result discards the point after polling
                // finishes.
                if (retVal != 0 || !bSigmaValid)
                {
                    apiProbing.OnProbingStopped();
                    SendHUDStatusMsg(hudStatusType.measureStopped);
                    UpdateLaserStatus();
                    return false;
                }
                
                Measurement meas = new Measurement();

                // Device axes are remapped (x, y, z) to (y, −x, z), so a device point (1, 2, 3)
                // becomes (2, −1, 3). The same remap is used by both scan types and the probe
                // measurement.
                NVector vec = new NVector(dsigmaResult.y, -dsigmaResult.x, dsigmaResult.z);
                NVectorSpheric vecSph = new NVectorSpheric();
                vecSph.SetCartesian(vec);

                NUnitVector approachVec = new NUnitVector();

                approachVec = MeasurementUtilities.GetApproachVector(vecSph.GetCartesian(), 4);

                meas.Add3dProbeMeas(vecSph.GetCartesian(), approachVec, DateTime.Now, rtInfo.Air_Temperature, rtInfo.Air_Pressure, rtInfo.Air_Humidity, dRMSError);
                logger.Debug("approach vec: " + meas.pointData[meas.pointData.Count - 1].approachVector.ToString());

                // The device's error statistics go with the point as text in meas.info.
                meas.info.Add("Average Error = " + dAvgError.ToString() + ", RMS Error = " + dRMSError.ToString() + ", Max Error = " + dMaxError.ToString());

                apiProbing?.OnMeasurement(meas);
                SendHUDStatusMsg(hudStatusType.measureStopped);
                UpdateLaserStatus();
                apiProbing.OnProbingStopped();
                return true;
            }
            
            //*********MEAS TYPE: DYNA DIST POINTS STREAM******** increment
            if (ac.ActionType == InstrumentAction.AcType.SpatialScan)
            {
                // Reads the increment. If looping is enabled, the loop-closing distance equals the
                // increment, doubled when under 2, e.g. 1.5 gives 3.
                double incSpace = 3.0;
                incSpace = (ac.GetParameterByName("Increment") as ActionParamDoubleWithRange).value;

                bool doLoop = false;
                double loopIncSpace = 6;
                var paramDoLoop = ac.GetParameterByName("Loop to Iterate for SMR") as ActionParamBool;
                if (paramDoLoop != null && paramDoLoop.value == true)
                {
                    loopIncSpace = incSpace;
                    doLoop = true;
                    //add a min
                    if (loopIncSpace < 2.0) { loopIncSpace *= 2.0; }
                }

                bufferProbeScanData = false;

                // Buffer size is 60 divided by the increment, capped at 80: 2.0 gives 30, and 0.5
                // gives 120, capped to 80. Increments above 3 send each point as it arrives.
                if (incSpace <= 3.0)
                {
                    //About a minute of data for tiny movements
                    probeScanBufferSize = (int)(60.0 / incSpace);
                    if (probeScanBufferSize > 80) { probeScanBufferSize = 80; }
                    bufferProbeScanData = true;
                }

                probeScanUpdateSW.Restart();
                apiProbing.OnProbingStarted();

                // Set before the start call so the timer can stop this scan if the beam breaks.
                isPointScanning = true;
                int retVal = dev.startDynaDisMeasure((float)incSpace, true);
                if (retVal != 0)
                {
                    apiProbing.OnProbingStopped();
                    isPointScanning = false;
                    return false;
                }

                SendHUDStatusMsg(hudStatusType.measuring);

                Measurement meas = new Measurement();
                bool isMeasCompleted = false;
                int bufferCount = 0;
                NVector tempVec = new NVector();
                while (!isMeasCompleted)
                {
                    BrivoRio.D_VECTOR4 vector4 = new BrivoRio.D_VECTOR4();

                    bool hasData = false;
                    lock (scanLock)
                    {
                        hasData = dev.getMeasurement(ref vector4);
                        logger.Debug("getData returned " + hasData.ToString());
                    }

                    if (hasData == true)
                    {
                        // Each new point cancels any pending auto-stop, so auto-stop only fires
                        // after 2.5 s with no data.
                        StopAutoStopTimer();
                        bufferCount++;
                        logger.Debug("GOT SCAN DATA! " + vector4.x.ToString());
                        tempVec = new NVector(vector4.y, -vector4.x, vector4.z);

                        NVectorSpheric vecSph = new NVectorSpheric();
                        vecSph.SetCartesian(tempVec);

                        if (doLoop)
                        {
                            if (firstLoopPosSet == false)
                            { 
                                // The loop closes when a later point comes within loopIncSpace of
                                // the first one, after more than two points.
                                firstPosForLoop = tempVec;
                                firstLoopPosSet = true;
                                loopPtsTaken = 0;
                            }
                            else
                            {
                                // The first point sets the reference and counts as 1, so the
                                // distance test starts with the fourth point, once loopPtsTaken is
                                // 3.
                                if (loopPtsTaken > 2)
                                {
                                    double currDistDiff = (tempVec - firstPosForLoop).Length();
                                    if (currDistDiff <= loopIncSpace)
                                    {
                                        // Closing the loop stops the scan, uses the closing point
                                        // as the motion reference, and hands off to the min-motion
                                        // wait.
                                        StopMeasurement();
                                        apiProbing?.OnPointScanStopped();
                                        //Go to drive to next target..
                                        fixedPosForMotionCheck = tempVec;
                                        minMotionDistance = 50;
                                        StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas();
                                        return true;
                                    }
                                }
                            }
                            loopPtsTaken++;
                        }

                        NUnitVector approachVec = new NUnitVector();

                        approachVec = MeasurementUtilities.GetApproachVector(vecSph.GetCartesian(), 4);

                        meas.Add3dProbeMeas(vecSph.GetCartesian(), approachVec, DateTime.Now, rtInfo.Air_Temperature, rtInfo.Air_Pressure, rtInfo.Air_Humidity);
                        logger.Debug("approach vec: " + meas.pointData[meas.pointData.Count - 1].approachVector.ToString());

                        if (bufferProbeScanData)
                        {
                            // Sends once the count reaches the buffer size, e.g. the 30th point
                            // when the size is 30, then starts counting again.
                            if (bufferCount % probeScanBufferSize == 0)
                            {
                                bufferCount = 0;
                                SendAndClearProbeScanData(ref  meas);
                            }
                        }
                        else
                        {
                            SendAndClearProbeScanData(ref  meas);
                        }
                    }
                    else
                    {
                        //We need to mark the end once the SMR stops
                        if (autoStopTimer.Enabled == false && taskAborted == false)
                        {
                            // With no new data, no pending auto-stop and no abort, the last
                            // received point becomes the motion reference; before any point
                            // arrives that is the zero vector. The auto-stop timer starts only if
                            // the action enables it.
                            fixedPosForMotionCheck = tempVec;
                            var paramAutoStop = ac.GetParameterByName("Stable to Iterate for SMR") as ActionParamBool;
                            if (paramAutoStop != null && paramAutoStop.value == true)
                            {
                                minMotionDistance = 50;
                                StartAutoStopTimer();
                            }
                        }
                    }

                    if (taskAborted)
                    {
                        // An abort discards the points not yet sent and ends the loop.
                        meas.pointData.Clear();
                        meas.info.Clear();
                        isMeasCompleted = true;
                        continue;
                    }

                    // General update
                    if (probeScanUpdateSW.ElapsedMilliseconds >= 250) //4 hz
                    {
                        // Flushes pending points every 250 ms whatever the buffer count, and
                        // restarts the count.
                        bufferCount = 0;
                        SendAndClearProbeScanData(ref meas);
                        probeScanUpdateSW.Restart();
                    }
                }
              
                apiProbing.OnProbingStopped();
                return true;
            }

            //*********MEAS TYPE: DYNA RATE POINTS STREAM********
            if (ac.ActionType == InstrumentAction.AcType.TemporalScan)
            {
                double hertz = 30;
                // Uses 30 Hz when the Frequency parameter is missing or not a ranged double.
                hertz = (ac.GetParameterByName("Frequency") as ActionParamDoubleWithRange)?.value ?? 30.0;

                bufferProbeScanData = false;

                // At 30 Hz or more the buffer size is the frequency divided by 5, capped at 80: 30
                // Hz gives 6, 100 Hz gives 20, 500 Hz gives 100, capped to 80.
                if (hertz >= 30)
                {
                    //About 2.5 mins of data minimum
                    probeScanBufferSize = (int)(hertz / 5.0);
                    if (probeScanBufferSize > 80) { probeScanBufferSize = 80; }
                    bufferProbeScanData = true;
                }

                probeScanUpdateSW.Restart();

                // Sample spacing in whole milliseconds, at least 3: 30 Hz gives 33 ms, and 500 Hz
                // gives 2, raised to 3.
                int dataSpacingMs = (int)(1000.0 / hertz);
                if (dataSpacingMs < 3) { dataSpacingMs = 3; }

                apiProbing.OnProbingStarted();

                isPointScanning = true;
                int retVal = dev.startRateFilterMeasure(dataSpacingMs, true);
                if (retVal != 0)
                {
                    isPointScanning = false;
                    apiProbing.OnProbingStopped();
                    return false;
                }

                retVal = dev.TrackerCommandTrigger();
                if (retVal != 0)
                {
                    isPointScanning = false;
                    apiProbing.OnProbingStopped();
                    return false;
                }

                SendHUDStatusMsg(hudStatusType.measuring);

                Measurement meas = new Measurement();

                bool isMeasCompleted = false;

                int bufferCount = 0;
                DateTime ssm0TimeStamp = DateTime.Now;

                while (!isMeasCompleted)
                {
                    BrivoRio.D_VECTOR4 vector4 = new BrivoRio.D_VECTOR4();

                    bool hasData = false;
                    lock (scanLock)
                    {
                        hasData = dev.getRateFilterMeasurement(ref vector4);
                        logger.Debug("getData returned " + hasData.ToString());
                    }

                    if (hasData == true)
                    {
                        bufferCount++;
                        logger.Debug("GOT SCAN DATA! " + vector4.x.ToString() + ", time stampe " + vector4.w.ToString());
                        NVector vec = new NVector(vector4.y, -vector4.x, vector4.z);
                        NVectorSpheric vecSph = new NVectorSpheric();
                        vecSph.SetCartesian(vec);
                        // Each sample's time is the loop start plus the device's w value in
                        // seconds.
                        DateTime timestamp = ssm0TimeStamp.AddSeconds(vector4.w);

                        NUnitVector approachVec = new NUnitVector();

                        approachVec = MeasurementUtilities.GetApproachVector(vecSph.GetCartesian(), 4);

                        meas.Add3dProbeMeas(vecSph.GetCartesian(), approachVec, timestamp, rtInfo.Air_Temperature, rtInfo.Air_Pressure, rtInfo.Air_Humidity);
                        logger.Debug("approach vec: " + meas.pointData[meas.pointData.Count - 1].approachVector.ToString());

                        meas.info.Add("Time Stamp = " + vector4.w.ToString());

                        if (bufferProbeScanData)
                        {
                            if (bufferCount % probeScanBufferSize == 0)
                            {
                                bufferCount = 0;
                                SendAndClearProbeScanData(ref meas);
                            }
                        }
                        else
                        {
                            SendAndClearProbeScanData(ref meas);
                        }
                    }

                    // An abort discards unsent points and ends the loop.
                    if (taskAborted)
                    {
                        meas.pointData.Clear();
                        meas.info.Clear();
                        isMeasCompleted = true;
                        continue;
                    }

                    // General update
                    if (probeScanUpdateSW.ElapsedMilliseconds >= 250) //4 hz
                    {
                        bufferCount = 0;
                        SendAndClearProbeScanData(ref meas);
                        probeScanUpdateSW.Restart();
                    }
                }

                apiProbing.OnProbingStopped();
                return true;
            }

            //*********MEAS TYPE: STATIC MEAS STREAM********
            if (ac.ActionType == InstrumentAction.AcType.TemporalScan)
            {
                double hertz = 30;
                hertz = (ac.GetParameterByName("Freq") as ActionParamDoubleWithRange).value;

                bufferProbeScanData = false;

                if (hertz > 100)
                {
                    //About 2.5 mins of data
                    probeScanBufferSize = (int)(hertz / 5.0);
                    if (probeScanBufferSize > 80) { probeScanBufferSize = 80; }
                    bufferProbeScanData = true;
                }

                probeScanUpdateSW.Restart();

                apiProbing.OnProbingStarted();

                int dataSpacingMs = (int)(1000.0 / hertz);
                if (dataSpacingMs < 3) { dataSpacingMs = 3; }
                int retVal = dev.startRateFilterMeasure(dataSpacingMs, true);
                if (retVal != 0)
                {
                    apiProbing.OnProbingStopped();
                    return false;
                }

                Measurement meas = new Measurement();

                bool isMeasCompleted = false;

                int bufferCount = 0;
                DateTime ssm0TimeStamp = DateTime.Now;

                while (!isMeasCompleted)
                {
                    BrivoRio.D_VECTOR4 vector4 = new BrivoRio.D_VECTOR4();

                    bool hasData = false;
                    lock (scanLock)
                    {
                        hasData = dev.getRateFilterMeasurement(ref vector4);
                        logger.Debug("getData returned " + hasData.ToString());
                    }

                    if (hasData == true)
                    {
                        bufferCount++;
                        logger.Debug("GOT SCAN DATA! " + vector4.x.ToString() + ", time stampe " + vector4.w.ToString());
                        NVector vec = new NVector(vector4.y, -vector4.x, vector4.z);
                        NVectorSpheric vecSph = new NVectorSpheric();
                        vecSph.SetCartesian(vec);
                        DateTime timestamp = ssm0TimeStamp.AddSeconds(vector4.w);

                        NUnitVector approachVec = new NUnitVector();

                        approachVec = MeasurementUtilities.GetApproachVector(vecSph.GetCartesian(), 4);

                        meas.Add3dProbeMeas(vecSph.GetCartesian(), approachVec, timestamp, rtInfo.Air_Temperature, rtInfo.Air_Pressure, rtInfo.Air_Humidity);
                        logger.Debug("approach vec: " + meas.pointData[meas.pointData.Count - 1].approachVector.ToString());
                        meas.info.Add("Time Stamp = " + vector4.w.ToString());

                        if (bufferProbeScanData)
                        {
                            if (bufferCount % probeScanBufferSize == 0)
                            {
                                bufferCount = 0;
                                SendAndClearProbeScanData(ref meas);
                            }
                        }
                        else
                        {
                            SendAndClearProbeScanData(ref meas);
                        }

                    }

                    // General update
                    if (probeScanUpdateSW.ElapsedMilliseconds >= 250) //4 hz
                    {
                        bufferCount = 0;
                        SendAndClearProbeScanData(ref meas);
                        probeScanUpdateSW.Restart();
                    }

                    if (taskAborted)
                    {
                        isMeasCompleted = true;
                        continue;
                    }
                }

                apiProbing.OnProbingStopped();
                return true;
            }
            
            return false;
        }
        /// <summary>
        /// Does nothing on an empty buffer. Otherwise it passes the object to probing, then clears
        /// its points and info so the next batch starts empty.
        /// </summary>
        private bool SendAndClearProbeScanData(ref Measurement saMeas)
        {
            if (saMeas.pointData.Count > 0)
            {
                ((_probing as MELLENEXProbing))?.OnMeasurement(saMeas);
                saMeas.pointData.Clear();
                saMeas.info.Clear();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Repeats accessory single measurements until taskAborted. Each completed task is
        /// processed. A failed wait with a nonzero start code ends with an error, and a failed task
        /// that started is retried. It returns the result of the last processed measurement.
        /// </summary>
        private bool DoSingleVProbeMeasurement()
        {
            SendHUDStatusMsg(hudStatusType.measuring);
            performingVProbePtMeas = true;
            MELLENEXProbing apiProbing = _probing as MELLENEXProbing;
            apiProbing.OnProbingStarted();
            bool result = false;
            while (!taskAborted)
            {
                InsertDelay(10);
                ResetAPITaskID();
                int retVal = -1;
                if (WaitForAPITaskID(retVal = dev.AccMeasure(),
                        BrivoRio.APIDEVICE_TASK.APIDEVICE_ACC_SINGLEMEAS) == false)
                {
                    if (retVal != 0)
                    {
                        dev.DisplayAPIErrorMessage(retVal);
                        performingVProbePtMeas = false;
                        SendHUDStatusMsg(hudStatusType.measureStopped);
                        UpdateLaserStatus();
                        apiProbing.OnProbingStopped();
                        return result;
                    }
                }
                else
                {
                    result = ProcessAccMeas();
                }
            }
            SendHUDStatusMsg(hudStatusType.measureStopped);
            UpdateLaserStatus();
            performingVProbePtMeas = false;
            apiProbing.OnProbingStopped();
            return result;
        }
        /// <summary>
        /// Accepts the averaged tip only when the call returns 0 and reports completion. Only the
        /// position, remapped like the tracker points, goes to probing, with no weather values.
        /// </summary>
        private bool ProcessAccMeas()
        {
            bool bIsComplete = true;

            BrivoRio.D_VECTOR3 pos;
            pos.x = 0.0;
            pos.y = 0.0;
            pos.z = 0.0;

            BrivoRio.D_VECTOR3 norm;
            norm.x = 0.0;
            norm.y = 0.0;
            norm.z = 0.0;

            double[] mat = new double[16];
            if (dev.getAveragedTipVectorFrame(ref pos, ref norm, mat, ref bIsComplete) == 0 && bIsComplete == true)
            {
                Measurement meas = new Measurement();

                // Transform x to y, and y to -x
                NVector oppCorrVector = new NVector(pos.y, -pos.x, pos.z);
                NUnitVector approachVec = new NUnitVector();

                approachVec = MeasurementUtilities.GetApproachVector(oppCorrVector, 4);

                meas.Add3dProbeMeas(oppCorrVector, approachVec, DateTime.Now);

                (_probing as MELLENEXProbing)?.OnMeasurement(meas);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Stops the device measurement and the flush stopwatch. Abort then sets taskAborted, which
        /// ends the polling loops, and any stable wait is stopped. Passing false skips the
        /// measureStopped status, as the timer does when the beam breaks.
        /// </summary>
        public void StopMeasurement(bool updateUI = true)
        {
            dev.stopMeasure();
            probeScanUpdateSW.Stop();
            Abort();
            if (isWaitingForStable)
            {
                StopWaitForStable();
            }
            isPointScanning = false;
            wasPointScanning = false;
            if (updateUI)
            {
                SendHUDStatusMsg(hudStatusType.measureStopped);
            }
            UpdateLaserStatus();
        }
        /// <summary>
        /// Searches with a timeout. A timeout sets both taskAborted and taskTimedOut, so "Timed
        /// Out" is checked first to win over "Aborted".
        /// </summary>
        public bool TargetSearch(double approxDist, double timeOutMS)
        {
            SendHUDStatusMsg(hudStatusType.waitingForInitialize);
            ResetAPITaskID();
            if (WaitForAPITaskID(dev.TargetSearch((float)approxDist), BrivoRio.APIDEVICE_TASK.APIDEVICE_TARGET_SEARCH, timeOutMS))
            {
                return true;
            }
            string msg = "Target Search Failed";
            if (taskTimedOut) 
            {
                msg = "Target Search Timed Out"; 
            }
            else if (taskAborted) 
            {
                msg = "Target Search Aborted"; 
            }
            logger.Debug(msg);
            SendHUDStatusMsgwGenStatStrg(hudStatusType.notReady, msg);
            return false;
        }
        /// <summary>
        /// Opens the device's video drive dialog and shows the device error on a nonzero return.
        /// </summary>
        public bool PopVideoDrive()
        {
            int retVal = dev.openIVisionDlg();
            if (retVal != 0)
            {
                dev.DisplayAPIErrorMessage(retVal);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Stops the real-time timer before disconnecting so no poll runs against a closing device.
        /// An exception leaves retVal at −1, and the result is false.
        /// </summary>
        public override bool Disconnect()
        {
            SendHUDStatusMsgwGenStatStrg(hudStatusType.notReady, "Disconnecting from API Tracker");
            rtdTimer.Stop();

            int retVal = -1;
            try
            {
                retVal = dev.Disconnect();
            }
            catch (Exception e)
            {
                logger.Debug("API Disconnect Exception..." + e.Message);
            }

            logger.Info(String.Format("API Disconnect returned {0}", retVal));
            SendHUDStatusMsg(hudStatusType.disconnected); 
            return (retVal == 0);
        }

        // One at a time, as requested
        public override ImageTransferWrapper GetBitmap()
        {
            // Always null; this add-in supplies no images.
            return null;
        }

        public override ProbeAddInView GetProbingInterface()
        {
            // Each interface getter returns the same module instance created at construction.
            return _probing;
        }

        public override ScannerAddInView GetScanningInterface()
        {
            return null;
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

        public override ModelAddInView GetModelingInterface()
        {
            return _modeling;
        }

        public override RemoteGuiAddInView GetRemoteGuiInterface()
        {
            // Null because this add-in has no remote GUI, scanning or bitmap interface.
            return null;
        }

        public override System.Windows.FrameworkElement GetAddInUI()
        {
            // Don't return a WPF User control on purpose
            return null;
        }

        /// <summary>
        /// Rejects a name the profiles do not contain. When the probing module is missing, both
        /// null checks pass and it returns true without setting anything.
        /// </summary>
        public bool SetActiveAcProfile(string acProfileName)
        {
            var current = _probing as MELLENEXProbing;
            if (current?.GetAcquisitionProfiles().HasActionByName(acProfileName) == false)
            {
                return false;
            }

            current?.SetCurrentAcquisitionProfile(acProfileName);

            return true;
        }

        public void On6DPosUpdate(NTransform saT, NPoint saPt)
        {
            NTransform t = saT;
            NPoint p = saPt;

            NVectorSpheric sphPos = new NVectorSpheric(t.GetTranslation());
        }

        public void OnDidSomething(int value)
        {
            // Only logs the value it receives.
            logger.Debug("OnDidSomething called with param: " + value.ToString());
        }

        /// <summary>
        /// Blocks the calling thread until a new timer's Elapsed sets the event, so the wait lasts
        /// at least ms plus the timer's latency. The timer is disposed once the wait ends.
        /// </summary>
        void InsertDelay(int ms)
        {
            AutoResetEvent waiter = new AutoResetEvent(false);
            System.Timers.Timer waitTimer = new System.Timers.Timer(ms);
            waitTimer.Elapsed += (object sender, ElapsedEventArgs args) =>
            {
                waiter.Set();
            };
            waitTimer.Start();
            waiter.WaitOne();
            waitTimer.Dispose();
        }
    }
}
