using GARSALIA.Logging;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Core;

namespace GARSALIA.Instruments.FaroTrackerAddIn
{
    /// <summary>
    /// Level measurement and level monitor support. This tracker takes no level parameters and
    /// provides no live readings.
    /// </summary>
    class FaroTrackerLevel : LevelAddInView
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("FaroTrackerLevel");

        private LevelHostEventHandlers _hostLevelEventHandlers;
        private FaroTrackerAddIn parent;

        /// bulk of the code wants to call the parent directly.
        public void SetParent(FaroTrackerAddIn _parent)
        {
            parent = _parent;
            CreateLevelMeasureParameters();
            CreateLevelMonitorParameters();
        }

        /// The Faro Tracker ADIV init method - required to complete the inherited abstract method.
        public override bool Connect()
        {
            return true;
        }

        /// Get the name of the level.  Used for host UI composition.
        public override string GetLevelName()
        {
            return "Internal Level Sensor";
        }

        /// Create the parameter list needed for a level measurement.  The Faro Tracker has no
        /// parameter list and no parameterwise control capability.
        private void CreateLevelMeasureParameters()
        {
            if (measureLevel == null)
            {
                measureLevel = new InstrumentAction(InstrumentAction.AcType.LevelMeas);
                measureLevel.name = "No Parameters Required";
            }
        }

        /// Check to see if we can measure level.  Return the parameters required to measure.
        public override bool CanMeasureLevel(out InstrumentAction LevelMeasureParams)
        {
            // Call the abstractor to be sure the parameter list exists.
            CreateLevelMeasureParameters();

            // Copy the internal parameter list so the caller will have it.
            LevelMeasureParams = new InstrumentAction(InstrumentAction.AcType.LevelMeas);
            LevelMeasureParams.name = measureLevel.name;
            foreach (InstrumentActionParameter actionParam in measureLevel.parameters)
                LevelMeasureParams.parameters.Add(actionParam);

            return parent.IsLevelCapable();
        }

        /// Set the selected set of parameters as our new measurement criteria.
        public override bool SetLevelMeasureParameters(InstrumentAction LevelMeasureParameters)
        {
            CreateLevelMeasureParameters();

            measureLevel.name = LevelMeasureParameters.name;
            foreach (InstrumentActionParameter actionParam in LevelMeasureParameters.parameters)
            {
                measureLevel.GetParameterByName(actionParam.name).SetEqualTo(actionParam);
            }
            return true;
        }

        /// Return the measurement parameters.  Host may wish to cache them.
        public override InstrumentAction GetLevelMeasureParameters()
        {
            CreateLevelMeasureParameters();
            return measureLevel;
        }

        /// Synchronous method to put the level, read the result, and report it to the host.
        /// Return true if the level succeeded.
        public override bool MeasureLevel(InstrumentAction measureLevelParams)
        {
            // Exit if the tracker is not capable
            if (FaroTrackerAddIn.tkr.levelCapable() == false)
            {
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "This tracker is not level capable.");
                return false;
            }

            // Stays null on every early return. The host only receives a transform after a
            // successful measurement.
            NTransform resultTransform = null;

            // Emit the hudMsg - trying to get the mirror to fold back in
            parent.SendHUDStatusMsg(hudStatusType.waitingForController);

            // Pause the code for a bit in the attempt to get the mirror to fold back in
            parent.InsertDelay(250);
            parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Measuring Level");

            // Make tkr measureLevel synchronous
            FARO.DeviceInterface.LevelData mirrorOut;
            try
            {
                // Blocking is switched on so that measureLevel returns with the data. Blocking
                // is switched off again whether or not measureLevel throws.
                FaroTrackerAddIn.tkr.setBlocking(true);
                try
                {
                    mirrorOut = FaroTrackerAddIn.tkr.measureLevel();
                }
                finally
                {
                    FaroTrackerAddIn.tkr.setBlocking(false);
                }
            }
            catch (FARO.DeviceInterface.TrackerException exc)
            {
                parent.SendHUDStatusMsg(hudStatusType.ready);
                parent.UpdateHUDStatusBeamState();
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Error measuring level. Message from tracker: " + exc.getText());
                return false;
            }

            // build the transform from the level device frame to the app target frame.
            NVector startVec = new NVector();
            // Rotates the vector (0, 0, 5) by the reported level angles. The gravity direction
            // ends up in the transform's rotation.
            NVector resultVec = new NVector(0, 0, 5);
            // The level angles are divided by NumConst.DtoR to convert them for NAngleVector.
            NAngleVector newRotVec = new NAngleVector(mirrorOut.getRX() / NumConst.DtoR,
                                                            mirrorOut.getRY() / NumConst.DtoR,
                                                            mirrorOut.getRZ() / NumConst.DtoR);
            resultTransform = new NTransform();
            resultTransform.SetRotation(newRotVec);
            resultTransform.MultiplyRot(resultVec, startVec);

