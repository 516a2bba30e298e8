/*
 * Gives a sphere primitive a radius and mirrors it to and from the exchanged Sphere item. The
 * Radius setter stores the value and publishes a PropertyChangedEvent once IsInitialize is true.
 * OnPropertyChanged writes a radius from the channel straight into the backing field, so it is not
 * published back, then fires the local notification. Convert creates a new Sphere and fills it
 * through Map.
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
    /// Maps to the exchanged Sphere type; like MetrologyCircle, its values are published once the
    /// item is initialized and taken without publishing when they come from the channel.
    /// </summary>
    [Serializable]
    [LanreFen.FennoVan.Core.Attributes.TypeMapping(typeof(Sphere))]
    public class MetrologySphere : MetrologyPrimitive
    {
        public MetrologySphere(Guid id)
            : base(id)
        {
        }

        [JsonConstructor]
        public MetrologySphere()
        {
        }

        internal MetrologySphere(global::FennoVan.Core.Data.Item item, IMetrologyConverter converter, IPublisher publisher)
            : base(item, converter, publisher)
        {
            // If the item is not a Sphere, only the base constructors' values are taken and the
            // radius stays 0.
            Sphere data = item as Sphere;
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
            Sphere data = new Sphere();

            Map(data);

            return data;
        }

        internal override void Map(global::FennoVan.Core.Data.Item item)
        {
            // The base sets the actual/nominal type first; the radius is written only into a
            // Sphere.
            base.Map(item);

            Sphere data = item as Sphere;
            if (data != null)
            {
                data.Radius = Radius;
            }
        }

        internal override void OnPropertyChanged(string propertyName, object value)
        {
            // Unboxing needs a boxed double; other names go to the base class.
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
