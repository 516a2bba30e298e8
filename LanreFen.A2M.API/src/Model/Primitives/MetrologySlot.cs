/*
 * Gives a slot primitive a length, a width and a slot type, and mirrors them to and from the
 * exchanged Slot item. Each setter stores its value and publishes a PropertyChangedEvent only when
 * IsInitialize is true. OnPropertyChanged accepts the same names from the channel, writes the
 * backing fields without publishing, then fires the local notification. Convert builds a new Slot
 * and fills it through Map after the base has set the actual/nominal type. Because it derives from
 * MetrologyPrimitive directly, Length here is its own, not MetrologyLine's.
 */
using System;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Core.Data.Primitives;
using LanreFen.A2M.API.Interfaces;
using Newtonsoft.Json;

namespace LanreFen.A2M.API.Model.Primitives
{
    /// <summary>
    /// Maps to the exchanged Slot type; like MetrologyCircle, its values are published once the
    /// item is initialized and taken without publishing when they come from the channel.
    /// </summary>
    [Serializable]
    [LanreFen.FennoVan.Core.Attributes.TypeMapping(typeof(Slot))]
    public class MetrologySlot : MetrologyPrimitive
    {
        public MetrologySlot(Guid id)
            : base(id)
        {
        }

        [JsonConstructor]
        public MetrologySlot()
        {
        }

        internal MetrologySlot(global::FennoVan.Core.Data.Item item, IMetrologyConverter converter, IPublisher publisher)
            : base(item, converter, publisher)
        {
            // A non-Slot item leaves length and width at 0 and the type at the enum's default
            // value.
            Slot data = item as Slot;
            if (data == null)
                return;

            _length = data.Length;
            _width = data.Width;
            _type = data.SlotType;
        }

        private double _length;

        public double Length
        {
            get => _length;
            set
            {
                _length = value;

                if (IsInitialize)
                    _publisher.Publish(new PropertyChangedEvent(Id, nameof(Length), value));
            }
        }

        private double _width;

        public double Width
        {
            get => _width;
            set
            {
                _width = value;

                if (IsInitialize)
                    _publisher.Publish(new PropertyChangedEvent(Id, nameof(Width), value));
            }
        }

        private SlotType _type;

        public SlotType Type
        {
            get => _type;
            set
            {
                _type = value;

                // The event carries the name "SlotType" rather than "Type", which matches both the
                // exchanged property and the name OnPropertyChanged checks below.
                if (IsInitialize)
                    _publisher.Publish(new PropertyChangedEvent(Id, nameof(Slot.SlotType), value));
            }
        }

        internal override global::FennoVan.Core.Data.Item Convert()
        {
            Slot data = new Slot();

            Map(data);

            return data;
        }

        internal override void Map(global::FennoVan.Core.Data.Item item)
        {
            base.Map(item);

            Slot data = item as Slot;
            if (data != null)
            {
                data.Length = Length;
                data.Width = Width;
                data.SlotType = Type;
            }
        }

        internal override void OnPropertyChanged(string propertyName, object value)
        {
            // Length and Width are unboxed, so they need boxed doubles; the slot type is converted
            // instead, and unmatched names go to the base class.
            if (propertyName.Equals(nameof(Length)))
            {
                _length = (double)value;

                FirePropertyChanged(propertyName, value);
            }
            else if (propertyName.Equals(nameof(Width)))
            {
                _width = (double)value;

                FirePropertyChanged(propertyName, value);
            }
            else if (propertyName.Equals(nameof(Slot.SlotType)))
            {
                // An enum read back from the channel may arrive as a number.
                _type = (SlotType)System.Convert.ToInt32(value);

                // Listeners receive the incoming value, not the converted enum, so it may still be
                // a number.
                FirePropertyChanged(propertyName, value);
            }
            else
            {
                base.OnPropertyChanged(propertyName, value);
            }
        }
    }
}
