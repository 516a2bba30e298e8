/*
 * Message announcing a new reporting mode: the measurement mode, the CAD extraction mode and
 * whether CAD extraction is enabled, all set together by the constructor.
 */
using FennoVan.Core.Data;
using FennoVan.Communication.Messaging.Services.FeatureGeneration;
using LanreFen.FennoVan.Core.Data;


namespace FennoVan.Communication.Messaging.Services.Reporting
{
    /// <summary>
    /// Sent when Reporting mode changes
    /// </summary>
    [System.Serializable]
    public class ReportingModeChangedEvent : ServiceEvent
    {
        public ReportingModeChangedEvent(MeasurementMode measurementMode, 
                                         CadExtractionMode extractionMode, 
                                         bool enableCadExtraction)
        {
            MeasurementMode  = measurementMode;
            ExtractionMode   = extractionMode;
            EnableCadExtraction = enableCadExtraction;
        }

        public MeasurementMode MeasurementMode { get; set; }

        public CadExtractionMode ExtractionMode { get; set; }

        /// <summary>
        /// This flag is kept apart from ExtractionMode, so a mode can be carried while extraction
        /// itself is off.
        /// </summary>
        public bool EnableCadExtraction { get; set; }
    }
}
