/*
 * Request about the dependencies of one or more items, answered through the HasDependencies flag,
 * which defaults to false.
 */
using System;
using System.Collections.Generic;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Library;
using Newtonsoft.Json;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Communication.Messaging.Services.RequestResponse
{
    [System.Serializable]
    public class RequestNonChildItemDependenciesEvent : RequestResponseEvent
    {
        public RequestNonChildItemDependenciesEvent(BfKey itemId)
            : base(Guid.NewGuid())
        {
            // A single key becomes a one-element list, the same shape that the list constructor
            // takes.
            ItemIds = new System.Collections.Generic.List<BfKey>{itemId};
        }

        [JsonConstructor]
        public RequestNonChildItemDependenciesEvent(List<BfKey> itemIds)
            : base(Guid.NewGuid())
        {
            // The list is stored as passed, without copying.
            ItemIds = itemIds;
        }

        public List<BfKey> ItemIds { get; set; }

        public bool HasDependencies { get; set; }
    }


}
