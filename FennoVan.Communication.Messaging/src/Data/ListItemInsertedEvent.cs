/*
 * Records one key inserted into a named list of the owner at Index. No range check is made on
 * Index.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class ListItemInsertedEvent : ListChangedEvent
    {
        [JsonConstructor]
        public ListItemInsertedEvent(BfKey itemId, string listName, BfKey item, int index, bool isUndoable = true) : base(itemId, listName)
        {
            this.Item = item;
            this.Index = index;
            this.IsUndoable = isUndoable;
        }

        [JsonProperty]
        public BfKey Item { get; }

        /// <summary>
        /// Unlike Item, Index has a public setter and can be changed after construction.
        /// </summary>
        [JsonProperty]
        public int Index { get; set; }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
