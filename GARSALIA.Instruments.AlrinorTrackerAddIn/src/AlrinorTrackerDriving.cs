/*
 * Drives a laser tracker through the LMF.Tracker API on behalf of a host. It positions the tracker
 * at a Cartesian point, runs a target search, switches power lock, changes face and shows the
 * overview camera. DriveToPoint turns the point into angles, starts an asynchronous move, and then
 * blocks on the parent's _posDoneResetEvent until that event is signalled. FinishedDriveToPoint
 * then chooses the result to report, using flags shared with the parent. DoTargetSearch starts an
 * asynchronous search and polls eSearchWaiting every 100 ms. The abort methods stop the tracker
 * and release any wait still pending. SetParent and RegisterDriveEventHandler must run before any
 * drive or search, because those paths dereference both.
 */
using System;
using System.Timers;
using System.Threading;
using LMF.Tracker;
using LMF.Tracker.ErrorHandling;
using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.AlrinorTrackerAddIn {
	class AlrinorTrackerDriving : DriveAddInView {

		/// <summary>
		/// Stays null until RegisterDriveEventHandler is called. Every drive and search completion
		/// is reported through it.
		/// </summary>
		private DriveHostEventHandlers _hostEventHandler;
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AlrinorTrackerDriving");

		private AlrinorTrackerAddIn parent;

		/// <summary>
		/// Progress markers for the three blocking operations. pw_waiting means an operation is
		/// pending. The abort methods only release an event whose marker is still pw_waiting, and
		/// they write pw_doneabort first so the released thread sees the abort.
		/// </summary>
		public procWaitStatus eSearchWaiting = procWaitStatus.pw_donesuccess;
		public procWaitStatus eDriveToWaiting = procWaitStatus.pw_donesuccess;
		public procWaitStatus eWaitingForTarget = procWaitStatus.pw_donesuccess;

		/// <summary>
		/// The angles sent with the latest drive. After a lock, FinishedDriveToPoint compares this
		/// position with the parent's last measured position.
		/// </summary>
		NVectorSpheric lastDrivenSpheric = new NVectorSpheric();

		private void InsertDelay(int ms)
		{
			// Blocks the calling thread for about ms milliseconds. The timer's Elapsed callback
			// runs on another thread and sets the event that this thread waits on.
			AutoResetEvent waiter = new AutoResetEvent(false);
			System.Timers.Timer timer = new System.Timers.Timer(ms);
			timer.Elapsed += (sender, args) => waiter.Set();
			timer.Start();
			waiter.WaitOne();
			timer.Dispose();
		}

		public override void RegisterDriveEventHandler( DriveHostEventHandlers handler ) {
			_hostEventHandler = handler;
		}

		public override bool IsPowerLockEnabled() {
			// Reads the live tracker setting on every call. FinishedDriveToPoint uses it to skip
			// its recovery pause when power lock is on.
			return AlrinorMF.Tkr.PowerLock.UsePowerLock.Value;
		}

		public void SetParent(AlrinorTrackerAddIn _parent) {
			parent = _parent;
			// Both parameter sets are built here, so the tracker connection (AlrinorMF.Tkr) must
			// exist before SetParent is called.
			CreateDriveParameters ();
			CreateTargetSearchParameters ();
		}

		// Do we have a video drive?
		public override bool HasVideoDrive() {
			return true;
		}


		// Video Drive commands
		public override bool PopVideoDrive() {  
			// Returns true even when ShowOVC reports failure.
			ShowOVC(); 
			return true;
		}

		// --------------------  OVC COMMANDS -----------------------
		bool ShowOVC() {
			// Internally do a LMF "Show topmost" which is different to "restore"
			try {
				// An LMF failure is logged and shown on the HUD with the error text. Any other
				// exception is only logged.
				AlrinorMF.Tkr.OverviewCamera.Dialog.ShowTopmost(); 
				return true;
			}
			catch (LmfException e)
			{
				string strgErrorDesc = "Following Exceptions were thrown:\n\n";
				strgErrorDesc += (e.Number.ToString() + " " + e.Title + "\n" + e.Message);
				logger.Debug(strgErrorDesc);
				parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForTarget, strgErrorDesc, false);
				return false;
			}
			catch(Exception e)
			{
				logger.Debug("ShowOVC Exception..." + e.Message);
				return false;
			}
		}

		// --------------------  DRIVE COMMANDS -----------------------
		void CreateDriveParameters()
		{
			// Set up the variables for this command here, as setting limits
			// may depend on connecting to the instrument
			if(driveToPoint == null)
			{
				// Built only once. Later calls reuse the same action, so values stored by
				// SetDriveParameters persist between drives.
				driveToPoint = new InstrumentAction(InstrumentAction.AcType.DriveToPoint);
				driveToPoint.name = "Alrinor PositionTo";
				ActionParamBool lockOnParam = new ActionParamBool("Find Target", true);
				driveToPoint.parameters.Add(lockOnParam);
				// "Wait for Target" is only offered when the product name lacks "901". Without it,
				// DriveToPoint finds no such parameter and treats waiting as false.
				if (!AlrinorMF.Tkr.ProductName.Contains("901"))
				{
					ActionParamBool waitForLock = new ActionParamBool("Wait for Target", false);
					driveToPoint.parameters.Add(waitForLock);
				}
			}

		}

		public override bool CanDriveToPoint(out InstrumentAction driveToPointParams)
		{
			CreateDriveParameters ();

			// Hands the host a fresh action that carries the stored name and parameter entries.
			driveToPointParams = new InstrumentAction(InstrumentAction.AcType.DriveToPoint);
			driveToPointParams.name = driveToPoint.name;
			foreach (InstrumentActionParameter iap in driveToPoint.parameters)
			{
				driveToPointParams.parameters.Add( iap );
			}
			
			return true;
		}

		public override bool  SetDriveParameters(InstrumentAction driveToPointParameters)
		{
			CreateTargetSearchParameters ();

			driveToPoint.name = driveToPointParameters.name;
			foreach (InstrumentActionParameter iap in driveToPointParameters.parameters)
			{
				// Each incoming parameter is matched by name against the stored action and copied
				// into it.
				driveToPoint.GetParameterByName(iap.name).SetEqualTo( iap );
			}
			return true;
		}


		public override InstrumentAction GetDriveParameters()
		{
			CreateDriveParameters();
			return driveToPoint;
		}

		public override bool PrepareForDrivenMeasurement()
		{
			// Screening out auto-measurements while scanner is active until this is resolved
			if(parent.scannerOn)
			{
				parent.SendHUDStatusMsgwGenStatStrg( 
					hudStatusType.information,
					"Cannot Auto-Meas While Scanner is Active",
					true
					);
				return false;
			}

			if (parent.SetActiveAcProfile("Stationary"))
			{
				AlrinorTrackerProbing parentProbingInterface = parent.GetProbingInterface() as AlrinorTrackerProbing;
				parentProbingInterface?.OnMeasureProfileChange("Stationary");
				return true;
			}
			return false;
		}

		public override bool DriveToPoint(InstrumentAction driveToPointParams, NVector driveToPoint)
		{
			logger.Trace(">>>>>>>>>>>In DriveToPoint");
			// While scanning, the drive goes to the scanning interface instead of the tracker.
			// Completion is reported at once, and a missing interface counts as failure.
			if (parent.scannerOn)
			{
				AlrinorTScanScanning parentScanningInterface = parent.GetScanningInterface() as AlrinorTScanScanning;
				if(parentScanningInterface?.PointToPosition(driveToPoint) ?? false)
				{
					_hostEventHandler.OnDriveToPointCompleted(true);
					return true;
				}
				else
				{
					parent.SendHUDStatusMsgwGenStatStrg(
						hudStatusType.information,
						"Cannot Drive While scanner is Active",
						true
						);
					logger.Trace("<<<<<<<<<<<<calling OnDriveToPointCompleted 6");
					_hostEventHandler.OnDriveToPointCompleted(false);
					return false;
				}
			}

			// Records the point from before this drive, not the new target. currentDrivePoint only
			// gets the new target after a successful drive.
			lastDrivenPoint = currentDrivePoint;
			parent._lastCommandWasDrive = true;
			ActionParamBool lockOn = driveToPointParams.GetParameterByName("Find Target") as ActionParamBool;
			ActionParamBool waitOn = driveToPointParams.GetParameterByName("Wait for Target") as ActionParamBool;
			// Stored on the parent because TkrDriveToPoint and FinishedDriveToPoint read them
			// there.
			parent.lockAfterDriveToPoint = (lockOn != null) ? lockOn.value : false;
			parent.waitForLockAfterDriveToPoint = (waitOn != null) ? waitOn.value : false;  // will default to false if no wait param
			NVectorSpheric diffDHV;

			try
			{
				// A zero-length point cannot be converted to angles. An action without "Find
				// Target" is also rejected. Both cases report failure through
				// FinishedDriveToPoint.
				if (!SetDriveDHVfromXYZ(driveToPoint, out diffDHV))
				{ 
					FinishedDriveToPoint(false); 
					return false;
				}
				if (lockOn == null)
				{
					FinishedDriveToPoint(false);
					return false;
				}            
			}
			catch (LmfException e)
			{
				logger.Trace("positionto done fail " + e.Title + "::" + e.Description + "::" + e.Solution);
				eDriveToWaiting = procWaitStatus.pw_donefail;
				FinishedDriveToPoint(false);
				return false;
			}
			catch (Exception e)
			{
				logger.Trace("DriveToPoint Exception..." + e.Message);
				FinishedDriveToPoint(false);
				return false;
			}
			logger.Trace(">>>>>>>>>>>calling TkrDriveToPoint");

			lastDrivenSpheric = diffDHV;

			// Blocks until the move finishes or is aborted. On false, completion was already
			// reported inside, so the method just returns.
			if (!TkrDriveToPoint(false, diffDHV))
			{
				return false;
			}
			logger.Trace(">>>>>>>>>>>TkrDriveToPoint returned");
			// Only pw_donesuccess counts as success. After an abort the marker is pw_doneabort, so
			// the method returns false and currentDrivePoint is left unchanged.
			bool returnBool = (eDriveToWaiting == procWaitStatus.pw_donesuccess) ? true : false;
			if (returnBool)
				currentDrivePoint = driveToPoint;
			NVectorSpheric displayNVSpheric = new NVectorSpheric(driveToPoint);
			// The graphic model shows the requested point whether or not the drive succeeded.
			parent.UpdateGraphicModel(displayNVSpheric);
			logger.Trace(">>>>>>>>>returning from end of DriveToPoint eDriveToWaiting = " + eDriveToWaiting.ToString());
			return returnBool;
		}

		public override bool GetLastDrivenPoint(out NVector _lastDrivenPt)
		{
			// The out value is written even when false is returned. False means no drive has
			// recorded a previous point yet.
			_lastDrivenPt = lastDrivenPoint;
			if (lastDrivenPoint == null)
			{
				return false;
			}
			return true;
		}

		public bool SetDriveDHVfromXYZ( NVector xyz, out NVectorSpheric dhv )
		{
			// The out value is filled before the length check, so a zero vector still yields
			// angles but the method returns false.
			dhv = new NVectorSpheric();
			dhv.SetCartesian(xyz);
	
			if (xyz.Length() <= 0) 
			{
				return false;
			} 

			// Adjust so GARSALIA angles 
			dhv.theta = 360 - dhv.theta; // convert RHS to LHS
        
			while (dhv.theta > 360) // make sure its in range
			{
				dhv.theta = dhv.theta - 360;
			}
			while (dhv.theta < 0) // make sure its in range
			{
				dhv.theta = dhv.theta + 360;
			}

			while (dhv.phi > 360) // make sure its in range
			{
				dhv.phi = dhv.phi - 360;
			}
			while (dhv.phi < 0) // make sure its in range
			{
				dhv.phi = dhv.phi + 360;
			}

			return true;
		}

		bool TkrDriveToPoint(bool isRelative, NVectorSpheric position)
		{
			eDriveToWaiting = procWaitStatus.pw_waiting;
			try
			{
				// The flags and event are cleared before the move starts, so a completion left
				// over from an earlier drive cannot release this wait.
				parent._posDoneReceived = false;
				parent._statusReadyReceived = false;
				parent._posDoneResetEvent.Reset();
				// The lock-on token call is only used when a lock is wanted, a token exists and
				// firmware and SDK are at least 1.3. Otherwise the plain PositionTo call passes
				// the lock flag itself.
				if (parent.lockAfterDriveToPoint && (parent.lmfLockOnToken != null) && parent.TrackerFWandSDKVersionsAreAtLeast(1, 3))
				{
					AlrinorMF.Tkr.PositionToTargetAsync(parent.lmfLockOnToken, isRelative, position.theta, position.phi, position.r);
				}
				else
				{
					AlrinorMF.Tkr.PositionToAsync(parent.lockAfterDriveToPoint, isRelative, position.theta, position.phi, position.r);
				}
				parent.SendHUDStatusMsg(hudStatusType.searching);

				if (parent.lockAfterDriveToPoint && !IsPowerLockEnabled()) {
					parent.SendHUDStatusMsg(hudStatusType.searching);
				}                

				// Waits with no timeout. Only a Set of _posDoneResetEvent releases it, for example
				// from the abort methods. Whoever sets it should also set eDriveToWaiting, because
				// FinishedDriveToPoint is judged by that marker.
				parent._posDoneResetEvent.WaitOne();
				FinishedDriveToPoint(eDriveToWaiting == procWaitStatus.pw_donesuccess);
				return true;
			}
			catch (LmfException e)
			{
				// Both exception paths record the outcome in both markers and report completion
				// themselves, so the caller must not report again.
				string strgErrorDesc = "Following Exceptions were thrown:\n\n";
				strgErrorDesc += (e.Number.ToString() + " " + e.Title + "\n" + e.Message);
				logger.Debug("DriveToPoint Exception: " + strgErrorDesc);
				parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, e.Message, true);
				eDriveToWaiting = procWaitStatus.pw_donefail;
				eWaitingForTarget = procWaitStatus.pw_donefail;
				logger.Trace("<<<<<<<<<<<<calling OnDriveToPointCompleted 7");
				_hostEventHandler.OnDriveToPointCompleted(false);
				return false;
			}
			catch (OperationCanceledException e)
			{
				logger.Debug("DriveToPoint Cancelled... " + e.Message);
				parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, e.Message, true);
				eDriveToWaiting = procWaitStatus.pw_doneabort;
				eWaitingForTarget = procWaitStatus.pw_doneabort;
				logger.Trace("<<<<<<<<<<<<calling OnDriveToPointCompleted 8");
				_hostEventHandler.OnDriveToPointCompleted(false);
				return false;
			}
		}

		public void FinishedDriveToPoint(bool success)
		{
			// Picks exactly one completion report, in this order: failure; success with the target
			// already ready and no wait asked; no lock asked; waiting for the lock; otherwise
			// plain success.
			logger.Trace(">>>>>>>>>>>Got FinishedDriveToPoint event, success = " + success);
			if (!success)
			{
				// Product names containing "40" or "90" get a plain ready status. Other products
				// get their HUD refreshed from the beam state.
				if(!IsPowerLockEnabled())
					System.Threading.Thread.Sleep(500); // let laser recover status before updating hud
				if (AlrinorMF.Tkr.ProductName.Contains("40") || AlrinorMF.Tkr.ProductName.Contains("90"))
				{
					parent.SendHUDStatusMsg(hudStatusType.ready);
				}
				else
				{
					parent.UpdateHUDStatusBeamState(false);
				}
				logger.Trace("<<<<<<<<<<<<calling OnDriveToPointCompleted 1");
				_hostEventHandler.OnDriveToPointCompleted(false);
			}
			else if(parent._statusReadyReceived && !parent.waitForLockAfterDriveToPoint)
			{
				logger.Trace("<<<<<<<<<<<<calling OnDriveToPointCompleted 2");
				_hostEventHandler.OnDriveToPointCompleted( true );
			}
			else if(!parent.lockAfterDriveToPoint)
			{
				if (AlrinorMF.Tkr.ProductName.Contains("40") || AlrinorMF.Tkr.ProductName.Contains("90"))
				{
					parent.SendHUDStatusMsg(hudStatusType.ready);
				}
				else
				{
					parent.UpdateHUDStatusBeamState(false);
				}
				logger.Trace("<<<<<<<<<<<<calling OnDriveToPointCompleted 3");
				_hostEventHandler.OnDriveToPointCompleted( true );
			}
			else if (parent.waitForLockAfterDriveToPoint) 
			{
				// Blocks until _statusReadyResetEvent is set. The abort methods set it after
				// marking the wait as aborted.
				if (!parent._statusReadyReceived)
				{
					logger.Trace(">>>>>>>>>>>Got FinishedDriveToPoint event, WaitOne on statusReadyResetEvent...");
					eWaitingForTarget = procWaitStatus.pw_waiting;
					parent.SendHUDStatusMsg(hudStatusType.waitingForTarget);
					parent._statusReadyResetEvent.Reset();
					parent._statusReadyResetEvent.WaitOne();
				}
				else
				{
					logger.Trace(">>>>>>>>>>>Got FinishedDriveToPoint statusReady has been Received...");
					eWaitingForTarget = procWaitStatus.pw_donesuccess;
				}

				// need to recheck the position to make sure we don't really need to stop waiting for stable
				if (eWaitingForTarget == procWaitStatus.pw_donesuccess && parent._statusReadyReceived)
				{
					logger.Trace(">>>>>>>>>>>Got FinishedDriveToPoint statusReady has been Received AND eWaitingForTarget is pw_donesuccess...");
					NVector _lastMeasuredTempCorrectedPoint = parent.lastUpdatedPositionSpheric.GetCartesian() - lastDrivenSpheric.GetCartesian();

					AlrinorTrackerProbing tp = parent.GetProbingInterface() as AlrinorTrackerProbing;

					if(_lastMeasuredTempCorrectedPoint.Length() > tp.GetTipRad())
					{
						eWaitingForTarget = procWaitStatus.pw_waiting;
						parent.StartWaitForStableWhileNotAborted(eWaitingForTarget);
					}
				}
				logger.Trace("<<<<<<<<<<<<calling OnDriveToPointCompleted 4 - status ready received = " + parent._statusReadyReceived);
				// The result reported is whether ready status arrived, not the drive outcome.
				_hostEventHandler.OnDriveToPointCompleted( parent._statusReadyReceived );
			} else {
				logger.Trace(">>>>>>>>>>>Got FinishedDriveToPoint event, default handler, success = " + success);
				logger.Trace("<<<<<<<<<<<<calling OnDriveToPointCompleted 5");
				_hostEventHandler.OnDriveToPointCompleted( success );
			}
				
			// Both branches send ready, so the HUD always ends in the ready state after a drive.
			if (parent._statusReadyReceived)
			{
				parent.SendHUDStatusMsg(hudStatusType.ready); // need this msg to get around beam relocating not turning off if no lock was requested, also this is useful for FRFT control/display
			}
			else
			{
				parent.SendHUDStatusMsg(hudStatusType.ready);
			}
			logger.Trace(">>>>>>>>>>>Got FinishedDriveToPoint event, status sent, was drive complete sent?? ");
		}
		public override bool AbortDriveTo()
		{
			bool bReturn = true;
			// StopMove runs before any blocked thread is released, so the tracker is already
			// stopping when DriveToPoint or FinishedDriveToPoint resumes. A failing stop still
			// goes on to release the waits but makes the method return false.
			try
			  {
				if(AlrinorMF.Tkr != null)
					AlrinorMF.Tkr.StopMove();
			}
			catch (LmfException e)
			 {
				string strgErrorDesc = "Following Exceptions were thrown:\n\n";
				strgErrorDesc += ( e.Number.ToString() + " "+  e.Title + "\n" + e.Message);
				logger.Debug(strgErrorDesc);
				parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, e.Message, true);
				bReturn = false;
			}
			catch (Exception)
			{
				bReturn = false;
			}
			parent.SendHUDStatusMsg( hudStatusType.measureStopped );
			if(eDriveToWaiting == procWaitStatus.pw_waiting)
			{
				eDriveToWaiting = procWaitStatus.pw_doneabort;
				parent._posDoneResetEvent.Set();
			}

			if(eWaitingForTarget == procWaitStatus.pw_waiting)
			{
				// The stable-target wait is stopped before the status event is released. The
				// marker is also set before Set, so the woken thread reads pw_doneabort.
				parent.StopWaitForStable();
				eWaitingForTarget = procWaitStatus.pw_doneabort;
				parent._statusReadyResetEvent.Set();
			}

			return bReturn;
		}

		// --------------------  TARGET SEARCH COMMANDS -----------------------

		void CreateTargetSearchParameters()
		{
			// Set up the variables for this command here, as setting limits
			// may depend on connecting to the instrument
			if(targetSearch == null)
			{
				// Value, minimum and maximum are read from the tracker once, when the action is
				// first built. Later changes to tracker limits are not picked up.
				targetSearch = new InstrumentAction(InstrumentAction.AcType.TargetSearch);
				targetSearch.name = "Find Target";
				ActionParamDoubleWithRange approxDist = new ActionParamDoubleWithRange("approxDist",
					AlrinorMF.Tkr.TargetSearch.ApproximateDistance.Value ,
					AlrinorMF.Tkr.TargetSearch.ApproximateDistance.MinValue,
					AlrinorMF.Tkr.TargetSearch.ApproximateDistance.MaxValue, InstrumentActionParameter.UnitType.length );
				ActionParamDoubleWithRange searchRad = new ActionParamDoubleWithRange("searchRad",
					AlrinorMF.Tkr.TargetSearch.Radius.Value , AlrinorMF.Tkr.TargetSearch.Radius.MinValue,
					AlrinorMF.Tkr.TargetSearch.Radius.MaxValue, InstrumentActionParameter.UnitType.length );
				ActionParamDoubleWithRange timeOut = new ActionParamDoubleWithRange("timeOut",
					AlrinorMF.Tkr.TargetSearch.Timeout.Value , AlrinorMF.Tkr.TargetSearch.Timeout.MinValue,
					AlrinorMF.Tkr.TargetSearch.Timeout.MaxValue, InstrumentActionParameter.UnitType.time_sec );
				targetSearch.parameters.Add(approxDist);
				targetSearch.parameters.Add(searchRad);
				targetSearch.parameters.Add(timeOut);
			}

		}

		public override bool CanDoTargetSearch( out InstrumentAction targetSearchParams)
		{
			CreateTargetSearchParameters ();

			// Hands the host a fresh action that carries the stored search name and its three
			// parameter entries.
			targetSearchParams = new InstrumentAction(InstrumentAction.AcType.TargetSearch);
			targetSearchParams.name = targetSearch.name;
			foreach (InstrumentActionParameter iap in targetSearch.parameters)
			{
				targetSearchParams.parameters.Add( iap );
			}
			
			return true;
		}

		public override bool SetTargetSearchParameters(InstrumentAction targetSearchParams)
		{
			CreateTargetSearchParameters ();

			targetSearch.name = targetSearchParams.name;
			foreach (InstrumentActionParameter iap in targetSearchParams.parameters)
			{
				targetSearch.GetParameterByName(iap.name).SetEqualTo( iap );
			}

			// set other LMF variables as required
			ActionParamDoubleWithRange approxDist = targetSearchParams.GetParameterByName("approxDist") as ActionParamDoubleWithRange;
			if (approxDist != null)
			{
				try
				{
					AlrinorMF.Tkr.TargetSearch.ApproximateDistance.Value = approxDist.value;
				}
				catch (LmfException e)
				{
					string strgErrorDesc = "Following Exceptions were thrown:\n\n";
					strgErrorDesc += (e.Number.ToString() + " " + e.Title + "\n" + e.Message);
					logger.Debug(strgErrorDesc);
					parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, e.Message, true);
				}
			}
			ActionParamDoubleWithRange searchRad = targetSearchParams.GetParameterByName("searchRad") as ActionParamDoubleWithRange;
			if (searchRad != null)
			{
				try
				{
					AlrinorMF.Tkr.TargetSearch.Radius.Value = searchRad.value;
				}
				catch (LmfException e)
				{
					string strgErrorDesc = "Following Exceptions were thrown:\n\n";
					strgErrorDesc += (e.Number.ToString() + " " + e.Title + "\n" + e.Message);
					logger.Debug(strgErrorDesc);
					parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, e.Message, true);
				}
			}
			ActionParamDoubleWithRange timeOut = targetSearchParams.GetParameterByName("timeOut") as ActionParamDoubleWithRange;
			if (timeOut != null)
			{
				try
				{
					AlrinorMF.Tkr.TargetSearch.Timeout.Value = timeOut.value;
				}
				catch (LmfException e)
				{
					string strgErrorDesc = "Following Exceptions were thrown:\n\n";
					strgErrorDesc += (e.Number.ToString() + " " + e.Title + "\n" + e.Message);
					logger.Debug(strgErrorDesc);
					parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, e.Message, true);
				}
			}

			return true;
		}


		public override InstrumentAction GetTargetSearchParameters()
		{
			CreateTargetSearchParameters();
			// Built on first use, so reading parameters never returns null once the tracker is
			// connected.
			return targetSearch;
		}


		public override bool DoTargetSearch(InstrumentAction targetSearchParams)
		{
			// Screening out auto-measurements while scanner is active until this is resolved
			if(parent.scannerOn)
			{
				parent.SendHUDStatusMsgwGenStatStrg( 
					hudStatusType.information,
					"Cannot Search While scanner is Active",
					true
					);
				_hostEventHandler.OnTargetSearchCompleted(false);
				return false;
			}

			SetTargetSearchParameters(targetSearchParams);
			parent.SendHUDStatusMsg(hudStatusType.searching);

			// The tracker's timeout value is logged as milliseconds.
			logger.Debug("Getting ready to start a spiral search for " + AlrinorMF.Tkr.TargetSearch.Timeout.Value +
				" milliseconds");
			eSearchWaiting = procWaitStatus.pw_waiting;
			try
			{
				// If the search cannot start, it is marked failed and reported to the host. Other
				// exceptions are rethrown to the caller.
				if (!RunTkrFindTarget())
				{
					eSearchWaiting = procWaitStatus.pw_donefail;
					FinishedTargetSearch(false);
					return false;
				}
			}
			catch (Exception)
			{
				throw;
			}

			// Polls every 100 ms with no limit of its own. The loop only ends when eSearchWaiting
			// leaves pw_waiting, either through AbortTargetSearch or because the public field was
			// set from outside.
			while ( eSearchWaiting == procWaitStatus.pw_waiting )
			{
				InsertDelay(100); 
			}

			return (eSearchWaiting == procWaitStatus.pw_donesuccess);
		}

		public void FinishedTargetSearch(bool success)
		{
			logger.Debug(">>>>>>>>>>>Got FinishedTargetSearch event, success = " + success);
			// Only forwards the result to the host. DoTargetSearch calls it only when the search
			// fails to start.
			_hostEventHandler.OnTargetSearchCompleted(success);
		}

		
		bool RunTkrFindTarget()
		{
			try
			{
				// Exceptions are passed up unchanged, but FindTarget already turns the exceptions
				// it catches into false.
				return FindTarget();
			}
			catch (Exception)
			{
				throw;
			}
		}

		bool FindTarget()
		{
			// Marked as waiting before StartAsync, so a result that arrives at once is not
			// overwritten.
			eSearchWaiting = procWaitStatus.pw_waiting;
			parent.SendHUDStatusMsg( hudStatusType.searching );
			try
			{
				AlrinorMF.Tkr.TargetSearch.StartAsync();
			}
			catch (LmfException e)
			{
				string strgErrorDesc = "Following Exceptions were thrown:\n\n";
				strgErrorDesc += (e.Number.ToString() + " " + e.Title + "\n" + e.Message);
				logger.Debug(strgErrorDesc);
				// Sets the HUD back to ready and then shows the error, so the searching status
				// does not stay on screen.
				parent.SendHUDStatusMsg( hudStatusType.ready );
				parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, e.Message, true);
				return false;
			}
			catch (Exception)
			{
				parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "LMF Target Search Exception", true);
				return false;
			}
			return true;
		}

		public override bool AbortTargetSearch()
		{
			bool bReturn = true;
			try
			{
				if (AlrinorMF.Tkr.TargetSearch != null)
				{
					// The marker is written before Stop, so the polling loop in DoTargetSearch
					// exits even if Stop throws.
					eSearchWaiting = procWaitStatus.pw_doneabort;
					AlrinorMF.Tkr.TargetSearch.Stop();
				}
			}
			catch (LmfException e)
			{
				string strgErrorDesc = "Following Exceptions were thrown:\n\n";
				strgErrorDesc += (e.Number.ToString() + " " + e.Title + "\n" + e.Message);
				logger.Debug( strgErrorDesc );
				parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, e.Message, true);
				bReturn = false;
			}
			catch (Exception)
			{
				bReturn = false;
			}
			parent.SendHUDStatusMsg(hudStatusType.measureStopped);

			// Also releases a pending drive or target wait, so one abort frees every blocked
			// thread in this class.
			if(eDriveToWaiting == procWaitStatus.pw_waiting)
			{
				eDriveToWaiting = procWaitStatus.pw_doneabort;
				parent._posDoneResetEvent.Set();
			}
			if(eWaitingForTarget == procWaitStatus.pw_waiting)
			{
				parent.StopWaitForStable();
				eWaitingForTarget = procWaitStatus.pw_doneabort;
				parent._statusReadyResetEvent.Set();
			}
			return bReturn;
		}

		public override bool HasPowerLock(out string powerLockName)
		{
			// Always offers power lock. The current setting is only logged.
			powerLockName = "Power Lock";
			logger.Debug("PowerLock currently enabled = " + AlrinorMF.Tkr.PowerLock.UsePowerLock.Value); 
			return true;
		}

		public override bool TogglePowerLock(bool powerLockOn)
		{
			// Reads the setting back after writing it. A mismatch is returned as false.
			AlrinorMF.Tkr.PowerLock.UsePowerLock.Value = powerLockOn;
			return (AlrinorMF.Tkr.PowerLock.UsePowerLock.Value == powerLockOn); //Failure is invalid param;
		}

		// Do we have a Change Face command?
		public override bool CanChangeFace( out string changeFaceName) {
			// Face change is always offered.
			changeFaceName = "Change Face";
			return true;
		}

		// Change face command
		public override bool ChangeFace() {
			// Face.Change blocks until it returns. The HUD beam state is refreshed afterwards,
			// whether or not the change succeeded.
			parent.SendHUDStatusMsg(hudStatusType.driving);
			bool bReturn = true;
			try {
				// Alrinor Change Face
				AlrinorMF.Tkr.Face.Change();
			}
			catch (LmfException e) {
				string strgErrorDesc = "Following Exceptions were thrown:\n\n";
				strgErrorDesc += (e.Number.ToString() + " " + e.Title + "\n" + e.Message);
				logger.Debug( strgErrorDesc );
				parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, e.Message, true);
				bReturn = false;
			}
			catch (Exception) {
				bReturn = false;
			}
			parent.UpdateHUDStatusBeamState(false);
			return(bReturn);
		}

	}
}
