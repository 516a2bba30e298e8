/*
 * Driving contract: the add-in reports whether it can drive to a point, search for a target, lock
 * power or change face, and performs those actions. Completions come back through the
 * IDriveEventHandler passed to RegisterDriveEventHandler. Each Can... method hands back an
 * InstrumentAction through an out parameter, the same type that the matching Get/Set parameter
 * methods and the action call use.
 */
using System.AddIn.Contract;
using GARSALIA.Core;

namespace GARSALIA.Instruments.Contract
{
    public interface IDrive : IContract
    {
        bool Alive { get; }
        void RegisterDriveEventHandler(IDriveEventHandler handler);
        bool IsPowerLockEnabled();
        bool HasVideoDrive();
        bool PopVideoDrive();
        bool CanDriveToPoint(out InstrumentAction driveToPointParams);
        InstrumentAction GetDriveParameters();
        bool SetDriveParameters(InstrumentAction driveToPointParameters);
        bool PrepareForDrivenMeasurement();
        bool DriveToPoint(InstrumentAction driveToPointParams, NVector driveToPoint);
        bool GetLastDrivenPoint(out NVector lastDrivenPt);
        bool AbortDriveTo();
        bool CanDoTargetSearch(out InstrumentAction targetSearchParams);
        InstrumentAction GetTargetSearchParameters();
        bool SetTargetSearchParameters(InstrumentAction targetSearchParameters);
        bool DoTargetSearch(InstrumentAction targetSearchParams);
        bool AbortTargetSearch();
        /// <summary>
        /// The power lock's name comes back through the out parameter alongside the bool answer.
        /// </summary>
        bool HasPowerLock(out string powerLockName);
        bool TogglePowerLock(bool powerLockOn);
        bool CanChangeFace(out string changeFaceName);
        bool ChangeFace();
    }

    public interface IDriveEventHandler : IContract
    {
        void OnPowerLockToggledByInstrument(bool powerLockEnabled);
        void OnDriveToPointCompleted(bool success);
        void OnTargetSearchCompleted(bool success);
    }
}
