using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using System;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Most basic settings class for all constructions. Derived classes have more params.
    /// </summary>
    [Serializable]
    public class GeometryConstructionBehaviorSettings : ConstructionBehaviorSettings
    {
        private string _datumLabel = null;
        public string DatumLabel
        {
            get => _datumLabel;
            set => _datumLabel = value;
        }

        private bool attemptAutoNominalExtract = true;

        /// <summary>
        /// Whether we are allowing nominal extraction, and will be scanning CAD for nominals.
        /// </summary>
        public bool AttemptAutoNominalExtract
        {
            get => attemptAutoNominalExtract;
            set => attemptAutoNominalExtract = value;
        }

        private GeometryConstructionCloudExtractionSettings cloudExtractionSettings = new GeometryConstructionCloudExtractionSettings();

        public GeometryConstructionCloudExtractionSettings CloudExtractionSettings
        {
            // Lazily recreated if null, for example after deserializing older data that lacked the
            // field.
            get => cloudExtractionSettings ?? (cloudExtractionSettings = new GeometryConstructionCloudExtractionSettings()); set => cloudExtractionSettings = value;
        }

        private GeometryConstructionFitToCloudSettings fitToCloudSettings = new GeometryConstructionFitToCloudSettings();

        public GeometryConstructionFitToCloudSettings FitToCloudSettings
        {
            get => fitToCloudSettings ?? (fitToCloudSettings = new GeometryConstructionFitToCloudSettings()); set => fitToCloudSettings = value;
        }

        public override void SetTolerances(double fitTolerance, double extractionTolerance)
        {
            base.SetTolerances(fitTolerance, extractionTolerance);

            // The extraction tolerance is also copied into the cloud extraction settings so both
            // stay in step.
            CloudExtractionSettings.Tolerance = extractionTolerance;
        }

        public override void Set(ConstructionBehaviorSettings source)
        {
            base.Set(source);

            if (source is GeometryConstructionBehaviorSettings s)
            {
                // Only the datum label is copied here; the extraction and fit-to-cloud settings
                // objects are not copied by this method.
                this.DatumLabel = s.DatumLabel;  // this is used for gui-binding and for making gdt check strings that include the same font for the datum..
            }
        }
    }

    /// <summary>
    /// Settings used when fitting a feature to a cloud.
    /// </summary>
    [Serializable]
    public class GeometryConstructionFitToCloudSettings
    {
        public int MaxPointsToFit = 2000;
        public double OutlierSigmaTolerance = 3;
    }

    [Serializable]
    public class GeometryConstructionCloudExtractionSettings
    {
        public bool Automatic = true;
        public double Tolerance = 0.01;

        public virtual void SetParametersAutomatically(GeometryBase nominal)
        {
            // Base version changes nothing; derived settings override to tune parameters from the
            // nominal.
            return;
        }

        public virtual void ApplyToExtractionClassParameters(GARSALIA.Fitting.Geometry.GeometryExtraction extractor)
        {
            extractor.ExtractionTolerance = Tolerance;
        }
    }
}
