/*
 * Probing profiles; Fast is zero, the default for an unset profile.
 */
namespace LanreFen.FennoVan.Core.Data.Measurements
{
    public enum MeasurementProfile
    {
        Fast,
        Standard,
        Precise,
        ContinuousTime,
        ContinuousDistance,
        TouchTrigger
    }
}
