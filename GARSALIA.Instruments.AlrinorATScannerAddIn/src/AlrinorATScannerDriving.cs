/*
 * Drives a laser tracker for the host application. It positions the tracker at a point, runs a
 * target search, toggles power lock and changes face. Progress goes to the HUD through the parent
 * add-in, and results go back through the host's event handlers. DriveToPoint turns the requested
 * Cartesian point into tracker angles and starts an asynchronous position command. It then blocks
 * on the parent's _posDoneResetEvent, after which FinishedDriveToPoint uses flags on the parent to
 * decide whether to block again on _statusReadyResetEvent before reporting completion. A target
 * search is started asynchronously, and DoTargetSearch polls eSearchWaiting every 100 ms until it
 * leaves pw_waiting; the abort methods set the statuses to pw_doneabort and signal both events so
 * blocked waits return. SetParent must run before any method that uses parent, since it is
 * dereferenced without a null check.
 */
using System;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;
using System.Threading;
using System.ComponentModel;
using LMF.Tracker.BasicTypes.DoubleValue;
using Timer = System.Timers.Timer;

namespace GARSALIA.Instruments.AlrinorATScannerAddIn
{
    internal class AlrinorATScannerDriving : DriveAddInView
    {
        /// <summary>
        /// One logger shared by every instance of this class.
        /// </summary>
        private readonly static ILogIt logger = LogItFactory.Instance.GetLogger("AlrinorATScannerDriving");
        /// <summary>
        /// Each status starts at pw_donesuccess, so nothing looks in progress before the first
        /// command. An operation sets its status to pw_waiting while it runs, and the abort methods
        /// act only on a status still at pw_waiting.
        /// </summary>
        public procWaitStatus eSearchWaiting = procWaitStatus.pw_donesuccess;
        public procWaitStatus eDriveToWaiting = procWaitStatus.pw_donesuccess;
        public procWaitStatus eWaitingForTarget = procWaitStatus.pw_donesuccess;
        /// <summary>
        /// Set by RegisterDriveEventHandler and used for every drive and search completion
        /// callback, so it must be registered before driving or searching.
        /// </summary>
        private DriveHostEventHandlers _hostEventHandler;
        private AlrinorATScannerAddIn parent = null;
        /// <summary>
        /// Tracker-frame angles last sent by DriveToPoint. FinishedDriveToPoint compares them with
        /// the parent's last reported position to decide whether to wait for the target to settle.
        /// </summary>
        private NVectorSpheric lastDrivenSpheric = new NVectorSpheric();

        /// <summary>
        /// Blocks the calling thread for about ms milliseconds. A System.Timers.Timer fires on a
        /// pool thread and sets the event that WaitOne is waiting on, then the timer is disposed.
        /// The Timer constructor rejects an interval of zero or less, so ms must be positive.
        /// </summary>
        private void InsertDelay(int ms)
        {
            var waiter = new AutoResetEvent(false);
            var timer = new System.Timers.Timer(ms);
            timer.Elapsed += (sender, args) =>
            {
                waiter.Set();
            };
            timer.Start();
            waiter.WaitOne();
            timer.Dispose();
        }

        /// <summary>
        /// Replaces any previously registered handler; only the latest one receives completions.
        /// </summary>
        public override void RegisterDriveEventHandler(DriveHostEventHandlers handler)
        {
            _hostEventHandler = handler;
        }

        /// <summary>
        /// Reads the power-lock setting from the tracker on each call rather than caching it. Drive
        /// and finish logic use it to decide on the searching status and the pause after a failure.
        /// </summary>
        public override bool IsPowerLockEnabled()
        {
            return AlrinorMF.Tkr.PowerLock.UsePowerLock.Value;
        }

        /// <summary>
        /// Besides storing the parent, builds both parameter sets once. The target-search set reads
        /// current values from AlrinorMF.Tkr, so the tracker object must exist by now.
        /// </summary>
        public void SetParent(AlrinorATScannerAddIn _parent)
        {
            parent = _parent;
            CreateDriveParameters();
            CreateTargetSearchParameters();
        }

        public override bool HasVideoDrive()
        {
            return true;
        }
        /// <summary>
        /// Reports true whether or not ShowOVC managed to open the camera dialog.
        /// </summary>
        public override bool PopVideoDrive()
        {
            ShowOVC();
            return true;
        }

