/*
 * Holds the metrology-specific deletion option on top of the base deletion-tracker settings. The
 * copy constructor and Set first copy the base settings, then copy the measurement deletion mode
 * only when the source is also this metrology type.
 */
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Settings for removing tracked toys related to metrology.
    /// </summary>
    public class DeletionTrackerMetrologyBuildingSettings : DeletionTrackerSettings
    {
        public enum MeasurementDeletionMode
        {
            RemoveTarget,
            SwapTargetToPoint,
        }

        //Configurable Deletion Options
        public MeasurementDeletionMode measDeletionMode;

        public DeletionTrackerMetrologyBuildingSettings()
            : base()
        { }

        public DeletionTrackerMetrologyBuildingSettings(DeletionTrackerMetrologyBuildingSettings source)
        { Set(source); }

        public override void Set(DeletionTrackerSettings source)
        {
            base.Set(source);
            // A source that is only a base DeletionTrackerSettings leaves measDeletionMode at its
            // current value.
            if (source is DeletionTrackerMetrologyBuildingSettings metro)
            {
                measDeletionMode = metro.measDeletionMode;
            }
        }
    }
}
