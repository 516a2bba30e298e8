/*
 * Presents the tracker's internal tilt reading to the host as a level instrument. Readings come
 * from the parent's cached real-time info rather than from device calls, and only the X tilt is
 * read. MeasureLevel jogs to a fixed position, waits out a dwell, then averages timed samples for
 * quadrant 1 and notifies the host. Monitoring and compensation return fixed answers, and level
 * changes reach the host through OnLevelConditionsChanged. Parameter sets are built once and
 * updated in place by name. InsertDelay blocks the calling thread for every wait in a measurement.
 */
using System.Threading;
using System.Collections.Generic;
using System.Timers;

using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;
using BrivoRio;


//  level
namespace GARSALIA.Instruments.BralaZa
{
	internal class MELLENEXLevel : LevelAddInView
	{
		private LevelHostEventHandlers _hostLevelEventHandlers = null;
		// the logger
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("APITrackerLevel");
		// a reference to the parent add in
		private BralaZa parent = null;

		// call this to set the parent reference
		public void SetParent(BralaZa _parent)
		{
			// Both parameter sets are built here; the parent must be set first because every
			// reading comes from parent.rtInfo.
			parent = _parent;

			// for level measure
			CreateLevelMeasureParameters();

			// for level monitor
			CreateLevelMonitorParameters();
		}
		/*************************************************************************/
		// Connect - called when level is added
		/*************************************************************************/
		public override bool Connect() // you've built and added it, now go connect to the instrument
		{
			// Nothing to open here, since readings come from the parent's notifications.
			return true;
		}

		public override string GetLevelName()
		{
			return "Internal Level";
		}

		/*************************************************************************/
		// measure level - the dumbest data collection ever created
		/*************************************************************************/
		private void CreateLevelMeasureParameters()
		{
			// Built once; DwellTime defaults to 5 s within 1 to 60 s, and Samples defaults to 50.
			if (measureLevel == default(InstrumentAction))
			{
				measureLevel = new InstrumentAction(InstrumentAction.AcType.LevelMeas);
				measureLevel.name = "API Level Measurement Parameters";
				ActionParamDoubleWithRange DwellTime = new ActionParamDoubleWithRange("DwellTime", 5, 1, 60, InstrumentActionParameter.UnitType.time_sec);
				measureLevel.parameters.Add(DwellTime);
				ActionParamInt Samples = new ActionParamInt("Samples", 50);
				measureLevel.parameters.Add(Samples);
			}
		}

		public override bool CanMeasureLevel(out InstrumentAction LevelMeasureParams)
		{
			LevelMeasureParams = null;
			// Level measurement is not offered to the host, so no parameter set is handed out.
			return false;
		}

		public override bool SetLevelMeasureParameters(InstrumentAction LevelMeasureParameters)
		{
			CreateLevelMeasureParameters();
			// Name-matched, in-place update; unknown entries are not added.
			measureLevel.name = LevelMeasureParameters.name;

			// update existing move params
			foreach (InstrumentActionParameter param in LevelMeasureParameters.parameters)
				measureLevel.GetParameterByName(param.name).SetEqualTo(param);

			return true;
		}

		public override InstrumentAction GetLevelMeasureParameters()
		{
			CreateLevelMeasureParameters();
			return measureLevel;
		}

		// return leveling data if levelable
		private bool PollLevel(ref double levelX, ref double levelY, ref bool accurate, ref bool outOfRange)
		{
			// Only X is read and Y stays 0; a sample is marked inaccurate when the X over-limit
			// flag is set, and the method always returns true.
			levelX = levelY = 0;
			accurate = true;

			//
			// Returns the current leveling tilt reading.
			//

            // not making an API call -- updates on event notifications
            if (parent.rtInfo.LevelX_OverLimit)
                accurate = false;
            levelX = parent.rtInfo.Level_X;
			levelY = 0;
			return true;
		}

