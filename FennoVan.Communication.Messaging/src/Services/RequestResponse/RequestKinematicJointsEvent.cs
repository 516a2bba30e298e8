/*
 * Request for the joints of a component; each request gets a new ResponseId, and the reply fills
 * Joints, which stays null until it is assigned.
 */
using System;
using FennoVan.Core;
using FennoVan.Core.Data;
using Newtonsoft.Json;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Communication.Messaging.Services.RequestResponse
{
    [System.Serializable]
    public class RequestKinematicJointsEvent : RequestResponseEvent
    {
        [JsonConstructor]
        public RequestKinematicJointsEvent(BfKey componentId)
            : base(Guid.NewGuid())
        {
            ComponentId = componentId;
        }

        public BfKey ComponentId { get; set; }

        public System.Collections.Generic.List<BfKey> Joints { get; set; }
    }
}
