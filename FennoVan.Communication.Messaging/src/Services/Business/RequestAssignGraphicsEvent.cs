/*
 * Requests assigning the listed item keys to a target item; the list reference is stored as
 * passed, so later changes by the caller show through.
 */
using System;
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestAssignGraphicsEvent : BusinessEvent
    {
        [JsonConstructor]
        public RequestAssignGraphicsEvent(BfKey actOnItemId, List<BfKey> itemsToAssign) : base(actOnItemId)
        {
            ItemsToAssign = itemsToAssign;
        }

        public List<BfKey> ItemsToAssign
        {
            get;
            set;
        }
    }
}
