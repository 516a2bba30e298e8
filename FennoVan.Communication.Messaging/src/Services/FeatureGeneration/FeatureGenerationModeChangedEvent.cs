/*
 * Service event announcing the current feature generation settings: the generation mode, the CAD
 * extraction mode, and two switches for CAD picking and flange feature mode.
 */
using Newtonsoft.Json;
using System;

namespace FennoVan.Communication.Messaging.Services.FeatureGeneration
{
    [Serializable]
    public class FeatureGenerationModeChangedEvent : ServiceEvent
    {
        /// <summary>
        /// The <see cref="FeatureGenerationMode"/>.
        /// </summary>
        public FeatureGenerationMode Mode { get; set; }
        /// <summary>
        /// The <see cref="CadExtractionMode"/>.
        /// </summary>
        public CadExtractionMode ExtractionMode { get; set; }

        /// <summary>
        /// Whether interaction with the Cad is enabled.
        /// </summary>
        public bool EnablePickOnCad { get; set; }

        public bool EnableFlangeFeatureMode { get; set; }


        /// <summary>
        /// The parameter names match the property names, so Json.NET can pass each serialized value
        /// back through this constructor. The order of the assignments has no effect because each
        /// property is independent.
        /// </summary>
        [JsonConstructor]
        public FeatureGenerationModeChangedEvent(FeatureGenerationMode mode, CadExtractionMode extractionMode, bool enablePickOnCad, bool enableFlangeFeatureMode)
        {
            this.Mode = mode;
            EnablePickOnCad = enablePickOnCad;
            EnableFlangeFeatureMode = enableFlangeFeatureMode;
            ExtractionMode = extractionMode;
        }
    }
}
