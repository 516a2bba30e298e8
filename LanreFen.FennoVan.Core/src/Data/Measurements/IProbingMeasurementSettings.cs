/*
 * Probing settings that add a MeasurementProfile, continuous frequency and distance, a stability
 * flag with time and space values, and a two-face switch.
 */
namespace LanreFen.FennoVan.Core.Data.Measurements
{
    public interface IProbingMeasurementSettings : IMeasurementSettings
    {
        MeasurementProfile Profile { get; set; }
        double ContinuousFrequency { get; set; }
        double ContinuousDistance { get; set; }
        bool Stable { get; set; }
        double StableTime { get; set; }
        double StableSpace { get; set; }
        bool UseTwoFace { get; set; }
    }
}