        /// <summary>
        /// Sets ovcIsOpen on the probing interface before showing the dialog, so the flag stays set
        /// if ShowTopmost throws. If the probing interface is not an AlrinorATScannerProbing, the
        /// cast gives null and the resulting exception falls to the general catch, which only logs.
        /// </summary>
        private bool ShowOVC()
        {
            try
            {
                ((parent.GetProbingInterface()) as AlrinorATScannerProbing).ovcIsOpen = true;
                AlrinorMF.Tkr.OverviewCamera.Dialog.ShowTopmost();
                return true;
            }
            catch (LMF.Tracker.ErrorHandling.LmfException ex)
            {
                string message = "Following Exceptions were thrown:\n\n";
                message = message + ex.Number.ToString() + " " + ex.Title + "\n" + ex.Message;
                logger.Debug(message);
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, message, false);
                return false;
            }
            catch (Exception ex)
            {
                logger.Debug("ShowOVC Exception..." + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds the stored drive action only when it does not exist yet, so values the host has
        /// set survive repeated calls. It has two boolean parameters: Find Target, default true,
        /// and Wait for Target, default false.
        /// </summary>
        private void CreateDriveParameters()
        {
            if (driveToPoint == null)
            {
                driveToPoint = new InstrumentAction(InstrumentAction.AcType.DriveToPoint);
                driveToPoint.name = "Alrinor PositionTo";
                ActionParamBool findTargetParam = new ActionParamBool("Find Target", true);
                driveToPoint.parameters.Add(findTargetParam);
                ActionParamBool waitForTargetParam = new ActionParamBool("Wait for Target", false);
                driveToPoint.parameters.Add(waitForTargetParam);
            }
        }

        /// <summary>
        /// Returns a new action object holding the same parameter instances as the stored action. A
        /// host that edits those parameters is therefore editing the stored action directly.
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
        /// Copies the incoming name and then each parameter, matched by name, into the stored
        /// action.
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
        /// Refuses while the scanner is running. Otherwise it switches the parent to the
        /// "Stationary" profile and tells the probing interface about it. The result depends only
        /// on whether the profile switch succeeded.
        /// </summary>
        public override bool PrepareForDrivenMeasurement()
        {
            if (parent.scannerOn)
            {
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "Cannot Auto-Meas While Scanner is Active", true);
                return false;
            }
            else
            {
                if (parent.SetActiveAcProfile("Stationary"))
                {
                    (parent.GetProbingInterface() as AlrinorATScannerProbing)?.OnMeasureProfileChange("Stationary");
                    return true;
                }
                return false;
            }
        }

        public override bool DriveToPoint(InstrumentAction driveToPointParams, NVector driveToPoint)
        {
            logger.Trace(">>>>>>>>>>>In DriveToPoint");
            if (parent.scannerOn)
            {
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "Cannot Drive While scanner is Active", true);
                logger.Trace("<<<<<<<<<<<<calling OnDriveToPointCompleted 6");
                _hostEventHandler.OnDriveToPointCompleted(false);
                return false;
            }
            // Records the previous target before this drive starts, so GetLastDrivenPoint returns
            // the point reached by the last successful drive, not the one now in progress.
            lastDrivenPoint = currentDrivePoint;

            // Marks on the parent that a drive is now the active command and that no ready status
            // has yet arrived for it.
            parent._lastCommandWasDrive = true;
            parent._readyReceivedAfterDrive = false;
            ActionParamBool targAcqPar = driveToPointParams.GetParameterByName("Find Target") as ActionParamBool;
            ActionParamBool waitAcqPar = driveToPointParams.GetParameterByName("Wait for Target") as ActionParamBool;
            // A parameter missing from the request counts as false, so that flag is off for this
            // drive.
            parent.lockAfterDriveToPoint = targAcqPar != null ? targAcqPar.value : false;
            parent.waitForLockAfterDriveToPoint = waitAcqPar != null ? waitAcqPar.value : false;

            NVectorSpheric dhv;
            try
            {
                // Fails for a zero-length point. FinishedDriveToPoint(false) is what reports the
                // failure to the host.
                if (!SetDriveDHVfromXYZ(driveToPoint, out dhv))
                {
                    FinishedDriveToPoint(false);
                    return false;
                }
                // A request without a "Find Target" parameter is rejected after the conversion,
                // even though the lock flag already defaulted it to false.
                if (targAcqPar == null)
                {
                    FinishedDriveToPoint(false);
                    return false;
                }
            }
            catch (LMF.Tracker.ErrorHandling.LmfException ex)
            {
                logger.Trace("positionto done fail " + ex.Title + "::" + ex.Description + "::" + ex.Solution);
                eDriveToWaiting = procWaitStatus.pw_donefail;
                FinishedDriveToPoint(false);
                return false;
            }
            catch(Exception ex)
            {
                logger.Trace("DriveToPoint Exception..." + ex.Message);
                FinishedDriveToPoint(false);
                return false;
            }
            logger.Trace(">>>>>>>>>>>calling TkrDriveToPoint");
            // Must be stored before TkrDriveToPoint, because FinishedDriveToPoint runs inside that
            // call and reads it.
            lastDrivenSpheric = dhv;
            // TkrDriveToPoint blocks until the position-done event is signalled. It returns false
            // only from its exception handlers, which have already told the host, so nothing more
            // is reported here.
            if (!TkrDriveToPoint(false, dhv))
            {
                return false;
            }
            logger.Trace(">>>>>>>>>>>TkrDriveToPoint returned");

            // True only if eDriveToWaiting was set to pw_donesuccess while TkrDriveToPoint was
            // waiting. After an abort it is pw_doneabort, so currentDrivePoint keeps the previous
            // point.
            bool drivenFarEnough = eDriveToWaiting == procWaitStatus.pw_donesuccess;
            if (drivenFarEnough)
            {
                currentDrivePoint = driveToPoint;
            }

            // The model is updated with the requested point whether or not the drive succeeded.
            NVectorSpheric modelSpheric = new NVectorSpheric(driveToPoint);
            parent.UpdateGraphicModel(modelSpheric);

            logger.Trace(">>>>>>>>>returning from end of DriveToPoint eDriveToWaiting = " + eDriveToWaiting.ToString());

            return drivenFarEnough;
        }

