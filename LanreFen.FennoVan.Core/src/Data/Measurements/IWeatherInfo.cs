namespace LanreFen.FennoVan.Core.Data.Measurements
{
    /// <summary>
    /// The values are in fixed SI-style units, whatever unit system is active.
    /// </summary>
    public interface IWeatherInfo
    {
        // in °C
        double Temperature { get; }
        // in %
        double Humidity { get; }
        // in Pascal
        double Pressure { get; }
    }
}
