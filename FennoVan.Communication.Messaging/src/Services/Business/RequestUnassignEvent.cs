/*
 * Requests unassigning the item identified by ActOnItemId; Newtonsoft rebuilds the event through
 * the marked constructor.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestUnassignEvent : BusinessEvent
    {
        [JsonConstructor]
        public RequestUnassignEvent(BfKey actOnItemId)
            : base(actOnItemId)
        {
        }
    }
}
