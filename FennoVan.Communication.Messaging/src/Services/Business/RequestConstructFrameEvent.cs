using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;
using System;
using FennoVan.Core.Data.Features.Behaviours;

namespace FennoVan.Communication.Messaging.Services.Business
{
    /// <summary>
    /// Event to request the construction of a new frame.
    /// </summary>
    /// <seealso cref="ServiceEvent" />
    [Serializable]
    public class RequestConstructFrameEvent : BusinessEvent
    {
        /// <summary>
        /// The primary feature at this point.
        /// </summary>
        public BfKey Primary { get; set; }

        /// <summary>
        /// The secondary feature at this point.
        /// </summary>
        public BfKey Secondary { get; set; }

        /// <summary>
        /// The origin feature at this point.
        /// </summary>
        public BfKey Origin { get; set; }

        /// <summary>
        /// The behavior to be used in the constructed frame.
        /// </summary>
        public FrameBehaviour Behaviour { get; set; }


        /// <summary>
        /// Refers to stored features by key. The raw-primitive preview uses
        /// RequestConstructPreviewFrameEvent instead.
        /// </summary>
        [JsonConstructor]
        public RequestConstructFrameEvent(BfKey primary, BfKey secondary, BfKey origin, FrameBehaviour behaviour) : base(null)
        {
            this.Primary = primary;
            this.Secondary = secondary;
            this.Origin = origin;
            this.Behaviour = behaviour;
        }
    }
}
