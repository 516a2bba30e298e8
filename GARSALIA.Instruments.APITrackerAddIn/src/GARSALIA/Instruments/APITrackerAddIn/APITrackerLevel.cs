/*
 * Provides the tracker's level view. It keeps level measure and level monitor parameter sets and
 * reads the X tilt from the parent's real-time info. A level measurement jogs to a fixed position,
 * dwells, samples the tilt repeatedly and averages the samples. The monitor and compensation
 * methods only return constants. SetParent must run before use, since it builds both parameter
 * sets and every read goes through parent.rtInfo. Level change events from the parent reach the
 * host once a handler is registered.
 */
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;
using System.Collections.Generic;
using System.Threading;

namespace GARSALIA.Instruments.APITrackerAddIn
{
    class APITrackerLevel : LevelAddInView
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("APITrackerLevel");
        /// <summary>
        /// Set by RegisterLevelEventHandler; MeasureLevel calls it directly, while
        /// OnLevelConditionsChanged skips the call when it is null.
        /// </summary>
        private LevelHostEventHandlers _hostLevelEventHandlers = null;
        private APITrackerAddIn parent;
        /// <summary>
        /// Averaged tilt for each measured quadrant from the latest MeasureLevel run; cleared at
        /// the start of each run.
        /// </summary>
        private List<NVector> measurements = new List<NVector>();

        public void SetParent(APITrackerAddIn _parent)
        {
            parent = _parent;
            CreateLevelMeasureParameters();
            CreateLevelMonitorParameters();
        }

        public override bool Connect()
        {
            return true;
        }
        public override string GetLevelName()
        {
            return "Internal Level";
        }

        /// <summary>
        /// Built once; DwellTime defaults to 5 s and Samples to 50, the same values GetLevelData
        /// falls back to when a parameter is missing.
        /// </summary>
        private void CreateLevelMeasureParameters()
        {
            if (measureLevel != null)
                return;
            measureLevel = new InstrumentAction(InstrumentAction.AcType.LevelMeas);
            measureLevel.name = "API Level Measurement Parameters";
            ActionParamDoubleWithRange dwellTimeParam = new ActionParamDoubleWithRange("DwellTime", 5, 1, 60, InstrumentActionParameter.UnitType.time_sec);
            measureLevel.parameters.Add(dwellTimeParam);
            ActionParamInt samplesParam = new ActionParamInt("Samples", 50);
            measureLevel.parameters.Add(samplesParam);
        }
        /// <summary>
        /// Reports no level measurement capability and hands back no parameters.
        /// </summary>
        public override bool CanMeasureLevel(out InstrumentAction LevelMeasureParams)
        {
            LevelMeasureParams = null;
            return false;
        }
        /// <summary>
        /// Copies values onto the stored measure action by parameter name; incoming names must
        /// match those built in CreateLevelMeasureParameters.
        /// </summary>
        public override bool SetLevelMeasureParameters(InstrumentAction LevelMeasureParameters)
        {
            CreateLevelMeasureParameters();
            measureLevel.name = LevelMeasureParameters.name;
            foreach (InstrumentActionParameter p in LevelMeasureParameters.parameters)
            {
                measureLevel.GetParameterByName(p.name).SetEqualTo(p);
            }
            return true;
        }

        public override InstrumentAction GetLevelMeasureParameters()
        {
            CreateLevelMeasureParameters();
            return measureLevel;
        }
        /// <summary>
        /// Fills one sample: accurate turns false when the X level is over its limit, X comes from
        /// real-time info and Y stays 0. outOfRange is not changed, and the result is always true.
        /// </summary>
        private bool PollLevel(ref double levelX, ref double levelY, ref bool accurate, ref bool outOfRange)
        {
            levelX = levelY = 0;
            accurate = true;
            if (parent.rtInfo.LevelX_OverLimit)
                accurate = false;
            levelX = parent.rtInfo.Level_X;
            levelY = 0;


            return true;
        }

