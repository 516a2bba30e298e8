/*
 * Reports a change of CAD extraction mode for attach-frame generation and whether picking on the
 * CAD model is enabled. Newtonsoft restores both values through the marked constructor.
 */
using System;
using FennoVan.Communication.Messaging.Services.FeatureGeneration;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.AttachFrameGeneration
{
    [Serializable]
    public class AttachFrameGenerationModeChangedEvent : ServiceEvent
    {
        [JsonConstructor]
        public AttachFrameGenerationModeChangedEvent(CadExtractionMode extractionMode, bool enablePickOnCad)
        {
            ExtractionMode = extractionMode;
            EnablePickOnCad = enablePickOnCad;
        }
        public CadExtractionMode ExtractionMode
        {
            get;
            set;
        }

        public bool EnablePickOnCad
        {
            get;
            set;
        }

    }
}
