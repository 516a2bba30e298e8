/*
 * Records one key removed from a named list of the owner. Index defaults to -1 when the caller
 * does not pass a position.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class ListItemRemovedEvent : ListChangedEvent
    {
        [JsonConstructor]
        public ListItemRemovedEvent(BfKey parentItemId, string listName, BfKey item, int index=-1, bool isUndoable = true) : base(parentItemId,listName)
        {
            this.Item = item;
            this.Index = index;
            this.IsUndoable = isUndoable;
        }

        [JsonProperty]
        public BfKey Item { get; }

        /// <summary>
        /// -1 means the position was not given. Any other value is stored without a range check.
        /// </summary>
        [JsonProperty]
        public int Index { get; }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
