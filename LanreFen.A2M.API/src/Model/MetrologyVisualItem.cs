/*
 * Adds display state to a metrology item: transform, color, visibility and transparency. Each
 * setter stores the value and, once the item is initialized, publishes the change. The host-data
 * constructor fills the fields directly, so nothing is published during loading. Map writes the
 * state into a VisualItem and points it at the Parent's Id, and OnPropertyChanged applies incoming
 * changes for these four names, passing any other name to the base class.
 */
using System;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging.Data;
using LanreFen.A2M.API.Interfaces;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using VisualItem = FennoVan.Core.Data.VisualItem;

namespace LanreFen.A2M.API.Model
{
    public abstract class MetrologyVisualItem : MetrologyItem
    {
        protected MetrologyVisualItem(Guid id) : base(id)
        {
        }

        protected MetrologyVisualItem()
        {
        }

        /// <summary>
        /// A non-VisualItem keeps the defaults: identity transform, null color, visible and not
        /// transparent. The incoming Transform must be non-null because Clone is called on it
        /// directly, while a null Color stays null.
        /// </summary>
        internal MetrologyVisualItem(global::FennoVan.Core.Data.Item item, IMetrologyConverter converter, IPublisher publisher)
            : base(item, converter, publisher)
        {
            VisualItem visualItem = item as VisualItem;
            if (visualItem != null)
            {
                _transform = visualItem.Transform.Clone();
                _color = visualItem.Color?.Clone();
                _isVisible = visualItem.IsVisible;
                _isTransparent = visualItem.IsTransparent;
            }
        }

        private Transform _transform = Transform.Identity;
        public Transform Transform
        {
            get => _transform;
            set
            {
                _transform = value;

                if (IsInitialize)
                    _publisher.Publish(new TransformChangedEvent(Id, value));
            }
        }

        private Color _color;
        public Color Color
        {
            get => _color;
            set
            {
                Color oldValue = _color;
                _color = value;

                // Unlike the other setters, this event carries both the old and the new color.
                if (IsInitialize)
                    _publisher.Publish(new PropertyChangedEvent(Id, nameof(Color), oldValue, value, true));
            }
        }

        private bool _isVisible = true;

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;

                if (IsInitialize)
                    _publisher.Publish(new PropertyChangedEvent(Id, nameof(IsVisible), value));
            }
        }

        private bool _isTransparent;

        public bool IsTransparent
        {
            get => _isTransparent;
            set
            {
                _isTransparent = value;

                if (IsInitialize)
                    _publisher.Publish(new PropertyChangedEvent(Id, nameof(IsTransparent), value));
            }
        }

        internal override void Map(global::FennoVan.Core.Data.Item item)
        {
            base.Map(item);

            VisualItem visualItem = item as VisualItem;
            if (visualItem != null)
            {
                visualItem.Transform = Transform;
                visualItem.Color = Color;

                visualItem.IsTransparent = IsTransparent;
                visualItem.IsVisible = IsVisible;

                // Parent must be set; a null Parent throws NullReferenceException here.
                visualItem.PhysicalParent = Parent.Id;
            }
        }

        /// <summary>
        /// Color and Transform are read with "as", so a value of the wrong type stores null.
        /// IsVisible and IsTransparent are unboxed, so a null or non-bool value throws. None of
        /// these paths publish. Example: ("IsVisible", false) sets _isVisible to false and raises
        /// PropertyChanged with false.
        /// </summary>
        internal override void OnPropertyChanged(string propertyName, object value)
        {
            if (propertyName.Equals("Color"))
            {
                _color = value as Color;

                FirePropertyChanged(propertyName, value);
            }
            else if (propertyName.Equals("IsVisible"))
            {
                _isVisible = (bool) value;

                FirePropertyChanged(propertyName, value);
            }
            else if (propertyName.Equals("IsTransparent"))
            {
                _isTransparent = (bool) value;

                FirePropertyChanged(propertyName, value);
            }
            else if (propertyName.Equals("Transform"))
            {
                _transform = value as Transform;

                FirePropertyChanged(propertyName, value);
            }
            else
            {
                base.OnPropertyChanged(propertyName, value);
            }
        }
    }
}
