using System;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.HostView
{
    #region Driving - From Host to Drive Interface

    /// <summary>
    /// Both DriveToPoint and DoTargetSearch finish asynchronously; their outcome is reported
    /// through DriveHostEventHandlers.
    /// </summary>
    public abstract class DriveHostView : GARSALIA.Instruments.AddInFramework.IGarsaliaMinorHostView
    {
        /// <summary>
        /// Check if facade is alive by pinging the ViewAddIn
        /// </summary>
        public abstract bool Alive { get; }

        public abstract void InitializeAddInToHostCommunication(System.Action<GARSALIA.Instruments.AddInFramework.HostViewNoticeToApp> msgPush);

        /// <summary>
        /// Register the handler before starting a drive or search, because their completion is
        /// reported only through it.
        /// </summary>
        public abstract void RegisterDriveEventHandler(DriveHostEventHandlers handler);

        public abstract bool IsPowerLockEnabled();

        public abstract bool HasVideoDrive();

        /// <summary>
        /// Only meaningful when HasVideoDrive returns true.
        /// </summary>
        public abstract bool PopVideoDrive();

        /// <summary>
        /// Some instruments do not have mechanical drive capabilities
        /// </summary>
        /// <returns></returns>
        public abstract bool CanDriveToPoint(out InstrumentAction driveToPointParams);

        /// <summary>
        /// Call CanDriveToPoint first; instruments without a mechanical drive may not return usable
        /// parameters.
        /// </summary>
        public abstract InstrumentAction GetDriveParameters();

        /// <summary>
        /// Set Drive parameters
        /// </summary>
        /// <returns>success</returns>
        public abstract bool SetDriveParameters(InstrumentAction driveToPointParameters);

        /// <summary>
        /// Warning: Direct driving could cause collisions.
        /// For safety, consider using DriveToPointAvoidCollisions in the modeling host view.
        /// </summary>
        /// <param name="driveToPointParams">Optional, can be null, can be more than required</param>
        /// <param name="driveToPoint">Instrument Point to drive to</param>
        /// <returns>success response</returns>
        public abstract bool DriveToPoint(InstrumentAction driveToPointParams, NVector driveToPoint);

        /// <summary>
        /// Returns false when the instrument has not driven to any point yet.
        /// </summary>
        public abstract bool GetLastDrivenPoint(out NVector lastDrivenPt);

        // called just before you call the DriveToPoint.  The DriveTo command happens quick to the drive.
        // So in lue of the periodic poll, we are instituting a override.
        public abstract bool PrepareForDrivenMeasurement();

        /// <summary>
        /// After an abort, OnDriveToPointCompleted is expected to report false.
        /// </summary>
        public abstract bool AbortDriveTo();

        /// <summary>
        /// Some instruments do not support target search yet
        /// </summary>
        public abstract bool CanDoTargetSearch(out InstrumentAction targetSearchParams);

        /// <summary>
        /// Call CanDoTargetSearch first; some instruments have no target search support.
        /// </summary>
        public abstract InstrumentAction GetTargetSearchParameters();

        /// <summary>
        /// Set Target Search parameters
        /// </summary>
        /// <returns>success</returns>
        public abstract bool SetTargetSearchParameters(InstrumentAction targetSearchParameters);

        /// <summary>
        /// Warning: Direct driving could cause collisions.
        /// For safety, consider using DoTargetSearchAvoidCollisions in the modeling host view.
        /// </summary>
        /// <param name="targetSearchParams">Optional, can be null, can be more than required</param>
        /// <returns>success response</returns>
        public abstract bool DoTargetSearch(InstrumentAction targetSearchParams);
        /// <summary>
        /// After an abort, OnTargetSearchCompleted is expected to report false.
        /// </summary>
        public abstract bool AbortTargetSearch();

        // PowerLock = Lock
        #region PowerLock & Spindle Status

        /// <summary>
        /// Checks if instrument has a power lock
        /// </summary>
        /// <param name="powerLockName">Name of power lock (Spindle, Power Lock, To Instrument)</param>
        /// <returns>true if power locking is supported</returns>
        public abstract bool HasPowerLock(out string powerLockName);

        /// <summary>
        /// Pushes a toggle for Power Lock on/off (or spindle on/off)
        /// </summary>
        /// <param name="powerLockOn"></param>
        public abstract bool TogglePowerLock(bool powerLockOn);

        #endregion // Power Lock & spindle

        /// <summary>
        /// Checks if instrument has a face change (Move to other side, change positions, etc)
        /// </summary>
        /// <param name="changeFaceName">Name of change face (Horizontal, Vertical, Move to other side)</param>
        /// <returns>true if face changing is supported</returns>
        public abstract bool CanChangeFace(out string changeFaceName);

        /// <summary>
        /// Pushes another Toggle the Instrument
        /// </summary>
        public abstract bool ChangeFace();
    }


    /// <summary>
    /// Event handling from Drive Interface to Host
    /// </summary>
    public abstract class DriveHostEventHandlers
    {
        /// <summary>
        /// Raised when the lock is changed on the instrument itself, so the host must not call
        /// TogglePowerLock back in response.
        /// </summary>
        public abstract void OnPowerLockToggledByInstrument(bool powerLockEnabled);

        public abstract void OnDriveToPointCompleted(bool success);

        public abstract void OnTargetSearchCompleted(bool success);
    }

    #endregion // Driving
}
