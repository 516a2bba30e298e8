/*
 * Abstract base for requests that act on one item: the item key and an optional request Guid are
 * fixed at construction and exposed read-only.
 */
using LanreFen.FennoVan.Core.Data;
using System;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public abstract class BusinessEvent: ServiceEvent
    {
        [JsonConstructor]
        protected BusinessEvent(BfKey actOnItemId, Guid? requestId = null)
        {
            ActOnItemId = actOnItemId;
            RequestId = requestId;
        }

        [JsonProperty]
        public Guid? RequestId { get; }

        [JsonProperty]
        public BfKey ActOnItemId { get; }

        /// <summary>
        /// Gets the String representation.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            // Uses the runtime type's name, so a subclass prints as [BUSINESSEVENT]:
            // "RequestDeleteEvent" ActOnId: followed by the key; RequestId is not shown.
            return string.Format("[BUSINESSEVENT]:\t\"{0}\"\tActOnId: \"{1}\"", GetType().Name, ActOnItemId);
        }
    }
}
