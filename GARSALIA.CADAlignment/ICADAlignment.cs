using System.Collections.Generic;
using System.Threading;
using GARSALIA.Core;

namespace GARSALIA.CADAlignment
{
    /// <summary>
    /// Cloud alignment: a cloud to a CAD mesh, a cloud to a cloud, and several scans to each other.
    /// Each call returns a result whose Success says whether Result (and MultiTrans) can be used.
    /// </summary>
    public interface ICADAlignment
    {
        CADAlignmentResults DoCloudToCADAlignment(CancellationTokenSource cancelToken, NMesh mesh, List<NPoint> points,
            double offSurfaceFilterForPreciseAlign, double probeRadius, int repeatCount, bool DoInterialAlignFirst = true);

        CADAlignmentResults DoCloudToCloudAlignment(CancellationTokenSource cancelToken, List<NPoint> refPoints,
            List<NPoint> movePoints, double offSurfaceFilterForPreciseAlign, double probeRadius);

        CADAlignmentResults DoMultiScanAlignment(CancellationTokenSource cancelToken, List<NPoint>[] scans,
            double offSurfaceFilterForPreciseAlign);
    }

    /// <summary>Outcome of an ICADAlignment call: the moving-to-reference transform and the fit errors.</summary>
    public class CADAlignmentResults
    {
        public bool Success { get; set; }

        public NScalingTransform Result { get; set; } = new NScalingTransform();

        /// <summary>One transform per scan, from DoMultiScanAlignment.</summary>
        public List<NScalingTransform> MultiTrans { get; set; } = new List<NScalingTransform>();

        public double Avg { get; set; }

        public double Max { get; set; }

        public double Rms { get; set; }

        public int Count { get; set; }
    }
}
