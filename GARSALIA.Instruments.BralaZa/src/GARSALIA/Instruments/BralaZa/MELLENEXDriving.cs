/*
 * Adapts the tracker's motion to the host's drive interface. A Cartesian point is converted to
 * azimuth and elevation and sent to the parent's device as a jog, blocking until that task ends.
 * It optionally follows with a target search and reports the result through the registered host
 * handler. Drive and target-search parameter sets are created once and then updated in place by
 * parameter name. SetParent must run before other calls since nearly every operation goes through
 * the parent. The drivePending flag is shared between DriveToPoint and AbortTargetSearch so an
 * abort can report a drive that is still in progress.
 */
using System;

using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;
using BrivoRio;
using System.Timers;


namespace GARSALIA.Instruments.BralaZa
{
	internal class MELLENEXDriving : DriveAddInView
	{
		// a reference to the parent add in
		private BralaZa parent = null;

		// the host's drive event handler
		private DriveHostEventHandlers _hostEventHandler = null;

		//flag to help simulate async model
		private bool drivePending = false;

		//remember tool state
		private bool _lastKnownPowerLock = false;


		// the logger
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("APITrackerDriving");

		// call this to set the parent reference
		public void SetParent(BralaZa _parent)
		{
			// Both parameter sets are built here, so later Can/Get calls find them already
			// present.
			parent = _parent;

			// for drive to point
			CreateDriveParameters();

			// for target search
			CreateTargetSearchParameters();
		}

		public override void RegisterDriveEventHandler(DriveHostEventHandlers handler)
		{
			_hostEventHandler = handler;
		}


