/*
 * Announces a removed item, keeping the whole Item alongside its key. ItemId comes from item.Id,
 * so item must not be null.
 */
using System;
using FennoVan.Communication.Interfaces;
using FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class ItemDeletedEvent : DataEvent
    {
        [JsonConstructor]
        public ItemDeletedEvent(Item item) : base(item.Id, isUndoable: true)
        {
            this.Item = item;
        }

        [JsonProperty]
        public Item Item { get; }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
