/*
 * Connects the host's level add-in interface to the tracker's inclination sensor through
 * AlrinorMF.Tkr.InclinationSensor. SetParent has to run first: it stores the owning add-in, which
 * nearly every method uses for HUD status messages, and it builds the cached measureLevel and
 * monitorLevel actions once. MeasureLevel reads the sensor's inclination, turns it into a rotation
 * transform and passes it to the host handler stored by RegisterLevelEventHandler. The monitor
 * methods write the interval and threshold into the sensor's Monitoring object and switch it on or
 * off. Level-change notifications reach the host through OnLevelConditionsChanged.
 */
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using System;
using System.Linq;

namespace GARSALIA.Instruments.AlrinorATScannerAddIn
{
    /// <summary>
    /// Level add-in for the tracker's internal inclination sensor; all sensor access goes through
    /// AlrinorMF.Tkr.InclinationSensor, and status goes to the host through parent.
    /// </summary>
    internal class AlrinorATScannerLevel : LevelAddInView
    {
        /// <summary>
        /// Sensor errors are logged here at debug level as the LmfException number, title and
        /// message.
        /// </summary>
        static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("AlrinorATScannerLevel");

        /// <summary>
        /// Stays null until RegisterLevelEventHandler runs. OnLevelConditionsChanged checks for
        /// null, but MeasureLevel calls it without a check, so the handler must be registered
        /// before measuring.
        /// </summary>
        LevelHostEventHandlers _hostLevelEventHandlers = null;

        private AlrinorATScannerAddIn parent;
        /// <summary>
        /// The monitor parameter set built here takes its starting interval and threshold from the
        /// sensor's Monitoring values at the time of this call.
        /// </summary>
        public void SetParent(AlrinorATScannerAddIn _parent)
        {
            parent = _parent;
            CreateLevelMeasureParameters();
            CreateLevelMonitorParameters();
        }

        public override bool Connect()
        {
            // Returns true without touching the sensor.
            return true;
        }

        public override string GetLevelName()
        {
            return "Internal Inclination Sensor";
        }

        // CANMEASURELEVEL
        private void CreateLevelMeasureParameters()
        {
            // Built only once, so later calls keep the existing action and any name or values
            // already set on it. This action has no parameters, so the copy loops that use it do
            // nothing.
            if (measureLevel == null)
            {
                    measureLevel = new InstrumentAction(InstrumentAction.AcType.LevelMeas);
                    measureLevel.name = "No Parameters Required";
            }
        }
        public override bool CanMeasureLevel(out InstrumentAction LevelMeasureParams)
        {
            CreateLevelMeasureParameters();
            // Hands out a fresh action that carries the cached name and each cached parameter, and
            // always reports true.
            LevelMeasureParams = new InstrumentAction(InstrumentAction.AcType.LevelMeas);
            LevelMeasureParams.name = measureLevel.name;
            foreach (InstrumentActionParameter p in measureLevel.parameters)
            {
                LevelMeasureParams.parameters.Add(p);
            }
            return true;
        }

        // SETLEVELMEASUREPARAMETERS
        public override bool SetLevelMeasureParameters(InstrumentAction LevelMeasureParameters)
        {
            CreateLevelMeasureParameters();
            // The cached name is overwritten, and each incoming parameter is matched to a cached
            // one by name and copied in with SetEqualTo.
            measureLevel.name = LevelMeasureParameters.name;
            foreach (InstrumentActionParameter p in LevelMeasureParameters.parameters)
            {
                measureLevel.GetParameterByName(p.name).SetEqualTo(p);
            }
            return true;
        }

        // GETLEVELMEASUREPARAMTERS
        public override InstrumentAction GetLevelMeasureParameters()
        {
            CreateLevelMeasureParameters();
            // Returns the cached instance itself, so a caller that edits it changes the stored
            // parameters.
            return measureLevel;
        }

