using GARSALIA.Core;
using System;
using System.Runtime.Serialization;

namespace GARSALIA.Data.Metrology
{

    /// <summary>
    /// Settings for cutting cross sections; defaults come from SetDefaults both on construction and
    /// before deserialization, so fields missing from older streams keep those defaults.
    /// </summary>
    [Serializable]
    public class CrossSectionAnalysisSettings
    {
        public CrossSectionAnalysisSettings()
            : base ()
        {
            SetDefaults ();
        }

        public CrossSectionAnalysisSettings(CrossSectionAnalysisSettings source)
        {
            SetDefaults ();
            Set (source);
        }

        /// <summary>
        /// Tolerance is copied into the existing instance rather than replaced, so it must already
        /// be non-null; the copy constructor runs SetDefaults first for that reason.
        /// </summary>
        public void Set(CrossSectionAnalysisSettings source)
        {
            SectionThickness = source.SectionThickness;
            AutoRejectionSigma = source.AutoRejectionSigma;
            Tolerance.Set (source.Tolerance);
            MaxPointCountPerSection = source.MaxPointCountPerSection;
            SectionVoxelSize = source.SectionVoxelSize;
        }

        public double SectionThickness;

        public double AutoRejectionSigma;

        public ToleranceDouble Tolerance;

        public double SectionVoxelSize;

        public int MaxPointCountPerSection;

        // still used for deserializing older state
        double ErrorTolerance = double.MinValue;

        /// <summary>
        /// Runs before fields are read, so anything absent from the stream keeps these values
        /// instead of zero or null.
        /// </summary>
        [OnDeserializing]
        void SetDefaults(StreamingContext c = default(StreamingContext))
        {
            SectionThickness = 0.015;
            AutoRejectionSigma = 3;
            Tolerance = new ToleranceDouble (0.005);
            MaxPointCountPerSection = 5000;
            SectionVoxelSize = 0.04;
            ErrorTolerance = double.MinValue;
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext ctx)
        {
            // for import of the legacy setting format with a single Tolerance value.
            // if the ErrorTolerance field is loaded it will Not be the Min Double value, but will be some actual value by default so long
            // as the original/expected tolerance was not also the Min Double value.
            if (!ErrorTolerance.IsEqualWithinTolerance (double.MinValue))
            {
                // Tolerance will be the deserialized asymmetric tolerance, replace that by converting to a symmetric tolerance with the same error tolerance
                Tolerance.SetSymmetric (ErrorTolerance);
                // Reset to the sentinel so a later serialize and reload does not convert the
                // tolerance a second time.
                ErrorTolerance = double.MinValue;
            }

        }

    }
}
