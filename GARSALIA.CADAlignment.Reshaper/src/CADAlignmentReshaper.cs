/*
 * Exposes the alignment entry points as an ICADAlignment composition export and turns each request
 * into a fresh ReshaperAlignment run. Each method checks its inputs and passes the work to the
 * matching ReshaperAlignment method, along with a residual buffer and an output transform. It then
 * copies selected residuals into a CADAlignmentResults. Exceptions raised inside the try blocks
 * are logged and reported as Success false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Composition;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.CADAlignment.Reshaper
{
    /// <summary>
    /// Implements CAD Alignment
    /// </summary>
    [Export(typeof(ICADAlignment))]
    [Shared]
    internal class CADAlignmentReshaper : ICADAlignment
    {
        /// <summary>
        /// One logger is shared by all instances; it carries the debug residual dumps and any
        /// caught exceptions.
        /// </summary>
        private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("CADAlignmentReshaper");

        /// <summary>
        /// Cloud To CAD Alignment main entry point
        /// </summary>
        /// <param name="cancelToken"></param>
        /// <param name="mesh">Reference</param>
        /// <param name="points">Moving Cloud</param>
        /// <param name="offSurfaceFilterForPreciseAlign">Off CAD surface filter</param>
        /// <param name="probeRadius">Probe radius</param>
        /// <param name="repeatCount">1 .. N for multiple passes using offset for each repeat. </param>
        /// <param name="DoInterialAlignFirst">Coarse Alignment if true, cloud must be closer to CAD if false.</param>
        /// <returns>Returns fine transform from cloud to mesh.</returns>
        public CADAlignmentResults DoCloudToCADAlignment(
            CancellationTokenSource cancelToken,
            NMesh mesh, 
            List<NPoint> points, 
            double offSurfaceFilterForPreciseAlign,
            double probeRadius, 
            int repeatCount,
            bool DoInterialAlignFirst=true)
        {
            // Initialize results
            CADAlignmentResults value = new CADAlignmentResults();
            // Every early return below relies on Success already being false, so nothing else in
            // the result needs to be set on failure.
            value.Success = false;

            // Check for null inputs
            if (mesh == null || points == null)
            {
                return value;
            }

            // Do Alignment
            ReshaperAlignment alignment = new ReshaperAlignment();

            try{
            double[] residuals = new double[8];
            NScalingTransform trans = new NScalingTransform();
            // The aligner builds its own SDK copies of mesh and points and fills trans and the
            // eight-slot residual array in place. A false return leaves trans unused and the
            // result marked as failed.
            if (!alignment.CloudToCADAlignment(points, mesh, trans, offSurfaceFilterForPreciseAlign, probeRadius, repeatCount, residuals, DoInterialAlignFirst, cancelToken))
            {
                return value;
            }

            value.Success = true;
            
            value.Result = trans;
            for (int i=0; i<8; i++) {
                logger.Debug(String.Format("(RSH)             Residuals {0} = {1}", i, residuals[i]));
            }
            
            // Only slots 1, 3 and 5 of the eight residuals are surfaced, as Rms, Avg and Max; the
            // other slots are logged above and then dropped.
            value.Rms = residuals[1];
            value.Avg = residuals[3];
            value.Max = residuals[5];
            // Count is the number of moving points passed in, not how many survived the
            // off-surface filter.
            value.Count = points.Count;

            return value;
            }
            catch(Exception e)
            {
                logger.Error(String.Format("CAUGHT: CADAlignmentResults DoCloudToCADAlignment: {0}", e));
                value.Success = false;
                return value;
            }
        }

        /// <summary>
        /// DoCloudToCloudAlignment
        /// </summary>
        /// <param name="refPoints"></param>
        /// <param name="movePoints"></param>
        /// <param name="offSurfaceFilterForPreciseAlign"></param>
        /// <param name="probeRadius"></param>
        /// <returns></returns>
        public CADAlignmentResults DoCloudToCloudAlignment(
            CancellationTokenSource cancelToken,
            List<NPoint> refPoints,
            List<NPoint> movePoints, 
            double offSurfaceFilterForPreciseAlign, 
            double probeRadius)
        {
            // Initialize results
            CADAlignmentResults value = new CADAlignmentResults();
            value.Success = false;

            // Check for null inputs
            if (refPoints == null || movePoints == null)
            {
                return value;
            }

            // Do Alignment
            ReshaperAlignment alignment = new ReshaperAlignment();

            try{
            double[] residuals = new double[8];
            NScalingTransform trans = new NScalingTransform();
            if (!alignment.DoCloudToCloudAlignment(refPoints, movePoints, trans, offSurfaceFilterForPreciseAlign, probeRadius, residuals, cancelToken))
            {
                return value;
            }

            value.Success = true;
            
            value.Result = trans;

            for (int i=0; i<8; i++) {
                logger.Debug(String.Format("(RSH)             Residuals {0} = {1}", i, residuals[i]));
            }

            value.Rms = residuals[1];
            value.Avg = residuals[3];
            value.Max = residuals[5];
            // Count adds both clouds, unlike the CAD path, which counts only the moving points.
            value.Count = refPoints.Count + movePoints.Count;

            return value;
            }
            catch(Exception e)
            {
                logger.Error(String.Format("CAUGHT: CADAlignmentResults DoCloudToCloudAlignment: {0}", e));
                value.Success = false;
                return value;
            }
        }

        /// <summary>
        /// DoMultiScanAlignment
        /// </summary>
        /// <param name="offSurfaceFilterForPreciseAlign"></param>
        /// <returns></returns>
        public CADAlignmentResults DoMultiScanAlignment(
            CancellationTokenSource cancelToken,
            List<NPoint>[] scans,
            double offSurfaceFilterForPreciseAlign)
        {
            // Initialize results
            CADAlignmentResults value = new CADAlignmentResults();
            value.Success = false;

            // Four residual slots per scan, the same size the aligner allocates for its SDK error
            // buffer, so the copy back into this array stays in bounds.
            int residualSize = scans.Length * 4;

            // Do Alignment
            ReshaperAlignment alignment = new ReshaperAlignment();

            try
            {
                double[] residuals = new double[residualSize];
                for(int i=0; i<residualSize; ++i)
                {
                    residuals[i] = 0;
                }
                value.MultiTrans = new List<NScalingTransform>();
                // MultiTrans receives one transform per scan, in the order of scans, when the
                // aligner succeeds.
                if (!alignment.DoMultiScanAlignment(scans, value.MultiTrans, offSurfaceFilterForPreciseAlign, residuals, cancelToken))
                {
                    return value;
                }

                // Residuals are laid out in blocks of scans.Length, and index 0 of each block is
                // skipped along with scans[0]. With three scans, Rms takes the largest absolute
                // value among slots 1 and 2, Avg among slots 4 and 5, and Max among slots 7 and 8,
                // and Count sums scans[1] and scans[2].
                for (int i=1; i<scans.Length; ++i) {
                    value.Rms = Math.Max(value.Rms, Math.Abs(residuals[i]));
                    value.Avg = Math.Max(value.Avg, Math.Abs(residuals[i + scans.Length]));
                    value.Max = Math.Max(value.Max, Math.Abs(residuals[i + scans.Length * 2]));
                    value.Count += scans[i].Count;
                }

                value.Success = true;
                return value;
            }
            catch (Exception e)
            {
                logger.Error(String.Format("CAUGHT: CADAlignmentResults DoMultiScanAlignment: {0}", e));
                value.Success = false;
                return value;
            }
        }

        /// <summary>
        /// Parameterless so the composition container, and the factory, can construct it.
        /// </summary>
        public CADAlignmentReshaper()
        {
        }

    }
}
