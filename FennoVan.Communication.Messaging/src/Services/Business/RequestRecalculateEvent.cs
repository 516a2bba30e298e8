/*
 * Requests recalculating the item identified by ActOnItemId; Newtonsoft rebuilds the event through
 * the marked constructor.
 */
using FennoVan.Core.Data.Cell;
using FennoVan.Core.Data.Tools;
using LanreFen.FennoVan.Core.Data;
using System;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestRecalculateEvent : BusinessEvent
    {
        [JsonConstructor]
        public RequestRecalculateEvent(BfKey actOnItemId) : base(actOnItemId)
        {

        }
    }
}
