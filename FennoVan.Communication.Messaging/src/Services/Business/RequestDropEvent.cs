/*
 * Requests dropping a list of items onto a target item at a given position, with Clone false by
 * default. ListName is set only through its setter and starts null.
 */
using System;
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestDropEvent : BusinessEvent
    {
        [JsonConstructor]
        public RequestDropEvent(BfKey actOnItemId, List<BfKey> dropItems, DropPosition position, bool clone = false)
        : base(actOnItemId)
        {
            Clone = clone;
            // Stores the caller's list reference rather than a copy.
            DropItems = dropItems;
            Position = position;
        }

        public bool Clone
        {
            get;
            set;
        }

        public List<BfKey> DropItems
        {
            get;
            set;
        }

        public DropPosition Position
        {
            get;
            set;
        }

        public string ListName
        {
            get;
            set;
        }
    }
}
