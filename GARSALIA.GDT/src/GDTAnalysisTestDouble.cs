using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Geometry;
// These should all be placeholders that don't do anything but exist so that GDTExtensions can function without having the STEP-Addin supply the proper items.
namespace GARSALIA.GDT {
    /// <summary>
    /// Placeholder analysis provider: every evaluation reports failure with a fixed message and
    /// performs no computation.
    /// </summary>
    internal class GDTAnalysisTestDouble : IGDTAnalysis {

        public GDTAnalysisTestDouble() {
        }


        /// <summary>
        /// Returns a results object with only ErrorMessages set; callers must check that field
        /// rather than assume results are populated.
        /// </summary>
        public GDTResults EvaluateGDT(GDTCheck primaryGDTCheck, List<GDTCheck> relatedGDTChecks, UnitsProfile units, GDTEvaluationMethods evalMethod) {
            GDTResults gdtRes = new GDTResults();
            gdtRes.ErrorMessages = "Not Implemented (Test Double)";
            return gdtRes;
        }


        /// <summary>
        /// Always returns false and leaves evalResult untouched, so callers must not read it.
        /// </summary>
        public bool EvaluateSimpleFormCheck(GDTSimpleFormCheckType checkType, IEnumerable<GDTMeasurement> measurements, GeometryBase nominalGeom, UnitsProfile units, GDTEvaluationMethods evalMethod, ref double evalResult, ref string errMsg) {
            errMsg = "Not Implemented (Test Double)";
            return false;
        }


        public void SetTranslationProvider(ITranslate translate) {
        }


        public void DumpProviderErrorStringsAsResx() {
        }
        
    }
}
