/*
 * Records one key added to a named list. Item is the added element's key, and ItemId is the
 * owner's key.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class ListItemAddedEvent : ListChangedEvent
    {
        [JsonConstructor]
        public ListItemAddedEvent(BfKey itemId, string listName, BfKey item, bool isUndoable = true) : base(itemId, listName)
        {
            this.Item = item;
            // Applied after the base call, which used its default of true.
            this.IsUndoable = isUndoable;
        }

        [JsonProperty]
        public BfKey Item { get; }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
