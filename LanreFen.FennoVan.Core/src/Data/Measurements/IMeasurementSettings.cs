/*
 * Base settings contract for measurements, carrying only a readable and writable Name.
 */
namespace LanreFen.FennoVan.Core.Data.Measurements
{
    public interface IMeasurementSettings
    {
        string Name { get; set; }
    }
}