        /// <summary>
        /// Positions the tracker on a scan-perimeter point. It always has lock and wait-for-lock
        /// off, and it uses the rotated conversion in SetScanPerimDHVfromXYZ. It does not touch
        /// lastDrivenPoint, currentDrivePoint or lastDrivenSpheric. With both lock flags false,
        /// FinishedDriveToPoint ends in one of its first three branches and never waits for a
        /// target.
        /// </summary>
        public bool DriveToScanPerimPoint(NVector driveToPoint)
        {
            logger.Debug(">>>>>>>>>>>In DriveToPoint");
            // Unlike DriveToPoint, this refusal does not call OnDriveToPointCompleted.
            if (parent.scannerOn)
            {
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "Cannot Drive While scanner is Active", true);
                return false;
            }

            parent.lockAfterDriveToPoint = false;
            parent.waitForLockAfterDriveToPoint = false;

            NVectorSpheric dhv;
            try
            {
                if (!SetScanPerimDHVfromXYZ(driveToPoint, out dhv))
                {
                    FinishedDriveToPoint(false);
                    return false;
                }
            }
            catch (LMF.Tracker.ErrorHandling.LmfException ex)
            {
                logger.Debug("positionto done fail " + ex.Title + "::" + ex.Description + "::" + ex.Solution);
                eDriveToWaiting = procWaitStatus.pw_donefail;
                FinishedDriveToPoint(false);
                return false;
            }
            catch (Exception ex)
            {
                logger.Debug("DriveToPoint Exception..." + ex.Message);
                FinishedDriveToPoint(false);
                return false;
            }
            if (!TkrDriveToPoint(false, dhv))
            {
                return false;
            }

            // The result comes from eDriveToWaiting, as in DriveToPoint. No drive point is
            // recorded here.
            bool drivenFarEnough = eDriveToWaiting == procWaitStatus.pw_donesuccess;

            NVectorSpheric modelSpheric = new NVectorSpheric(driveToPoint);
            parent.UpdateGraphicModel(modelSpheric);

            return drivenFarEnough;
        }

