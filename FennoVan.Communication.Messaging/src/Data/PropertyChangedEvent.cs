/*
 * Reports a change of one named property on an item, with the old and new values held as plain
 * objects.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class PropertyChangedEvent : DataEvent
    {
        [JsonConstructor]
        public PropertyChangedEvent(BfKey itemId, string propertyName, object oldValue, object newValue, bool isUndoable = true) : base(itemId, isUndoable: true)
        {
            this.PropertyName = propertyName;
            this.OldValue = oldValue;
            this.NewValue = newValue;
            // Replaces the true passed to the base constructor with the caller's choice.
            this.IsUndoable = isUndoable;
        }

        /// <summary>
        /// Shorter form with no old value: OldValue is null and the event is never undoable.
        /// </summary>
        public PropertyChangedEvent(BfKey itemId, string propertyName, object newValue) : base(itemId, isUndoable: true)
        {
            this.PropertyName = propertyName;
            this.OldValue = null;
            this.NewValue = newValue;
            this.IsUndoable = false;
        }

        /// <summary>
        /// Unlike the payload properties of most other events here, these three carry no
        /// JsonProperty attribute.
        /// </summary>
        public string PropertyName { get; set; }

        public object OldValue { get; set; }

        public object NewValue { get; set; }

        public override int GetHashCode()
        {
            // The hash covers only ItemId and PropertyName. Two changes of the same property on
            // the same item are therefore Equal whatever their values. PropertyName must not be
            // null here.
            return this.ItemId.GetHashCode() * 23 + this.PropertyName.GetHashCode();
        }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        public override string ToString()
        {
            return $"[DATAEVENT]:\t\"{this.GetType().Name}\"\t PropertyName: \"{this.PropertyName}\"\t Id: \"{this.ItemId}\"";
        }
    }
}
