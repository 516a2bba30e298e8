/*
 * Base for request-reply messages: ResponseId pairs a request with its reply, and IsResponse tells
 * the two apart, since both share one type.
 */
using System;

namespace FennoVan.Communication.Messaging.Services.RequestResponse
{
    [System.Serializable]
    public abstract class RequestResponseEvent : ServiceEvent
    {
        [Newtonsoft.Json.JsonConstructor]
        protected RequestResponseEvent(Guid responseId)
        {
            ResponseId = responseId;
        }

        public Guid ResponseId { get; set; }

        /// <summary>
        /// true if this is a response message
        /// </summary>
        public bool IsResponse { get; set; }
    }
}
