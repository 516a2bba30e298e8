/*
 * Holds one shared, publicly replaceable feature extraction provider, which the static constructor
 * sets to a test double.
 */
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Fitting.Geometry
{
    public static class FeatureExtractionProviderInstance
    {
        public static IFeatureExtractionProvider featureExtractionProvider;

        static FeatureExtractionProviderInstance()
        {
            featureExtractionProvider = new FeatureExtractionProviderTestDouble();
        }
    }
}