		public override bool IsPowerLockEnabled()
		{
			// Reports the state last requested through TogglePowerLock rather than reading the
			// device; false until the first toggle.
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

		#region Drive to Point functions
		/*************************************************************************/
		// drive to point
		/*************************************************************************/
		private void CreateDriveParameters()
		{
			// Built only while the field is unset, so repeated calls keep the existing object and
			// any values the host wrote into it; Find Target defaults to true, so DriveToPoint
			// follows each jog with a search.
			if (driveToPoint == default(InstrumentAction))
			{
				driveToPoint = new InstrumentAction(InstrumentAction.AcType.DriveToPoint);
				driveToPoint.name = "API Drive";
				ActionParamBool driveToTargetSearch = new ActionParamBool("Find Target", true);

				driveToPoint.parameters.Add(driveToTargetSearch);
			}
		}

		public override bool CanDriveToPoint(out InstrumentAction driveToPointParams)
		{
            CreateDriveParameters();
            // The host gets a new action carrying the stored name and parameter entries, so adding
            // or removing entries in it leaves the stored list as it is.
            driveToPointParams = new InstrumentAction(InstrumentAction.AcType.DriveToPoint);
            driveToPointParams.name = driveToPoint.name;
            foreach (InstrumentActionParameter param in driveToPoint.parameters)
            {
                driveToPointParams.parameters.Add(param);
            }
            return true; // return false if you cannot be driven to point
        }

		public override bool SetDriveParameters(InstrumentAction driveToPointParameters)
		{
			CreateTargetSearchParameters();
			// Incoming parameters are matched by name and copied into existing entries with
			// SetEqualTo; entries are updated but never added.
			driveToPoint.name = driveToPointParameters.name;

			// update existing move params
			foreach (InstrumentActionParameter param in driveToPointParameters.parameters)
				driveToPoint.GetParameterByName(param.name).SetEqualTo(param);

			return true;
		}

		public override InstrumentAction GetDriveParameters()
		{
			CreateDriveParameters();
			return driveToPoint;
		}

		/// <summary>
		/// Succeeds only when the parent accepts the Single Point profile; the probing view is then
		/// told of the change if it is a MELLENEXProbing.
		/// </summary>
		public override bool PrepareForDrivenMeasurement()
		{
			// force the tracker to be measuring in single-point mode
			if (parent.SetActiveAcProfile("Single Point"))
			{
				(parent.GetProbingInterface() as MELLENEXProbing)?.OnMeasureProfileChange("Single Point");
				return true;
			}
			return false;
		}

        /// <summary>
        /// Converts a Cartesian point into the angles used by JogTo, with theta as azimuth and phi
        /// as elevation; a zero-length vector returns false although dhv has already been filled.
        /// </summary>
        public bool SetDriveDHVfromXYZ(NVector xyz, out NVectorSpheric dhv)
        {
            dhv = new NVectorSpheric();
            dhv.SetCartesian(xyz);

            if (xyz.Length() <= 0)
                return false;

            // Phi becomes 90 minus itself, so 30 becomes 60.
            dhv.phi = 90.0 - dhv.phi; //elevation -> spherical coordinates                                                                              
            // Angles above 360 are reduced in 360 steps, e.g. theta 725 becomes 365 then 5; values
            // at or below 360, negatives included, are left as they are.
            while (dhv.theta > 360.0)   //passed thru zero to 360                                                                              
                dhv.theta -= 360.0;
            while (dhv.phi > 360.0)//passed through zero to 360                                                                              
                dhv.phi -= 360.0;
            return true;
        }

		public override bool DriveToPoint(InstrumentAction driveToPointParams, NVector driveToPoint)
		{
            // A missing or non-bool Find Target parameter returns false before any motion and
            // without calling the host's completion handler.
            if (!(driveToPointParams.GetParameterByName("Find Target") is ActionParamBool driveToTargetSearch))
                return false;
            // The previous successful target becomes the last driven point before this drive
            // starts, so GetLastDrivenPoint reports the earlier target, not this one.
            lastDrivenPoint = currentDrivePoint;
            try
            {
                NVectorSpheric dhv = new NVectorSpheric();
                // A zero-length target also returns here without notifying the host.
                if (!SetDriveDHVfromXYZ(driveToPoint, out dhv))
                    return false;

                // Marks the drive as in progress so AbortTargetSearch can report it to the host as
                // failed.
                drivePending = true;
                parent.SendHUDStatusMsg(hudStatusType.driving);

				TARGET_EXTENDED target = new TARGET_EXTENDED()
				{
					Azimuth = (float)dhv.theta,
					Elevation = (float)dhv.phi,
					JogMode = false,
					InPosition = true,
					ApplyOffset = false,
					UseCompensated = true
				};

				// The task ID is reset before JogTo is issued; JogTo runs as the argument of
				// WaitForAPITaskID, which blocks until the JOGTO task ends and reports whether it
				// succeeded.
				parent.ResetAPITaskID();
				Boolean isSuccessfull = parent.WaitForAPITaskID(parent.dev.JogTo(ref target), APIDEVICE_TASK.APIDEVICE_JOGTO);
				if (!isSuccessfull)
				{
					string logMsg = "JogTo Failed";
					if (parent.taskAborted)
						logMsg = "JogTo Aborted";
					logger.Debug(logMsg);
                    drivePending = false;
				}

				else
				{
					// currentDrivePoint changes only after a successful jog, so a failed drive
					// leaves the point the next call will treat as last driven unchanged.
					currentDrivePoint = driveToPoint;
					NVectorSpheric dhvRaw = new NVectorSpheric(driveToPoint);
					parent.UpdateGraphicModel(dhvRaw);
				}


				// The search runs only after a successful jog with Find Target set, uses the
				// stored search parameters, and its result replaces the jog result.
				if (isSuccessfull && driveToTargetSearch.value)
					isSuccessfull = DoTargetSearch(GetTargetSearchParameters());

				// The HUD goes back to ready or waiting-for-laser whether or not the drive
				// succeeded.
				if (BralaZa.laserReady)
					parent.SendHUDStatusMsg(hudStatusType.ready);
				else
					parent.SendHUDStatusMsg(hudStatusType.waitingForLaserStabilize);

                drivePending = false;

                _hostEventHandler.OnDriveToPointCompleted(isSuccessfull);
                return isSuccessfull; // even if it does not target search
            }
            catch
            {
                // Any exception during the drive clears the pending flag and reports failure to
                // the host.
                drivePending = false;
                _hostEventHandler.OnDriveToPointCompleted(false);
                return false;
            }
        }

		public override bool GetLastDrivenPoint(out NVector _lastDrivenPt)
		{
            // Null and false until a DriveToPoint call follows an earlier successful one and
            // copies that target here.
            _lastDrivenPt = lastDrivenPoint;
            if (lastDrivenPoint == null)
                return false;
            return true;
        }

		public override bool AbortDriveTo()
		{
            // Aborting a drive takes the same path as aborting a search: parent.Abort, then the
            // pending-drive notification and the HUD updates.
            return AbortTargetSearch();
        }
		#endregion


		#region Target Search functions
		/*************************************************************************/
		// target search
		/*************************************************************************/
		private void CreateTargetSearchParameters()
		{
			// approxDist defaults to 2000 length units within 1 to 50000; timeOut defaults to
			// 15000 ms within 100 to 120000 ms.
			if (targetSearch == default(InstrumentAction))
			{
				targetSearch = new InstrumentAction(InstrumentAction.AcType.TargetSearch);
				targetSearch.name = "Target Search";
				ActionParamDoubleWithRange approxDist = new ActionParamDoubleWithRange("approxDist", 2000, 1, 50000, InstrumentActionParameter.UnitType.length);
				ActionParamDoubleWithRange timeOut = new ActionParamDoubleWithRange("timeOut", 15000, 100, 120000, InstrumentActionParameter.UnitType.time_milliSec);
				targetSearch.parameters.Add(approxDist);
				targetSearch.parameters.Add(timeOut);
			}
		}

		public override bool CanDoTargetSearch(out InstrumentAction targetSearchParams)
		{
			CreateTargetSearchParameters();
			targetSearchParams = new InstrumentAction(InstrumentAction.AcType.TargetSearch);
			targetSearchParams.name = targetSearch.name;
			foreach (InstrumentActionParameter param in targetSearch.parameters)
			{
				targetSearchParams.parameters.Add(param);
			}
			return true; // return false if you cannot be driven to point
		}

		public override bool SetTargetSearchParameters(InstrumentAction targetSearchParameters)
		{
			CreateTargetSearchParameters();
			targetSearch.name = targetSearchParameters.name;

			// update existing move params
			foreach (InstrumentActionParameter param in targetSearchParameters.parameters)
				targetSearch.GetParameterByName(param.name).SetEqualTo(param);

			return true;
		}

		public override InstrumentAction GetTargetSearchParameters()
		{
			CreateTargetSearchParameters();
			return targetSearch;
		}

		public override bool DoTargetSearch(InstrumentAction targetSearchParams)
		{
			// A missing or differently typed parameter falls back to the creation defaults, 2000
			// and 15000, so a host action without these entries still searches.
			double approxDist = (targetSearchParams.GetParameterByName("approxDist") as ActionParamDoubleWithRange)?.value
				?? 2000;

			double timeOut = (targetSearchParams.GetParameterByName("timeOut") as ActionParamDoubleWithRange)?.value
				?? 15000;

            return parent.TargetSearch(approxDist, timeOut);
        }

		public override bool AbortTargetSearch()
		{
			// abort motion
			bool success = parent.Abort();

			// Only a drive in progress gets a failure completion here; aborting a standalone
			// search does not call the drive handler.
			if (drivePending)
				_hostEventHandler.OnDriveToPointCompleted(false);

			// refresh hud message
			parent.SendHUDStatusMsg(hudStatusType.completedController);
			if (BralaZa.laserReady)
				parent.SendHUDStatusMsg(hudStatusType.ready);
			else
				parent.SendHUDStatusMsg(hudStatusType.waitingForLaserStabilize);
			return success;
		}
		#endregion


		#region PowerLock functions
		/*************************************************************************/
		// power lock -- toggled in UI
		/*************************************************************************/
		public override bool HasPowerLock(out string powerLockName)
		{
			powerLockName = "Innovo";
			return true;
		}

		public override bool TogglePowerLock(bool powerLockOn)
		{
			// The requested state is stored before the device call; success means EnableCameraMode
			// returned 0.
			_lastKnownPowerLock = powerLockOn;
			return parent.dev.EnableCameraMode(powerLockOn) == 0;
		}
		#endregion

		/*************************************************************************/
		// change face - not a button push
		/*************************************************************************/
		public override bool CanChangeFace(out string changeFaceName)
		{
			changeFaceName = "Change Face";
			return true;
		}

        public override bool ChangeFace()
		{
			try
			{
				parent.SendHUDStatusMsg(hudStatusType.changingFace);

				// Same reset-then-wait pattern as the jog, here for the backsight task; on failure
				// the HUD waits for laser stabilization and shows the failure or abort text.
				parent.ResetAPITaskID();
				bool isSuccessfull = parent.WaitForAPITaskID(parent.dev.BKSightOperation(), APIDEVICE_TASK.APIDEVICE_BKSIGHT_OPERATION);
				if (!isSuccessfull)
				{
					string logMsg = "BackSight Failed";
					if (parent.taskAborted)
						logMsg = "BackSight Aborted";
					logger.Debug(logMsg);
					parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForLaserStabilize, logMsg);
				}

				else
				{
					parent.SendHUDStatusMsg(hudStatusType.ready);
				}
				return isSuccessfull;
			}

			catch (Exception e)
			{
				// Exceptions are logged and become a false result, with no HUD update.
				logger.Debug("ERROR in ChangeFace", e);
				return false;
			}
		}

	}
}
