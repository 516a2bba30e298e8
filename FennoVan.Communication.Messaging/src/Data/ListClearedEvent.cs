/*
 * Records that a named list of an owner item was emptied, listing the keys it held.
 */
using System;
using System.Collections.Generic;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class ListClearedEvent : ListChangedEvent
    {
        [JsonConstructor]
        public ListClearedEvent(BfKey parentItemId, string listName, IEnumerable<BfKey> items, bool isUndoable = true) : base(parentItemId, listName)
        {
            this.Items = items;
            // The base call uses its default of true, so this assignment is what applies the
            // caller's isUndoable value.
            this.IsUndoable = isUndoable;
        }

        /// <summary>
        /// Stored as passed, so a lazy sequence is evaluated again each time it is enumerated.
        /// </summary>
        [JsonProperty]
        public IEnumerable<BfKey> Items { get; }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
