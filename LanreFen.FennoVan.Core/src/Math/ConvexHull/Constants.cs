/*
 * Internal convex hull constants; as const values they are compiled into every use site within
 * this assembly.
 */
namespace LanreFen.FennoVan.Core.Math.ConvexHull
{
    internal static class Constants
    {
        internal const double DefaultPlaneDistanceTolerance = 0.0000000001;
        internal const double StartingDeltaDotProductInSimplex = 0.5;
        internal const int ConnectorTableSize = 2017;
    }
}
