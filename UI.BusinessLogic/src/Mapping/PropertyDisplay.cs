using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Mapping
{
    [DebuggerDisplay("{Property.Name} - '{Value}', Order: {Attribute.Order}, Group: {Attribute.Group}")]
    public class PropertyDisplay
    {
        /// <summary>
        /// The display always counts as one of its own synced properties, so SyncedProperties is
        /// never empty and holds at least this instance.
        /// </summary>
        public PropertyDisplay(System.Reflection.PropertyInfo prop, PropertyAttribute attribute, object propertyValueSource, string compositeGroupTemplate)
        {
            _propertyValueSource = propertyValueSource;
            Attribute = attribute;
            Property = prop;
            // The read-only wrapper is a live view over _syncedProperties, so later
            // AddSyncedProperty calls show up through it.
            SyncedProperties = new ReadOnlyCollection<PropertyDisplay>(_syncedProperties);
            _syncedProperties.Add(this);
            this.CompositeGroupTemplate = compositeGroupTemplate;
        }


        /// <summary>
        /// Gets the property info where the <see cref="Value"/> is pulled from.
        /// </summary>
        public PropertyInfo Property { get; }


        /// <summary>
        /// Gets the attribute info for the given <see cref="Property"/>.
        /// </summary>
        public PropertyAttribute Attribute { get; }

        public string CompositeGroupTemplate { get; }

        /// <summary>
        /// Gets the other properties that are connected to this property (e.g. in multi-select mode).
        /// If there are not other properties synced up then the sync properties will only have a length of 1.
        /// </summary>
        public ReadOnlyCollection<PropertyDisplay> SyncedProperties { get; }

        /// <summary>
        /// Gets or sets the data context prepared for this property display.
        /// Setting a different value notifies the registered data context callbacks.
        /// </summary>
        public object PreparedDataContext
        {
            get => _preparedDataContext;
            set
            {
                // Reference comparison: assigning the same object again raises no callbacks.
                if (_preparedDataContext == value)
                {
                    return;
                }

                _preparedDataContext = value;

                // ToList snapshots the callbacks, so a callback that registers another during the
                // loop does not break the enumeration.
                foreach (var onDataContextChanged in _onDataContextChanged.ToList())
                {
                    onDataContextChanged?.Invoke();
                }
            }
        }


        /// <summary>
        /// Gets the value source this property should use.
        /// </summary>
        public object ValueSource => _propertyValueSource;


        /// <summary>
        /// Gets the in-editor value of this <see cref="PropertyDisplay"/>, in multi-select mode
        /// the value may not have intersect.
        /// </summary>
        public object Value => Property?.GetValue(_propertyValueSource);


        /// <summary>
        /// Gets a boolean value if the property is visible or not.
        /// </summary>
        /// <remarks>
        /// Takes into account the nested property's <see cref="IVisible"/> status.
        /// </remarks>
        public bool IsVisible
        {
            get
            {
                // A display with no prepared data context is treated as hidden.
                if (PreparedDataContext == null)
                {
                    return false;
                }

                // A data context that does not implement IVisible counts as visible.
                return (PreparedDataContext as IVisible)?.IsVisible ?? true;
            }
        }


        /// <summary>
        /// Adds a <see cref="PropertyDisplay"/> that should also receive updates.
        /// </summary>
        /// <param name="property">The property display to add to the list of synced properties.</param>
        public void AddSyncedProperty(PropertyDisplay property)
        {
            // Duplicates are ignored, so adding the same display twice leaves the count unchanged.
            if (!_syncedProperties.Contains(property))
            {
                _syncedProperties.Add(property);
            }
        }

        public void ValueMayHaveChanged()
        {
            // Unlike the data context callbacks, this list is enumerated directly, so a callback
            // that registers another callback here throws.
            foreach (var onValueChanged in _onValueChanged)
            {
                onValueChanged?.Invoke();
            }
        }

        public void OnValueChanged(Action valueChanged)
        {
            _onValueChanged.Add(valueChanged);
        }

        public void OnPreparedDataContextChanged(Action onDataContextChanged)
        {
            _onDataContextChanged.Add(onDataContextChanged);
        }

        /// <summary>
        /// Also compares synced counts, so a single-selection display is never similar to a
        /// multi-selection one for the same property.
        /// </summary>
        public bool SimilarTo(PropertyDisplay other)
        {
            return
                other.Attribute.Hide == Attribute.Hide &&
                other.Attribute.Intersectable == Attribute.Intersectable &&
                other.Attribute.Group == Attribute.Group &&
                other.Attribute.Order == Attribute.Order &&
                other.Attribute.PreferedTemplate == Attribute.PreferedTemplate &&
                Property == other.Property &&
                SyncedProperties.Count == other.SyncedProperties.Count &&
                Attribute.Composite == other.Attribute.Composite;
        }

        /// <summary>
        /// Only the value source is taken over; attribute, property and synced list stay as they
        /// are.
        /// </summary>
        public void UpdateValueSource(PropertyDisplay other)
        {
            _propertyValueSource = other._propertyValueSource;
        }


        #region Private Properties And Fields

        private readonly List<PropertyDisplay> _syncedProperties = new List<PropertyDisplay>();
        private readonly List<Action> _onValueChanged = new List<Action>();
        private readonly List<Action> _onDataContextChanged = new List<Action>();


        private object _propertyValueSource;
        private object _preparedDataContext;

        #endregion
    }
}
