using FennoVan.Core.Data.Primitives;
using Newtonsoft.Json;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    /// <summary>
    /// Event to request the construction of a new feature.
    /// </summary>
    /// <seealso cref="ServiceEvent" />
    [Serializable]
    public class RequestConstructFeatureEvent : BusinessEvent
    {
        /// <summary>
        /// The raw feature at this point.
        /// </summary>
        public Primitive Feature1 { get; set; }

        /// <summary>
        /// The second raw feature at this point.
        /// </summary>
        public Primitive Feature2 { get; set; }

        public ConstructionMode ConstructionMode { get; set; }

        /// <summary>
        /// Passes null as the base item id, so the features travel in this event and not as a key.
        /// </summary>
        [JsonConstructor]
        public RequestConstructFeatureEvent(Primitive feature1, Primitive feature2, ConstructionMode constructionMode) : base(null)
        {
            this.Feature1 = feature1;
            this.Feature2 = feature2;
            this.ConstructionMode = constructionMode;
        }
    }
}
