/*
 * Records several keys added to a named list of the owner in one event, carrying the keys as a
 * sequence.
 */
using System;
using System.Collections.Generic;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class ListRangeAddedEvent : ListChangedEvent
    {
        [JsonConstructor]
        public ListRangeAddedEvent(BfKey itemId, string listName, IEnumerable<BfKey> items, bool isUndoable = true) : base(itemId, listName)
        {
            this.Items = items;
            this.IsUndoable = isUndoable;
        }

        /// <summary>
        /// Stored as passed, so a lazy sequence is evaluated again each time it is enumerated, for
        /// example during serialization.
        /// </summary>
        [JsonProperty]
        public IEnumerable<BfKey> Items { get; set; }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
