/*
 * Holds a cone's inside angle and its top and bottom radii, on top of the length inherited from
 * MetrologyLine, and keeps them in step with the exchanged Cone item in both directions. Each
 * local setter stores its value and publishes a PropertyChangedEvent once IsInitialize is true.
 * Changes from the channel come in through OnPropertyChanged, which writes the backing fields
 * directly so they are not published back. Convert builds a new Cone and fills it through Map,
 * which lets the base classes write their fields first.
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
    /// Maps to the exchanged Cone type; like MetrologyCircle, its values are published once the
    /// item is initialized and taken without publishing when they come from the channel.
    /// </summary>
    [Serializable]
    [LanreFen.FennoVan.Core.Attributes.TypeMapping(typeof(Cone))]
    public class MetrologyCone : MetrologyLine
    {
        public MetrologyCone(Guid id)
            : base(id)
        {
        }

        [JsonConstructor]
        public MetrologyCone()
        {
        }

        internal MetrologyCone(global::FennoVan.Core.Data.Item item, IMetrologyConverter converter, IPublisher publisher)
            : base(item, converter, publisher)
        {
            // The base constructors have already run; an item that is not a Cone leaves all three
            // values at 0.
            Cone data = item as Cone;
            if (data == null)
                return;

            // Writing the backing fields instead of the setters means building from a channel item
            // publishes nothing.
            _angleInside = data.AngleInside;
            _topRadius = data.TopRadius;
            _bottomRadius = data.BottomRadius;
        }

        private double _angleInside;

        public double AngleInside
        {
            get => _angleInside;
            set
            {
                _angleInside = value;

                // Every set publishes once initialized, even when the value is unchanged; before
                // that the value is only stored.
                if (IsInitialize)
                    _publisher.Publish(new PropertyChangedEvent(Id, nameof(AngleInside), value));
            }
        }

        private double _topRadius;

        public double TopRadius
        {
            get => _topRadius;
            set
            {
                _topRadius = value;

                if (IsInitialize)
                    _publisher.Publish(new PropertyChangedEvent(Id, nameof(TopRadius), value));
            }
        }

        private double _bottomRadius;

        public double BottomRadius
        {
            get => _bottomRadius;
            set
            {
                _bottomRadius = value;

                if (IsInitialize)
                    _publisher.Publish(new PropertyChangedEvent(Id, nameof(BottomRadius), value));
            }
        }

        internal override global::FennoVan.Core.Data.Item Convert()
        {
            Cone data = new Cone();

            Map(data);

            return data;
        }

        internal override void Map(global::FennoVan.Core.Data.Item item)
        {
            // Runs the inherited mappings first, including the actual/nominal Type from
            // MetrologyPrimitive; the cone values are written only when the item is a Cone.
            base.Map(item);

            Cone data = item as Cone;
            if (data != null)
            {
                data.AngleInside = AngleInside;
                data.TopRadius = TopRadius;
                data.BottomRadius = BottomRadius;
            }
        }

        internal override void OnPropertyChanged(string propertyName, object value)
        {
            // Names not matched here fall through to MetrologyLine, so ("Length", 5.0) sets the
            // inherited length; each unbox needs a boxed double or throws InvalidCastException.
            if (propertyName.Equals(nameof(AngleInside)))
            {
                _angleInside = (double)value;

                FirePropertyChanged(propertyName, value);
            }
            else if (propertyName.Equals(nameof(TopRadius)))
            {
                _topRadius = (double)value;

                FirePropertyChanged(propertyName, value);
            }
            else if (propertyName.Equals(nameof(BottomRadius)))
            {
                _bottomRadius = (double)value;

                FirePropertyChanged(propertyName, value);
            }
            else
            {
                base.OnPropertyChanged(propertyName, value);
            }
        }
    }
}
