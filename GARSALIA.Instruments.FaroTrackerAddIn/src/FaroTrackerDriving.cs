/*
 * Drives a FARO laser tracker to Cartesian points and searches for its target, exposing both as
 * host actions whose parameter sets are created once and then edited by name. DriveToPoint
 * converts the point to spherical form and issues a blocking move. It then polls, in 10 ms steps,
 * the parent's eProcWaiting status and measDataStatusCode, which other code updates. Depending on
 * the Wait for Target and Find Target flags, it then waits for a stable target, runs
 * DoTargetSearch, or just reads the beam status. Results go to the host through the registered
 * handlers and to the HUD through the parent, so SetParent and RegisterDriveEventHandler must run
 * before driving or searching.
 */
using FARO.DeviceInterface;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.FaroTrackerAddIn
{
    /// <summary>
    /// The abort calls only affect a running drive or search if they are made while it is polling,
    /// since they work by changing the shared flags and status that the polling loops read.
    /// </summary>
    class FaroTrackerDriving : DriveAddInView
    {
        private FaroTrackerAddIn parent;
        private DriveHostEventHandlers _hostEventHandler;
        /// <summary>
        /// Set during the target wait in DriveToPoint. Clearing it, as AbortDriveTo does, makes
        /// that wait end with false. It is also passed by ref to WaitForStableWhileWaitVal for the
        /// same purpose.
        /// </summary>
        public bool waitingForTarget = false;
        /// <summary>
        /// Records whether the last DoTargetSearch used the camera, so AbortTargetSearch knows to
        /// pause after aborting.
        /// </summary>
        private bool usingCamera = false;

        // LOG segment
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("FaroTrackerDriving");

        public override void RegisterDriveEventHandler(DriveHostEventHandlers handler)
        {
            _hostEventHandler = handler;
        }

        public override bool IsPowerLockEnabled()
        {
            // True only when the tracker supports follow-me and follow-me is currently on.
            return ((FaroTrackerAddIn.tkr.isFollowMeCapable() && (FaroTrackerAddIn.tkr.isFollowMeOn()) == true));
        }

        /// <summary>
        /// Must run before the other members that use parent. It also creates both parameter sets,
        /// so the getters and setters find them.
        /// </summary>
        public void SetParent(FaroTrackerAddIn _parent)
        {
            parent = _parent;
            CreateDriveParameters();
            CreateTargetSearchParameters();
        }

        // Building video capability is different than calling the driver HasVideoDrive
        public override bool HasVideoDrive()
        {
            return false;
        }

        public override bool PopVideoDrive()
        {
            return false;
        }

        private void CreateDriveParameters()
        {
            // Created once, so later calls keep any values set through SetDriveParameters.
            // DriveToPoint looks these two flags up by exact name, and a flag it cannot find reads
            // as false there.
            if (driveToPoint == null)
            {
                driveToPoint = new InstrumentAction(InstrumentAction.AcType.DriveToPoint);
                driveToPoint.name = "Faro Drive";

                var findtarg = new ActionParamBool("Find Target", true);
                driveToPoint.parameters.Add(findtarg);

                var waitfortarg = new ActionParamBool("Wait for Target", false);
                driveToPoint.parameters.Add(waitfortarg);
            }
        }

        public override bool CanDriveToPoint(out InstrumentAction driveToPointParams)
        {
            CreateDriveParameters();

            // Hands the caller a fresh action carrying the stored name and each stored parameter;
            // driving is always reported as available.
            driveToPointParams = new InstrumentAction(InstrumentAction.AcType.DriveToPoint);
            driveToPointParams.name = driveToPoint.name;
            foreach (InstrumentActionParameter actionParam in driveToPoint.parameters)
            {
                driveToPointParams.parameters.Add(actionParam);
            }

            return true;
        }

        public override bool SetDriveParameters(InstrumentAction driveToPointParameters)
        {
            CreateTargetSearchParameters();

            driveToPoint.name = driveToPointParameters.name;
            foreach (InstrumentActionParameter actionParam in driveToPointParameters.parameters)
            {
                // Each incoming value is applied to the stored parameter with the same name, so
                // the incoming action must use the names created in CreateDriveParameters.
                driveToPoint.GetParameterByName(actionParam.name).SetEqualTo(actionParam);
            }

            return true;
        }

        public override InstrumentAction GetDriveParameters()
        {
            CreateDriveParameters();
            // Returns the stored instance itself, so a caller editing it changes what later
            // getters and CanDriveToPoint hand out.
            return driveToPoint;
        }

        public override bool PrepareForDrivenMeasurement()
        {
            // Driven measurements use the Stationary profile. When the switch succeeds, a
            // FaroTrackerProbing interface is told of the new profile. If the profile cannot be
            // set, the method returns false without touching the probing interface.
            if (parent.SetActiveAcProfile("Stationary"))
            {
                var probeInt = parent.GetProbingInterface();

                if((probeInt != null) && (probeInt as FaroTrackerProbing) != null)
                {
                    (probeInt as FaroTrackerProbing).OnMeasureProfileChange("Stationary");
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool DriveToPoint(InstrumentAction driveToPointParams, NVector driveToPoint)
        {
            parent.SendHUDStatusMsg(hudStatusType.driving);
            // The point that was current before this drive becomes the last driven point, so
            // GetLastDrivenPoint reports the previous target, not this one.
            lastDrivenPoint = currentDrivePoint;
            parent.lastCommandWasDrive = true;

            try
            {
                NVectorSpheric drivePoint;
                if (SetDriveDHVfromXYZ(driveToPoint, out drivePoint) == false)
                {
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Could not set Drive Position");
                    _hostEventHandler.OnDriveToPointCompleted(false);
                    return false;
                }
                else
                {
                    // Marked waiting before the move, so the polling loop below sees the change to
                    // a done state made by the completion code.
                    parent.eProcWaiting = procWaitStatus.pw_waiting;
                    // Blocking is on only for the move call, and the finally block switches it off
                    // again even when move throws.
                    FaroTrackerAddIn.tkr.setBlocking(true);
                    try
                    {
                        logger.Info("Drive To: r=" + drivePoint.r + " theta=" + drivePoint.theta + " phi=" + drivePoint.phi);
                        // Arguments go in theta, phi, r order, unlike the r, theta, phi order of
                        // the log line.
                        FaroTrackerAddIn.tkr.move(drivePoint.theta, drivePoint.phi, drivePoint.r, false);
                    }
                    finally
                    {
                        FaroTrackerAddIn.tkr.setBlocking(false);
                    }
                }
            }
            catch (FARO.DeviceInterface.TrackerException exc)
            {
                // A tracker error ends the drive as failed and reports it to the HUD and the host.
                // It skips the waiting and the target handling.
                parent.eProcWaiting = procWaitStatus.pw_donefail;
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, exc.getText());
                _hostEventHandler.OnDriveToPointCompleted(false);
                return false;
            }

            // Wait for drive outcome...
            int msFeedbackFrequency = 3000, nLoops = 0;
            // Polls every 10 ms until eProcWaiting leaves pw_waiting, or until about 3001 passes
            // (roughly 30 s) have gone by. A timeout leaves the status at pw_waiting, which the
            // branches below do not count as success.
            while (parent.eProcWaiting == procWaitStatus.pw_waiting)
            {
                InsertDelay(10);           // millisecs
                if (nLoops++ > msFeedbackFrequency)
                    break;
            }

            // The point is stored and drawn even when the wait above timed out.
            currentDrivePoint = driveToPoint;
            var foo = new NVectorSpheric(driveToPoint);
            parent.UpdateGraphicModel(foo);

            // return quickly if "wait for target" is on...
            var WaitForTargetParam = driveToPointParams.GetParameterByName("Wait for Target") as ActionParamBool;
            // Wait for Target takes precedence over Find Target. A measDataStatusCode of zero is
            // treated throughout as the beam being on the target.
            if (WaitForTargetParam?.value ?? false)
            {
                bool WaitForTargetOutcome = (parent.eProcWaiting == procWaitStatus.pw_donesuccess);

                // this if is not necessary as done in DAIOPoint, but would be if this is an external call.
                if (parent.measDataStatusCode != 0)
                    parent.SendHUDStatusMsg(hudStatusType.waitingForTarget);
                else
                {
                    parent.UpdateHUDStatusBeamState();
                    // If the target is already acquired, the host gets the drive outcome, but the
                    // method returns true regardless.
                    _hostEventHandler.OnDriveToPointCompleted(WaitForTargetOutcome);

                    return (true);
                }

                waitingForTarget = true;
                // Waits with no time limit for the beam status to reach zero. The wait ends early
                // only when waitingForTarget is cleared or the status becomes pw_doneabort, and
                // either case is reported as failure.
                while (parent.measDataStatusCode != 0)
                {
                    InsertDelay(10);           // millisecs

                    if ((waitingForTarget == false) | (parent.eProcWaiting == procWaitStatus.pw_doneabort))
                    {
                        _hostEventHandler.OnDriveToPointCompleted(false);
                        parent.SendHUDStatusMsg(hudStatusType.ready);
                        return false;
                    }
                }

                // Passing waitingForTarget by ref lets an abort during the stability wait end it.
                bool targIsStable = parent.WaitForStableWhileWaitVal(ref waitingForTarget);
                waitingForTarget = false;
                parent.SendHUDStatusMsg(hudStatusType.ready);
                _hostEventHandler.OnDriveToPointCompleted(targIsStable);

                return targIsStable;
            }
            else
            {
                bool driveSucceeded = true;
                var TargSearchParam = driveToPointParams.GetParameterByName("Find Target") as ActionParamBool;
                // A search runs only while the beam is off target. The result is then read from
                // eProcWaiting, which DoTargetSearch leaves at its final state; if the beam was
                // already on target, the value reflects the drive itself.
                if (TargSearchParam?.value ?? false)
                {
                    if (parent.measDataStatusCode != 0)
                    {
                        logger.Info("FaroTkr DriveTo calling search - beam state = " + parent.measDataStatusCode);
                        driveSucceeded = DoTargetSearch(GetTargetSearchParameters());
                    }

                    driveSucceeded = (parent.eProcWaiting == procWaitStatus.pw_donesuccess);
                }
                else
                {
                    // Without a search, success simply means the beam is on the target after the
                    // drive.
                    driveSucceeded = (parent.measDataStatusCode == 0);
                }

                parent.UpdateHUDStatusBeamState();

                _hostEventHandler.OnDriveToPointCompleted(driveSucceeded);
                return driveSucceeded;
            }
        }

        public override bool GetLastDrivenPoint(out NVector _lastDrivenPt)
        {
            // Gives false and a null point when no earlier drive point had been recorded at the
            // moment the latest drive began.
            _lastDrivenPt = lastDrivenPoint;

            if (lastDrivenPoint == null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Converts the Cartesian target into spherical form, angles in degrees as SetCartesian gives
        /// them. The distance is passed through unchanged. Returns false for a zero-length
        /// input.
        /// </summary>
        private bool SetDriveDHVfromXYZ(NVector xyz, out NVectorSpheric dhv)
        {
            dhv = new NVectorSpheric();
            dhv.SetCartesian(xyz);

            // dhv is filled before this check, so the out value is assigned even when false is
            // returned.
            if (xyz.Length() <= 0)
                return false;

            // Tracker drive positions given in polar(deg)/azimuth(deg)/dist(m), as SetCartesian gives them.

            logger.Debug("Faro SetDriveDHVfromXYZ: xyzin " + xyz + " dhv out " + dhv);

            return true;
        }

        public override bool AbortDriveTo()
        {
            // Cleared first, so a DriveToPoint waiting for the target returns false on its next 10
            // ms pass even if the tracker abort fails.
            waitingForTarget = false;
            return AbortTrackerAction();
        }

        private void CreateTargetSearchParameters()
        {
            // approxDist and searchRad are lengths, each given a default followed by its minimum
            // and maximum. timeOut is in seconds (0 to 600) and bounds the wait in DoTargetSearch.
            // UseCamera asks for the camera search when the tracker supports it.
            if (targetSearch == null)
            {
                targetSearch = new InstrumentAction(InstrumentAction.AcType.TargetSearch);
                targetSearch.name = "Target Search";

                var approxDistParam = new ActionParamDoubleWithRange("approxDist", 3.048, 0.1, 80.0, InstrumentActionParameter.UnitType.length);
                var searchRadParam = new ActionParamDoubleWithRange("searchRad", 0.1 * 0.508, 0.001, 0.5, InstrumentActionParameter.UnitType.length);
                var timeOutParam = new ActionParamDoubleWithRange("timeOut", 30.0, 0, 600.0, InstrumentActionParameter.UnitType.time_sec);
                var useCameraParam = new ActionParamBool("UseCamera", true);

                targetSearch.parameters.Add(approxDistParam);
                targetSearch.parameters.Add(searchRadParam);
                targetSearch.parameters.Add(timeOutParam);
                targetSearch.parameters.Add(useCameraParam);
            }
        }

        public override bool CanDoTargetSearch(out InstrumentAction targetSearchParams)
        {
            CreateTargetSearchParameters();

            // Follows the same pattern as CanDriveToPoint; target search is always reported as
            // available.
            targetSearchParams = new InstrumentAction(InstrumentAction.AcType.TargetSearch);
            targetSearchParams.name = targetSearch.name;
            foreach (InstrumentActionParameter actionParam in targetSearch.parameters)
            {
                targetSearchParams.parameters.Add(actionParam);
            }

            return true;
        }

        public override bool SetTargetSearchParameters(InstrumentAction targetSearchParameters)
        {
            CreateTargetSearchParameters();

            targetSearch.name = targetSearchParameters.name;
            foreach (InstrumentActionParameter actionParam in targetSearchParameters.parameters)
            {
                // Incoming values are matched by parameter name and copied onto the stored
                // parameters.
                targetSearch.GetParameterByName(actionParam.name).SetEqualTo(actionParam);
            }

            return true;
        }

        public override InstrumentAction GetTargetSearchParameters()
        {
            CreateTargetSearchParameters();

            return targetSearch;
        }

        public override bool DoTargetSearch(InstrumentAction targetSearchParams)
        {
            // If the beam is already on target, returns true at once, without searching, changing
            // the HUD or raising OnTargetSearchCompleted.
            if (parent.measDataStatusCode == 0)
                return true;

            logger.Info("Faro Tkr Begin TargetSearch - beam state = " + parent.measDataStatusCode);

            parent.SendHUDStatusMsg(hudStatusType.searching);
            ActionParamDoubleWithRange Timeout = targetSearchParams.GetParameterByName("timeOut") as ActionParamDoubleWithRange;

            try
            {
                ActionParamDoubleWithRange searchRad = targetSearchParams.GetParameterByName("searchRad") as ActionParamDoubleWithRange;
                ActionParamDoubleWithRange approxDist = targetSearchParams.GetParameterByName("approxDist") as ActionParamDoubleWithRange;
                ActionParamBool useCam = targetSearchParams.GetParameterByName("UseCamera") as ActionParamBool;

                // Set before the search starts, so the wait below can see its completion.
                parent.eProcWaiting = procWaitStatus.pw_waiting;

                // The camera search is used only if requested and the tracker reports video
                // capability. Otherwise a radius search runs, with the approximate distance added
                // when it is positive.
                if ((useCam?.value ?? false) && FaroTrackerAddIn.tkr.videoCapable())
                {
                    usingCamera = true;
                    FaroTrackerAddIn.tkr.searchUsingCamera();
                }
                else
                {
                    usingCamera = false;
                    if (approxDist.value<=0.0)
                        FaroTrackerAddIn.tkr.search(searchRad.value);
                    else if (approxDist.value>0.0)
                        FaroTrackerAddIn.tkr.search(searchRad.value, approxDist.value);
                }
            }
            catch (FARO.DeviceInterface.TrackerException exc)
            {
                parent.eProcWaiting = procWaitStatus.pw_donefail;
                logger.Debug("Exception tkr search: " + exc.getText());
                _hostEventHandler.OnTargetSearchCompleted(false);
                parent.SendHUDStatusMsg(hudStatusType.ready);
                return false;
            }

            // wait for processing results
            int msFeedbackFrequency = 10;
            // Converts the timeout to 10 ms passes: for 30 s, 30 * 1000 / 10 = 3000, so the loop
            // gives up after about 3001 passes. A timeout of 0 still allows two passes before the
            // abort.
            int nLoops = (int)(Timeout.value * 1000.0 / (double)msFeedbackFrequency);
            int nCount = 0;
            while (parent.eProcWaiting == procWaitStatus.pw_waiting)
            {
                InsertDelay(msFeedbackFrequency);           // millisecs
                if (nCount++ > nLoops)
                {
                    // On timeout the search is aborted, and success still depends only on
                    // eProcWaiting having reached pw_donesuccess.
                    AbortTargetSearch();
                    break;
                }
            }

            logger.Info("FaroTkr Done TargetSearch - beam state = " + parent.measDataStatusCode 
                + ", procWaiting = " + parent.eProcWaiting.ToString());
            _hostEventHandler.OnTargetSearchCompleted(parent.eProcWaiting == procWaitStatus.pw_donesuccess);
            parent.SendHUDStatusMsg(hudStatusType.ready);
            parent.UpdateHUDStatusBeamState();
            return (parent.eProcWaiting == procWaitStatus.pw_donesuccess);
        }

        public override bool AbortTargetSearch()
        {
            bool abortTested = AbortTrackerAction();

            // After a camera search, the abort is followed by a 500 ms pause before returning.
            if (usingCamera)
            {
                InsertDelay(500);
            }
            return abortTested;
        }

        public override bool HasPowerLock(out string powerLockName)
        {
            if (FaroTrackerAddIn.tkr.isFollowMeCapable())
            {
                // Power lock maps to the tracker's follow-me feature and is shown to the host as
                // Active Seek.
                powerLockName = "Active Seek";
                return true;
            }
            else
            {
                powerLockName = "none";
                return false;
            }
        }

        public override bool TogglePowerLock(bool powerLockOn)
        {
            if (FaroTrackerAddIn.tkr.isFollowMeCapable())
            {
                // True means the command was issued, not that the new state was confirmed.
                FaroTrackerAddIn.tkr.changeFollowMeState(powerLockOn);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Shared by AbortDriveTo and AbortTargetSearch. A tracker error is logged and gives false,
        /// without refreshing the HUD beam state.
        /// </summary>
        public bool AbortTrackerAction()
        {
            try
            {
                FaroTrackerAddIn.tkr.abort();
            }
            catch (FARO.DeviceInterface.TrackerException exc)
            {
                logger.Debug("Exception tkr abort: " + exc.getText());
                return false;
            }

            parent.UpdateHUDStatusBeamState();
            return true;
        }

        public override bool CanChangeFace(out string changeFaceName)
        {
            changeFaceName = "Change Face";
            return true;
        }

        public override bool ChangeFace()
        {
            parent.SendHUDStatusMsg(hudStatusType.changingFace);  // AT5XX FaroTkr change face takes about 2 secs.
            try
            {
                FaroTrackerAddIn.tkr.toggleSightOrientation();
                parent.UpdateHUDStatusBeamState();
                return true;
            }
            catch (FARO.DeviceInterface.TrackerException exc)
            {
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, exc.getText());
                return false;
            }
        }

        private void InsertDelay(int ms)
        {
            // Blocks the calling thread until the timer's Elapsed handler, run on a pool thread,
            // signals the event, so the delay is at least roughly ms. The timer is disposed after
            // the first signal, which stops its repeating Elapsed events.
            System.Threading.AutoResetEvent waiter = new System.Threading.AutoResetEvent(false);

            System.Timers.Timer delayTimer = new System.Timers.Timer(ms);
            delayTimer.Elapsed += (sender, args) => waiter.Set();
            delayTimer.Start();

            waiter.WaitOne();
            delayTimer.Dispose();
        }

    }
}
