/*
 * Records the replacement of the element at Index in a named list of the owner, keeping both the
 * OldItem and NewItem keys.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class ListItemSetEvent : ListChangedEvent
    {
        [JsonConstructor]
        public ListItemSetEvent(BfKey itemId, string listName, BfKey oldItem, BfKey newItem, int index, bool isUndoable = true) : base(itemId, listName)
        {
            this.NewItem = newItem;
            this.OldItem = oldItem;
            this.Index = index;
            this.IsUndoable = isUndoable;
        }

        [JsonProperty]
        public BfKey NewItem { get; set; }

        [JsonProperty]
        public BfKey OldItem { get; set; }

        [JsonProperty]
        public int Index { get; set; }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
