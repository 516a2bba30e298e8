/*
 * Internal convex partitioning constants: plane spacing of 100 in millimetres per its name, a
 * minimum of 10 planes, and a partition cap.
 */
namespace LanreFen.FennoVan.Core.Math.ConvexPartitioning.MeasureAndConstants
{
    internal static class ConvexPartitioningConstants
    {
        public const int InterPlaneDistanceMm = 100;
        public const int MinimumPlaneNumber = 10;

        /// <summary>
        /// Maximum partitions to replace.
        /// </summary>
        public const int MaximumPartitions = 100;
    }
}