        /// <summary>
        /// Returns false with a null out value until a drive has recorded a previous point.
        /// </summary>
        public override bool GetLastDrivenPoint(out NVector _lastDrivenPt)
        {
            _lastDrivenPt = lastDrivenPoint;
            if (lastDrivenPoint == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Converts a Cartesian point to tracker angles, mirroring theta (360 - theta) and wrapping
        /// theta and phi into 0 to 360 degrees. For example, theta 30 becomes 330, and theta -90
        /// becomes 450 and wraps to 90. Because the loops test strictly greater and strictly less,
        /// both 0 and 360 are kept as they are.
        /// </summary>
        public bool SetDriveDHVfromXYZ(NVector xyz, out NVectorSpheric dhv)
        {
            dhv = new NVectorSpheric();
            dhv.SetCartesian(xyz);

            // The length check runs after SetCartesian, so on a zero vector the out value is
            // returned unadjusted together with false.
            if (xyz.Length() <= 0)
            {
                return false;
            }
            dhv.theta = 360 - dhv.theta;

            while (dhv.theta > 360)
            {
                dhv.theta -= 360;
            }
            while (dhv.theta < 0)
            {
                dhv.theta += 360;
            }
            while (dhv.phi > 360)
            {
                dhv.phi -= 360;
            }
            while (dhv.phi < 0)
            {
                dhv.phi += 360;
            }

            return true;
        }

        /// <summary>
        /// Like SetDriveDHVfromXYZ, but first rotates the point a quarter turn about z by mapping
        /// (x, y, z) to (y, -x, z). For example, (1, 0, 0) becomes (0, -1, 0) before the spherical
        /// conversion, mirroring and wrapping. The length is checked before anything is converted.
        /// </summary>
        private bool SetScanPerimDHVfromXYZ(NVector xyz, out NVectorSpheric dhv)
        {
            dhv = new NVectorSpheric();

            if (xyz.Length() <= 0)
            {
                return false;
            }
            logger.Info("xyz in: " + xyz.ToString());

            NVector xyzAdjusted = new NVector();
            xyzAdjusted.x = xyz.y;
            xyzAdjusted.y = -xyz.x;
            xyzAdjusted.z = xyz.z;
            dhv.SetCartesian(xyzAdjusted);
            logger.Info("xyz adjusted: " + xyzAdjusted.ToString());
            logger.Info("dhv from xyz: " + dhv.ToString());

            dhv.theta = 360 - dhv.theta;
            while (dhv.theta > 360)
            {
                dhv.theta -= 360;
            }
            while (dhv.theta < 0)
            {
                dhv.theta += 360;
            }
            while (dhv.phi > 360)
            {
                dhv.phi -= 360;
            }
            while (dhv.phi < 0)
            {
                dhv.phi += 360;
            }
            logger.Info("dhv after adjusting: " + dhv.ToString());
            return true;
        }

        /// <summary>
        /// Starts an asynchronous position command and blocks until _posDoneResetEvent is
        /// signalled; in this class only the abort methods set it. It then hands the outcome to
        /// FinishedDriveToPoint and returns true. Both callers here pass isRelative as false.
        /// </summary>
        private bool TkrDriveToPoint(bool isRelative, NVectorSpheric position)
        {
            eDriveToWaiting = procWaitStatus.pw_waiting;

            try
            {
                // The received flags and the event are cleared before the command starts, so a
                // signal belonging to this command is not wiped out afterwards.
                parent._posDoneReceived = false;
                parent._statusReadyReceived = false;
                parent._posDoneResetEvent.Reset();

                // Uses the lock-on token only when locking is requested and a token exists.
                // Otherwise the lock flag goes straight to PositionToAsync.
                if (parent.lockAfterDriveToPoint && (parent.lmfLockOnToken != null))
                {
                    AlrinorMF.Tkr.PositionToTargetAsync(parent.lmfLockOnToken, isRelative, position.theta, position.phi, position.r);
                }
                else
                {
                    AlrinorMF.Tkr.PositionToAsync(parent.lockAfterDriveToPoint, isRelative, position.theta, position.phi, position.r);
                }
                parent.SendHUDStatusMsg(hudStatusType.driving);
                // The searching status is shown only when locking without power lock.
                if (parent.lockAfterDriveToPoint && !IsPowerLockEnabled())
                {
                    parent.SendHUDStatusMsg(hudStatusType.searching);
                }

                // Waits with no timeout. If nothing sets the event, the calling thread stays
                // blocked.
                parent._posDoneResetEvent.WaitOne();
                FinishedDriveToPoint(eDriveToWaiting == procWaitStatus.pw_donesuccess);
                return true;
            }
            catch (LMF.Tracker.ErrorHandling.LmfException ex)
            {
                string message = "Following Exceptions were thrown:\n\n";
                message = message + ex.Number.ToString() + " " + ex.Title + "\n" + ex.Message;
                logger.Debug("DriveToPoint Exception: " + message);
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message, true);
                eDriveToWaiting = procWaitStatus.pw_donefail;
                eWaitingForTarget = procWaitStatus.pw_donefail;

                logger.Trace("<<<<<<<<<<<<calling OnDriveToPointCompleted 7");
                _hostEventHandler.OnDriveToPointCompleted(false);
                return false;
            }
            catch (OperationCanceledException ex)
            {
                logger.Debug("DriveToPoint Cancelled... " + ex.Message);
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message, true);
                eDriveToWaiting = procWaitStatus.pw_doneabort;
                eWaitingForTarget = procWaitStatus.pw_doneabort;
                logger.Trace("<<<<<<<<<<<<calling OnDriveToPointCompleted 8");
                _hostEventHandler.OnDriveToPointCompleted(false);
                return false;
            }
        }

