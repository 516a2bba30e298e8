/*
 * Calibration planning adds a pose auto-generation count and backlash avoidance with an offset to
 * feature planning.
 */
namespace LanreFen.FennoVan.Core.Interfaces.Settings
{
    public interface ICalibrationPlanningSettings : IFeaturePlanningSettings
    {
        int NumPosesToAutoGenerate { get; set; }
        bool UseBacklashAvoidance { get; set; }
        double BacklashAvoidanceOffset { get; set; }
    }
}