		// collect n samples
		private bool GetLevelData(int quad, out NVector measurement, out int inaccurateSamples)
		{
			List<NVector> readings = new List<NVector>();
			inaccurateSamples = 0;
			measurement = null;

			// Missing parameters fall back to 5 s and 50 samples.
			double dwellTime = (measureLevel?.GetParameterByName("DwellTime") as ActionParamDoubleWithRange)?.value
				?? 5;
			// Example: a 5 s dwell waits 5000 ms, and 50 samples at 100 ms each add about 5 s, so
			// one quadrant takes about 10 s.
			int pause = (int)(dwellTime * 1000); // convert to milliseconds
			int n = (measureLevel?.GetParameterByName("Samples") as ActionParamInt)?.value
				?? 50;

			double p1 = 0;
			double p2 = 0;
			bool isAccurate = true;
			bool isOutOfRange = false;

			parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.driving,
				"Dwell before quad " + quad.ToString() + ", " + dwellTime.ToString() + " sec");

			InsertDelay(pause);
			parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForController,
				"Measuring Level, Quadrant " + quad.ToString());

			for (int i = 0; i < n; i++)
			{
				InsertDelay(100);
				// Each sample waits 100 ms and then polls; inaccurate samples are counted but
				// still averaged in.
				bool good = PollLevel(ref p1, ref p2, ref isAccurate, ref isOutOfRange);

				if (!isAccurate)
					inaccurateSamples++;
				if (!good)
					return false; // level data vanished

				// The raw (X, Y) pair is rotated into a common frame by quadrant. With X 0.02 and
				// Y 0, quad 1 gives (-0.02, 0), quad 2 (0, -0.02), quad 3 (0, 0.02) and quad 4
				// (0.02, 0); any other quad adds no reading.
				switch (quad)
				{
					case 1:
						readings.Add(new NVector(-p1, -p2, 0));
						break;
					case 2:
						readings.Add(new NVector(p2, -p1, 0));
						break;
					case 3:
						readings.Add(new NVector(-p2, p1, 0));
						break;
					case 4:
						readings.Add(new NVector(p1, p2, 0));
						break;
				}
			}

