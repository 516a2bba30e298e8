using FennoVan.Core.Data.Primitives;
using Newtonsoft.Json;
using System;

namespace FennoVan.Communication.Messaging.Services.FeatureGeneration
{
    /// <summary>
    /// Event to notify that a CAD Feature was selected.
    /// </summary>
    /// <seealso cref="ServiceEvent" />
    [Serializable]
    public class CadFeatureSelectedEvent : ServiceEvent
    {
        /// <summary>
        /// The cad <see cref="Primitive"/> that was selected.
        /// </summary>
        public Primitive Feature { get; set; }

        /// <summary>
        /// Carries the selected CAD primitive itself, not its key.
        /// </summary>
        [JsonConstructor]
        public CadFeatureSelectedEvent(Primitive feature)
        {
            this.Feature = feature;
        }
    }
}