        /// <summary>
        /// Waits the dwell time, then takes Samples readings 100 ms apart, turns each into the
        /// quadrant's orientation and averages them into measurement. With the defaults that is a 5
        /// s dwell followed by 50 samples over about 5 s more. inaccurateSamples counts readings
        /// taken while the level was over limit.
        /// </summary>
        private bool GetLevelData(int quad, out NVector measurement, out int inaccurateSamples)
        {
            List<NVector> levelTilts = new List<NVector>();
            inaccurateSamples = 0;
            measurement = null;
            double dwell = (measureLevel?.GetParameterByName("DwellTime") as ActionParamDoubleWithRange)?.value ?? 5;
            // Seconds to milliseconds for Thread.Sleep, truncated: 5 gives 5000, and 1.2345 gives
            // 1234.
            int dwellms = (int)(dwell * 1000);
            int numsamples = (measureLevel?.GetParameterByName("Samples") as ActionParamInt)?.value ?? 50;

            double x = 0;
            double y = 0;
            bool accurate = true;
            bool outOfRange = false;

            parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.driving, "Dwell before quad " + quad.ToString() + ", " + dwell.ToString() + " sec");
            // Blocks the calling thread for the whole dwell, and the loop below blocks it for the
            // sampling too.
            Thread.Sleep(dwellms);
            parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForController, "Measuring Level, Quadrant " + quad.ToString());

            for (int i = 0; i < numsamples; ++i)
            {
                Thread.Sleep(100);
                if (!PollLevel(ref x, ref y, ref accurate, ref outOfRange))
                    return false;
                if (!accurate)
                {
                    ++inaccurateSamples;
                }
                // Turns the (x, y) tilt by quarter turns per quadrant: 4 keeps it, 1 negates both,
                // 2 gives (y, -x) and 3 gives (-y, x). For example, x = 0.2 and y = 0 gives (-0.2,
                // 0) in quadrant 1 and (0, -0.2) in quadrant 2. Any other quad adds no sample.
                switch (quad)
                {
                    case 1:
                        levelTilts.Add(new NVector(-x, -y, 0));
                        break;
                    case 2:
                        levelTilts.Add(new NVector(y, -x, 0));
                        break;
                    case 3:
                        levelTilts.Add(new NVector(-y, x, 0));
                        break;
                    case 4:
                        levelTilts.Add(new NVector(x, y, 0));
                        break;
                    default:
                        break;
                }
            }
            

            measurement = levelTilts.Avg();

            parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.completedController, "Quadrant " + quad.ToString() + " measured.");

            return true;
        }

        /// <summary>
        /// Clears earlier results, jogs to the fixed position pos1 and measures quadrant 1 with the
        /// stored dwell and sample settings. It then reports a newly constructed NTransform to the
        /// host and returns true. A failed or aborted jog puts the error on the HUD and returns
        /// false without contacting the host.
        /// </summary>
        public override bool MeasureLevel(InstrumentAction measureLevelParams)
        {
            measurements.Clear();

            NVector pos1 = new NVector(0.179, 0, -45.0);


            parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.driving, "Moving to Position 1");


            APIWrapper.TARGET_EXTENDED Target = default(APIWrapper.TARGET_EXTENDED);
            // Azimuth is taken from pos1.y and elevation from pos1.z.
            Target.Azimuth = (float)pos1.y;
            Target.Elevation = (float)pos1.z;
            Target.JogMode = false;
            Target.InPosition = true;
            Target.ApplyOffset = false;
            Target.UseCompensated = true;

            //start of the functionality

            string errorString = null;
            // Same reset, issue and wait sequence as the drive jog, with failure and abort told
            // apart by parent.taskAborted.
            parent.ResetAPITaskID();
            bool jogRetVal = parent.WaitForAPITaskID(
                parent.dev.JogTo(ref Target),
                APIWrapper.APIDEVICE_TASK.APIDEVICE_JOGTO
                );

            if (!jogRetVal)
            {
                errorString = "JogTo Failed";
                if (parent.taskAborted)
                    errorString = "JogTo Aborted";
                logger.Debug(errorString);
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.ready, errorString);
                return false;
            }

            int inaccurateSamplesQ1;
            NVector level1;
            GetLevelData(1, out level1, out inaccurateSamplesQ1);
            measurements.Add(level1);
            NTransform TInstrRel = new NTransform();
            // A level handler must be registered before MeasureLevel reaches this call.
            _hostLevelEventHandlers.OnLevelMeasurement(TInstrRel);
            parent.SendHUDStatusMsg(hudStatusType.completedController);
            return true;
        }

        public override bool AbortMeasureLevel()
        {
            return true;
        }
        /// <summary>
        /// Built once in SetParent; IntervalMS defaults to 120000 ms and ThresholdDeg to 0.01
        /// degrees.
        /// </summary>
        private void CreateLevelMonitorParameters()
        {
            if (monitorLevel != null)
                return;
            monitorLevel = new InstrumentAction(InstrumentAction.AcType.LevelMonitor);
            monitorLevel.name = "API Level Monitor Monitor Parameters";
            ActionParamDoubleWithRange intervalMSParam = new ActionParamDoubleWithRange("IntervalMS", 120000, 1, 600000, InstrumentActionParameter.UnitType.time_milliSec);
            monitorLevel.parameters.Add(intervalMSParam);
            ActionParamDoubleWithRange thresholdDegParam = new ActionParamDoubleWithRange("ThresholdDeg", 0.01, 0.00001, 45, InstrumentActionParameter.UnitType.angle);
            monitorLevel.parameters.Add(thresholdDegParam);
        }
        /// <summary>
        /// Hands the host a new action with the monitor name and parameters; monitorLevel must
        /// already exist, which SetParent ensures.
        /// </summary>
        public override bool CanMonitorLevel(out InstrumentAction LevelMonitorParams)
        {
            CreateLevelMeasureParameters();

            LevelMonitorParams = new InstrumentAction(InstrumentAction.AcType.LevelMonitor);
            LevelMonitorParams.name = monitorLevel.name;
            foreach (InstrumentActionParameter p in monitorLevel.parameters)
            {
                LevelMonitorParams.parameters.Add(p);
            }
            return true;
        }

        /// <summary>
        /// Copies values onto the stored monitor action by parameter name.
        /// </summary>
        public override bool SetLevelMonitorParameters(InstrumentAction LevelMonitorParameters)
        {
            CreateLevelMonitorParameters();

            monitorLevel.name = LevelMonitorParameters.name;
            foreach (InstrumentActionParameter p in LevelMonitorParameters.parameters)
            {
                monitorLevel.GetParameterByName(p.name).SetEqualTo(p);
            }
            return true;
        }

        public override InstrumentAction GetLevelMonitorParameters()
        {
            CreateLevelMeasureParameters();
            return monitorLevel;
        }

        public override bool StartLevelMonitor(InstrumentAction monitorLevelParams)
        {
            return true;
        }

        public override bool AbortLevelMonitor()
        {
            return true;
        }

        public override bool HasLevelCompensation(string forThisModelID)
        {
            return false;
        }

        public override bool IsLevelCompOn()
        {
            return false;
        }

        public override bool ToggleLevelCompensation(bool on)
        {
            return false;
        }

        /// <summary>
        /// Tells the host to expect level change events, which arrive through
        /// OnLevelConditionsChanged.
        /// </summary>
        public override bool SendsLevelChangedEvents()
        {
            return true;
        }

        /// <summary>
        /// Gives X from real-time info and Y as 0 but returns false, so callers that check the
        /// result treat the read as unavailable.
        /// </summary>
        public override bool ReadLevel(out double levelX, out double levelY)
        {
            levelX = parent.rtInfo.Level_X;
            levelY = 0; //Y level is not populated in this case
            return false;
        }


        public override void RegisterLevelEventHandler(LevelHostEventHandlers handler)
        {
            _hostLevelEventHandlers = handler;
        }

        /// <summary>
        /// Called with new level data and forwarded only when a host handler is registered.
        /// </summary>
        public void OnLevelConditionsChanged(LevelData level)
        {
            _hostLevelEventHandlers?.OnLevelChanged(level);
        }
    }
}
