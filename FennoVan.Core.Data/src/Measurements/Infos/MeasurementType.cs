/*
 * Origin of a measurement, where Measured is 0 and so the default.
 */
namespace FennoVan.Core.Data.Measurements.Infos
{
  public enum MeasurementType
  {
    Measured,
    Simulated,
    Imported
  }
}
