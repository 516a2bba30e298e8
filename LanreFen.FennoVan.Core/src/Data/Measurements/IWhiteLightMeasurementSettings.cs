namespace LanreFen.FennoVan.Core.Data.Measurements
{
    /// <summary>
    /// Measurement settings of a white-light (structured light) sensor.
    /// </summary>
    public interface IWhiteLightMeasurementSettings : IMeasurementSettings
    {
    }
}
