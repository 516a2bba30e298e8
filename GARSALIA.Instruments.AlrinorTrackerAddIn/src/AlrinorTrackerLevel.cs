/*
 * Exposes the tracker's inclination sensor to the host as a level add-in. It caches one
 * measurement and one monitoring parameter set, measures the gravity orientation as a transform,
 * drives the SDK's inclination monitoring, and switches level compensation. SetParent must run
 * first, because it stores the parent and builds both caches. MeasureLevel hands its result to the
 * handlers given to RegisterLevelEventHandler, so registration has to come before measuring. Each
 * return path of MeasureLevel sets parent.measuringLevel back to false and returns the HUD to
 * ready.
 */
using System;
using GARSALIA.Logging;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using System.AddIn;

using LMF.Tracker.Inclination;

namespace GARSALIA.Instruments.AlrinorTrackerAddIn
{
    // This is an example of an optional class - not every instrument has an inclination sensor

    class AlrinorTrackerLevel : LevelAddInView
    {
        /// <summary>
        /// Building the monitor cache here reads the SDK's InclinationSensor.Monitoring, so the
        /// tracker object must already be reachable when the parent is set.
        /// </summary>
        public void SetParent(AlrinorTrackerAddIn _parent)
        {
            parent = _parent;
            CreateLevelMeasureParameters();
            CreateLevelMonitorParameters();
        }

        public override bool Connect()
        {
            //NOTE: Nothing to do here since add-in view is always connected to the same device as the level synthesis add-in
            return true;
        }

        public override string GetLevelName()
        {
            return "Internal Inclination Sensor";
        }

        private void CreateLevelMeasureParameters()
        {
            // The null guard builds the cache only once, so later calls keep any name or values
            // written by SetLevelMeasureParameters. This set has a name and no parameters.
            if (measureLevel == null)
            {
                // Create instruction
                measureLevel = new InstrumentAction(InstrumentAction.AcType.LevelMeas);
                // fill in instruction.name
                measureLevel.name = "No Parameters Required";
            }
        }

        // All LevelSensor instructions are created and cached only once so cache the values
        // This function must create an InstrumentAction object that contains the level instructions and fill in the caller's
        // OUTPUT parameter with the contents - creating a copy of the cached InstrumentAction
        public override bool CanMeasureLevel(out InstrumentAction LevelMeasureParams)
        {
            CreateLevelMeasureParameters();
            // A new action with a copied parameter list is returned. The parameter objects in it
            // are the cached instances, so editing one through the copy also changes the cache.
            LevelMeasureParams = new InstrumentAction(InstrumentAction.AcType.LevelMeas);
            LevelMeasureParams.name = measureLevel.name;
            foreach (InstrumentActionParameter param in measureLevel.parameters)
            {
                LevelMeasureParams.parameters.Add(param);
            }
            return true;
        }

        public override bool SetLevelMeasureParameters(InstrumentAction LevelMeasureParameters)
        {
            // The cache must exist before incoming values can be written into it.
            CreateLevelMeasureParameters();
            measureLevel.name = LevelMeasureParameters.name;
            foreach (InstrumentActionParameter param in LevelMeasureParameters.parameters)
            {
                // Each incoming parameter is matched to the cached one by name and its value is
                // copied over, so the cache keeps its own parameter objects.
                measureLevel.GetParameterByName(param.name).SetEqualTo(param);
            }
            return true;
        }

        public override InstrumentAction GetLevelMeasureParameters()
        {
            CreateLevelMeasureParameters();
            // Returns the cached instance itself, not a copy, so callers who change it change the
            // cache directly.
            return measureLevel;
        }
        public override bool MeasureLevel( InstrumentAction measureLevelParams)
        {
            // Raised first so the parent sees a level measurement in progress while the HUD shows
            // "measuring".
            parent.measuringLevel = true;

            NTransform leveledHeightWorldTransform = null;

            // This object is only a placeholder; it is replaced by the SDK result at 110.
            InclinationToGravity inclToGrav = new InclinationToGravity();
            string msg = "";

            parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.measuring, "Measuring Level", false);