        /// <summary>
        /// Decides how a finished drive is reported. Failure reports false. A ready status with no
        /// wait requested reports true, and so does a drive without lock. A requested wait on a
        /// non-surface target blocks for the ready status. Every other case passes success through.
        /// Each branch calls OnDriveToPointCompleted exactly once before the final HUD status is
        /// chosen.
        /// </summary>
        public void FinishedDriveToPoint(bool success)
        {
            logger.Trace(">>>>>>>>>>>Got FinishedDriveToPoint event, success = " + success.ToString());

            // On failure with power lock off, pauses 500 ms before reporting.
            if (!success && !IsPowerLockEnabled())
            {
                System.Threading.Thread.Sleep(500);
            }
            if (!success)
            {
                parent.UpdateHUDStatusBeamState(false);
                logger.Trace("<<<<<<<<<<<<calling OnDriveToPointCompleted 1");
                _hostEventHandler.OnDriveToPointCompleted(false);
            }
            else if (parent._statusReadyReceived  && !parent.waitForLockAfterDriveToPoint)
            {
                logger.Trace("<<<<<<<<<<<<calling OnDriveToPointCompleted 2");
                _hostEventHandler.OnDriveToPointCompleted(true);
            }
            else if (!parent.lockAfterDriveToPoint)
            {
                parent.UpdateHUDStatusBeamState(false);
                logger.Trace("<<<<<<<<<<<<calling OnDriveToPointCompleted 3");
                _hostEventHandler.OnDriveToPointCompleted(true);
            }
            else if (parent.waitForLockAfterDriveToPoint && !(AlrinorMF.Tkr.Targets.Selected is LMF.Tracker.Targets.ScanTargets.Surface))
            {
                if (!parent._statusReadyReceived)
                {
                    logger.Trace(">>>>>>>>>>>Got FinishedDriveToPoint event, WaitOne on statusReadyResetEvent...");
                    eWaitingForTarget = procWaitStatus.pw_waiting;
                    parent.SendHUDStatusMsg(hudStatusType.waitingForTarget);

                    // Resets and then blocks with no timeout until _statusReadyResetEvent is
                    // signalled. The abort methods are the ones in this class that set it.
                    parent._statusReadyResetEvent.Reset();
                    parent._statusReadyResetEvent.WaitOne();
                }
                else
                {
                    logger.Trace(">>>>>>>>>>>Got FinishedDriveToPoint statusReady has been Received...");
                    eWaitingForTarget = procWaitStatus.pw_donesuccess;
                }
                // Holds only when ready had already arrived, or when eWaitingForTarget was changed
                // to pw_donesuccess during the wait. If the locked position is farther from the
                // commanded point than the probe tip radius, a wait for stability is started. For
                // example, a distance of 3 against a radius of 1.5 starts the wait.
                if ((eWaitingForTarget == procWaitStatus.pw_donesuccess) && parent._statusReadyReceived)
                {
                    logger.Trace(">>>>>>>>>>>Got FinishedDriveToPoint statusReady has been Received AND eWaitingForTarget is pw_donesuccess...");
                    NVector diff = parent.lastUpdatedPositionSpheric.GetCartesian() - lastDrivenSpheric.GetCartesian();
                    AlrinorATScannerProbing probe = (parent.GetProbingInterface()) as AlrinorATScannerProbing;
                    if (diff.Length() > probe.GetTipRad())
                    {
                        eWaitingForTarget = procWaitStatus.pw_waiting;
                        parent.StartWaitForStableWhileNotAborted(eWaitingForTarget);
                    }
                }
                logger.Trace("<<<<<<<<<<<<calling OnDriveToPointCompleted 4 - status ready received = " + parent._statusReadyReceived.ToString());
                // Completion reports whether the ready status was received, not whether the
                // stability wait finished.
                _hostEventHandler.OnDriveToPointCompleted(parent._statusReadyReceived);
            }
            else
            {
                logger.Trace(">>>>>>>>>>>Got FinishedDriveToPoint event, default handler, success = " + success.ToString());
                logger.Trace("<<<<<<<<<<<<calling OnDriveToPointCompleted 5");
                _hostEventHandler.OnDriveToPointCompleted(success);
                // A successful drive onto a surface target shows ready and returns early, skipping
                // the final status below.
                if (success && AlrinorMF.Tkr.Targets.Selected is LMF.Tracker.Targets.ScanTargets.Surface)
                {
                    parent.SendHUDStatusMsg(hudStatusType.ready);
                    return;
                }
            }
            // After the other branches, the HUD shows ready if the tracker reported ready,
            // otherwise error.
            if (parent._statusReadyReceived)
            {
                parent.SendHUDStatusMsg(hudStatusType.ready);
            }
            else
            {
                parent.SendHUDStatusMsg(hudStatusType.error);
            }
            logger.Trace(">>>>>>>>>>>Got FinishedDriveToPoint event, status sent, was drive complete sent?? ");
        }

