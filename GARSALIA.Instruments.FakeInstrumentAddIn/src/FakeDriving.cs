/*
 * Simulates an instrument's driving interface: drive-to-point, target search, power lock and face
 * change. Each motion is answered after a blocking timer delay, with HUD status messages sent
 * through the parent add-in. SetParent must run before any drive or search, because those methods
 * use parent without a null check; it also builds the drive and search actions, which live in
 * fields inherited from the base view. DriveToPoint records the point on the parent, turns model
 * links 1 and 3 to the point's spherical angles, sends one randomized probe measurement and then
 * reports completion to the registered host handler.
 */
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using System;
using System.Threading;
using System.Timers;

namespace GARSALIA.Instruments.FakeInstrumentAddIn
{
    internal class FakeDriving : DriveAddInView
    {

        private FakeInstrumentAddIn parent;
        /// <summary>
        /// Starts enabled; only TogglePowerLock changes it, and IsPowerLockEnabled reports it.
        /// </summary>
        private bool powerLockOn = true;

        //! used to store remote notifications of drive complete/error
        private DriveHostEventHandlers _hostEventHandler = null;

        /// <summary>
        /// Only one handler is kept; registering again replaces it. DriveToPoint calls it last, and
        /// skips it while none is set.
        /// </summary>
        public override void RegisterDriveEventHandler(DriveHostEventHandlers handler)
        {
            _hostEventHandler = handler;
        }
        public override bool IsPowerLockEnabled()
        {
            return powerLockOn;
        }
        /// <summary>
        /// Builds both parameter actions. Later calls keep the existing ones, because each Create
        /// method only builds when its field is null.
        /// </summary>
        public void SetParent(FakeInstrumentAddIn _parent)
        {
            parent = _parent;
            CreateDriveParameters();
            CreateTargetSearchParameters();

        }
        public override bool HasVideoDrive()
        {
            return false;
        }