            // A product name containing "40" takes a separate branch that reads no angles and
            // depends only on the level compensator. This is the same test HasLevelCompensation
            // applies to a model ID.
            if (AlrinorMF.Tkr.ProductName.Contains("40"))
            {
                if (!IsLevelCompOn())
                {
                    // With compensation off no frame is sent to the host; the user gets an error
                    // and the call returns false.
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Level Compensator is Off" + Environment.NewLine + "Cannot Create Level Frame", false);
                    parent.SendHUDStatusMsg(hudStatusType.ready);
                    parent.measuringLevel = false;
                    parent.UpdateHUDStatusBeamState(false);
                    return (false);
                }
                else
                {
                    // With compensation on, the host receives a new transform with no rotation
                    // applied, not one built from sensor readings.
                    leveledHeightWorldTransform = new NTransform();
                    _hostLevelEventHandlers.OnLevelMeasurement(leveledHeightWorldTransform);
                    parent.SendHUDStatusMsg(hudStatusType.ready);
                    parent.measuringLevel = false;
                    parent.UpdateHUDStatusBeamState(false);
                    return (true);
                }
            }

            try
            {
                // This call is only a success check. The angles below are read from
                // CurrentInclinationToGravity, not from this returned object.
                inclToGrav = AlrinorMF.Tkr.InclinationSensor.GetInclinationToGravity();
            }
            catch (LMF.Tracker.ErrorHandling.LmfException e)
            {
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Message, true);

                parent.SendHUDStatusMsg(hudStatusType.ready);
                parent.measuringLevel = false;
                parent.UpdateHUDStatusBeamState(false);
                return (false);
            }

            // A null result fails quietly: the status goes back to ready and no error message is
            // shown.
            if (inclToGrav == null)
            {
                parent.SendHUDStatusMsg(hudStatusType.ready);
                parent.measuringLevel = false;
                parent.UpdateHUDStatusBeamState(false);
                return (false);
            }

