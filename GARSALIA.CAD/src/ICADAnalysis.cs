using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.CAD
{
    public struct PointProjectionResult
    {
        public bool GotPoint;
        public NPoint ProjPoint;
        public bool GotNormal;
        public NPoint ProjNormal;
        public bool IsEdge;
        public CADModel Model;
        public string FeatPath;
    }

    public enum CADAnalysisErrorCode
    {
        None = 0,
        InvalidArgs = 1,
        MixedUnits = 2,
        FailedToCreateCADModelFromFaces = 3,
        FailedToLoadNewCADModel = 4,
    }


    [Serializable]
    public class PlaneModelIntersectBundle
    {
        [Serializable]
        public class Curve
        {
            /// <summary>
            /// Raise this on any change to the class, so that PostDeserialize can tell old
            /// serialized data from new.
            /// </summary>
            [NonSerialized] private const int codeSchema = 1; //increment this value up, whenever anything in this class changes!!

            private int schema = codeSchema;

            public IList<NVector> Points { get; set; }
            public GeometryBase ExtractedGeom { get; set; }

            public Curve()
            {
                Points = new List<NVector>();
            }

            /// <summary>
            /// this method is meant to fix up deep-copied and/or deserialized results after the fact..
            /// </summary>
            /// <returns>if true, something was fixed</returns>
            public bool PostDeserialize()
            {
                //if schema is greater than zero, it has already been fixed ie re-serialized
                if (schema < 1)
                {
                    NTransform frame = ExtractedGeom?.Frame;
                    if (frame != null)
                    {
                        bool retVal = frame.IsScaleNotOne();
                        frame.Normalize();
                        return retVal;
                    }
                }
                return false;
            }
        }

        public IList<Curve> Curves { get; set; }

        public PlaneModelIntersectBundle()
        {
            Curves = new List<Curve>();
        }

        /// <summary>
        /// Returns true if any curve's frame had a non-unit scale and was changed. A null curve
        /// list is left alone.
        /// </summary>
        public bool PostDeserialize()
        {
            if (Curves == null)
            {
                return false;
            }

            bool retVal = false;
            foreach (PlaneModelIntersectBundle.Curve c in Curves)
            {
                if (c.PostDeserialize())
                {
                    retVal = true;
                }
            }
            return retVal;
        }
    }

    public class PointProjectionResults
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public List<PointProjectionResult> Results { get; set; }

        /// <summary>
        /// Key is a tuple of Item1=CADModel, Item2=FeaturePathForSubassem_FaceIndex. Aka unique 
        /// face key.  Value is a list of loops (of segments) that represent each 3D face as they 
        /// pertain to 4.3 style section analysis SectionAnalysisFace
        /// </summary>
        public Dictionary<Tuple<CADModel, string>, System.Collections.Generic.List<System.Collections.Generic.List<NVector>>> FaceLoopMap { get; set; }

        public PlaneModelIntersectBundle PlaneModelIntersectResults { get; set; }

        public PointProjectionResults()
        {
            Success = false;
            ErrorMessage = "";
            Results = new List<PointProjectionResult>();
            FaceLoopMap = new Dictionary<Tuple<CADModel, string>, System.Collections.Generic.List<System.Collections.Generic.List<NVector>>>();
            // Stays null unless the analysis fills in plane intersection curves.
            PlaneModelIntersectResults = null;
        }
    }

    public interface ICADAnalysis
    {
        /// <summary>
        /// This is the max allowed CAD model geometry extract tolerance in inches.  Extract tolerance 
        /// (for a given unit) sets the max allowed curve segment curvature deviation.  Large values 
        /// (for tight radius) for this property could result in extraction taking a very long time.
        /// This can be set at any time for a given analysis object, but will not take effect until
        /// after a call to FlushCachedData so changes in the value are reflected when geometry is 
        /// re-extracted from the CAD model(s) during geometry/wireframe calculations.
        /// </summary>
        double GeomExtractMaxTolInches { get; set; }

        void FlushCachedData();

        void PrepareCADModelsForAnalysis(IEnumerable<CADModel> cadModels, CancellationTokenSource CancelToken);

        PointProjectionResults ProjectPointsToCADModels(
            IEnumerable<CADModel> cadModels,
            Plane intersectPlane,
            IEnumerable<NVector> pts,
            UnitsProfile ptsUnits,
            int numThreads,
            CancellationTokenSource cancelToken = null);

        /// <summary>
        /// Returns a model built from the given faces. The reason for any failure is reported
        /// through errCode.
        /// </summary>
        CADModel CreateCADModelFromFaces(IEnumerable<CADModelEntity> sourceFaces, out CADAnalysisErrorCode errCode);

    }
}