        public override bool PopVideoDrive()
        {
            return false;
        }
        /// <summary>
        /// Lazily creates the single stored drive action, holding one boolean "Find Target"
        /// parameter that defaults to true. The accessors call this, so the action exists even
        /// before SetParent.
        /// </summary>
        private void CreateDriveParameters()
        {
            if (driveToPoint == null)
            {
                driveToPoint = new InstrumentAction(InstrumentAction.AcType.DriveToPoint);
                driveToPoint.name = "Fake Driving";
                ActionParamBool tSearch = new ActionParamBool("Find Target", true);
                driveToPoint.parameters.Add(tSearch);
            }
        }
        /// <summary>
        /// Builds a new action on each call, named like the stored one and filled with its
        /// parameters. Always reports that driving is supported.
        /// </summary>
        public override bool CanDriveToPoint(out InstrumentAction driveToPointParams)
        {
            CreateDriveParameters();
            driveToPointParams = new InstrumentAction(InstrumentAction.AcType.DriveToPoint);
            driveToPointParams.name = driveToPoint.name;
            foreach(InstrumentActionParameter param in driveToPoint.parameters)
            {
                driveToPointParams.parameters.Add(param);
            }
            return true;
        }
        /// <summary>
        /// Takes the incoming name and, for each incoming parameter, finds the stored parameter of
        /// the same name and makes it equal.
        /// </summary>
        public override bool SetDriveParameters(InstrumentAction driveToPointParameters)
        {
            CreateTargetSearchParameters();
            driveToPoint.name = driveToPointParameters.name;
            foreach (InstrumentActionParameter param in driveToPointParameters.parameters)
            {
                driveToPoint.GetParameterByName(param.name).SetEqualTo(param);
            }
            return true;
        }
        public override InstrumentAction GetDriveParameters()
        {
            CreateDriveParameters();
            return driveToPoint;
        }
        /// <summary>
        /// Returns false when the parent rejects "Single Point" because it is not among the probing
        /// acquisition profiles. On success it also tells the probing view about the profile
        /// change.
        /// </summary>
        public override bool PrepareForDrivenMeasurement()
        {
            // force to probe mode
            if (parent.SetActiveAcProfile("Single Point"))
            {
                (parent.GetProbingInterface() as FakeProbing)?.OnMeasureProfileChange("Single Point");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Blocks the calling thread for 1.5 s before reporting the drive. Trace: a point at phi 90
        /// sets link 3 to 0, and its theta goes straight to link 1.
        /// </summary>
        public override bool DriveToPoint(InstrumentAction driveToPointParams, NVector driveToPoint)
        {
            parent.SendHUDStatusMsg(hudStatusType.driving);

            InsertDelay(1500);

            // The parent gets a copy, while the two drive fields here hold the caller's own
            // vector.
            parent.lastDrivenPoint = driveToPoint.MakeCopy();
            parent.hasDrivenPoint = true;
            currentDrivePoint = driveToPoint;
            lastDrivenPoint = driveToPoint;
           
            NVectorSpheric spheric = new NVectorSpheric(driveToPoint);
            parent.UpdateModel(1, spheric.theta);//theta
            parent.UpdateModel(3, spheric.phi - 90.0);//phi
            Measurement meas = new Measurement();
            NUnitVector approachVector = MeasurementUtilities.GetApproachVector(lastDrivenPoint, 4.0);
            Random rand = new Random();
            // Next(65, 72) gives an integer from 65 to 71, since the upper bound is exclusive.
            // Next(1, 6) / 1000.0 gives 0.001 to 0.005.
            meas.Add3dProbeMeas(parent.lastDrivenPoint.MakeCopy(),approachVector, DateTime.Now, rand.Next(65, 72), null, null, ((double)rand.Next(1, 6)) / 1000.0); 
            parent.SendProbeUpdate(meas);
            parent.SendHUDStatusMsg(hudStatusType.waitingForController);

            // Completion is reported only after the probe update and the waitingForController
            // status have gone out.
            _hostEventHandler?.OnDriveToPointCompleted(true);

            return true;
        }

        /// <summary>
        /// Returns false, with a null out value, until a drive has stored a point.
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
        /// Aborting a drive is not supported, so this always returns false.
        /// </summary>
        public override bool AbortDriveTo()
        {
            return false;
        }

        /// <summary>
        /// The target-search action has only a name and no parameters.
        /// </summary>
        private void CreateTargetSearchParameters()
        {
            if (targetSearch == null)
            {
                targetSearch = new InstrumentAction(InstrumentAction.AcType.TargetSearch);
                targetSearch.name = "No Parameters Needed";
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
            return true;
        }
        /// <summary>
        /// Matches incoming parameters by name against the stored search action, the same way
        /// SetDriveParameters does.
        /// </summary>
        public override bool SetTargetSearchParameters(InstrumentAction targetSearchParameters)
        {
            CreateTargetSearchParameters();
            targetSearch.name = targetSearchParameters.name;
            foreach (InstrumentActionParameter param in targetSearchParameters.parameters)
            {
                targetSearch.GetParameterByName(param.name).SetEqualTo(param);
            }
            return true;
        }
        public override InstrumentAction GetTargetSearchParameters()
        {
            CreateTargetSearchParameters();
            return targetSearch;
        }
        /// <summary>
        /// Ignores its argument; it waits 1.5 s between the waitingForStable and
        /// waitingForController messages.
        /// </summary>
        public override bool DoTargetSearch(InstrumentAction targetSearchParams)
        {
            parent.SendHUDStatusMsg(hudStatusType.waitingForStable);

            InsertDelay(1500);
            parent.SendHUDStatusMsg(hudStatusType.waitingForController);
            return true;
        }
        public override bool AbortTargetSearch()
        {
            return true;

        }
        public override bool HasPowerLock(out string powerLockName)
        {
            powerLockName = "Fake Auto-Lock";
            return true;
        }
        /// <summary>
        /// Only records the flag and sends no status message.
        /// </summary>
        public override bool TogglePowerLock(bool _powerLockOn)
        {
            powerLockOn = _powerLockOn;
            return true;
        }

        public override bool CanChangeFace(out string changeFaceName)
        {
            changeFaceName = "Change Face";
            return true;
        }
        /// <summary>
        /// Uses a shorter 150 ms delay than driving or searching.
        /// </summary>
        public override bool ChangeFace()
        {
            parent.SendHUDStatusMsg(hudStatusType.changingFace);

            InsertDelay(150);
            parent.SendHUDStatusMsg(hudStatusType.waitingForController);
            return true;
        }

        /// <summary>
        /// Blocks the calling thread until a System.Timers.Timer fires on a pool thread and sets
        /// the event. The timer is disposed right after the first wait, so its default auto-reset
        /// never fires a second time. Calling this from a UI thread freezes that thread for the
        /// whole delay.
        /// </summary>
        private void InsertDelay(int ms)
        {

            AutoResetEvent waiter = new AutoResetEvent(false);
            System.Timers.Timer delayTimer = new System.Timers.Timer(ms);
            delayTimer.Elapsed += delegate (object sender, ElapsedEventArgs args)
                                  {
                                      waiter.Set();
                                  };
            delayTimer.Start();
            waiter.WaitOne();
            delayTimer.Dispose();
        }
    }
}