        // Measure the level X and Y Values
        public override bool MeasureLevel(InstrumentAction measureLevelParams)
        {
            // The flag stays true while the reading runs. Every return path below sets it back to
            // false, sends ready, and clears the beam state in the HUD.
            parent.measuringLevel = true;
            NTransform measuredLevel = null;
            LMF.Tracker.Inclination.InclinationToGravity levelData = new LMF.Tracker.Inclination.InclinationToGravity();
            parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.notReady, "Measuring Level", false);
            try
            {
                // This reading is only checked for null. The angles used below come from
                // CurrentInclinationToGravity.
                levelData = AlrinorMF.Tkr.InclinationSensor.GetInclinationToGravity();
            }
            catch (LMF.Tracker.ErrorHandling.LmfException e)
            {
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Message, true);
                parent.SendHUDStatusMsg(hudStatusType.ready);
                parent.measuringLevel = false;
                parent.UpdateHUDStatusBeamState(false);
                return (false);
            }
            catch (Exception e)
            {
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Message, true);
                parent.SendHUDStatusMsg(hudStatusType.ready);
                parent.measuringLevel = false;
                parent.UpdateHUDStatusBeamState(false);
                return (false);
            }
            // A null reading fails quietly: the HUD goes back to ready and no error message is
            // sent.
            if (levelData == null)
            {
                parent.SendHUDStatusMsg(hudStatusType.ready);
                parent.measuringLevel = false;
                parent.UpdateHUDStatusBeamState(false);
                return (false);
            }
            double levelX = 0;
            double levelY = 0;
            try
            {
                // The axes are swapped and one is negated. With RotY 0.002 and RotX -0.001, levelX
                // is -0.002 and levelY is -0.001. A missing value at any step of the ?. chain
                // becomes 0.
                levelX = -(AlrinorMF.Tkr.InclinationSensor.CurrentInclinationToGravity?.InclinationRotY?.Value ?? 0);
                levelY = AlrinorMF.Tkr.InclinationSensor.CurrentInclinationToGravity?.InclinationRotX?.Value ?? 0;
            }
            catch (LMF.Tracker.ErrorHandling.LmfException e)
            {
                string msg = "Measure Level Exception thrown:\n\n";
                msg += e.Number.ToString() + " " + e.Title + "\n" + e.Message;
                logger.Debug(msg);
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Message, true);
                parent.SendHUDStatusMsg(hudStatusType.ready);
                parent.measuringLevel = false;
                parent.UpdateHUDStatusBeamState(false);
                return (false);
            }

            NTransform transform = new NTransform();
            NVector gravityVec = new NVector();
            NVector surfaceNormVec = new NVector(0.0, 0.0, 5.0);
            NAngleVector surfaceAngles = new NAngleVector(levelX, levelY, 0.0);

            // The rotation is built from (levelX, levelY, 0). The host receives the transform that
            // holds this rotation.
            transform.SetRotation(surfaceAngles);
            transform.MultiplyRot(surfaceNormVec, gravityVec);

            // Throws if no handler has been registered.
            _hostLevelEventHandlers.OnLevelMeasurement(transform);
            logger.Debug("Resulting gravity transform: " + transform.ToString());
            parent.SendHUDStatusMsg(hudStatusType.ready);
            parent.measuringLevel = false;
            parent.UpdateHUDStatusBeamState(false);
            return (true);
        }

        public override bool AbortMeasureLevel()
        {
            // Aborting is not supported; it always reports false.
            return (false);
        }

        // CANMONITORLEVEL
        private void CreateLevelMonitorParameters()
        {
            // Built once. If the sensor has no Monitoring object, the action gets only a name and
            // no parameters. Otherwise it gets IntervalMS, limited to 1–600000 ms, and
            // ThresholdDeg, limited to 0.00001–45, both starting from the sensor's current values.
            if (monitorLevel == null)
            {
                monitorLevel = new InstrumentAction(InstrumentAction.AcType.LevelMonitor);
                if (AlrinorMF.Tkr.InclinationSensor.Monitoring == null)
                    monitorLevel.name = "No Monitoring on This System";
                else
                {
                    monitorLevel.name = "Alrinor Inclination Monitor Parameters";
                    ActionParamDoubleWithRange ActionParamIntervalMS = new ActionParamDoubleWithRange("IntervalMS", AlrinorMF.Tkr.InclinationSensor.Monitoring.Interval.Value, 1.0, 600000.0, InstrumentActionParameter.UnitType.time_milliSec);
                    monitorLevel.parameters.Add(ActionParamIntervalMS);
                    ActionParamDoubleWithRange ActionParamThresholdDeg = new ActionParamDoubleWithRange("ThresholdDeg", AlrinorMF.Tkr.InclinationSensor.Monitoring.Threshold.Value, 0.00001, 45.0, InstrumentActionParameter.UnitType.angle);
                    monitorLevel.parameters.Add(ActionParamThresholdDeg);
                }
            }
        }
        public override bool CanMonitorLevel(out InstrumentAction LevelMonitorParams)
        {
            CreateLevelMonitorParameters();
            // Returns true even when the system has no monitoring; in that case the returned
            // action has no parameters.
            LevelMonitorParams = new InstrumentAction(InstrumentAction.AcType.LevelMonitor);
            LevelMonitorParams.name = monitorLevel.name;
            foreach (InstrumentActionParameter p in monitorLevel.parameters)
            {
                LevelMonitorParams.parameters.Add(p);
            }
            return true;
        }

        // SETLEVELMONITORPARAM
        public override bool SetLevelMonitorParameters(InstrumentAction LevelMonitorParameters)
        {
            CreateLevelMonitorParameters();
            monitorLevel.name = LevelMonitorParameters.name;
            foreach (InstrumentActionParameter p in LevelMonitorParameters.parameters)
            {
                // Incoming parameters are matched by name, so they are expected to be called
                // IntervalMS and ThresholdDeg.
                monitorLevel.GetParameterByName(p.name).SetEqualTo(p);
            }
            return true;
        }

        // GETLEVELMONITORPARTAMTERS
        public override InstrumentAction GetLevelMonitorParameters()
        {
            CreateLevelMonitorParameters();
            // Returns the cached instance, which callers can change directly.
            return monitorLevel;
        }

        // START LEVEL MONITOR
        public override bool StartLevelMonitor(InstrumentAction monitorLevelParams)
        {
            // The values are taken from the action passed in, not from the cached one. Because of
            // the "as" casts, a missing parameter or one of another type gives null.
            if (AlrinorMF.Tkr.InclinationSensor.Monitoring == null)
                return false;
            ActionParamDoubleWithRange APIMS = monitorLevelParams.GetParameterByName("IntervalMS") as ActionParamDoubleWithRange;
            ActionParamDoubleWithRange APTD = monitorLevelParams.GetParameterByName("ThresholdDeg") as ActionParamDoubleWithRange;
            // Monitoring is switched off before the interval and threshold are written and
            // switched on again afterwards. If the write fails, monitoring stays off and false is
            // returned.
            if (AlrinorMF.Tkr.InclinationSensor.Monitoring.Active.Value)
                AlrinorMF.Tkr.InclinationSensor.Monitoring.Active.Value = false;
            try
            {
                AlrinorMF.Tkr.InclinationSensor.Monitoring.Interval.Value = APIMS.value;
                AlrinorMF.Tkr.InclinationSensor.Monitoring.Threshold.Value = APTD.value;
            }
            catch (LMF.Tracker.ErrorHandling.LmfException e)
            {
                string msg = "Set Level Monitor Parameters Exception thrown:\n\n";
                msg += e.Number.ToString() + " " + e.Title + "\n" + e.Message;
                logger.Debug(msg);
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Message, true);
                return (false);
            }
            try
            {
                // Turning monitoring on is attempted only after both values have been accepted.
                AlrinorMF.Tkr.InclinationSensor.Monitoring.Active.Value = true;
            }
            catch(LMF.Tracker.ErrorHandling.LmfException e)
            {
                string msg = "Set Level Monitor Active Exception thrown:\n\n";
                msg += e.Number.ToString() + " " + e.Title + "\n" + e.Message;
                logger.Debug(msg);
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Message, true);
                return (false);
            }
            return (true);
        }
        public override bool AbortLevelMonitor()
        {
            // Returns false when there is no monitoring, and true without doing anything when
            // monitoring is already off.
            if (AlrinorMF.Tkr.InclinationSensor.Monitoring == null)
                return false;
            if (!(AlrinorMF.Tkr.InclinationSensor.Monitoring.Active.Value))
                return true;
            try
            {
                AlrinorMF.Tkr.InclinationSensor.Monitoring.Active.Value = false;
            }
            catch (LMF.Tracker.ErrorHandling.LmfException e)
            {
                string msg = "Set Level Monitor Inactive Exception thrown:\n\n";
                msg += e.Number.ToString() + " " + e.Title + "\n" + e.Message;
                logger.Debug(msg);
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Message, true);
                return (false);
            }
            return true;
        }

        // HAS LEVEL COMPENSATION
        public override bool HasLevelCompensation(string forThisModelID)
        {
            // Only a model ID containing "40" counts as having compensation: "ABC40" gives true,
            // "ABC9" gives false. Null or empty IDs give false.
            if (!string.IsNullOrEmpty(forThisModelID))
            {
                if (forThisModelID.Contains("40") == true)
                    return true;
            }
            return false;
        }

        // IS LEVEL COMPENSATION ON
        public override bool IsLevelCompOn()
        {
            // Reads the sensor flag directly; unlike the setter, this has no exception handling.
            return AlrinorMF.Tkr.InclinationSensor.InclinedToGravity.Value;
        }

        // TOGGLE LEVEL COMPENSATION
        public override bool ToggleLevelCompensation(bool on)
        {
            try
            {
                // Writes the requested state. A sensor error is logged and shown in the HUD, and
                // false is returned.
                AlrinorMF.Tkr.InclinationSensor.InclinedToGravity.Value = on;
            }
            catch (LMF.Tracker.ErrorHandling.LmfException e)
            {
                string msg = "Toggle Level Compensation Exception thrown:\n\n";
                msg += e.Number.ToString() + " " + e.Title + "\n" + e.Message;
                logger.Debug(msg);
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Message, true);
                return (false);
            }
            return (true);
        }

        // SENDS LEVEL CHANGED EVENTS
        public override bool SendsLevelChangedEvents()
        {
            // Changes are delivered through OnLevelConditionsChanged.
            return (true);
        }

        // READ LEVEL
        public override bool ReadLevel(out double levelX, out double levelY)
        {
            // The sensor is not read here; both values are zero and the result is false.
            levelX = 0.0;
            levelY = 0.0;
            return (false);
        }

        // REGISTER LEVEL EVENT HANDLER
        public override void RegisterLevelEventHandler(LevelHostEventHandlers handler)
        {
            // Replaces any handler registered earlier.
            _hostLevelEventHandlers = handler;
        }


        public void OnLevelConditionsChanged (LevelData level)
        {
            // With no handler registered, the change is dropped.
            if (_hostLevelEventHandlers != null)
                _hostLevelEventHandlers.OnLevelChanged(level);
        }
    }
}
