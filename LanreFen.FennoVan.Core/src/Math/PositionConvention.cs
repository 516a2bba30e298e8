/*
 * Position coordinate systems; Cartesian is zero and therefore the default.
 */
namespace LanreFen.FennoVan.Core.Math
{
    public enum PositionConvention
    {
        Cartesian,
        Polar,
        Spheric
    }
}
