/*
 * Connects the host application to a laser tracker through the APIWrapper device object and turns
 * its data into host measurements and status messages. Connect passes the IPv4 address and starts
 * the connect task, then waits for the native task callback to fill the shared static task fields.
 * After that it starts a 100 ms timer that polls real-time data for laser readiness, lost
 * connection, live positions and head angles. Measure runs a blocking single-point or streaming
 * loop chosen by action type and sends point batches to the probing view. The async stable and
 * min-motion waits and the auto-stop timer chain scans together by calling Measure again.
 */
using System;
using System.AddIn;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Logging;
using APIWrapper;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace GARSALIA.Instruments.APITrackerAddIn
{
	/// <summary>
	/// The adapter should reference the AddInView and AddInSideAdapter assemblies and use
	/// the [AddIn], [AddInAdapter] and [AddInBase] attributes to identify itself as an add-in
	/// with views.
	/// </summary>
	[AddIn("API Tracker", Version = "1.0.0.0", Publisher = "Sample Metrology Works", Description = "API Tracker Instrument Interface ")]
	public class APITrackerAddIn : InstrumentConnectAddInView
	{
		/// <summary>
		/// Runs a device call on the main dispatcher thread. Mono's WindowsBase cannot dispatch across threads
		/// (Invoke never returns there), so under Mono the call runs on the calling thread.
		/// </summary>
		private int OnMainThread(Func<int> call) => Type.GetType("Mono.Runtime") != null ? call() : OnMainDispatcher(call);

		/// <summary>
		/// Kept as its own non-inlined method, so the MainDispatcher access is compiled and run
		/// only when this method is called, and OnMainThread calls it only when the Mono runtime
		/// type is absent.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int OnMainDispatcher(Func<int> call) => MainDispatcher.Invoke(call);

		/// <summary>
		/// Created anew by every Connect and null before that, so every device call in this class
		/// assumes Connect has already run.
		/// </summary>
		public InterfaceAPIDevice dev = null;
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("APITrackerAddIn");
		/// <summary>
		/// Written only by taskDelegateMethod and polled by WaitForAPITaskID. Being static, it is
		/// one value shared by every instance of this add-in, and ResetAPITaskID puts it back to
		/// idle before each waited task.
		/// </summary>
		public static APIDEVICE_TASK taskEID;
		public static bool taskSuccess;
		/// <summary>
		/// Set by Abort and cleared at the start of WaitForAPITaskID and Measure; the streaming
		/// loops in Measure end when they see it true.
		/// </summary>
		public bool taskAborted
		{
			get;
			private set;
		} = false;
		/// <summary>
		/// Set only when the timeout in WaitForAPITaskID expires; TargetSearch reads it to choose
		/// its failure message.
		/// </summary>
		public bool taskTimedOut
		{
			get;
			private set;
		} = false;

		/// <summary>
		/// Error code from the last task callback, passed to DisplayAPIErrorMessage for connect and
		/// home failures.
		/// </summary>
		public static int taskErrorCode;
		IntPtr ptr = new IntPtr(0);
		/// <summary>
		/// Filled by getTrackerType during Connect; it decides whether the connection is accepted
		/// and whether PopVideoDrive opens a dialog.
		/// </summary>
		TRACKER_TYPE tkrType;

		/// <summary>
		/// Latest real-time snapshot, overwritten by UpdateLaserStatus and by the timer every 100
		/// ms; the wait loops and Measure read its laser error flags and air values here instead of
		/// querying the device.
		/// </summary>
		public REALTIME_INFO rtInfo;
		/// <summary>
		/// True when neither the laser distance error nor the path error is set; the timer acts
		/// only on its changes between true and false.
		/// </summary>
		public static bool laserReady = false;
		/// <summary>
		/// Makes the warm-up message go out once per warm-up period and lets the HUD be reset once
		/// when it ends.
		/// </summary>
		static bool laserWarmUpMsgPosted = false;
		/// <summary>
		/// Used with the counter below to detect a stalled device: a timer tick whose time stamp
		/// matches the previous one counts as missed.
		/// </summary>
		uint lastTimeStamp = 0;
		int missedConsecutiveRTInfoIterations = 0;
		bool isMeasuring = false;
		/// <summary>
		/// True while the SpatialScan loop in Measure runs. The timer reads it to stop a scan when
		/// the laser is lost, and the auto-stop timer reads it too.
		/// </summary>
		public bool isPointScanning = false;
		/// <summary>
		/// Set when the timer stops a scan because the laser was lost; when the laser comes back
		/// the timer clears it and restarts measuring through the stable wait.
		/// </summary>
		public bool wasPointScanning = false;
		/// <summary>
		/// Times the 250 ms flush of partial scan batches; static, so shared by all instances.
		/// </summary>
		static Stopwatch probeScanUpdateSW = new Stopwatch();
		/// <summary>
		/// Number of points per batch when buffering is on; each scan branch of Measure recomputes
		/// it from its rate.
		/// </summary>
		private int probeScanBufferSize = 25;
		private bool bufferProbeScanData = true;
		/// <summary>
		/// Serialises the getMeasurement and getRateFilterMeasurement calls of the scan loops.
		/// </summary>
		private object scanLock = new object();

		/// <summary>
		/// Kept in a field so the delegate handed to ConnectFunc stays reachable by the garbage
		/// collector for as long as the add-in lives.
		/// </summary>
		private taskCallBackDelegate delObj = new taskCallBackDelegate(taskDelegateMethod);
		/// <summary>
		/// Real-time polling timer; its Elapsed handler runs on a thread-pool thread, not the
		/// thread that called Connect.
		/// </summary>
		System.Timers.Timer rtdTimer = new System.Timers.Timer();
		/// <summary>
		/// Lengths here are meters, as in the units profile; the timer sends a live position only
		/// after the target moved farther than this.
		/// </summary>
		static double pos3dUpdateTolerance = 0.0127; // 0.5 inches
		static double rotationUpdateTolerance = 0.1;
		/// <summary>
		/// Set by GetModel after connecting; GetActiveProbeStylus picks the stylus name and target
		/// type from it.
		/// </summary>
		public APIDEVICE_MODEL accessoryAttached = APIDEVICE_MODEL.APIDEVICE_TRACKER;
		/// <summary>
		/// Start point of a loop scan; a scan that comes back within the loop-close distance of it
		/// is treated as one completed loop.
		/// </summary>
		NVector firstPosForLoop = new NVector();
		bool firstLoopPosSet = false;
		public int loopPtsTaken = 0;
		/// <summary>
		/// Started by the SpatialScan loop when data stops and the stable option is on, and
		/// disabled again whenever a point arrives. Its handler disables it as well, so it fires at
		/// most once per start.
		/// </summary>
		System.Timers.Timer autoStopTimer = new System.Timers.Timer();
		/// <summary>
		/// While true, the timer compares each live position with fixedPosForMotionCheck and stores
		/// the result in minMotionAchieved.
		/// </summary>
		bool checkMinMotion = false;
		NVector fixedPosForMotionCheck = new NVector();
		double minMotionDistance = 50; // mm  approx 2 inches
		bool minMotionAchieved = false;

		// =========================================================================
		private ProbeAddInView _probing = new APITrackerProbing();
		/// <summary>
		/// Sub-interfaces handed to the host; Connect casts each one to its concrete type and gives
		/// it this object as parent.
		/// </summary>
		private DriveAddInView _driving = new APITrackerDriving();
		private WeatherStationAddInView _weather = new APITrackerWeatherStation();
		private LevelAddInView _level = new APITrackerLevel();
		private ModelAddInView _modeling = new APITrackerModeling();
		// =========================================================================

		public double[] targetDiameters = {0.0381, 0.0127, 0.022225}; // 1.5, 0.5, 0.875
		/// <summary>
		/// Index-parallel to targetDiameters; SetActiveTarget indexes both with the same value.
		/// </summary>
		public string[] targetTypes = {"SMR 1.500 in", "SMR 0.500 in", "SMR 0.875 in"};
		/// <summary>
		/// Also passed to HomeFunc as the target to home with.
		/// </summary>
		public int selectedTargetIdx = 0;

		/// <summary>
		/// Lets StopMeasurement know it must also end the stable wait loop.
		/// </summary>
		bool isWaitingForStable = false;
		/// <summary>
		/// Stability window that the timer passes to MeasurementUtilities.IsStable; the
		/// stable-point wait changes it for one measurement and then restores it.
		/// </summary>
		private double stableSpace = 0.1;
		private double stableTime = 1.0;
		/// <summary>
		/// Created once and never cancelled in this class, so the stable wait ends through
		/// stableLoopCheck rather than through its token.
		/// </summary>
		private CancellationTokenSource waitForStableTokenSource = new CancellationTokenSource();
		/// <summary>
		/// Replaced by StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas once
		/// cancelled; CancelWaitForMinMotion cancels it.
		/// </summary>
		private CancellationTokenSource waitForMinMotionTokenSource = new CancellationTokenSource();

		/// <summary>
		/// Written by the timer from MeasurementUtilities.IsStable on every tracking tick, and
		/// forced to true by the wait loops so they can see it drop when the target moves.
		/// </summary>
		public bool isStable
		{
			get;
			private set;
		}

		/// <summary>
		/// EVENT CALLBACKS
		/// These will be called when a relevant event is received from the hardware
		/// </summary>

		public static void taskDelegateMethod(IntPtr taskResultPtr, IntPtr ptr)
		{
			// taskResultPtr is a pointer to the task result, so we need to get the iTaskID
			// dwSize = 4 bytes, iTaskID = 4 bytes, bSuccess = 1 byte then 3 bytes of filler
			TASK_RESULT taskResult = new TASK_RESULT();
			// Fields are read by byte offset from the native result block instead of being
			// marshalled as a structure.
			taskResult.dwSize = (uint)Marshal.ReadInt32(taskResultPtr, 0);
			taskResult.iTaskID = Marshal.ReadInt32(taskResultPtr, 4);
			taskResult.bSuccess = Marshal.ReadByte(taskResultPtr, 8) == 1;
			// The error code and the two results follow at 4-byte steps from offset 12, and the
			// three vector components at offsets 24, 28 and 32.
			taskResult.iErrorCode = Marshal.ReadInt32(taskResultPtr, 12);
			taskResult.iResult1 = Marshal.ReadInt32(taskResultPtr, 16);
			taskResult.iResult2 = Marshal.ReadInt32(taskResultPtr, 20);
			taskResult.fv3.x = Marshal.ReadInt32(taskResultPtr, 24);
			taskResult.fv3.y = Marshal.ReadInt32(taskResultPtr, 28);
			taskResult.fv3.z = Marshal.ReadInt32(taskResultPtr, 32);
			// Only the task id, success flag and error code leave this callback, through static
			// fields that the waiting thread polls.
			taskEID = (APIDEVICE_TASK)taskResult.iTaskID;
			taskSuccess = taskResult.bSuccess;
			taskErrorCode = taskResult.iErrorCode;

			// After a connect or accessory search result, the callback blocks its calling thread
			// for 1.5 s before returning.
			if (taskEID == APIDEVICE_TASK.APIDEVICE_CONNECT || taskEID == APIDEVICE_TASK.APIDEVICE_ACC_SEARCH)
			{
				System.Threading.Thread.Sleep(1500);
			}
		}

		/// <summary>
		/// END EVENT CALLBACKS
		/// </summary>

		/// <summary>
		/// BEGIN ADDIN INITIAL CLASS FUNCTIONS SETUP AND MODEL INFO
		/// </summary>


		public double GetPos3dUpdateTolerance()
		{
			return pos3dUpdateTolerance;
		}

		public double GetRotationUpdateTolerance()
		{
			return rotationUpdateTolerance;
		}

		public override ConnectionAttributes GetConnectionParameters(string forThisModelID)
		{
			// Loads the saved parameters for this model ID; if nothing can be loaded, one default
			// IP address parameter is used instead.
			ConnectionAttributes connParameters = new ConnectionAttributes();
			connParameters.modelID = forThisModelID;

			if (!connParameters.DeSerialize())
			{
				connParameters.parameters.Clear();
				IPAddressConnectionParameter defaultIPpar = new IPAddressConnectionParameter("192.168.0.168");
				connParameters.parameters.Add(defaultIPpar);
			}

			// One manually entered IP address, no discovery, and more than one tracker may be
			// connected at once.
			connParameters.hasConnectionParameters = true;
			connParameters.canDiscoverParameters = false;
			connParameters.okToConnectMultipleInstruments = true;

			return connParameters;
		}

		public override List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID)
		{
			// Empty list, in line with canDiscoverParameters being false.
			return new List<ConnectionAttributes>();
		}

		/// <summary>
		/// The Instruments units may differ (by default AddIns will be most comfortable with these units).
		/// Allow the instrument to produce a UnitsProfile that describes what it most expects.
		/// For simulators, it reads/writes in these units.
		/// </summary>
		/// <returns></returns>
		public override UnitsProfile GetInstrumentUnitsProfile()
		{ // addin will work in meters and degrees and just convert...just because...
			// Every length the add-in sends is in meters and every angle in degrees, matching the
			// pos3dUpdateTolerance and targetDiameters values.
			return new UnitsProfile()
			{
				AngleUnits = UnitOfAngle.UnitType.Degree,
				LengthUnits = UnitOfLength.UnitType.Meter,
				TemperatureUnits = UnitOfTemperature.UnitType.Celsius,
				PressureUnits = UnitOfPressure.UnitType.MillimetersOfMercury,
			};
		}
		/// <summary>
		/// END ADDIN INITIAL CONNECTION FUNCTIONS
		/// </summary>
		/// <returns></returns>


		//=====================================================
		/// <summary>
		/// BEGIN CONNECTION SECTION
		/// </summary>

		public override bool Connect(ConnectionAttributes inputConnectionAttributes, out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus)
		{
			// Stays null on every failure return except the wrong-model one, which fills it so the
			// detected type name can be returned.
			connectedConnectionAttributes = null;
			//
			((APITrackerModeling)_modeling).SetParent(this);
			((APITrackerProbing)_probing).SetParent(this);
			((APITrackerDriving)_driving).SetParent(this);
			((APITrackerLevel)_level).SetParent(this);
			// The weather station object is kept to read the weather once the connection succeeds.
			APITrackerWeatherStation weatherStationObj = (APITrackerWeatherStation) _weather;
			weatherStationObj.SetParent(this);
			logger.Debug("ConnectionAttributes modelID = " + inputConnectionAttributes.modelID);

			// =================================================
			dev = new APIDeviceCSharpClass();

			// Left at its default values if the parameter check below fails.
			conStatus = new StatusChangedEventArgs();

			// check param
			IPAddressConnectionParameter conParam = inputConnectionAttributes.parameters[0] as IPAddressConnectionParameter;
			// Only the first connection parameter is looked at; if it is not an IP address
			// parameter the connection fails at once.
			if (conParam == null)
			{
				return false;
			}
			// IPAddress.Parse throws FormatException for text that is not an address; no handler
			// for it exists in this method.
			System.Net.IPAddress tkr_address = System.Net.IPAddress.Parse(conParam.ipAddress);
			byte[] bytes = tkr_address?.GetAddressBytes();
			// Only a 4-byte IPv4 address can be passed on, so an IPv6 address makes Connect return
			// false.
			if (bytes == null || bytes.Length != 4)
			    {
				    return false;
			    }

			int result = -7;
			// The address octets go to the device on the main thread before the connect task is
			// started.
			OnMainThread(() =>
			{
                return result = dev.PassIP(bytes[0], bytes[1], bytes[2], bytes[3]);
			});

            SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Connecting and Performing Accessory Search...");
            int ret = -1;
            // Cleared first so a finished earlier task cannot satisfy the wait below.
            ResetAPITaskID();
            OnMainThread(() =>
            {
                // Zero means the connect task started; its outcome arrives later through delObj.
                return ret = dev.ConnectFunc(delObj);
            });
            if (ret == 0)
			{
				SendHUDStatusMsg(hudStatusType.waitingForLaserStabilize);
				// Waits with no timeout, checking every 10 ms until the connect callback arrives.
				if (!WaitForAPITaskID(ret, APIDEVICE_TASK.APIDEVICE_CONNECT))
				{
					conStatus.hudStat = hudStatusType.error;
					conStatus.generalStatusMsg = "Failed to Connect";
					SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Failed to Connect");
					return false;
				}

				// Verify we connected to the correct model
				APIDEVICE_MODEL eModel = 0;
				// Stores the attached accessory in accessoryAttached for later stylus queries.
				GetModel(ref eModel);

				// Copies the input attributes; the copy is what gets saved and returned.
				connectedConnectionAttributes = new ConnectionAttributes(inputConnectionAttributes);

				StringBuilder tkrTypeStr = new StringBuilder();
				OnMainThread(() => //==============================
				{                                                       ///
					// Fills both the display name and tkrType from the device on the main thread.
					return ret = dev.getTrackerType(tkrTypeStr, ref tkrType);  //
				});                                                     ///
                //==============================

                if (tkrType != TRACKER_TYPE.TRACKER_T3 && tkrType != TRACKER_TYPE.TRACKER_T3_PLUS && tkrType != TRACKER_TYPE.TRACKER_RADIAN)
				{
					// Only T3, T3+ and Radian types are accepted; otherwise the returned
					// attributes carry the detected type name as modelID and the connection is
					// refused.
					SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Discovered tracker, " + tkrTypeStr.ToString() + ", does not match." + Environment.NewLine + "You must add a " + tkrTypeStr.ToString() + " and reconnect to it in order to run it.");
					connectedConnectionAttributes.modelID = tkrTypeStr.ToString();
					conStatus.hudStat = hudStatusType.error;
					conStatus.generalStatusMsg = "API Connect - Wrong Model Chosen";
					return false;
				}
				else
				{
					conStatus.hudStat = hudStatusType.connected;
					SendHUDStatusMsg(hudStatusType.connected);
                }
				// should be ready to go here.

				rtdTimer.Dispose();
				// A new timer is built on each connect because the connection-loss path disposes
				// the old one, and a disposed timer cannot start again.
				rtdTimer = new System.Timers.Timer();
				rtdTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnRTDTimedEvent);
				rtdTimer.Interval = 100; // update every 100 milliseconds
				rtdTimer.Start();

				// Reads the laser state once at once instead of waiting for the first timer tick.
				UpdateLaserStatus();
				weatherStationObj.ReadAndUpdateWeather();
				SendHUDStatusMsg(hudStatusType.information);

				// Saves the connected parameters so that the next GetConnectionParameters for this
				// model can load them.
				connectedConnectionAttributes.Serialize();

				return true;
			}
			else
			{
				// ConnectFunc failed to start, so no callback will come; the error popup uses the
				// last task callback fields.
				SendHUDStatusMsg(hudStatusType.information);
				conStatus.hudStat = hudStatusType.error;
				conStatus.generalStatusMsg = "Failed to Connect";
				SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Failed to Connect");
				DisplayAPIErrorMessageIfWarranted();
				return false;
			}

		}

		private bool GetModel(ref APIDEVICE_MODEL eModel)
		{
			// On a nonzero error the method returns false and accessoryAttached keeps its old
			// value.
			int err = dev.GetModel(ref eModel);
			if (err != 0)
			{
				return false;
			}
			accessoryAttached = eModel;
			switch (eModel)
			{
				case APIDEVICE_MODEL.APIDEVICE_TRACKER:
					break;
				case APIDEVICE_MODEL.APIDEVICE_IPROBE:
				case APIDEVICE_MODEL.APIDEVICE_IPROBE3:
					break;
				case APIDEVICE_MODEL.APIDEVICE_STS:
					break;
				case APIDEVICE_MODEL.APIDEVICE_ISCANNER:
					break;
				default:
					break;
			}
			return true;
		}

		public void ResetAPITaskID()
		{
			// Idle is the value WaitForAPITaskID treats as "no result yet", since no waited task
			// uses it.
			taskEID = APIDEVICE_TASK.APIDEVICE_IDLE;
			taskSuccess = false;
		}

		/// <summary>
		/// Blocks the calling thread. With timeOutMS 0 it waits until the callback reports taskID
		/// or another thread calls Abort; with a timeout it aborts the task when time runs out. For
		/// example, TargetSearch with 5000 gives up after about 5 s.
		/// </summary>
		public bool WaitForAPITaskID(int returnVal, APIDEVICE_TASK taskID, double timeOutMS = 0)
		{
			// Cleared so flags left from an earlier task cannot end this wait early.
			taskAborted = false;
			taskTimedOut = false;
			Stopwatch sw = new Stopwatch();
			if (timeOutMS > 0)
			{
				sw.Start();
			}

			// A nonzero return means the task never started and no callback will come, so the
			// method returns false at once.
			if (returnVal != 0)
			{
				if (returnVal == 0x0333)  // (err = 819)
				{
					SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "The Tracker Must Be Homed");
				}
				return false;
			}

			// Only the task id is compared; a callback for another task keeps the loop waiting.
			while (taskEID != taskID)
			{
				if (taskAborted)
				{
					return false;
				}
				if (timeOutMS > 0 && sw.ElapsedMilliseconds >= timeOutMS)
				{
					// Abort also sets taskAborted, so after a timeout both flags are true;
					// TargetSearch checks taskTimedOut first for this reason.
					Abort();
					taskTimedOut = true;
					return false;
				}
				Thread.Sleep(10);
			}

			if (taskSuccess)
			{
				return true;
			}
			// The task finished but failed; a popup is shown only for connect and home.
			DisplayAPIErrorMessageIfWarranted();
			return false;
		}

		public void DisplayAPIErrorMessageIfWarranted()
		{
			// Uses taskEID and taskErrorCode from the last callback, not the value passed to any
			// wait.
			switch (taskEID)
			{
				// only connect and home warrant an error popup
				case APIDEVICE_TASK.APIDEVICE_CONNECT:
				case APIDEVICE_TASK.APIDEVICE_HOME:
					dev.DisplayAPIErrorMessage(taskErrorCode);
					break;
				default:
					return;

			}
		}

		public bool Abort()
		{
			int ret = dev.AbortTask();
			// Set whatever the device returns, so the scan loops and waits stop even when the
			// abort call fails.
			taskAborted = true;
			if (ret == 0 || ret == 0x0169) // (err = 361) ERROR_TASK_NO_TO_BE_CANCELED
			{
				return true;
			}

			return false;
		}

		//=====================================================
		/// <summary>
		/// BEGIN MEASUREMENT CONNECTION TIMER VALUES SECTION
		/// </summary>
		/// 

		double defaultStableSpace = 0.1;
		/// <summary>
		/// Values the stable-point wait restores after each measurement.
		/// </summary>
		double defaultStableTime = 1.0;

		void UpdateLaserStatus()
		{
			// One direct read used after connecting and after measurements, so the laser state and
			// HUD are current without waiting for the timer.
			dev.GetRTData(ref rtInfo);
			if (rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
			{
				laserReady = false;
				SendHUDStatusMsg(hudStatusType.waitingForLaserStabilize);
				return;
			}
			laserReady = true;
			SendHUDStatusMsg(hudStatusType.completedLaserStabilize);
		}

		void OnRTDTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
		{
			// Runs on a thread-pool thread every 100 ms and refreshes the shared rtInfo read by
			// the other loops.
			dev.GetRTData(ref rtInfo);
			// An unchanged device time stamp counts as a missed tick; any change resets the count.
			if (lastTimeStamp == rtInfo.Time_Stamp)
			{
				missedConsecutiveRTInfoIterations++;
				logger.Info(">>>>>>>>>>>>>>>>missedConsecutiveRTInfoIterations = " + missedConsecutiveRTInfoIterations.ToString());
				// More than 100 missed ticks in a row, about 10 s at 100 ms, is treated as a lost
				// connection; the timer is stopped and disposed, so only a later Connect restarts
				// polling.
				if (missedConsecutiveRTInfoIterations > 100)
				{
					rtdTimer.Stop();
					// After Dispose the timer cannot be restarted; a later Connect makes a new one.
					rtdTimer.Dispose();
					missedConsecutiveRTInfoIterations = 0;
					SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Tracker Connection Lost!");
					SendHUDStatusMsg(hudStatusType.disconnected);
				}
			} else
			{
				missedConsecutiveRTInfoIterations = 0;
            }

			// Stored even on missed ticks so the next tick compares against the most recent stamp.
			lastTimeStamp = rtInfo.Time_Stamp;
			// The message is posted on the first tick with warm-up set, and the HUD is reset on
			// the first tick after it clears.
			if (rtInfo.Warm_Up_Time && !laserWarmUpMsgPosted)
			{
				laserWarmUpMsgPosted = true;
				SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "WAIT! Laser is Warming Up");
			} else if (!rtInfo.Warm_Up_Time && laserWarmUpMsgPosted)
			{
				SendHUDStatusMsg(hudStatusType.unknown);
				laserWarmUpMsgPosted = false;
			}
			// Acts only on the change from ready to not ready. A running point scan is stopped
			// without a UI update, marked for restart, and this tick sends no position.
			if (rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
			{
				if (laserReady)
				{
					laserReady = false;
                    SendHUDStatusMsg(hudStatusType.waitingForLaserStabilize);
					
                    if (isPointScanning)
                    {
                        StopMeasurement(false);
						wasPointScanning = true;
						return;
					}
				}
			}
			else
			{
				// On the change from not ready to ready, a scan stopped by laser loss is restarted
				// through the stable wait rather than at once.
				if (!laserReady)
				{
					laserReady = true;
					SendHUDStatusMsg(hudStatusType.completedLaserStabilize);
					if (wasPointScanning)
					{
						wasPointScanning = false;
						BeginWaitForStableAndRestartMeas();
					}
				}

				//// position update
				if (rtInfo.Operation_Mode != OPERATION_MODE.OP_Track)
				{
					// Outside tracking mode the timer sends no positions and does not update
					// isStable.
					return;
				}

				if (_probing is APITrackerProbing)
				{
					NUnitVector approachVec = new NUnitVector();
					NVectorSpheric posDHV = new NVectorSpheric();
					// Device azimuth and elevation become a spherical position whose polar angle
					// is measured from vertical, so an elevation of 30 degrees gives phi 60.
					posDHV.r = rtInfo.Laser_Distance;
					posDHV.theta = rtInfo.Current_Position_AZ;
					posDHV.phi = 90.0 - rtInfo.Current_Position_EL;

					// determine/udpate isStable and checkMinMotion
					isStable = MeasurementUtilities.IsStable(posDHV.GetCartesian(), stableSpace, stableTime);

					// isStable is updated on every tracking tick, but the host gets a live
					// position only after movement beyond the tolerance.
					if (!MeasurementUtilities.Moved3dBeyondTolerance(posDHV.GetCartesian(), pos3dUpdateTolerance))
					{
						return;
					}

					approachVec = MeasurementUtilities.GetApproachVector(posDHV.GetCartesian());

					Measurement guiScanMeas = new Measurement();
					guiScanMeas.Add3dProbeMeas(posDHV.GetCartesian(), approachVec, DateTime.Now, rtInfo.Air_Temperature, rtInfo.Air_Pressure, rtInfo.Air_Humidity);

					// Used by the min-motion wait, which only reads minMotionAchieved and never
					// measures distance itself.
					if (checkMinMotion)
					{
						minMotionAchieved = MeasurementUtilities.MovedFromFixed3dBySetDistance(this.fixedPosForMotionCheck, posDHV.GetCartesian(), minMotionDistance);
						logger.Debug(">>>>>>>>>>>>>>>>>Checking minMotion: fixedPos=" + this.fixedPosForMotionCheck.ToString() +  " checkPos=" + posDHV.GetCartesian().ToString() + " minMotionAchieved=" + minMotionAchieved.ToString());
					}

					// Assumes RegisterConnectionEventHandler has run, since the handler object is
					// used without a null check here.
					_hostConnectEventHandlers.OnUpdate(guiScanMeas);
					UpdateGraphicModel(posDHV);
				}
			}
		}

		public void UpdateGraphicModel(NVectorSpheric posDHV)
		{
			// Turns the head in the 3D model to the tracker's current angles.
			APITrackerModeling thisMP = (APITrackerModeling)_modeling;

			IList<NTransform> translinkTs = thisMP.GetLinkTransforms();
			// translinkTs[0] == instrument origin to world origin
			// translinkTs[1] == instrument head top to origin
			// translinkTs[2] == laser start - az axis
			// translinkTs[3] == laser start - el axis

			if (translinkTs.Count >= 4)  // yes, this seems lame.
			{
				// Transforms 2 and 3 take the azimuth about Z and the elevation about Y; phi minus
				// 90 is the negative elevation, so phi 60 gives -30.
				int transInd = 2;
				translinkTs[transInd++].SetRotationComponent(NAngleVector.Component.Z, posDHV.theta, false);
				translinkTs[transInd++].SetRotationComponent(NAngleVector.Component.Y, posDHV.phi - 90, false);

				//update the model's transforms
				thisMP.UpdateAndPushModelTransforms();
			}
		}
		/// <summary>
		/// END MEASUREMENT CONNECTION TIMER VALUES SECTION
		/// </summary>
		/// 

		public bool GetActiveProbeStylus(ref double tipRadMM, out string name, out int mountType, out targetType ttype)
		{
			// STS and iScanner skip the device query and report a tip radius of 0; every other
			// accessory, including unknown ones, asks the device for its active stylus.
			bool needToGetTargetinfo = true;
			name = "SMR";
			ttype = targetType.tt_reflector_default;
			mountType = 0;
			switch (accessoryAttached)
			{
				case APIDEVICE_MODEL.APIDEVICE_TRACKER: // TRACKER as probe
					name = "SMR";
					ttype = targetType.tt_reflector_default;
					break;
				case APIDEVICE_MODEL.APIDEVICE_VPROBE: // videoProbe
					name = "vProbe";
					ttype = targetType.tt_6D_vprobe;
					break;
				case APIDEVICE_MODEL.APIDEVICE_IPROBE: // iProbe
				case APIDEVICE_MODEL.APIDEVICE_IPROBE3: // iProbe3
					name = "iProbe";
					ttype = targetType.tt_6D_iprobe;
					break;
				case APIDEVICE_MODEL.APIDEVICE_STS: // SurfaceTrackingScanner	
					name = "STS";
					ttype = targetType.tt_activetarget_minime;
					needToGetTargetinfo = false;
					tipRadMM = 0.0;
					break;
				case APIDEVICE_MODEL.APIDEVICE_ISCANNER: // iScanner
					name = "iScan";
					ttype = targetType.tt_linescanner_iscan;
					needToGetTargetinfo = false;
					tipRadMM = 0.0;
					break;
				default:
					break;
			}
			if (needToGetTargetinfo)
			{
				// Only tipRadM is used from this query; the name pointer is passed as zero, so the
				// name stays the one chosen above.
				F_VECTOR4 axes4D = new F_VECTOR4();
				float tipRadM = 0f;
				System.IntPtr pcName = System.IntPtr.Zero;
				bool IsCMMProbe = true;
				uint mountConfig = 3u;
				if (dev.getActiveProbeStylus(ref axes4D, ref tipRadM, pcName, ref IsCMMProbe, ref mountConfig) != 0)
				{
					return false;
				}
				tipRadMM = tipRadM / 2.0;
				mountType = 0;
			}
			return true;
		}

		/// <summary>
		/// BEGIN HOST CONNECTION EVENTHANDLER FUNCTIONS   host-> out(like a status update), Input->host listening for
		/// NOTE: As currently configd will likely never use: in(v)= InstrumentClass sends to host
		/// </summary>
		/// 
		public override void RegisterConnectionEventHandler(InstrumentConnectionHostEventHandlers handler)
		{
			// Until this is called, every Send method below does nothing, because each one checks
			// for a null handler first.
			_hostConnectEventHandlers = handler;
		}

		public void SendGeneralStatusMsg(string msg)
		{
			// Each Send method fills a fresh StatusChangedEventArgs with only the fields it sets,
			// so the host gets one kind of change per call.
			if (null != _hostConnectEventHandlers)
			{
				StatusChangedEventArgs change = new StatusChangedEventArgs();
				change.generalStatusMsg = msg;
				_hostConnectEventHandlers.OnStatusChangedHandler(change);
                logger.Debug("AddIn Sending General Status: " + msg);
			}
		}

		public void SendInstrumentName(string name)
		{
			if (null != _hostConnectEventHandlers)
			{
				StatusChangedEventArgs change = new StatusChangedEventArgs();
				change.instrumentName = name;
				_hostConnectEventHandlers.OnStatusChangedHandler(change);
                logger.Debug("AddIn Sending Instrument Name: " + name);
			}
		}

		public void SendMeasurementStatusMsg(string msg)
		{
			if (null != _hostConnectEventHandlers)
			{
				StatusChangedEventArgs change = new StatusChangedEventArgs();
				change.measStatusMsg = msg;
				_hostConnectEventHandlers.OnStatusChangedHandler(change);
                logger.Debug("AddIn Sending Measurement Status: " + msg);
			}
		}

		public void SendHUDStatusMsg(hudStatusType hudStatus)
		{
			if (null != _hostConnectEventHandlers)
			{
				StatusChangedEventArgs change = new StatusChangedEventArgs();
				change.hudStat = hudStatus;
				_hostConnectEventHandlers.OnStatusChangedHandler(change);
                logger.Debug("AddIn Sending HUD status type: " + hudStatus.ToString());
			}
		}

		public void SendHUDStatusMsgwDbl(hudStatusType hudStatus, double value)
		{
			if (null != _hostConnectEventHandlers)
			{
				StatusChangedEventArgs change = new StatusChangedEventArgs();
				change.hudStat = hudStatus;
				change.value1 = value;
				_hostConnectEventHandlers.OnStatusChangedHandler(change);
			}
		}

		public void SendHUDStatusMsgwGenStatStrg(hudStatusType hudStatus, string genStat)
		{
			if (null != _hostConnectEventHandlers)
			{
				StatusChangedEventArgs change = new StatusChangedEventArgs();
				change.hudStat = hudStatus;
				change.generalStatusMsg = genStat;
				_hostConnectEventHandlers.OnStatusChangedHandler(change);
			}
		}
		/// <summary>
		/// END HOST CONNECTION EVENTHANDLER FUNCTIONS
		/// </summary>


		public bool SetActiveTarget(int selectIndex)
		{
			// Indices outside the target arrays are refused and leave selectedTargetIdx unchanged.
			if (selectIndex < 0 || selectIndex >= targetTypes.Length)
			{
				return false;
			}
			selectedTargetIdx = selectIndex;
			APITrackerProbing thisProbingObj = _probing as APITrackerProbing;
			TargetAttributes targStats = new TargetAttributes();
			targStats.targType = GARSALIA.Instruments.targetType.tt_reflector_default;
			if (null != thisProbingObj)
			{
				// The diameter in meters becomes a radius in millimeters, so 0.0381 m gives 19.05
				// mm.
				thisProbingObj.OnTipChange(targetDiameters[selectIndex] * 1000 / 2, targetTypes[selectIndex], true, targStats);
			}
			return true;
		}

		public void BeginWaitForStableAndRestartMeas()
		{
			// The stable wait is started without awaiting it; the caller returns at its first
			// await.
			StartWaitForStableAndRestartMeas();
		}

		/// <summary>
		/// Loop flags that the wait loops check between delays; clearing them ends the loop at its
		/// next check.
		/// </summary>
		private bool stableLoopCheck = false;
		private bool minMotionLoopCheck = false;
		public async void StartWaitForStableAndRestartMeas()
		{
			// async void: exceptions cannot reach the caller, so the awaited loop catches its own.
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
			// Only clears the flags; a running loop leaves at its next check.
			stableLoopCheck = false;
            isWaitingForStable = false;
		}

		private async Task WaitForLock_Move_Stable_Then_Go(CancellationToken ct)
		{
			// Waits until not measuring and the laser is ready, then waits for movement, then for
			// stability, and then calls Measure with the current profile. It repeats only while
			// stable-point measuring is on; otherwise it leaves after one measurement.
			APITrackerProbing thisProbingObj = _probing as APITrackerProbing;
			try
			{
				logger.Debug(">>>>>>>>>>>>>>>>>entering loop WaitForStable");
				while (stableLoopCheck)
				{
					// A measurement already running blocks this cycle; the loop checks again every
					// 50 ms.
					if (isMeasuring)
					{
						logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas to finish WaitForStable");
						await Task.Delay(50, ct);
						continue;
					}

					if (rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
					{
						logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas status to change from not ready WaitForStable");
						await Task.Delay(50, ct);
						continue;
					}

					if (!stableLoopCheck)
					{
						break;
					}

					if (rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
					{
						continue;
					}

					// Waits 1.5 s before it looks for movement, so the target's state before this
					// point is not used.
					SendHUDStatusMsg(hudStatusType.waitingForMove);  // "Waiting for movement"
					logger.Debug(">>>>>>>>>>>>>>>>>waiting for move WaitForStable");
					await Task.Delay(1500, ct);
					// Forced to true so the loop below waits until the timer computes not stable,
					// meaning the target has moved.
					isStable = true;
					while (isStable)
					{
						if (!stableLoopCheck || rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
						{
							break;
						}
						await Task.Delay(10, ct);
					}
					if (!stableLoopCheck)
					{
						break;
					}
					if (rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
					{
						continue;
					}

					SendHUDStatusMsg(hudStatusType.waitingForStable); // "Waiting for stable"
					logger.Debug(">>>>>>>>>>>>>>>>>waiting for stable WaitForStable");
					// Then waits for the timer to report stable again at the new position.
					while (!isStable)
					{
						if (!stableLoopCheck || rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
						{
							break;
						}
						await Task.Delay(10, ct);
					}

					if (!stableLoopCheck || rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
					{
						continue;
					}

					logger.Debug(">>>>>>>>>>>>>>>>>starting meas WaitForStable");
					// The action of the current acquisition profile; a null action makes Measure
					// return false.
					InstrumentAction ac = thisProbingObj?.GetAcquisitionProfiles()?.GetActionByName(thisProbingObj?.GetCurrentAcquisitionProfile());
					if (ac?.ActionType == InstrumentAction.AcType.SpatialScan || ac?.ActionType == InstrumentAction.AcType.SpatialScan)
					{
						thisProbingObj?.OnPointScanStarted();
					}
					// In stable-point mode the profile's Stable Space and Stable Time values
					// replace the IsStable window and add an extra hold before measuring.
					if (thisProbingObj?.isStablePtMeasuring ?? false)
					{
						InstrumentAction thisAc = thisProbingObj?.GetAcquisitionProfiles()?.GetActionByName("Stable Points");
						ActionParamDoubleWithRange stableTimeParam = thisAc?.GetParameterByName("Stable Space") as ActionParamDoubleWithRange;
						stableSpace = stableTimeParam?.value ?? defaultStableSpace;
						ActionParamDoubleWithRange stableSpaceParam = thisAc?.GetParameterByName("Stable Time") as ActionParamDoubleWithRange;
						stableTime = stableSpaceParam?.value ?? defaultStableTime;
						double thisStableTime = stableSpaceParam?.value ?? defaultStableTime;
						double extraStableDelayMS = thisStableTime * 1000;
						// When both values are at least the defaults, one default second moves out
						// of stableTime and the hold: Stable Time 3 and Stable Space 0.2 give
						// stableTime 2 and a 2000 ms hold, while Stable Time 0.5 gives a 500 ms
						// hold.
						if (stableTime >= defaultStableTime &&
						stableSpace >= defaultStableSpace)
						{
							stableTime -= defaultStableTime;
							extraStableDelayMS -= defaultStableTime * 1000;
						}
						Stopwatch sw = new Stopwatch();
						sw.Start();
						// The hold ends early if stability is lost, the loop is stopped or the
						// laser fails; Measure is still called after it.
						while (sw.ElapsedMilliseconds < extraStableDelayMS)
						{
							if (!isStable || !stableLoopCheck || rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
							{
								break;
							}
							await Task.Delay(10, ct);
						}
						sw.Stop();
						// Restored here so the live stability check uses the default window
						// between measurements.
						stableSpace = defaultStableSpace;
						stableTime = defaultStableTime;
						sw = null;
					}
					// Measure blocks whatever thread this continuation runs on until the
					// measurement or scan ends.
					Measure(ac);
					// Outside stable-point mode a single measurement ends the loop.
					if (!(thisProbingObj?.isStablePtMeasuring ?? false))
					{
						break;
					}
					await Task.Delay(50, ct);
					ac = null;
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

		public void WaitForStableWhileWaitVal(ref bool waitVal)
		{
			try
			{
				// Blocking counterpart of the async wait. waitVal is read through the ref on every
				// pass, and the method returns after one move-then-stable cycle or when
				// stableLoopCheck is false.
				while (waitVal)
				{
					if (isMeasuring)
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
						// stableLoopCheck must already be true, as set by
						// StartWaitForStableAndRestartMeas; otherwise the method returns as soon
						// as the laser is ready.
						if (!stableLoopCheck)
						{
							break;
						}
						if (!rtInfo.Laser_Dist_Error && !rtInfo.Laser_Path_Error)
						{
							SendHUDStatusMsg(hudStatusType.waitingForMove);
							logger.Debug(">>>>>>>>>>>>>>>>>waiting for move WaitForStableWhileWaitVal");
							InsertDelay(50);
							// Same forced-true trick as the async wait: the loop below ends when
							// the timer sees movement.
							isStable = true;
							while (isStable)
							{
								if (!stableLoopCheck || rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
								{
									break;
								}
								InsertDelay(10);
							}
							if (!stableLoopCheck)
							{
								break;
							}
							if (!rtInfo.Laser_Dist_Error && !rtInfo.Laser_Path_Error)
							{
								SendHUDStatusMsg(hudStatusType.waitingForStable);
								logger.Debug(">>>>>>>>>>>>>>>>>waiting for stable WaitForStableWhileWaitVal");
								while (!isStable)
								{
									if (!stableLoopCheck || rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
									{
										break;
									}
									InsertDelay(10);
								}
								// Leaves after one stable state whether or not waitVal is still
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

		public void StartAutoStopTimer()
		{
			// Resets the min-motion distance that OnAutoStopTimer's chain uses.
			minMotionDistance = 50;
			// Removing before adding keeps a single handler attached when this is called again.
			autoStopTimer.Elapsed -= new System.Timers.ElapsedEventHandler(OnAutoStopTimer);
			autoStopTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnAutoStopTimer);
			// A scan that gets no points for 2.5 s is stopped by OnAutoStopTimer.
			autoStopTimer.Interval = 2500;
			autoStopTimer.Enabled = true;
		}

		public void StopAutoStopTimer()
		{
			autoStopTimer.Enabled = false;
		}

		void OnAutoStopTimer(Object sender, System.Timers.ElapsedEventArgs e)
		{
			// Disabled first, so the timer fires once for each StartAutoStopTimer.
			StopAutoStopTimer();
			APITrackerProbing thisProbingObj = _probing as APITrackerProbing;
			// Does nothing when the scan already ended, for example after StopMeasurement.
			if (thisProbingObj == null || !isPointScanning)
			{
				return;
			}
			// Stops the scan and updates the UI, then waits for the target to move away before
			// measuring again.
			StopMeasurement(true);
			thisProbingObj?.OnPointScanStopped();
			StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas();
		}

		public async void StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas()
		{
			// Tells the host to move on to its next feature before the wait starts.
			SendHUDStatusMsg(hudStatusType.waitingForMove);
			_hostConnectEventHandlers.OnNextFeature();
			// Clears the loop start point, so the next loop scan takes its first point as a new
			// start.
			firstLoopPosSet = false;
			minMotionLoopCheck = true;
			// A cancelled token source cannot be reset, so a new one replaces it.
			if (waitForMinMotionTokenSource == null)
			{
				waitForMinMotionTokenSource = new CancellationTokenSource();
			}
			else if (waitForMinMotionTokenSource.IsCancellationRequested)
			{
				waitForMinMotionTokenSource.Dispose();
				waitForMinMotionTokenSource = new CancellationTokenSource();
			}
			// Awaited without a caller to observe it, since this method is async void.
			await WaitForMinMotionAndThenWaitForStableAndRestartMeas(waitForMinMotionTokenSource.Token);
		}

		public void StopWaitForMinMotion()
		{
			// The loop stops at its next check and still goes on to the stable wait.
			minMotionLoopCheck = false;
		}

		public void CancelWaitForMinMotion()
		{
			if (waitForMinMotionTokenSource == null)
			{
				return;
			}
			try
			{
				// Cancel throws if the source was disposed after an earlier cancel; the empty
				// catch ignores that.
				waitForMinMotionTokenSource.Cancel();
			}
			catch
			{
			}
		}

		private async Task WaitForMinMotionAndThenWaitForStableAndRestartMeas(CancellationToken ct)
		{
			try
			{
				logger.Debug(">>>>>>>>>>>>>>>>>entering loop WaitForMinMotionAndThenWaitForStableAndRestartMeas");
				// Each pass waits about 100 ms and checks minMotionAchieved, which the timer sets
				// once the target is minMotionDistance away from fixedPosForMotionCheck.
				while (minMotionLoopCheck)
				{
					if (isMeasuring)
					{
						logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas to finish WaitForMinMotionAndThenWaitForStableAndRestartMeas");
						await Task.Delay(50, ct);
					}
					else if (rtInfo.Laser_Dist_Error || rtInfo.Laser_Path_Error)
					{
						logger.Debug(">>>>>>>>>>>>>>>>>waiting for meas status to change from not ready WaitForMinMotionAndThenWaitForStableAndRestartMeas");
						await Task.Delay(50, ct);
					}
					else
					{
						if (!minMotionLoopCheck)
						{
							break;
						}
						if (!rtInfo.Laser_Dist_Error && !rtInfo.Laser_Path_Error)
						{
							await Task.Delay(50, ct);
							// Turns on the timer's distance check; it stays on until the motion is
							// reached or the wait fails.
							checkMinMotion = true;
							SendHUDStatusMsg(hudStatusType.waitingForMove);
							if (!minMotionLoopCheck)
							{
								break;
							}
							await Task.Delay(50, ct);
							// Clearing all three flags here keeps the next min-motion wait from
							// seeing a stale result.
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
				// Reached on any normal loop exit, including StopWaitForMinMotion, so the stable
				// wait always follows.
				StartWaitForStableAndRestartMeas();
			}
			catch (OperationCanceledException e)
			{
				minMotionLoopCheck = false;
				checkMinMotion = false;
				minMotionAchieved = false;
				// The disposed source is then replaced by the next start, which sees its
				// cancellation request.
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

		// This function is only needed if the GUI is connected to the Tracker via OCM.
		// Most trackers are NOT accessible through OCM...or at least they are not used that way (an actual instrument API connection is required)
		public override bool Reinitialize()
		{
			// Always false: this add-in has no reinitialise path.
			return false;
		}
		public override void RequestModelUpdate()
		{
		}
		public override bool GetSystemInfo(out List<string> sysInfo)
		{
			try
			{
				// Tracker type and accessory model as found by Connect; before Connect they hold
				// their default values.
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

		/// <summary>
		/// BEGIN EXTRA SETTINGS CONTROL FUNCTIONS
		/// </summary>
		public override bool SetAutomationMode(bool on)
		{
			return false;
		}

		public override bool HasSettingsToShow(out List<string> settingsNames)
		{
			// The single entry is the name that ShowSettings handles.
			settingsNames = new List<string>();
			settingsNames.Add("Virtual Level");
			return true;
		}

		public override bool ShowSettings(string settingsName, out InstrumentAction results)
		{
			results = null;
			// Any other setting name returns false without touching the device.
			bool vlevel_result = false;
			if (settingsName == "Virtual Level")
			{
				SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Performing Virtual Level");
				SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "Performing Virtual Level" + Environment.NewLine + "NOTE: THIS TRANSFORMS ALL SUBSEQUENT TRACKER DATA." +
				Environment.NewLine + "If you have taken any measurements at this location, you should add a new tracker AND THEN perform the Virtual Level measurement from that instrument location.");
				int ret = -1;
				ResetAPITaskID();
				// ret is set inside the argument, so a start failure shows an error popup with the
				// returned code below and WaitForAPITaskID returns false at once.
				vlevel_result = WaitForAPITaskID(ret = dev.VirtualLevel(), APIDEVICE_TASK.APIDEVICE_VIRTUAL_LEVEL);
				SendHUDStatusMsg(hudStatusType.unknown);
				if (ret != 0)
				{
					dev.DisplayAPIErrorMessage(ret);
				}
			}
			return vlevel_result;
		}

		public override void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK)
		{
		}
		/// <summary>
		/// END EXTRA SETTINGS CONTROL FUNCTIONS
		/// </summary>
		
		public override bool HasHomeCommand()
		{
			// The host may call Home, which is implemented below.
			return true;
		}
        /// <summary>
        /// One-shot timer that Home creates when a measurement was interrupted by homing.
        /// </summary>
        System.Threading.Timer _reMeasTimer = null;

		void ReMeasTimerCallback(Object state)
		{
			// if we don't do this here we'll have two of these things happening, so whatever won this race first stops the other one from happening (unless it starts over again, sorry.)
			_reMeasTimer.Dispose();
			// 300 waits of at least 10 ms, so stability is waited for about 3 s at most.
			int timeOutms = 300;
			int msCount = 0;

			while (!isStable)
			{
				InsertDelay(10);
				// If the laser is not ready the re-measure is dropped.
				if (!laserReady)
				{
					return;  // abort
				}
				msCount++;
				if (msCount >= timeOutms)
				{
					return;  // abort
				}
			}
			// Now re-measure!! (This is because the laser doesn't come back on until the tracker is done homing, and the delay here is so it will "see" something.
			APITrackerProbing thisProbingObj = _probing as APITrackerProbing;
			if (thisProbingObj != null)
			{
				// Cleared first, so a stable-point wait stopped for homing starts again instead of
				// being toggled off.
				thisProbingObj.isStablePtMeasuring = false;
				// Measures again with the current profile, on the timer's thread.
				thisProbingObj.Measure(thisProbingObj.GetCurrentAcquisitionProfile());
			}
		}
        //Home
		public override bool Home()
		{
            // Homing stops any running or stable-point measurement, blocks until the home callback
            // arrives, and then, if something was stopped, schedules a new measurement 2 s later.
            SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Homing" );

            //From API guide:
            //Note:
            //1.The instrument cannot Home or switch from /to Home Position if a switch from/to 6DOF is ongoing.
            //2.The instrument cannot Home or switch from/to Home Position while it is looking for stable point.
            bool waitForStableToDoNextMeasurement = (_probing as APITrackerProbing).isStablePtMeasuring || isMeasuring;
			if (waitForStableToDoNextMeasurement)
			{
                StopMeasurement();
			}
            // Set to false so the timer's next ready tick is seen as a change back to ready.
            laserReady = false;
			ResetAPITaskID();
			int retVal = -1;
			bool result = false;
            // Uses the selected target index, run on the main thread like the other start calls.
            OnMainThread(() =>
            {
                return retVal = dev.HomeFunc(selectedTargetIdx);
            });
            result = WaitForAPITaskID(retVal, APIDEVICE_TASK.APIDEVICE_HOME);
            SendHUDStatusMsg(hudStatusType.unknown);
			if (waitForStableToDoNextMeasurement)
			{
				// Due after 2000 ms; the long period is never reached because the callback
				// disposes the timer first.
				_reMeasTimer = new System.Threading.Timer(ReMeasTimerCallback, this, 2000, 1000000);  // --> triggers outbound measure request
			}

			return result;
		}

		public bool Measure(InstrumentAction ac)
		{
			// Blocks the calling thread for the whole measurement or scan; the branch is chosen by
			// ActionType, and an unmatched type returns false.
			if (ac == null)
			{
				return false;
			}
			// Cleared so an earlier abort does not end the new loop at once.
			this.taskAborted = false;
			this.taskTimedOut = false;
			APITrackerProbing thisProbingObj = _probing as APITrackerProbing;

			//=================================================================================
			// ONE TIME SNAPSHOT
			if (ac.ActionType == InstrumentAction.AcType.SinglePt || ac.ActionType == InstrumentAction.AcType.GARSALIALineScanFilter)
			{
				// Single points read MeasTime Sec and Sigma from the action; the line-scan filter
				// has none of its own and borrows them from the Single Point profile.
				double measTime = 0.5; // 0.5 seconds
				int sigmaToOp = 2;
				if (ac.ActionType == InstrumentAction.AcType.SinglePt)
				{
                    ActionParamDoubleWithRange mt = ac.GetParameterByName("MeasTime Sec") as ActionParamDoubleWithRange;
                    ActionParamInt DesSigRes = ac.GetParameterByName("Sigma") as ActionParamInt;
                    measTime = mt.value;
                    sigmaToOp = DesSigRes.value;
				}
				else if (ac.ActionType == InstrumentAction.AcType.GARSALIALineScanFilter)
				{ // no parameters so use defaults from single point on the scan page
					InstrumentAction hiAc = thisProbingObj?.GetAcquisitionProfiles()?.GetActionByName("Single Point");
					ActionParamDoubleWithRange mt = hiAc?.GetParameterByName("MeasTime Sec") as ActionParamDoubleWithRange;
					ActionParamInt DesSigRes = hiAc?.GetParameterByName("Sigma") as ActionParamInt;
					measTime = mt.value;
					sigmaToOp = DesSigRes.value;
				}
				// Seconds become milliseconds, so 0.5 gives 500.
				int retVal = dev.startSigmaMeasure((UInt64)(measTime * 1000), ref ptr, sigmaToOp); // ptr isused to allow only ONE measurement, assign ptr = this to listen
				if (retVal != 0)
				{
                    SendHUDStatusMsg(hudStatusType.measureStopped);
					dev.DisplayAPIErrorMessage(retVal);
					return false;
				}
				// The sigma measurement is set up first and only starts on this trigger.
				retVal = dev.TrackerCommandTrigger();
				if (retVal != 0)
				{
                    SendHUDStatusMsg(hudStatusType.measureStopped);
					dev.DisplayAPIErrorMessage(retVal);
					return false;
				}

				bool measDone = false;
				bool measValid = false;
				D_VECTOR3 d3 = new D_VECTOR3();
				double avgErr = 0;
				double maxErr = 0;
				double rmsErr = 0;

				int timedOut = 0;
				// Polls are at least 20 ms apart: measTime 0.5 gives 25 + 25 = 50 polls, about 1
				// s, before the task is aborted; measTime 0 gives the 25-poll minimum.
				int timeOutCount = (int)(measTime / 0.02) + 25; // 0.02 is the timer interval time
				if (timeOutCount < 25)
				{
					timeOutCount = 25;
				}

				SendHUDStatusMsg(hudStatusType.measuring);
				thisProbingObj.OnProbingStarted();
				while (!measDone)
				{
					// Called at least once, since measDone starts false.
					retVal = dev.getSigmaMeasurement(ref d3, ref measDone, ref measValid, ref avgErr, ref maxErr, ref rmsErr);
					InsertDelay(20);
					timedOut++;
					if (timedOut > timeOutCount)
					{
						Abort();
						thisProbingObj.OnProbingStopped();
                        SendHUDStatusMsg(hudStatusType.measureStopped);
                        UpdateLaserStatus();
						measDone = true;
						return false;
					}
				}

				// Only the last poll's return code is checked; a point the device flags invalid fails
				// the same way.
				if (retVal != 0 || !measValid)
				{
					thisProbingObj.OnProbingStopped();
                    SendHUDStatusMsg(hudStatusType.measureStopped);
                    UpdateLaserStatus();

                    return false;
				}

				// Device axes map as (x, y, z) to (y, -x, z), so (1, 2, 3) becomes (2, -1, 3); the
				// scan branches use the same mapping.
				NVector realV = new NVector(d3.y, -d3.x, d3.z);
				NVectorSpheric posDHV = new NVectorSpheric();
				posDHV.SetCartesian(realV);

				NUnitVector approachVector = MeasurementUtilities.GetApproachVector(posDHV.GetCartesian());

				Measurement singleMeas = new Measurement();
				// Air values come from the last real-time snapshot, and the RMS error is stored
				// with the point.
				singleMeas.Add3dProbeMeas(posDHV.GetCartesian(), approachVector, DateTime.Now, rtInfo.Air_Temperature, rtInfo.Air_Pressure, rtInfo.Air_Humidity, rmsErr);
				logger.Debug("approach vec: " + singleMeas.pointData[singleMeas.pointData.Count - 1].approachVector.ToString());
				singleMeas.info.Add("Average Error = " + avgErr + ", RMS Error = " + rmsErr + ", Max Error = " + maxErr);
				thisProbingObj?.OnMeasurement(singleMeas);
                SendHUDStatusMsg(hudStatusType.measureStopped);
                UpdateLaserStatus();
                thisProbingObj.OnProbingStopped();
				return true;
			}
		    // =================================================================================

			// =================================================================================
			// POINT STREAMING
			if (ac.ActionType == InstrumentAction.AcType.SpatialScan)
			{
				// The Increment parameter is the period given to startDynaDisMeasure, and in loop
				// mode it is also the loop-close distance.
				double periodMS = 3;
                periodMS = (ac.GetParameterByName("Increment") as ActionParamDoubleWithRange).value;
				bool loopToIterate = false;
				double loopCloseDistance = 6;
				ActionParamBool loopParam = ac.GetParameterByName("Loop to Iterate for SMR") as ActionParamBool;
				if (loopParam != null && loopParam.value)
				{
					// Increment 1.5 gives a close distance of 3, Increment 4 gives 4; without loop
					// mode the close distance is not used.
					loopCloseDistance = periodMS;
					loopToIterate = true;
					if (loopCloseDistance < 2)
					{
						loopCloseDistance *= 2;
					}
				}
				bufferProbeScanData = false;
				// Only periods up to 3 are buffered: period 1 gives 60 points per batch, 0.5 gives
				// 120 capped to 80, and 3 gives 20; longer periods send each point at once.
				if (periodMS <= 3)
				{
					probeScanBufferSize = (int)(60 / periodMS);
					if (probeScanBufferSize > 80)
					{
						probeScanBufferSize = 80;
					}
					bufferProbeScanData = true;
				}
				probeScanUpdateSW.Restart();
				thisProbingObj.OnProbingStarted();
				// Lets the timer stop this scan on laser loss and lets the auto-stop timer act.
				isPointScanning = true;
				if (dev.startDynaDisMeasure((float)periodMS, true) != 0)
				{
					thisProbingObj.OnProbingStopped();
					isPointScanning = false;
					return false;
				}
				SendHUDStatusMsg(hudStatusType.measuring);

				Measurement latestMeas = new Measurement();

				bool scanDone = false;
				int resetCount = 0;
				DateTime sDataTH2Time = DateTime.Now;
				NVector lastPos = new NVector();
				// Runs until taskAborted becomes true through Abort, which StopMeasurement and the
				// timeouts call from other threads, or until a loop closes.
				while (!scanDone)
				{
					D_VECTOR4 d4 = new D_VECTOR4();
					bool result = false;
					lock (scanLock)
					{
						result = dev.getMeasurement(ref d4);
						logger.Debug("getData returned " + result.ToString());
					}

					if (result)
					{
                        // Any new point disarms the auto-stop timer.
                        StopAutoStopTimer();
                        resetCount++;

						logger.Debug("GOT SCAN DATA! " + d4.x + ", time stampe " + d4.w);
						lastPos = new NVector(d4.y, -d4.x, d4.z);
						NVectorSpheric posDHV = new NVectorSpheric();
						posDHV.SetCartesian(lastPos);

						// The device time stamp, in seconds, is added to the time the loop
						// started.
						DateTime sDataTSDateTime = sDataTH2Time.AddSeconds(d4.w);

						// logic to see if it has gone around the loop
						if (loopToIterate)
						{
							// The first point starts a loop; after more than 2 points, coming back
							// within the close distance stops the scan and starts the min-motion
							// wait from that position.
							if (!firstLoopPosSet)
							{
								firstPosForLoop = lastPos;
								firstLoopPosSet = true;
								loopPtsTaken = 0;
							}
							else if (loopPtsTaken > 2 && (lastPos - firstPosForLoop).Length() <= loopCloseDistance)
							{
								StopMeasurement(true);
								thisProbingObj?.OnPointScanStopped();
								fixedPosForMotionCheck = lastPos;
								minMotionDistance = 50;
								StartWaitForMinMotionTriggerAndThenWaitForStableAndRestartMeas();
								return true;
							}
							loopPtsTaken++;
						}

						NUnitVector approachVector = MeasurementUtilities.GetApproachVector(posDHV.GetCartesian());
						latestMeas.Add3dProbeMeas(posDHV.GetCartesian(), approachVector, sDataTSDateTime, rtInfo.Air_Temperature, rtInfo.Air_Pressure, rtInfo.Air_Humidity);
						logger.Debug("approach vec: " + latestMeas.pointData[latestMeas.pointData.Count - 1].approachVector.ToString());

						if (bufferProbeScanData == true)
						{
							// For example, with a batch size of 20 every twentieth point sends the
							// batch and restarts the count.
							if (resetCount % probeScanBufferSize == 0)
							{
								resetCount = 0;
								SendAndClearProbeScanData(ref latestMeas);
							}
						}
						else
						{
							SendAndClearProbeScanData(ref latestMeas);
						}
					}
					else if (!autoStopTimer.Enabled && !taskAborted)
					{
						// With no new data and the timer idle, the last point becomes the fixed
						// position for the min-motion check, and the timer starts only when Stable
						// to Iterate is on.
						fixedPosForMotionCheck = lastPos;
						ActionParamBool stableParam = ac.GetParameterByName("Stable to Iterate for SMR") as ActionParamBool;
						if (stableParam != null && stableParam.value)
						{
							minMotionDistance = 50;
							StartAutoStopTimer();
						}
					}

					// On abort, points not yet sent are dropped rather than delivered.
					if (taskAborted)
					{
						latestMeas.pointData.Clear();
						latestMeas.info.Clear();
						scanDone = true;
					}
					else if (probeScanUpdateSW.ElapsedMilliseconds >= 250)
					{
						// Every 250 ms the partial batch is sent whatever its size, so the host
						// sees data even at low rates.
						resetCount = 0;
						SendAndClearProbeScanData(ref latestMeas);
						probeScanUpdateSW.Restart();
					}
				}
				thisProbingObj.OnProbingStopped();

				return true;
			}
			// =================================================================================

			// =================================================================================
			// CONTINUOUS STREAMING BUT IN LIKELY UNUSED ACTYPE = eCMMSCAN
			if (ac.ActionType == InstrumentAction.AcType.SpatialScan)
			{
				double contFreq = 30;
                // Frequency defaults to 30 if the parameter is missing or of another type.
                contFreq = (ac.GetParameterByName("Frequency") as ActionParamDoubleWithRange)?.value ?? 30;
				bufferProbeScanData = false;
				if (contFreq >= 30)
				{
					// At 30 Hz and above the batch size is the rate over 5, so 100 Hz gives 20,
					// capped at 80.
					probeScanBufferSize = (int)(contFreq / 5);
					// try to limit ...
					if (probeScanBufferSize > 80)
					{
						probeScanBufferSize = 80;
					}
					bufferProbeScanData = true;
				}
				probeScanUpdateSW.Restart();

				// The period in milliseconds is the whole part of 1000 / rate, so 30 Hz gives 33
				// and 500 Hz gives 2, which is raised to 3.
				int periodMs = (int)(1000 / contFreq);
				if (periodMs < 3)
				{
					periodMs = 3;  // minimum period 
				}

				thisProbingObj.OnProbingStarted();
				isPointScanning = true;
				// Rate-filtered streaming needs both the start call and the trigger to succeed.
				if (dev.startRateFilterMeasure(periodMs, true) != 0)
				{
					isPointScanning = false;
					thisProbingObj.OnProbingStopped();
					return false;
				}
				else if (dev.TrackerCommandTrigger() != 0)
				{
					isPointScanning = false;
					thisProbingObj.OnProbingStopped();
					return false;
				}

				SendHUDStatusMsg(hudStatusType.measuring);

				Measurement latestMeas = new Measurement();
				bool scanDone = false;
				int resetCount = 0;
				DateTime sDataTH2Time = DateTime.Now;
				while (!scanDone)
				{
					D_VECTOR4 d4 = new D_VECTOR4();
					bool result = false;
					lock (scanLock)
					{
						result = dev.getRateFilterMeasurement(ref d4);
						logger.Debug("getData returned " + result.ToString());
					}
					if (result)
					{
						resetCount++;
						logger.Debug("GOT SCAN DATA! " + d4.x + ", time stampe " + d4.w);

						NVector pos = new NVector(d4.y, -d4.x, d4.z);
						NVectorSpheric posDHV = new NVectorSpheric();
						posDHV.SetCartesian(pos);

						// The device time stamp, in seconds, is added to the loop start time, and
						// the stamp is also kept as text in info.
						DateTime sDataTSDateTime = sDataTH2Time.AddSeconds(d4.w);

						NUnitVector approachVector = MeasurementUtilities.GetApproachVector(posDHV.GetCartesian());
						
						latestMeas.Add3dProbeMeas(posDHV.GetCartesian(), approachVector, sDataTSDateTime, rtInfo.Air_Temperature, rtInfo.Air_Pressure, rtInfo.Air_Humidity);
						logger.Debug("approach vec: " + latestMeas.pointData[latestMeas.pointData.Count - 1].approachVector.ToString());
						latestMeas.info.Add("Time Stamp = " + d4.w);
						
						if (bufferProbeScanData == true)
						{
							if (resetCount % probeScanBufferSize == 0)
							{
								resetCount = 0;
								SendAndClearProbeScanData(ref latestMeas);
							}
						} else
                        {
							SendAndClearProbeScanData(ref latestMeas);
						}
						
					}

					// On abort, points not yet sent are cleared before the loop ends.
					if (taskAborted)
					{
						latestMeas.pointData.Clear();
						latestMeas.info.Clear();
						scanDone = true;

					}
					else if (probeScanUpdateSW.ElapsedMilliseconds >= 250)
					{
						resetCount = 0;
						SendAndClearProbeScanData(ref latestMeas);
						probeScanUpdateSW.Restart();
					}
				}
				thisProbingObj.OnProbingStopped();

				return true;
			}
			//=================================================================================
			
			// =================================================================================
			// DEMO "CONTINUOUS STREAMING"
			if (ac.ActionType == InstrumentAction.AcType.TemporalScan)
			{
				// Freq must be present here; this branch does not set isPointScanning and sends no
				// trigger.
				double contFreq = 30;
				contFreq = (ac.GetParameterByName("Freq") as ActionParamDoubleWithRange).value;
				bufferProbeScanData = false;
				// Buffered only above 100 Hz: 200 Hz gives 40 points per batch and a 5 ms period.
				if (contFreq > 100)
				{
					probeScanBufferSize = (int)(contFreq / 5);
					// try to limit ...
					if (probeScanBufferSize > 80)
					{
						probeScanBufferSize = 80;
					}
					bufferProbeScanData = true;
				}
				probeScanUpdateSW.Restart();

				thisProbingObj.OnProbingStarted();

				int periodMs = (int)(1000 / contFreq);
				if (periodMs < 3)
				{
					periodMs = 3;  // minimum period 
				}

				if (dev.startRateFilterMeasure(periodMs, true) != 0)
				{
					thisProbingObj.OnProbingStopped();
					return false;
				}
				Measurement latestMeas = new Measurement();
				bool scanDone = false;
				int resetCount = 0;
				DateTime sDataTH2Time = DateTime.Now;
				while (!scanDone)
				{
					D_VECTOR4 d4 = new D_VECTOR4();
					bool result = false;
					lock (scanLock)
					{
						result = dev.getRateFilterMeasurement(ref d4);
						logger.Debug("getData returned " + result.ToString());
					}

					if (result)
					{
						resetCount++;
						logger.Debug("GOT SCAN DATA! " + d4.x + ", time stampe " + d4.w);

						NVector pos = new NVector(d4.y, -d4.x, d4.z);
						NVectorSpheric posDHV = new NVectorSpheric();
						posDHV.SetCartesian(pos);
																		 
						DateTime sDataTSDateTime = sDataTH2Time.AddSeconds(d4.w);

						NUnitVector approachVector = MeasurementUtilities.GetApproachVector(posDHV.GetCartesian());

						latestMeas.Add3dProbeMeas(posDHV.GetCartesian(), approachVector, sDataTSDateTime, rtInfo.Air_Temperature, rtInfo.Air_Pressure, rtInfo.Air_Humidity);
						logger.Debug("approach vec: " + latestMeas.pointData[latestMeas.pointData.Count - 1].approachVector.ToString());
						latestMeas.info.Add("Time Stamp = " + d4.w);
						if (bufferProbeScanData == true)
						{
							if (resetCount % probeScanBufferSize == 0)
							{
								resetCount = 0;
								SendAndClearProbeScanData(ref latestMeas);
							}
						}
						else
						{
							SendAndClearProbeScanData(ref latestMeas);
						}

					}
					// The time flush runs before the abort check, so points taken after the last
					// flush are left unsent when the loop ends.
					if (probeScanUpdateSW.ElapsedMilliseconds >= 250)
					{
						resetCount = 0;
						SendAndClearProbeScanData(ref latestMeas);
						probeScanUpdateSW.Restart();
					}
					if (taskAborted)
					{
						scanDone = true;
					}
				}
				thisProbingObj.OnProbingStopped();
				return true;
			}
			//=================================================================================

			return false;
		}

		bool SendAndClearProbeScanData(ref Measurement saMeas)
		{
			// An empty batch is not sent, so flushes with no new points make no host call.
			if (saMeas.pointData.Count <= 0)
			{
				return false;
			}
			(_probing as APITrackerProbing)?.OnMeasurement(saMeas);
			// The same Measurement object is cleared and filled again for the next batch.
			saMeas.pointData.Clear();
			saMeas.info.Clear();
			return true;
		}

        public void StopMeasurement(bool updateUI = true)
		{
			// Stops the device stream and then aborts the task; Abort sets taskAborted, which ends
			// any Measure scan loop.
			dev.stopMeasure();
			probeScanUpdateSW.Stop();
			Abort();

            // Also ends a running stable wait, so a stopped scan is not restarted by it.
            if (isWaitingForStable)
			{
				StopWaitForStable();
			}
			// Clearing wasPointScanning here keeps a later laser recovery from restarting this
			// scan.
			isPointScanning = false;
			wasPointScanning = false;
            if (updateUI)
                SendHUDStatusMsg(hudStatusType.measureStopped);
            UpdateLaserStatus();
		}

		public bool TargetSearch(double approxDist, double timeOutMS)
		{
			ResetAPITaskID();
			SendHUDStatusMsg(hudStatusType.searching);
            // The search start code and the wait are combined; a start failure returns false at
            // once with the generic message.
            bool wait_state = WaitForAPITaskID(dev.TargetSearch((float)approxDist), APIDEVICE_TASK.APIDEVICE_TARGET_SEARCH, timeOutMS);
            if (wait_state)
            {
                return true;
            }

            string target_search_fail_reason = "Target Search Failed";
			// Timeout is checked first because a timeout also sets taskAborted.
			if (taskTimedOut)
			{
				target_search_fail_reason = "Target Search Timed Out";
			}
			else if (taskAborted)
			{
				target_search_fail_reason = "Target Search Aborted";
			}
            logger.Debug(target_search_fail_reason);
            SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForLaserStabilize, target_search_fail_reason);
            return false;
		}

		public bool PopVideoDrive()
		{
			// Only the Radian type opens the camera dialog; T3 types get a HUD error, and any
			// other type returns false with no message.
			if (tkrType == TRACKER_TYPE.TRACKER_RADIAN)
			{
				int ret = dev.OpenIVisionDlg();
				if (ret != 0)
				{
					dev.DisplayAPIErrorMessage(ret);
					return false;
				}
				return true;
			}
			else if (tkrType == TRACKER_TYPE.TRACKER_T3 || tkrType == TRACKER_TYPE.TRACKER_T3_PLUS)
			{
				SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Overview camera not supported for T3, T3+");
				return false;
			}
			return false;
		}

        public override bool Disconnect()
		{
			SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForLaserStabilize, "Disconnecting from API Tracker");
			// Polling stops first so the timer makes no device calls during or after disconnect.
			rtdTimer.Stop();
			int ret = -1;
			// An exception from the device is logged, and ret stays -1, so the method returns
			// false.
			try
			{
				ret = dev.Disconnect();
			}
			catch (Exception e)
			{
				logger.Debug("API Disconnect Exception..." + e.Message);
			}
			logger.Info(string.Format("API Disconnect returned {0}", ret));
			SendHUDStatusMsg(hudStatusType.disconnected);

			return ret == 0;
		}

		public override ImageTransferWrapper GetBitmap()
		{
			// Image taken from the add-in's embedded resources.
			return new ImageTransferWrapper(GARSALIA.Instruments.APITrackerAddIn.Properties.Resources.Api_Tracker);
		}
		public override ProbeAddInView GetProbingInterface() { return _probing; }
		/// <summary>
		/// Null tells the host that scanning, remote GUI and a custom UI are not offered.
		/// </summary>
		public override ScannerAddInView GetScanningInterface() { return null; }
		public override DriveAddInView GetDrivingInterface() { return _driving; }
		public override WeatherStationAddInView GetWeatherStationInterface() { return _weather; }
		public override LevelAddInView GetLevelInterface() { return _level; }
		public override ModelAddInView GetModelingInterface() { return _modeling; }
		public override RemoteGuiAddInView GetRemoteGuiInterface() { return null; }
		public override FrameworkElement GetAddInUI() { return null; }

		public bool SetActiveAcProfile(string acProfileName)
		{
			// Profile names not in the probing view's acquisition profiles are refused, and the
			// current profile is left as it was.
			ActionProfiles thisTempAcPros = ((APITrackerProbing)_probing).GetAcquisitionProfiles();
			if (!thisTempAcPros.HasActionByName(acProfileName))
			{
				return false;
			}
			((APITrackerProbing)_probing).SetCurrentAcquisitionProfile(acProfileName);

			return true;
		}

		public void On6DPosUpdate(NTransform saT, NPoint saPt)
		{
			NVectorSpheric posDHV = new NVectorSpheric(saT.GetTranslation());
		}

		public void OnDidSomething(int value)
		{
			logger.Debug("OnDidSomething called with param: " + value.ToString());
		}

		// Generic zzz sleeper to not waste CPU when myThread is the UI thread
		void InsertDelay(int ms)
		{
			// Blocks the calling thread until a timer fires on a thread-pool thread, so the wait
			// lasts at least ms.
			AutoResetEvent waiter = new AutoResetEvent(false);
			System.Timers.Timer timer = new System.Timers.Timer(ms);
			// The event is set from the timer's thread-pool callback, which releases the wait
			// below.
			timer.Elapsed += (sender, args) => waiter.Set();
			timer.Start();
			// Each call makes its own event and timer, so calls from different threads do not
			// share a timer.
			waiter.WaitOne();
			timer.Dispose();
		}
	}
}
