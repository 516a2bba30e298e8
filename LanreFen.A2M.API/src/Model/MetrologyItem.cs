/*
 * Base of the metrology model: every item has a BfKey Id, a Name, an optional Parent and an
 * IsInitialize flag that decides whether changes are published. Items built locally start
 * uninitialized and publish nothing until IsInitialize turns true, which publishes a
 * MetrologyCreatedEvent built by Convert. Items built from a host Item start initialized. Convert
 * and Map form a chain that subclasses extend, and OnPropertyChanged applies incoming changes
 * without publishing them back.
 */
using System;
using System.Collections.Generic;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging.Data;
using LanreFen.A2M.API.Interfaces;
using LanreFen.A2M.API.Messages;
using BfKey = LanreFen.FennoVan.Core.Data.BfKey;

namespace LanreFen.A2M.API.Model
{
    /// <summary>
    /// Base/container class for every element of fennovan (primitive, feature, project, etc.)
    /// </summary>
    public class MetrologyItem
    {
        /// <summary>
        /// A random Id by default; the Guid constructor and the Item constructor replace it.
        /// </summary>
        public BfKey Id { get; } = new BfKey(Guid.NewGuid());
        private string _name;

        protected readonly IMetrologyConverter _converter;
        protected readonly IPublisher _publisher;
        /// <summary>
        /// Lookup from Id to item, taken from MetrologyComponent; the collections' add and remove
        /// methods keep it in step.
        /// </summary>
        protected Dictionary<BfKey, MetrologyItem> Bf2Metrology;

        protected bool _isInitialize;

        protected MetrologyItem()
        {
            _publisher = MetrologyComponent.Publisher;
            Bf2Metrology = MetrologyComponent.Bf2Metrology;
        }

        protected MetrologyItem(Guid id)
            : this()
        {
            Id = new BfKey(id);
        }

        /// <summary>
        /// Sets _isInitialize through the field, so no created event is published for data that
        /// came from the host. Only this constructor stores a converter.
        /// </summary>
        internal MetrologyItem(global::FennoVan.Core.Data.Item item, IMetrologyConverter converter, IPublisher publisher)
        {
            _converter = converter;
            _publisher = publisher;
            _isInitialize = true;

            Bf2Metrology = MetrologyComponent.Bf2Metrology;

            _name = item.Name;
            Id = item.Id;
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;

                if (IsInitialize)
                    _publisher.Publish(new PropertyChangedEvent(Id, nameof(Name), value));
            }
        }

        internal MetrologyItem Parent { get; set; }

        internal virtual bool IsInitialize
        {
            get => _isInitialize;
            set
            {
                    // Publishes only on a false-to-true change; setting true twice, or setting
                    // false, publishes nothing.
                    if (!_isInitialize && value)
                    {
                        _publisher.Publish(new MetrologyCreatedEvent(Convert()));
                    }

                _isInitialize = value;
            }
        }

        internal virtual global::FennoVan.Core.Data.Item Convert()
        {
            global::FennoVan.Core.Data.Item item = new global::FennoVan.Core.Data.Item();

            Map(item);

            return item;
        }

        internal virtual void Map(global::FennoVan.Core.Data.Item item)
        {
            item.Id = Id;
            item.Name = Name;
        }

        public event EventHandler<MetrologyItem> OnDeleted;
        public event EventHandler<PropertyChangedEventArgs> PropertyChanged;

        /// <summary>
        /// Writes the field directly so the change is not published again, then raises
        /// PropertyChanged locally. Names other than "Name" are ignored here, and a non-string
        /// value throws InvalidCastException.
        /// </summary>
        internal virtual void OnPropertyChanged(string propertyName, object value)
        {
            if (propertyName.Equals("Name"))
            {
                _name = (string) value;

                FirePropertyChanged(propertyName, value);
            }
        }

        protected void FirePropertyChanged(string propertyName, object value) 
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs {PropertyName = propertyName, NewValue = value});

        /// <summary>
        /// A null Id skips the dictionary removal; Parent is cleared before the OnDeleted handlers
        /// run.
        /// </summary>
        internal virtual void Delete(Dictionary<BfKey, MetrologyItem> bf2Metrology)
        {
            if (Id != null)
                bf2Metrology.Remove(Id);

            Parent = null;
            OnDeleted?.Invoke(this, this);
        }

        /// <summary>
        /// Marks the item initialized without the created event that the IsInitialize setter would
        /// publish.
        /// </summary>
        internal virtual void SetInitializeInternal()
        {
            _isInitialize = true;
        }
    }
}
