/*
 * Tile kinds; an unset value reads as Targets, value zero.
 */
namespace LanreFen.FennoVan.Core.Data.Measurements
{
    public enum TileType
    {
        Targets,
        Surface,
        SurfaceFeatures,
        SurfaceFeaturesRetro,
        ProjectorTexture
    }
}
