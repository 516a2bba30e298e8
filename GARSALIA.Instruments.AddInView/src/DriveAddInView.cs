using System.AddIn.Pipeline;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.AddInView
{
    /// <summary>
    /// Driving capability of an instrument, including drive-to-point, target search, power lock and
    /// face change.
    /// </summary>
    [AddInBase]
    public abstract class DriveAddInView
    {
        protected NVector   lastDrivenPoint;

        protected NVector currentDrivePoint;

        protected InstrumentAction targetSearch;

        protected InstrumentAction driveToPoint;

        /// <summary>
        /// Always need to be able to ask if add in running
        /// </summary>
        public bool Alive { get { return true; } }

        /// <summary>
        /// Base class must be C# facing UI, during construction you supply required events;
        /// otherwise we run a pretty serious risk of losing events that were fired on/before Connect().
        /// </summary>
        /// <param name="handler"></param>
        public abstract void RegisterDriveEventHandler(DriveHostEventHandlers handler);

        /// <summary>
        /// Hard coded bool power lock value of the instrument - we define the locks as sort of a button command that is
        /// temporary; 
        /// </summary>
        /// <returns></returns>
        public abstract bool IsPowerLockEnabled();

        //might be implemented outside the probe e.g. in the drive.
        public abstract bool HasVideoDrive();

        /// <summary>
        /// Only meaningful when HasVideoDrive returns true.
        /// </summary>
        public abstract bool PopVideoDrive();

        /// <summary>
        /// Tells the driver that we wish to drive to a point, and to include specially needed changes to the InstrumentAction
        /// And gets the parameters needed for the drive
        /// </summary>
        /// <param name="driveToPointParams"></param>
        /// <returns></returns>
        public abstract bool CanDriveToPoint(out InstrumentAction driveToPointParams);

        /// <summary>
        /// This one instructs the instrument about anything that will need to be
        /// c
        /// </summary>
        /// <returns></returns>
        public abstract bool PrepareForDrivenMeasurement();

        public abstract InstrumentAction GetDriveParameters();

        public abstract bool SetDriveParameters(InstrumentAction driveToPointParameters);

        /// <summary>
        /// Completion is reported through DriveHostEventHandlers.OnDriveToPointCompleted.
        /// </summary>
        public abstract bool DriveToPoint(InstrumentAction driveToPointParams, NVector driveToPoint);

        public abstract bool GetLastDrivenPoint(out NVector _lastDrivenPt);

        public abstract bool AbortDriveTo();

        public abstract bool CanDoTargetSearch(out InstrumentAction targetSearchParams);

        public abstract InstrumentAction GetTargetSearchParameters();

        public abstract bool SetTargetSearchParameters(InstrumentAction targetSearchParameters);

        /// <summary>
        /// Completion is reported through OnTargetSearchCompleted.
        /// </summary>
        public abstract bool DoTargetSearch(InstrumentAction targetSearchParams);

        public abstract bool AbortTargetSearch();

        /// <summary>
        /// powerLockName is the label the host shows for the lock.
        /// </summary>
        public abstract bool HasPowerLock(out string powerLockName);

        public abstract bool TogglePowerLock(bool powerLockOn);

        public abstract bool CanChangeFace(out string changeFaceName);

        public abstract bool ChangeFace();
    }
}