        /// <summary>
        /// Stops motion if a tracker exists, then releases any drive or target wait that is still
        /// pending. Each status is set to pw_doneabort before its event is signalled, so the woken
        /// thread sees the abort. The result is false only if StopMove threw; the waits are
        /// released either way.
        /// </summary>
        public override bool AbortDriveTo()
        {
            bool success = true;
            try
            {
                if (AlrinorMF.Tkr != null)
                {
                    AlrinorMF.Tkr.StopMove();
                }
            }
            catch (LMF.Tracker.ErrorHandling.LmfException ex)
            {
                string message = "Following Exceptions were thrown:\n\n";
                message = message + ex.Number.ToString() + " " + ex.Title + "\n" + ex.Message;
                logger.Debug(message);
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message, true);
                success = false;
            }
            catch (Exception )
            {
                success = false;
            }
            parent.SendHUDStatusMsg(hudStatusType.information);
            if (eDriveToWaiting == procWaitStatus.pw_waiting)
            {
                eDriveToWaiting = procWaitStatus.pw_doneabort;
                parent._posDoneResetEvent.Set();
            }
            if (eWaitingForTarget == procWaitStatus.pw_waiting)
            {
                parent.StopWaitForStable();
                eWaitingForTarget = procWaitStatus.pw_doneabort;
                parent._statusReadyResetEvent.Set();
            }
            return success;
        }

        /// <summary>
        /// Builds the target-search action once from the tracker's current values and limits. It
        /// has three parameters: approxDist and searchRad as lengths, and timeOut as seconds.
        /// </summary>
        private void CreateTargetSearchParameters()
        {
            if (targetSearch == null)
            {
                targetSearch = new InstrumentAction(InstrumentAction.AcType.TargetSearch);
                targetSearch.name = "Find Target";
                ActionParamDoubleWithRange approxParam = new ActionParamDoubleWithRange("approxDist", AlrinorMF.Tkr.TargetSearch.ApproximateDistance.Value, AlrinorMF.Tkr.TargetSearch.ApproximateDistance.MinValue, AlrinorMF.Tkr.TargetSearch.ApproximateDistance.MaxValue, InstrumentActionParameter.UnitType.length);
                ActionParamDoubleWithRange srchRadParam = new ActionParamDoubleWithRange("searchRad", AlrinorMF.Tkr.TargetSearch.Radius.Value, AlrinorMF.Tkr.TargetSearch.Radius.MinValue, AlrinorMF.Tkr.TargetSearch.Radius.MaxValue, InstrumentActionParameter.UnitType.length);
                ActionParamDoubleWithRange tOutParam = new ActionParamDoubleWithRange("timeOut", AlrinorMF.Tkr.TargetSearch.Timeout.Value, AlrinorMF.Tkr.TargetSearch.Timeout.MinValue, AlrinorMF.Tkr.TargetSearch.Timeout.MaxValue, InstrumentActionParameter.UnitType.time_sec);
                targetSearch.parameters.Add(approxParam);
                targetSearch.parameters.Add(srchRadParam);
                targetSearch.parameters.Add(tOutParam);
            }
        }

        /// <summary>
        /// Like CanDriveToPoint, hands out the stored parameter instances inside a new action
        /// object.
        /// </summary>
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

        /// <summary>
        /// Copies the incoming values into the stored action, then writes each of the three values
        /// found to the tracker. A value the tracker rejects shows a HUD warning, the remaining
        /// values are still applied, and the result is still true. A parameter that is not present
        /// is skipped.
        /// </summary>
        public override bool SetTargetSearchParameters(InstrumentAction targetSearchParams)
        {
            CreateTargetSearchParameters();
            targetSearch.name = targetSearchParams.name;
            foreach (InstrumentActionParameter p in targetSearchParams.parameters)
            {
                targetSearch.GetParameterByName(p.name).SetEqualTo(p);
            }

            ActionParamDoubleWithRange approxParam = targetSearchParams.GetParameterByName("approxDist") as ActionParamDoubleWithRange;
            if (approxParam != null)
            {
                try
                {
                    AlrinorMF.Tkr.TargetSearch.ApproximateDistance.Value = approxParam.value;
                }
                catch (LMF.Tracker.ErrorHandling.LmfException ex)
                {
                    string message = "Following Exceptions were thrown:\n\n";
                    message = message + ex.Number.ToString() + " " + ex.Title + "\n" + ex.Message;
                    logger.Debug(message);
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message, true);
                }
            }
            ActionParamDoubleWithRange srchRadParam = targetSearchParams.GetParameterByName("searchRad") as ActionParamDoubleWithRange;
            if (srchRadParam != null)
            {
                try
                {
                    AlrinorMF.Tkr.TargetSearch.Radius.Value = srchRadParam.value;
                }
                catch (LMF.Tracker.ErrorHandling.LmfException ex)
                {
                    string message = "Following Exceptions were thrown:\n\n";
                    message = message + ex.Number.ToString() + " " + ex.Title + "\n" + ex.Message;
                    logger.Debug(message);
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message, true);
                }
            }
            ActionParamDoubleWithRange tOutParam = targetSearchParams.GetParameterByName("timeOut") as ActionParamDoubleWithRange;
            if (tOutParam != null)
            {
                try
                {
                    AlrinorMF.Tkr.TargetSearch.Timeout.Value = tOutParam.value;
                }
                catch (LMF.Tracker.ErrorHandling.LmfException ex)
                {
                    string message = "Following Exceptions were thrown:\n\n";
                    message = message + ex.Number.ToString() + " " + ex.Title + "\n" + ex.Message;
                    logger.Debug(message);
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message, true);
                }
            }
            return true;
        }

        public override InstrumentAction GetTargetSearchParameters()
        {
            CreateTargetSearchParameters();
            return targetSearch;
        }

        /// <summary>
        /// Applies the search parameters, starts the search and then polls every 100 ms until
        /// eSearchWaiting leaves pw_waiting. The result is true only for pw_donesuccess. If the
        /// search cannot be started, the host is told false at once; otherwise the host is told
        /// through FinishedTargetSearch.
        /// </summary>
        public override bool DoTargetSearch(InstrumentAction targetSearchParams)
        {
            if (parent.scannerOn)
            {
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "Cannot Search While scanner is Active", true);
                _hostEventHandler.OnTargetSearchCompleted(false);
                return false;
            }
            // Apply the parameters first so the tracker runs the search with the host's values.
            SetTargetSearchParameters(targetSearchParams);
            parent.SendHUDStatusMsg(hudStatusType.searching);

            logger.Debug("Getting ready to start a spiral search for " + AlrinorMF.Tkr.TargetSearch.Timeout.Value.ToString() + " milliseconds");

            eSearchWaiting = procWaitStatus.pw_waiting;
            try
            {
                if (!RunTkrFindTarget())
                {
                    eSearchWaiting = procWaitStatus.pw_donefail;
                    _hostEventHandler.OnTargetSearchCompleted(false);
                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }
            while (eSearchWaiting == procWaitStatus.pw_waiting)
            {
                InsertDelay(100);
            }
            return (eSearchWaiting == procWaitStatus.pw_donesuccess);
        }

        /// <summary>
        /// Forwards the tracker's search result to the host. It does not change eSearchWaiting, so
        /// the polling loop in DoTargetSearch ends only when that status is changed.
        /// </summary>
        public void FinishedTargetSearch(bool success)
        {
            logger.Debug(">>>>>>>>>>>Got FinishedTargetSearch event, success = " + success.ToString());
            _hostEventHandler.OnTargetSearchCompleted(success);
        }

        // Find Target function.
        private bool RunTkrFindTarget()
        {
            // Passes through the result of FindTarget. Exceptions are rethrown unchanged to
            // DoTargetSearch.
            try
            {
                if (FindTarget())
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns once the asynchronous search has been started, not when a target is found. A
        /// tracker error shows the error status and then a warning with the tracker's message.
        /// </summary>
        private bool FindTarget()
        {
            eSearchWaiting = procWaitStatus.pw_waiting;
            parent.SendHUDStatusMsg(hudStatusType.searching);

            try
            {
                AlrinorMF.Tkr.TargetSearch.StartAsync();
            }
            catch (LMF.Tracker.ErrorHandling.LmfException ex)
            {
                string message = "Following Exceptions were thrown:\n\n";
                message = message + ex.Number.ToString() + " " + ex.Title + "\n" + ex.Message;
                logger.Debug(message);
                parent.SendHUDStatusMsg(hudStatusType.error);
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message, true);
                return false;
            }
            catch (Exception)
            {
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "LMF Target Search Exception", true);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Sets eSearchWaiting to pw_doneabort before stopping the tracker's search, so the polling
        /// loop in DoTargetSearch ends with false. Like AbortDriveTo, it also releases any pending
        /// drive or target wait, and it returns false only if stopping threw.
        /// </summary>
        public override bool AbortTargetSearch()
        {
            bool success = true;
            try
            {
                if (AlrinorMF.Tkr.TargetSearch != null)
                {
                    eSearchWaiting = procWaitStatus.pw_doneabort;
                    AlrinorMF.Tkr.TargetSearch.Stop();
                }
            }
            catch (LMF.Tracker.ErrorHandling.LmfException ex)
            {
                string message = "Following Exceptions were thrown:\n\n";
                message = message + ex.Number.ToString() + " " + ex.Title + "\n" + ex.Message;
                logger.Debug(message);
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message, true);
                success = false;
            }
            catch (Exception)
            {
                success = false;
            }

            parent.SendHUDStatusMsg(hudStatusType.information);
            if (eDriveToWaiting == procWaitStatus.pw_waiting)
            {
                eDriveToWaiting = procWaitStatus.pw_doneabort;
                parent._posDoneResetEvent.Set();
            }
            if (eWaitingForTarget == procWaitStatus.pw_waiting)
            {
                parent.StopWaitForStable();
                eWaitingForTarget = procWaitStatus.pw_doneabort;
                parent._statusReadyResetEvent.Set();
            }
            return success;
        }

        /// <summary>
        /// Always offers power lock and logs its current state; the state itself does not affect
        /// the result.
        /// </summary>
        public override bool HasPowerLock(out string powerLockName)
        {
            powerLockName = "Power Lock";
            // interrogate current state of powerlocking
            logger.Debug("PowerLock currently enabled = " + AlrinorMF.Tkr.PowerLock.UsePowerLock.Value.ToString());
            return true;
        }
        /// <summary>
        /// Returns whether the tracker kept the requested value when read back right after the
        /// write.
        /// </summary>
        public override bool TogglePowerLock(bool powerLockOn)
        {
            // indicate input power lock value
            AlrinorMF.Tkr.PowerLock.UsePowerLock.Value = powerLockOn;
            // interrogate current state of powerlocking
            return (AlrinorMF.Tkr.PowerLock.UsePowerLock.Value == powerLockOn);
        }

        /// <summary>
        /// Face change is always offered under the name "Change Face".
        /// </summary>
        public override bool CanChangeFace(out string changeFaceName)
        {
            changeFaceName = "Change Face";
            return true;
        }

        /// <summary>
        /// Runs the face change synchronously between the changingFace status and the beam-state
        /// update. The beam state is shown as off whether or not the change succeeded, and any
        /// exception makes the result false.
        /// </summary>
        public override bool ChangeFace()
        {
            parent.SendHUDStatusMsg(hudStatusType.changingFace);
            bool success = true;
            try
            {
                AlrinorMF.Tkr.Face.Change();
            }
            catch (LMF.Tracker.ErrorHandling.LmfException ex)
            {
                string message = "Following Exceptions were thrown:\n\n";
                message = message + ex.Number.ToString() + " " + ex.Title + "\n" + ex.Message;
                logger.Debug(message);
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, ex.Message, true);
                success = false;
            }
            catch (Exception)
            {
                success = false;
            }
            parent.UpdateHUDStatusBeamState(false);
            return success;
        }
    }
}
