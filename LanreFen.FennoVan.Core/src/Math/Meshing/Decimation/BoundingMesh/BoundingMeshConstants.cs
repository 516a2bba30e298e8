/*
 * Internal bounding mesh decimation constant for maximum cost divergence, in percent.
 */
namespace LanreFen.FennoVan.Core.Math.Meshing.Decimation.BoundingMesh
{
    internal static class BoundingMeshConstants
    {
        public const double MaximumCostDivergencePercentage = 1;
    }
}
