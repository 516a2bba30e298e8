/*
 * Base for data-channel events that name one item by its BfKey and route on the Data channel. Each
 * event dispatches through a visitor and compares with other events by hash code.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public abstract class DataEvent: DataChannelEvent
    {
        [JsonConstructor]
        protected DataEvent(BfKey key, bool isUndoable = true)
        {
            this.ItemId = key;
            this.IsUndoable = isUndoable;
        }

        [JsonProperty]
        public BfKey ItemId { get; set; }

        public override Channel Channel => Channel.Data;

        /// <summary>
        /// Subclasses override Accept so that the visitor overload for their own type is chosen.
        /// This base version calls the DataEvent overload.
        /// </summary>
        public virtual T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        public override bool Equals(object obj)
        {
            var dataEvent = obj as DataEvent;
            if (dataEvent == null)
            {
                return false;
            }
            else
            {
                // Two DataEvents are equal when their GetHashCode values match, so whatever hash a
                // subclass returns decides equality. A null or non-DataEvent argument is never
                // equal.
                return GetHashCode() == dataEvent.GetHashCode();
            }
        }

        public override string ToString()
        {
            return $"[DATAEVENT]:\t\"{this.GetType().Name}\"\t Id: \"{this.ItemId}\"";
        }
    }
}
