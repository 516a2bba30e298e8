/*
 * Announces a new alignment mode together with the CAD extraction mode and the single-constraint
 * flag. Newtonsoft rebuilds the event through the marked constructor, matching JSON property names
 * to the parameter names.
 */
using System;
using FennoVan.Communication.Messaging.Services.FeatureGeneration;
using FennoVan.Core.Data.Primitives;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Alignment
{
    [Serializable]
    public class AlignmentModeChangedEvent : ServiceEvent
    {
        [JsonConstructor]
        public AlignmentModeChangedEvent(CadExtractionMode extractionMode, AlignmentMode mode, bool singleConstraint)
        {
            ExtractionMode = extractionMode;
            Mode = mode;
            SingleConstraint = singleConstraint;
        }
        public CadExtractionMode ExtractionMode
        {
            get;
            set;
        }

        public AlignmentMode Mode
        {
            get;
            set;
        }

        public bool SingleConstraint
        {
            get;
            set;
        }
    }
}
