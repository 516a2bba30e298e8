/*
 * Hands out single instances of the Reshaper meshing operations and feature-extraction helpers,
 * each created once when its factory type is initialised and returned behind its interface.
 */
using GARSALIA.Core;
using GARSALIA.Fitting.Geometry;

namespace GARSALIA.Meshing.Reshaper
{
    public class MeshingOperationsFactoryReshaper
    {
        /// <summary>
        /// Every GetInstance call returns this same object, so callers share its Init and Dispose
        /// state.
        /// </summary>
        private static readonly ReshaperMeshingOperations Instance = new ReshaperMeshingOperations();
        public static IMeshingOperations GetInstance()
        {
            return Instance;
        }
    }

    public class FeatureExtractionProviderFactoryReshaper
    {
        private static readonly ReshaperFeatureExtractionHelpers Instance = new ReshaperFeatureExtractionHelpers();
        public static IFeatureExtractionProvider GetInstance()
        {
            return Instance;
        }
    }
}