            // Send the level transform back to the app layer.
            _hostLevelEventHandlers.OnLevelMeasurement(resultTransform);

            logger.Debug("Resulting gravity transform: " + resultTransform);

            // we're done, show so.
            parent.SendHUDStatusMsg(hudStatusType.ready);
            // STATUS_NONE is sent first to clear the "Measuring Level" user message, then the
            // completion status is shown.
            parent.SendHUDStatusMsg(hudStatusType.completedController);
            parent.UpdateHUDStatusBeamState();

            return true;
        }

        /// Emits an event to make level frame available to downstream (eg. could be used in test)
        public void SendTestFrame(NTransform frame)
        {
            _hostLevelEventHandlers.OnLevelMeasurement(frame);
        }

        /// Tracker level is not async, so this call never works
        public override bool AbortMeasureLevel()
        {
            return false;
        }

        /// Create the parameter list needed for a level measurement.  The Faro Tracker has no
        /// parameter list and no parameterwise control capability.
        private void CreateLevelMonitorParameters()
        {
            if (monitorLevel == null)
            {
                monitorLevel = new InstrumentAction(InstrumentAction.AcType.LevelMonitor);
                monitorLevel.name = "No Parameters Required";
            }
        }

        /// Check to see if we can measure level.  Return the parameters required to measure.
        public override bool CanMonitorLevel(out InstrumentAction LevelMonitorParams)
        {
            // Call the abstractor to be sure the parameter list exists.
            CreateLevelMonitorParameters();

            // The stored action itself is returned, not a copy, so the caller shares it.
            LevelMonitorParams = monitorLevel;

            if (FaroTrackerAddIn.tkr.levelCapable() == false)
            {
                return false;
            }


            return true;
        }

        /// Set the selected set of parameters as our new measurement criteria.
        public override bool SetLevelMonitorParameters(InstrumentAction LevelMonitorParameters)
        {
            CreateLevelMonitorParameters();

            monitorLevel.name = LevelMonitorParameters.name;
            foreach (InstrumentActionParameter actionParam in LevelMonitorParameters.parameters)
            {
                monitorLevel.GetParameterByName(actionParam.name).SetEqualTo(actionParam);
            }
            return true;
        }

        /// Return the measurement parameters.  Host may wish to cache them.
        public override InstrumentAction GetLevelMonitorParameters()
        {
            CreateLevelMeasureParameters();
            return monitorLevel;
        }

        /// Open the FARO tracker level configurator.
        public override bool StartLevelMonitor(InstrumentAction monitorLevelParams)
        {
            // Begin monitoring level
            string parameters = "TrackerPad";
            // Every control except the level display is switched off, so the monitor cannot change
            // the tracker's state.
            string args = "-b SearchT=off -b Home=off -b Initialize=off -b FindBeam=off -b Backsight=off -b DistMode=off -b SetTarget=off -b MotorState=off -b TrackingMode=off -b DriveOption=off -b HighlightBeam=off -b SetWeather=off -b TempConfig=off -b SetTime=off -b SetDistance=off -b ShutterState=off -b ChangeIPAddress=off";
            // Starts the application and returns without waiting for it, so this always reports
            // success.
            parent.RunFaroApplication(parameters, args, false);

            return true;
        }

        /// not sure how we abort the monitor
        public override bool AbortLevelMonitor()
        {
            return false;
        }

        /// Can't check - returns false
        public override bool HasLevelCompensation(string forThisModelID)
        {
            return false;
        }

        /// Can't check - returns false
        public override bool IsLevelCompOn()
        {
            return false;
        }

        /// Can't change - returns false
        public override bool ToggleLevelCompensation(bool on)
        {
            return false;
        }

        /// We'll have to poll - no events provided...
        public override bool SendsLevelChangedEvents()
        {
            return false;
        }

        /// No connection to adiv
        public override bool ReadLevel(out double levelX, out double levelY)
        {
            levelX = 0.0;
            levelY = 0.0;
            return false;
        }

        /// Pass the host handlers through...
        public override void RegisterLevelEventHandler(LevelHostEventHandlers handler)
        {
            _hostLevelEventHandlers = handler;
        }

        /// Called from application layer with new levelData.
        public void OnLevelConditionsChanged(LevelData level)
        {
            // The null check allows this to be called before the host has registered a handler.
            _hostLevelEventHandlers?.OnLevelChanged(level);
        }
    }
}
