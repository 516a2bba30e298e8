/*
 * Callbacks the host implements so a drive add-in can report power-lock toggles made at the
 * instrument and the completion of drives and target searches.
 */
using System.AddIn.Pipeline;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.AddInView
{
    public abstract class DriveHostEventHandlers
    {
        public abstract void OnPowerLockToggledByInstrument(bool powerLockEnabled);

        public abstract void OnDriveToPointCompleted(bool success);

        public abstract void OnTargetSearchCompleted(bool success);
    }
}
