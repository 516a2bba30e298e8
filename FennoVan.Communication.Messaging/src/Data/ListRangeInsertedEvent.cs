/*
 * Records several keys inserted into a named list of the owner, starting at Index.
 */
using System;
using System.Collections.Generic;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class ListRangeInsertedEvent : ListChangedEvent
    {
        [JsonConstructor]
        public ListRangeInsertedEvent(BfKey itemId, string listName, IEnumerable<BfKey> items, int index, bool isUndoable = true) : base(itemId, listName)
        {
            this.Items = items;
            this.Index = index;
            this.IsUndoable = isUndoable;
        }

        [JsonProperty]
        public IEnumerable<BfKey> Items { get; set; }

        /// <summary>
        /// Position of the first inserted key. Like Items, it is stored without a check and can be
        /// changed after construction.
        /// </summary>
        [JsonProperty]
        public int Index { get; set; }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
