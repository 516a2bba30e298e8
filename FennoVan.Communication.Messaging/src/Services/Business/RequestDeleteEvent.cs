/*
 * Requests deleting one item; unlike the other requests here, each instance gets a fresh random
 * RequestId from Guid.NewGuid.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestDeleteEvent : BusinessEvent
    {
        [JsonConstructor]
        public RequestDeleteEvent(BfKey itemId) : base(itemId, Guid.NewGuid())
        {
        }
    }
}
