/*
 * A service event carrying a CadExtractionMode and an EnablePickOnCad flag. Both are passed to the
 * constructor that Newtonsoft.Json uses for deserialization, and both stay settable.
 */
using FennoVan.Communication.Interfaces;
using FennoVan.Communication.Messaging.Services.FeatureGeneration;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.SnappingFrameGeneration
{
[System.Serializable]
public class SnappingFrameGenerationModeChangedEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public SnappingFrameGenerationModeChangedEvent (CadExtractionMode extractionMode, bool enablePickOnCad)
    {
        ExtractionMode = extractionMode;
        EnablePickOnCad = enablePickOnCad;
    }

        public CadExtractionMode ExtractionMode { get; set; }
        public bool EnablePickOnCad { get; set; }
    }
}