            double inclRotY = 0.0, inclRotX = 0.0;
            try
            {
                // The Y rotation is negated and X is used as read. If any link in the chain is
                // null, the null-conditional operators and ?? give 0.0, so a missing reading
                // becomes zero tilt instead of an exception.
                inclRotY = -(AlrinorMF.Tkr.InclinationSensor.CurrentInclinationToGravity?.InclinationRotY?.Value ?? 0.0);
                inclRotX = AlrinorMF.Tkr.InclinationSensor.CurrentInclinationToGravity?.InclinationRotX?.Value ?? 0.0;
            }
            catch (LMF.Tracker.ErrorHandling.LmfException e)
            {
                msg = "Measure Level Exception thrown:\n\n";
                msg += e.Number.ToString() + " " + e.Title + "\n" + e.Message;
                logger.Debug(msg);

                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Message, true);
                parent.SendHUDStatusMsg(hudStatusType.ready);
                parent.measuringLevel = false;
                parent.UpdateHUDStatusBeamState(false);
                return (false);
            }


            NVector vDir = new NVector();
            NVector vNormal = new NVector(0.0, 0.0, 5.0);
            //NOTE: The Alrinor InclinationRotX is inverted because the +X axis of a TADs coordinate system is backwards from Alrinor's coordinate system
            NAngleVector angleVec = new NAngleVector(inclRotY, inclRotX, 0.0);
            // The rotation uses the negated Y value as its first component, X as its second and
            // zero as its third. For example, a Y reading of 0.01 and an X reading of 0.02 give
            // (-0.01, 0.02, 0.0).
            leveledHeightWorldTransform = new NTransform();
            leveledHeightWorldTransform.SetRotation(angleVec);
            leveledHeightWorldTransform.MultiplyRot(ref vNormal, out vDir);

            // The finished transform reaches the host only through the registered handler. After
            // that the HUD and busy flag are reset as on every other path.
            _hostLevelEventHandlers.OnLevelMeasurement(leveledHeightWorldTransform);
            logger.Debug("Resulting gravity transform: " + leveledHeightWorldTransform.ToString());
            parent.SendHUDStatusMsg(hudStatusType.ready);
            parent.measuringLevel = false;
            parent.UpdateHUDStatusBeamState(false);

            return true;
        }

        /// <summary>
        /// Always returns false, because this class has no way to stop a measurement.
        /// </summary>
        public override bool AbortMeasureLevel()
        {
            //NOTE: Not implemented by the Alrinor inclination sensor
            return false;
        }

        private void CreateLevelMonitorParameters()
        {
            // Like the measure cache, this is built once. If Monitoring is absent the first time,
            // the placeholder stays even if monitoring becomes available later.
            if (monitorLevel == null)
            {
                // Create instruction
                monitorLevel = new InstrumentAction(InstrumentAction.AcType.LevelMonitor);
                // fill in instruction.name
                if ((AlrinorMF.Tkr.InclinationSensor.Monitoring == null))
                {
                    // The cached set keeps an empty parameter list, and StartLevelMonitor returns
                    // false on this system.
                    monitorLevel.name = "No Monitoring on This System";
                    return;
                }
                else
                {
                    monitorLevel.name = "Alrinor Inclination Monitor Parameters";
                    // Create instruction.parameters
                    ActionParamDoubleWithRange inclIntervalParam = new ActionParamDoubleWithRange("IntervalMS", AlrinorMF.Tkr.InclinationSensor.Monitoring.Interval.Value, 1, 600000, InstrumentActionParameter.UnitType.time_sec);
                    monitorLevel.parameters.Add(inclIntervalParam);
                    ActionParamDoubleWithRange inclThresholdParam = new ActionParamDoubleWithRange("ThresholdDeg", AlrinorMF.Tkr.InclinationSensor.Monitoring.Threshold.Value, 0.00001, 45, InstrumentActionParameter.UnitType.angle);
                    monitorLevel.parameters.Add(inclThresholdParam);
                }
            }
        }

        // All LevelSensor instructions are created and cached only once so cache the values
        // This function must create an InstrumentAction object that contains the level instructions and fill in the caller's
        // OUTPUT parameter with the contents - creating a copy of the cached InstrumentAction
        public override bool CanMonitorLevel(out InstrumentAction LevelMonitorParams)
        {
            CreateLevelMonitorParameters();
            LevelMonitorParams = new InstrumentAction(InstrumentAction.AcType.LevelMeas);
            LevelMonitorParams.name = monitorLevel.name;
            foreach (InstrumentActionParameter param in monitorLevel.parameters)
            {
                LevelMonitorParams.parameters.Add(param);
            }
            return true;
        }

        public override bool SetLevelMonitorParameters(InstrumentAction LevelMonitorParameters)
        {
            // As with the measure set, the cache must exist before values can be matched into it
            // by name.
            CreateLevelMonitorParameters();
            monitorLevel.name = LevelMonitorParameters.name;
            foreach (InstrumentActionParameter param in LevelMonitorParameters.parameters)
            {
                monitorLevel.GetParameterByName(param.name).SetEqualTo(param);
            }
            return true;
        }

        public override InstrumentAction GetLevelMonitorParameters()
        {
            CreateLevelMonitorParameters();
            // Returns the cached monitor set itself, so changes by the caller persist.
            return monitorLevel;
        }

        public override bool StartLevelMonitor(InstrumentAction monitorLevelParams)
        {
            // Checked before the parameters are read, so a system without monitoring never touches
            // them.
            if (AlrinorMF.Tkr.InclinationSensor.Monitoring == null)
                return false;

            string msg;
            // Both parameters are found by the names given in CreateLevelMonitorParameters, and
            // "as" gives null if the type differs.
            ActionParamDoubleWithRange thresholdParam = monitorLevelParams.GetParameterByName("ThresholdDeg") as ActionParamDoubleWithRange;
            ActionParamDoubleWithRange intervalParam = monitorLevelParams.GetParameterByName("IntervalMS") as ActionParamDoubleWithRange;

            // Don't use the SDK default parameters - set new parameters first, then turn active on
            if (AlrinorMF.Tkr.InclinationSensor.Monitoring.Active.Value == true)
                AlrinorMF.Tkr.InclinationSensor.Monitoring.Active.Value = false;
            // Monitoring was switched off just above, so if writing the new values fails,
            // monitoring that was active before stays off.
            try
            {
                AlrinorMF.Tkr.InclinationSensor.Monitoring.Interval.Value = intervalParam.value;
                AlrinorMF.Tkr.InclinationSensor.Monitoring.Threshold.Value = thresholdParam.value;
            }
            catch (LMF.Tracker.ErrorHandling.LmfException e)
            {
                msg = "Set Level Monitor Parameters Exception thrown:\n\n";
                msg += e.Number.ToString() + " " + e.Title + "\n" + e.Message;
                logger.Debug(msg);

                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Message, true);
                return false;
            }
            // Activation has its own try block so its failure gets its own log text. Interval and
            // threshold are already applied when it runs.
            try
            {
                AlrinorMF.Tkr.InclinationSensor.Monitoring.Active.Value = true;
            }
            catch (LMF.Tracker.ErrorHandling.LmfException e)
            {
                msg = "Set Level Monitor Active Exception thrown:\n\n";
                msg += e.Number.ToString() + " " + e.Title + "\n" + e.Message;
                logger.Debug(msg);

                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Message, true);
                return false;
            }
            return true;
        }

        public override bool AbortLevelMonitor()
        {
            string msg;

            if (AlrinorMF.Tkr.InclinationSensor.Monitoring == null)
                return false;

            // Already inactive counts as success, so repeated aborts return true.
            if (AlrinorMF.Tkr.InclinationSensor.Monitoring.Active.Value == false)
                return true;

            try
            {
                AlrinorMF.Tkr.InclinationSensor.Monitoring.Active.Value = false;
            }
            catch (LMF.Tracker.ErrorHandling.LmfException e)
            {
                msg = "Set Level Monitor Inactive Exception thrown:\n\n";
                msg += e.Number.ToString() + " " + e.Title + "\n" + e.Message;
                logger.Debug(msg);

                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Message, true);
                return false;
            }
            return true;
        }

        public override bool HasLevelCompensation(string forThisModelID)
        {
            // Any non-empty ID containing "40" anywhere, such as "140", returns true. Null or ""
            // returns false.
            if (!String.IsNullOrEmpty(forThisModelID) && forThisModelID.Contains("40"))
            {
                return true;
            }
            return false;
        }

        // Returns true if Level Compensation in ON
        public override bool IsLevelCompOn()
        {
            // Reads the SDK flag live on every call; MeasureLevel relies on it in the "40" branch.
            return AlrinorMF.Tkr.InclinationSensor.InclinedToGravity.Value;
        }

        public override bool ToggleLevelCompensation(bool on)
        {
            try
            {
                // Writes the same SDK flag that IsLevelCompOn reads. An LmfException is logged,
                // shown on the HUD and turned into false.
                AlrinorMF.Tkr.InclinationSensor.InclinedToGravity.Value = on;
            }
            catch (LMF.Tracker.ErrorHandling.LmfException e)
            {
                string msg = "Toggle Level Compensation Exception thrown:\n\n";
                msg += e.Number.ToString() + " " + e.Title + "\n" + e.Message;
                logger.Debug(msg);

                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, e.Message, true);
                return false;
            }
            return true;
        }

        // Add-Ins such as this must implement the 'SendsLevelChangedEvents' method
        // If an add-in raises level events the method should return true
        // otherwise it should return false
        public override bool SendsLevelChangedEvents()
        {
            // Level-changed events come only from OnLevelConditionsChanged, which other code must
            // call.
            return true;
        }

        public override bool ReadLevel(out double levelX, out double levelY)
        {
            // The out parameters must be assigned, so both are set to zero, and false tells the
            // caller no reading was taken.
            levelX = 0.0;
            levelY = 0.0;
            return false;
        }

        // Register callbacks for OnLevelChanged
        public override void RegisterLevelEventHandler(LevelHostEventHandlers handler)
        {
            // Only one handler set is held; registering again replaces the previous one.
            _hostLevelEventHandlers = handler;
        }

        // Example of when to invoke OnLeveChanged event
        // This uses the additional LevelData class defined in the host framework that stores level status information
        public void OnLevelConditionsChanged(LevelData level)
        {
            // Changes reported before any handler is registered are dropped.
            if (_hostLevelEventHandlers != null)
            {
                _hostLevelEventHandlers.OnLevelChanged(level);
            }
        }


        //
        // Private members
        //


        // Reference to the Instrument's event handlers for level events
        private LevelHostEventHandlers _hostLevelEventHandlers = null;

        /// <summary>
        /// Static, so all instances share one logger.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AlrinorTrackerLevel");
        /// <summary>
        /// Null until SetParent runs; MeasureLevel and every error path use it without checking.
        /// </summary>
        private AlrinorTrackerAddIn parent = null;
    }
}
