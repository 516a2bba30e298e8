/*
 * Hands out one shared ICADAlignment whose three methods ignore their inputs and return a new
 * default CADAlignmentResults, so Success stays false and Result is a newly constructed transform.
 */
using System.Collections.Generic;
using System.Threading;
using GARSALIA.Core;

namespace GARSALIA.CADAlignment
{
    /// <summary>
    /// Provides a shared test instance of <see cref="ICADAlignment"/>; it aligns nothing and reports
    /// failure, so callers keep their current transforms.
    /// </summary>
    public static class CADAlignmentFactoryTestDouble
    {
        /// <summary>
        /// Created once at type initialization; every GetInstance call returns this same object.
        /// </summary>
        private static readonly CADAlignmentTestDouble Instance = new CADAlignmentTestDouble();

        public static ICADAlignment GetInstance()
        {
            return Instance;
        }
    }

    internal class CADAlignmentTestDouble : ICADAlignment
    {
        /// <summary>
        /// Ignores the mesh, points and cancellation token; Success is false, so callers should not
        /// use Result.
        /// </summary>
        public CADAlignmentResults DoCloudToCADAlignment(CancellationTokenSource cancelToken, NMesh mesh, List<NPoint> points,
            double offSurfaceFilterForPreciseAlign, double probeRadius, int repeatCount, bool DoInterialAlignFirst = true)
        {
            return new CADAlignmentResults();
        }

        public CADAlignmentResults DoCloudToCloudAlignment(CancellationTokenSource cancelToken, List<NPoint> refPoints,
            List<NPoint> movePoints, double offSurfaceFilterForPreciseAlign, double probeRadius)
        {
            return new CADAlignmentResults();
        }

        /// <summary>
        /// MultiTrans comes back empty, not one transform per scan.
        /// </summary>
        public CADAlignmentResults DoMultiScanAlignment(CancellationTokenSource cancelToken, List<NPoint>[] scans,
            double offSurfaceFilterForPreciseAlign)
        {
            return new CADAlignmentResults();
        }
    }
}
