/*
 * Implements the tracker's drive view for the host. It keeps a drive-to-point action and a
 * target-search action, converts a Cartesian point into azimuth and elevation, and jogs the device
 * there through the parent add-in. It can then run a target search and reports the outcome through
 * the registered host handler. SetParent must run first, because every device call goes through
 * parent, and RegisterDriveEventHandler must run before a drive or an abort, because both call the
 * handler directly. drivePending marks a drive in progress so that an abort can report failure to
 * the host. Power lock and change face are forwarded to single device calls.
 */
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using System;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.APITrackerAddIn
{
    class APITrackerDriving : DriveAddInView
    {
        /// <summary>
        /// Owning add-in; every device call, HUD message and graphic update goes through it, so
        /// SetParent must run before any other member is used.
        /// </summary>
        private APITrackerAddIn parent;
        /// <summary>
        /// Host callback for drive completion, called directly by DriveToPoint and
        /// AbortTargetSearch, so it must be registered before either runs.
        /// </summary>
        private DriveHostEventHandlers _hostEventHandler;
        /// <summary>
        /// True only between the start of a jog in DriveToPoint and the report of its outcome;
        /// AbortTargetSearch uses it to tell the host that the running drive ended unsuccessfully.
        /// </summary>
        private bool drivePending = false;
        /// <summary>
        /// Last state requested through TogglePowerLock, not read back from the device; starts off.
        /// </summary>
        private bool _lastKnownPowerLock = false;
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("APITrackerDriving");

        /// <summary>
        /// Stores the owner and builds both parameter sets once, so the Can/Get methods find them
        /// ready.
        /// </summary>
        public void SetParent(APITrackerAddIn _parent)
        {
            parent = _parent;
            CreateDriveParameters();
            CreateTargetSearchParameters();
        }
        public override void RegisterDriveEventHandler(DriveHostEventHandlers handler)
        {
            _hostEventHandler = handler;
        }

        public override bool IsPowerLockEnabled()
        {
            return _lastKnownPowerLock;
        }

        public override bool HasVideoDrive()
        {
            return true;
        }
        public override bool PopVideoDrive()
        {
            return parent.PopVideoDrive();
        }
        /// <summary>
        /// Built once; later calls return early, so values set through SetDriveParameters are kept.
        /// Its one parameter, Find Target, defaults to true and decides whether DriveToPoint
        /// searches after the jog.
        /// </summary>
        private void CreateDriveParameters() {
            if (driveToPoint != null)
                return;
            driveToPoint = new InstrumentAction(InstrumentAction.AcType.DriveToPoint);
            driveToPoint.name = "API Drive";
            ActionParamBool findTargetParam = new ActionParamBool("Find Target",true);
            driveToPoint.parameters.Add(findTargetParam);
        }
        /// <summary>
        /// Hands the host a new action carrying the stored name and parameters; it always reports
        /// that driving is supported.
        /// </summary>
        public override bool CanDriveToPoint(out InstrumentAction driveToPointParams)
        {
            CreateDriveParameters();
            driveToPointParams = new InstrumentAction(InstrumentAction.AcType.DriveToPoint);
            driveToPointParams.name = driveToPoint.name;
            foreach (InstrumentActionParameter p in driveToPoint.parameters)
            {
                driveToPointParams.parameters.Add(p);
            }
            return true;
        }

        /// <summary>
        /// Copies values onto the stored drive action by parameter name, so incoming names must
        /// match those created in CreateDriveParameters.
        /// </summary>
        public override bool SetDriveParameters(InstrumentAction driveToPointParameters)
        {
            CreateTargetSearchParameters();
            driveToPoint.name = driveToPointParameters.name;
            foreach (InstrumentActionParameter p in driveToPointParameters.parameters)
            {
                driveToPoint.GetParameterByName(p.name).SetEqualTo(p);
            }
            return true;
        }

        public override InstrumentAction GetDriveParameters()
        {
            CreateDriveParameters();
            return driveToPoint;
        }

        /// <summary>
        /// Switches the parent to the Single Point profile and, only when that succeeds, tells the
        /// probing view so the host sees the change; the null-conditional call skips the notice
        /// when the probing interface is not an APITrackerProbing.
        /// </summary>
        public override bool PrepareForDrivenMeasurement()
        {
            if (parent.SetActiveAcProfile("Single Point"))
            {
                (parent.GetProbingInterface() as APITrackerProbing)?.OnMeasureProfileChange("Single Point");
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Converts a Cartesian point to tracker angles: theta is used as azimuth, and phi becomes
        /// elevation as 90 - phi. dhv is filled before the length check, so callers get an object
        /// even when a zero-length point returns false. Values above 360 are reduced in steps of
        /// 360, while negative values are left as they are. Example: phi 30 gives elevation 60, and
        /// theta 370 becomes 10.
        /// </summary>
        public bool SetDriveDHVfromXYZ(NVector xyz, out NVectorSpheric dhv)
        {
            dhv = new NVectorSpheric();
            dhv.SetCartesian(xyz);
            if (xyz.Length() <= 0)
                return false;
            dhv.phi = 90 - dhv.phi ;  //Tracker phi goes from azimuth, take the 90 complement to make it elevation
            while (dhv.theta > 360)
            {
                dhv.theta = dhv.theta - 360;
            }
            while (dhv.phi > 360)
            {
                dhv.phi = dhv.phi - 360;
            }
            return true;
        }
        /// <summary>
        /// Returns false without telling the host when Find Target is missing or the point has zero
        /// length. Otherwise it reports the same result it returns: false on a failed jog or any
        /// exception, true after a successful jog, or the target search result when Find Target is
        /// on.
        /// </summary>
        public override bool DriveToPoint(InstrumentAction driveToPointParams, NVector driveToPoint)
        {
            ActionParamBool findTarget = driveToPointParams.GetParameterByName("Find Target") as ActionParamBool;
            if (findTarget == null)
                return false;

            // The point that was current before this drive becomes the last driven point, even if
            // this drive then fails.
            lastDrivenPoint = currentDrivePoint;
            try
            {
                NVectorSpheric nvsDrivePt;
                if (!SetDriveDHVfromXYZ(driveToPoint, out nvsDrivePt))
                    return false;
                // Set only after the angles are valid, so an abort during the jog or search
                // reports failure to the host.
                drivePending = true;

                parent.SendHUDStatusMsg(hudStatusType.driving);

                // Azimuth and elevation are narrowed to float from theta and phi as converted
                // above.
                APIWrapper.TARGET_EXTENDED Target = default(APIWrapper.TARGET_EXTENDED);
                Target.Azimuth = (float)nvsDrivePt.theta;
                Target.Elevation = (float)nvsDrivePt.phi;
                Target.JogMode = false;
                Target.InPosition = true;
                Target.ApplyOffset = false;
                Target.UseCompensated = true;

                //start of the functionality
                parent.ResetAPITaskID();
                // ResetAPITaskID runs before JogTo is issued, since JogTo is evaluated as the
                // argument; the wait then tracks the JOGTO task. A false result covers both
                // failure and abort, which are told apart by parent.taskAborted.
                bool jogRetVal = parent.WaitForAPITaskID(
                    parent.dev.JogTo(ref Target),
                    APIWrapper.APIDEVICE_TASK.APIDEVICE_JOGTO
                    );

                if (!jogRetVal)
                {
                    string errorString = "JogTo Failed";
                    if (parent.taskAborted)
                        errorString = "JogTo Aborted";
                    logger.Debug(errorString);
                    drivePending = false;
                }
                else
                {
                    // The current point and the graphic model follow the device only after a
                    // successful jog.
                    currentDrivePoint = driveToPoint;
                    NVectorSpheric nvs = new NVectorSpheric(driveToPoint);
                    parent.UpdateGraphicModel(nvs);
                }

                //start of target search

                bool srchRetVal = jogRetVal;
                // The search runs only after a successful jog with Find Target on, and it uses the
                // stored target search parameters.
                if (jogRetVal && findTarget.value)
                {
                    srchRetVal = DoTargetSearch(GetTargetSearchParameters());
                }

                if (APITrackerAddIn.laserReady)
                    parent.SendHUDStatusMsg(hudStatusType.ready);
                else
                    parent.SendHUDStatusMsg(hudStatusType.ready);
                
                // Cleared before the host call, so an abort arriving after this point no longer
                // sends a second completion.
                drivePending = false;
                _hostEventHandler.OnDriveToPointCompleted(srchRetVal);
                return srchRetVal;
            }
            catch
            {
                drivePending = false;
                _hostEventHandler.OnDriveToPointCompleted(false);
                return false;
            }
        }

        /// <summary>
        /// Returns false while lastDrivenPoint is null; the value is the point that was current
        /// before the latest drive began, not that drive's target.
        /// </summary>
        public override bool GetLastDrivenPoint(out NVector _lastDrivenPt)
        {
            _lastDrivenPt = lastDrivenPoint;
            if (lastDrivenPoint == null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Aborting a drive and aborting a target search share one path.
        /// </summary>
        public override bool AbortDriveTo()
        {
            return AbortTargetSearch();
        }


        /// <summary>
        /// Built once; the early return keeps values set through SetTargetSearchParameters. The
        /// defaults here match the fallbacks in DoTargetSearch.
        /// </summary>
        private void CreateTargetSearchParameters()
        {
            if (targetSearch != null)
                return;

            targetSearch = new InstrumentAction(InstrumentAction.AcType.TargetSearch);
            targetSearch.name = "Target Search";
            ActionParamDoubleWithRange approxDistParam = new ActionParamDoubleWithRange("approxDist", 2000, 1, 50000, InstrumentActionParameter.UnitType.length);
            ActionParamDoubleWithRange timeOutParam = new ActionParamDoubleWithRange("timeOut", 15000, 100, 120000, InstrumentActionParameter.UnitType.time_milliSec);
            targetSearch.parameters.Add(approxDistParam);
            targetSearch.parameters.Add(timeOutParam);
        }
        public override bool CanDoTargetSearch(out InstrumentAction targetSearchParams)
        {
            CreateTargetSearchParameters();

            targetSearchParams = new InstrumentAction(InstrumentAction.AcType.TargetSearch);
            targetSearchParams.name = targetSearch.name;
            foreach (InstrumentActionParameter p in targetSearch.parameters)
            {
                targetSearchParams.parameters.Add(p);
            }
            return true;
        }

        public override bool SetTargetSearchParameters(InstrumentAction targetSearchParameters)
        {
            CreateTargetSearchParameters();

            targetSearch.name = targetSearchParameters.name;
            foreach (InstrumentActionParameter p in targetSearchParameters.parameters)
            {
                targetSearch.GetParameterByName(p.name).SetEqualTo(p);
            }
            return true;
        }

        public override InstrumentAction GetTargetSearchParameters()
        {
            CreateTargetSearchParameters();
            return targetSearch;
        }

        /// <summary>
        /// Reads approxDist and timeOut by name from the given action; when either is missing or
        /// not a ranged double, 2000 and 15000 are passed to parent.TargetSearch instead.
        /// </summary>
        public override bool DoTargetSearch(InstrumentAction targetSearchParams)
        {
            ActionParamDoubleWithRange aprxDist = targetSearchParams.GetParameterByName("approxDist") as ActionParamDoubleWithRange;
            ActionParamDoubleWithRange timeOut = targetSearchParams.GetParameterByName("timeOut") as ActionParamDoubleWithRange;
            return parent.TargetSearch(aprxDist?.value ?? 2000, timeOut?.value ?? 15000);
        }

        /// <summary>
        /// Aborts the parent's current task, tells the host the drive failed if one is pending, and
        /// returns the HUD to ready; the parent's abort result is returned.
        /// </summary>
        public override bool AbortTargetSearch()
        {
            bool abortRetVal = parent.Abort();
            if (drivePending)
            {
                _hostEventHandler.OnDriveToPointCompleted(false);
            }

            parent.SendHUDStatusMsg(hudStatusType.completedController);
            if (APITrackerAddIn.laserReady)
                parent.SendHUDStatusMsg(hudStatusType.ready);
            else
                parent.SendHUDStatusMsg(hudStatusType.ready);
            return abortRetVal;
        }

        public override bool HasPowerLock(out string powerLockName)
        {
            powerLockName = "Innovo";
            return true;
        }

        /// <summary>
        /// The requested state is stored before the device call, so IsPowerLockEnabled reports it
        /// even when the call fails; success means ToggleCameraForBeamCatch returned 0.
        /// </summary>
        public override bool TogglePowerLock(bool powerLockOn)
        {
            _lastKnownPowerLock = powerLockOn;
            return (parent.dev.ToggleCameraForBeamCatch(powerLockOn) == 0);
        }

        public override bool CanChangeFace(out string changeFaceName)
        {
            changeFaceName = "Change Face";
            return true;
        }

        /// <summary>
        /// Runs the backsight operation as a tracked device task, like the jog in DriveToPoint. On
        /// failure the HUD returns to ready with a Failed or Aborted message, and an exception is
        /// logged and returns false.
        /// </summary>
        public override bool ChangeFace()
        {
            try
            {
                parent.SendHUDStatusMsg(hudStatusType.driving);
                parent.ResetAPITaskID();
                bool rslt = parent.WaitForAPITaskID(
                    parent.dev.BKSightOperation(),
                    APIWrapper.APIDEVICE_TASK.APIDEVICE_BKSIGHT_OPERATION
                    );
                if (!rslt)
                {
                    string errorString = "BackSight Failed";
                    if (parent.taskAborted)
                        errorString = "BackSight Aborted";
                    logger.Debug(errorString);
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.ready, errorString);
                }
                else
                    parent.SendHUDStatusMsg(hudStatusType.ready);
                return rslt;
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in ChangeFace",ex);
                return false;
            }
        }
    }
}
