/*
 * Adds a radius to the length inherited from MetrologyLine and mirrors it to and from the
 * exchanged Cylinder item. The Radius setter publishes a PropertyChangedEvent only once
 * IsInitialize is true. OnPropertyChanged takes a radius from the channel into the backing field
 * without publishing it back. Convert builds a new Cylinder and fills it through Map.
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
    /// Maps to the exchanged Cylinder type; like MetrologyCircle, its values are published once the
    /// item is initialized and taken without publishing when they come from the channel.
    /// </summary>
    [Serializable]
    [LanreFen.FennoVan.Core.Attributes.TypeMapping(typeof(Cylinder))]
    public class MetrologyCylinder : MetrologyLine
    {
        public MetrologyCylinder(Guid id)
            : base(id)
        {
        }

        [JsonConstructor]
        public MetrologyCylinder()
        {
        }

        internal MetrologyCylinder(global::FennoVan.Core.Data.Item item, IMetrologyConverter converter, IPublisher publisher)
            : base(item, converter, publisher)
        {
            // An item that is not a Cylinder keeps only what the base constructors read, and the
            // radius stays 0.
            Cylinder data = item as Cylinder;
            if (data == null)
                return;

            _radius = data.Radius;
        }

        private double _radius;

        public double Radius
        {
            get => _radius;
            set
            {
                _radius = value;

                if (IsInitialize)
                    _publisher.Publish(new PropertyChangedEvent(Id, nameof(Radius), value));
            }
        }

        internal override global::FennoVan.Core.Data.Item Convert()
        {
            Cylinder data = new Cylinder();

            Map(data);

            return data;
        }

        internal override void Map(global::FennoVan.Core.Data.Item item)
        {
            // The base mapping runs first for the inherited fields; the radius is written only
            // when the item is a Cylinder.
            base.Map(item);

            Cylinder data = item as Cylinder;
            if (data != null)
            {
                data.Radius = Radius;
            }
        }

        internal override void OnPropertyChanged(string propertyName, object value)
        {
            // Any other name, Length included, goes to MetrologyLine's handler; the unbox needs a
            // boxed double.
            if (propertyName.Equals(nameof(Radius)))
            {
                _radius = (double)value;

                FirePropertyChanged(propertyName, value);
            }
            else
            {
                base.OnPropertyChanged(propertyName, value);
            }
        }
    }
}
