/*
 * Kinds of measurement result; Single is zero and therefore the default.
 */
namespace LanreFen.FennoVan.Core.Data.Measurements
{
    public enum MeasurementType
    {
        Single,
        Stream,
        Cloud,
        Tile
    };
}
