/*
 * Requests loading items into a target item; the sequence is stored as passed and not enumerated
 * here, so a lazy query runs each time a reader enumerates it.
 */
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestLoadEvent : BusinessEvent
    {
        [JsonConstructor]
        public RequestLoadEvent(BfKey actoOnItem, IEnumerable<Item> itemsToLoad) : base(actoOnItem)
        {
            ItemsToLoad = itemsToLoad;
        }

        public IEnumerable<Item> ItemsToLoad
        {
            get;
            set;
        }
    }
}
