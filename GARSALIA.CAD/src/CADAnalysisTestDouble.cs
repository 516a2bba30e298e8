/*
 * Stub implementation of ICADAnalysis whose members do no work: point projection returns an empty
 * result object, model preparation and cache flushing are no-ops, and face-to-model creation
 * reports no error while returning null.
 */
using System.Collections.Generic;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.CAD
{
    internal class CADAnalysisTestDouble : ICADAnalysis
    {
        #region Constructors


        public CADAnalysisTestDouble()
        {

        }

        #endregion

        public double GeomExtractMaxTolInches { get; set; }

        
        public void FlushCachedData()
        {
            
        }

        public PointProjectionResults ProjectPointsToCADModels(IEnumerable<CADModel> cadModels, Plane intersectPlane,
            IEnumerable<NVector> pts, UnitsProfile ptsUnits,
            int numThreads, CancellationTokenSource cancelToken = null)
        {
            return new PointProjectionResults();
        }

        public void PrepareCADModelsForAnalysis(IEnumerable<CADModel> cadModels, CancellationTokenSource CancelToken)
        {
            
        }

        /// <summary>
        /// Callers must handle a null model even though errCode comes back as None, because this
        /// stub never builds one.
        /// </summary>
        public CADModel CreateCADModelFromFaces(IEnumerable<CADModelEntity> sourceFaces, out CADAnalysisErrorCode errCode)
        {
            errCode = CADAnalysisErrorCode.None;
            return null;
        }
    }
}
