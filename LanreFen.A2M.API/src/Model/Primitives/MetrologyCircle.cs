/*
 * Circle primitive whose radius publishes its changes once the circle is initialized; it maps to
 * and from Circle. Loading from a Circle item fills the radius field directly, and
 * OnPropertyChanged applies an incoming "Radius" without publishing, passing other names to the
 * base class.
 */
using System;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Primitives;
using LanreFen.A2M.API.Model;
using LanreFen.A2M.API.Interfaces;
using Newtonsoft.Json;

namespace LanreFen.A2M.API.Model.Primitives
{
    [Serializable]
    [LanreFen.FennoVan.Core.Attributes.TypeMapping(typeof(Circle))]
    public class MetrologyCircle : MetrologyPrimitive
    {
        public MetrologyCircle(Guid id)
            : base(id)
        {
        }

        [JsonConstructor]
        public MetrologyCircle()
        {
        }

        internal MetrologyCircle(global::FennoVan.Core.Data.Item item, IMetrologyConverter converter, IPublisher publisher)
            : base(item, converter, publisher)
        {
            Circle circle = item as Circle;
            if(circle == null)
                return;

            _radius = circle.Radius;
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
            Circle circle = new Circle();

            Map(circle);

            return circle;
        }

        internal override void Map(global::FennoVan.Core.Data.Item item)
        {
            base.Map(item);

            Circle circle = item as Circle;
            if (circle != null)
            {
                circle.Radius = Radius;
                // Every mapped circle gets the diameter-dimension visibility style, whatever it
                // had before.
                circle.VisibilityStyle = VisibilityStyle.DiameterDimension;
            }
        }

        internal override void OnPropertyChanged(string propertyName, object value)
        {
            // The value is unboxed as double, so a boxed int such as 5 throws
            // InvalidCastException, while 5.0 sets the radius to 5.0 and raises PropertyChanged.
            if (propertyName.Equals("Radius"))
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
