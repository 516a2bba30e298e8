/*
 * Cone cloud extraction settings that carry one linear edge offset. The offset is read from an
 * extractor built on the nominal, and it is copied into a ConeExtraction only in manual mode.
 */
using System;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class ConeCloudExtractionSettings : GeometryConstructionCloudExtractionSettings
    {
        public double LinearOffset = 0.1;

        /// <summary>
        /// A nominal that is not a Cone leaves LinearOffset at its current value; otherwise the
        /// offset becomes the one a fresh ConeExtraction computes for it.
        /// </summary>
        public override void SetParametersAutomatically(GeometryBase nominal)
        {
            base.SetParametersAutomatically(nominal);

            if (!(nominal is Cone radial))
            {
                return;
            }
            var extractor = new ConeExtraction(radial);
            LinearOffset = extractor.edgeLinearOffset;
        }
        public override void ApplyToExtractionClassParameters(GeometryExtraction extractor)
        {
            base.ApplyToExtractionClassParameters(extractor);

            // When Automatic is set, the extractor keeps its own offset and the stored one is not
            // applied.
            if (extractor is ConeExtraction myExtractor && !Automatic)
            {
                myExtractor.edgeLinearOffset = LinearOffset;
            }
        }
    }
}
