using System;
using FennoVan.Core.Data.Features.Behaviours;
using FennoVan.Core.Data.Primitives;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    /// <summary>
    /// Event to request the construction of a new preview frame.
    /// </summary>
    /// <seealso cref="ServiceEvent" />
    [Serializable]
    public class RequestConstructPreviewFrameEvent : BusinessEvent
    {
        /// <summary>
        /// The raw primary feature at this point.
        /// </summary>
        public Primitive Primary { get; set; }

        /// <summary>
        /// The raw secondary feature at this point.
        /// </summary>
        public Primitive Secondary { get; set; }

        /// <summary>
        /// The raw origin feature at this point.
        /// </summary>
        public Primitive Origin { get; set; }

        /// <summary>
        /// The behavior to be used in the constructed frame.
        /// </summary>
        public FrameBehaviour Behaviour { get; set; }

        /// <summary>
        /// Carries the raw primitives, not keys, so a preview frame can be built without stored
        /// items.
        /// </summary>
        [JsonConstructor]
        public RequestConstructPreviewFrameEvent(Primitive primary, Primitive secondary, Primitive origin, FrameBehaviour behaviour) : base(null)
        {
            Primary = primary;
            Secondary = secondary;
            Origin = origin;
            Behaviour = behaviour;
        }
    }
}