			// The collected vectors are averaged into a single quadrant result.
			measurement = readings.Avg();
			parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.completedController, "Quadrant " + quad.ToString() + " measured.");
			return true;
		}


		public override bool MeasureLevel(InstrumentAction measureLevelParams)
		{
			// Earlier runs are discarded, so measurements holds only this run.
			measurements.Clear();

			NVector tgt1 = new NVector(.179, 0, -45);

			parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.driving, "Moving to Position 1");

			// The position's y is used as azimuth (0) and its z as elevation (-45).
			var target = new TARGET_EXTENDED()
			{
				Azimuth = (float)tgt1.y,
				Elevation = (float)tgt1.z,
				JogMode = false,
				InPosition = true,
				ApplyOffset = false,
				UseCompensated = true
			};

			// Reset then wait, as in the driving view; on failure the HUD shows the failure or
			// abort text and no sampling happens.
			parent.ResetAPITaskID();
			var isSuccessfull = parent.WaitForAPITaskID(parent.dev.JogTo(ref target), APIDEVICE_TASK.APIDEVICE_JOGTO);
			if (!isSuccessfull)
			{
				var logMsg = "JogTo Failed";
				if (parent.taskAborted)
					logMsg = "JogTo Aborted";
				logger.Debug(logMsg);
				parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForLaserStabilize, logMsg);
				return isSuccessfull;
			}

			int inaccurateSamples = 0;
			NVector reading = new NVector();
			// Only quadrant 1 is sampled here, and its averaged reading is appended to
			// measurements.
			bool better = GetLevelData(1, out reading, out inaccurateSamples);
			measurements.Add(reading);

			NTransform meas = new NTransform();
			// The handler is called directly, so RegisterLevelEventHandler must have run before
			// MeasureLevel.
			_hostLevelEventHandlers.OnLevelMeasurement(meas);
			parent.SendHUDStatusMsg(hudStatusType.completedController);
			return true;
		}

		public override bool AbortMeasureLevel()
		{
			return true;
		}

		// keep track of the measurements we made
		private List<NVector> measurements = new List<NVector>();

		#region Level Monitoring
		/*************************************************************************/
		// level monitor  -- pass the threshold values into this driver for use
		/*************************************************************************/
		private void CreateLevelMonitorParameters()
		{
			// IntervalMS defaults to 120000 ms within 1 to 600000 ms; ThresholdDeg defaults to
			// 0.01 within 0.00001 to 45.
			if (monitorLevel == default(InstrumentAction))
			{
				monitorLevel = new InstrumentAction(InstrumentAction.AcType.LevelMonitor);
				monitorLevel.name = "API Level Monitor Monitor Parameters";
				ActionParamDoubleWithRange IntervalMS = new ActionParamDoubleWithRange("IntervalMS", 120000, 1, 600000, InstrumentActionParameter.UnitType.time_milliSec);
				monitorLevel.parameters.Add(IntervalMS);
				ActionParamDoubleWithRange ThresholdDeg = new ActionParamDoubleWithRange("ThresholdDeg", 0.01, .00001, 45, InstrumentActionParameter.UnitType.angle);
				monitorLevel.parameters.Add(ThresholdDeg);
			}
		}

		public override bool CanMonitorLevel(out InstrumentAction LevelMonitorParams)
		{
			CreateLevelMeasureParameters();
			LevelMonitorParams = new InstrumentAction(InstrumentAction.AcType.LevelMeas);
			LevelMonitorParams.name = measureLevel.name;

			foreach (InstrumentActionParameter param in monitorLevel.parameters)
				LevelMonitorParams.parameters.Add(param);

			return true;
		}

		public override bool SetLevelMonitorParameters(InstrumentAction LevelMonitorParameters)
		{
			CreateLevelMonitorParameters();
			// Same name-matched, in-place update as the measurement parameters.
			monitorLevel.name = LevelMonitorParameters.name;

			// update existing move params
			foreach (InstrumentActionParameter param in LevelMonitorParameters.parameters)
				monitorLevel.GetParameterByName(param.name).SetEqualTo(param);

			return true;
		}

		public override InstrumentAction GetLevelMonitorParameters()
		{
			CreateLevelMeasureParameters();
			return monitorLevel;
		}

		public override bool StartLevelMonitor(InstrumentAction monitorLevelParams)
		{
			// Accepts the request without starting a timer; level changes reach the host through
			// OnLevelConditionsChanged instead.
			return true;
		}

		public override bool AbortLevelMonitor()
		{
			return true;
		}
		#endregion


		#region Level Compensation
		/*************************************************************************/
		// level compensation -- nothing to do here but return false
		/*************************************************************************/
		public override bool HasLevelCompensation(string forThisModelID)
		{
			return false;
		}

		public override bool IsLevelCompOn()
		{
			return false; // always off -- thus no need to support toggle
		}

		public override bool ToggleLevelCompensation(bool on)
		{
			return false; // we don't have it
		}

		public override bool SendsLevelChangedEvents()
		{
			// Paired with OnLevelConditionsChanged, which forwards the parent's level
			// notifications.
			return true;
		}
		#endregion

		/*************************************************************************/
		// read level -- same as poll data but no events fired
		/*************************************************************************/
		public override bool ReadLevel(out double levelX, out double levelY)
		{
			// Reads the same cached X value as PollLevel without raising any event; Y is fixed at
			// 0.
			levelX = parent.rtInfo.Level_X;
			levelY = 0;
			return false;
		}

		// called once by the client to let this driver know 
		// where to make calls back to
		public override void RegisterLevelEventHandler(LevelHostEventHandlers handler)
		{
			_hostLevelEventHandlers = handler;
		}

		// call this from the parent by notification
		// i.e. parent is observer and knows when notification needed
		public void OnLevelConditionsChanged(LevelData level)
		{
			// The null-conditional call drops notifications that arrive before a handler is
			// registered.
			_hostLevelEventHandlers?.OnLevelChanged(level);
		}

		private void InsertDelay(int ms)
		{
			// Blocks the caller: the timer's Elapsed handler runs on a thread-pool thread and sets
			// the event, so WaitOne returns after the first elapse, e.g. about 100 ms for
			// InsertDelay(100). The timer is disposed only after the wait ends.
			AutoResetEvent waitEvent = new AutoResetEvent(false);
			System.Timers.Timer timer = new System.Timers.Timer(ms);
			timer.Elapsed += (sender, args) =>
			{
				waitEvent.Set();
			};
			timer.Start();
			waitEvent.WaitOne();
			timer.Dispose();
		}
	}
}
