/*
 * Gives a primitive a length and keeps it in step with the exchanged Line item in both directions.
 * Setting Length stores it and, once IsInitialize is true, publishes a PropertyChangedEvent under
 * the name "Length". OnPropertyChanged takes the same name from the channel into the backing field
 * without publishing. Convert creates a new Line and fills it through Map after MetrologyPrimitive
 * has set its actual/nominal type.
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
    /// Maps to the exchanged Line type; like MetrologyCircle, its values are published once the
    /// item is initialized and taken without publishing when they come from the channel.
    /// </summary>
    [Serializable]
    [LanreFen.FennoVan.Core.Attributes.TypeMapping(typeof(Line))]
    public class MetrologyLine : MetrologyPrimitive
    {
        public MetrologyLine(Guid id)
            : base(id)
        {
        }

        [JsonConstructor]
        public MetrologyLine()
        {
        }

        internal MetrologyLine(global::FennoVan.Core.Data.Item item, IMetrologyConverter converter, IPublisher publisher)
            : base(item, converter, publisher)
        {
            // MetrologyCone and MetrologyCylinder pass their own items through here; for an item
            // that is not a Line the length stays 0.
            Line data = item as Line;
            if (data == null)
                return;

            _length = data.Length;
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

        internal override global::FennoVan.Core.Data.Item Convert()
        {
            Line data = new Line();

            Map(data);

            return data;
        }

        internal override void Map(global::FennoVan.Core.Data.Item item)
        {
            base.Map(item);

            Line data = item as Line;
            if (data != null)
            {
                data.Length = Length;
            }
        }

        internal override void OnPropertyChanged(string propertyName, object value)
        {
            if (propertyName.Equals(nameof(Length)))
            {
                // Unboxing needs a boxed double; any other boxed number throws
                // InvalidCastException.
                _length = (double)value;

                FirePropertyChanged(propertyName, value);
            }
            else
            {
                base.OnPropertyChanged(propertyName, value);
            }
        }
    }
}
