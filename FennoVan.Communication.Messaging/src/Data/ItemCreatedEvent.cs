/*
 * Announces a new item, carrying the whole Item and taking ItemId from item.Id, so item must not
 * be null.
 */
using System;
using FennoVan.Communication.Interfaces;
using FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class ItemCreatedEvent : DataEvent
    {
        [JsonConstructor]
        public ItemCreatedEvent(Item item) : base(item.Id, isUndoable: true)
        {
            this.Item = item;
        }

        [JsonProperty]
        public Item Item { get; }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        /// <summary>
        /// Adds the concrete Item type name between the event name and the id, so Item must be
        /// non-null here.
        /// </summary>
        public override string ToString()
        {
            return $"[DATAEVENT]:\t\"{this.GetType().Name}\"\t Type: \"{this.Item.GetType().Name}\"\t Id: \"{this.ItemId}\"";
        }
    }
}
