/*
 * Records a key moved within a named list of the owner from OldIndex to NewIndex. For example,
 * moving the first element to third place gives OldIndex 0 and NewIndex 2.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class ListItemMovedEvent : ListChangedEvent
    {
        [JsonConstructor]
        public ListItemMovedEvent(BfKey itemId, string listName, BfKey item, int oldIndex, int newIndex, bool isUndoable = true) : base(itemId, listName)
        {
            this.Item = item;
            this.OldIndex = oldIndex;
            this.NewIndex = newIndex;
            // Applied after the base call, which used its default of true. All three fields have
            // public setters and can be changed later.
            this.IsUndoable = isUndoable;
        }

        [JsonProperty]
        public BfKey Item { get; set; }

        [JsonProperty]
        public int OldIndex { get; set; }

        [JsonProperty]
        public int NewIndex { get; set; }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
