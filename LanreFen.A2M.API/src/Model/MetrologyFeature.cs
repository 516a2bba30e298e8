/*
 * Models one measurable feature that holds at most one nominal and one actual primitive, plus a
 * nullable validity flag, and keeps a remote model in step by publishing events. It is built
 * either locally through the public constructors, which leave it uninitialized, or from a host
 * Feature item, whose primitives are converted and placed by their IsActual flag. The public Set
 * and Remove methods change the slots, update the shared Bf2Metrology lookup and publish created,
 * list and deleted events, but only once IsInitialize is true. The Internal methods change the
 * slots and raise local events without publishing. Map and Convert turn the feature back into a
 * Feature, listing Nominal before Actual.
 */
using System;
using System.Collections.Generic;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Core.Data.Features;
using FennoVan.Core.Data.Primitives;
using LanreFen.A2M.API.Model;
using LanreFen.A2M.API.Interfaces;
using LanreFen.A2M.API.Messages;
using LanreFen.A2M.API.Model.Primitives;
using Newtonsoft.Json;
using ArgumentNullException = System.ArgumentNullException;

namespace LanreFen.A2M.API.Model
{
    [LanreFen.FennoVan.Core.Attributes.TypeMapping(typeof(Feature))]
    public class MetrologyFeature : MetrologyVisualItem
    {
        public MetrologyFeature(Guid id)
            : base(id)
        {
        }

        [JsonConstructor]
        public MetrologyFeature()
        {
        }

        internal MetrologyFeature(global::FennoVan.Core.Data.Item item, IMetrologyConverter converter, IPublisher publisher)
            : base(item, converter, publisher)
        {
            Feature feature = item as Feature;
            if(feature == null)
                return;

            // This writes the field, not the IsValid setter, because the base constructor already
            // set _isInitialize; the setter would publish a PropertyChangedEvent for data that
            // came from the host. A non-Feature item returns earlier, leaving both slots empty and
            // IsValid null.
            _isValid = feature.IsValid;

            foreach (Primitive primitive in feature.Primitives)
            {
                MetrologyItem nominalPrimitive;

                // Primitives the converter rejects, or that convert to something other than a
                // MetrologyPrimitive, are skipped. If two primitives have the same IsActual value,
                // the later one takes the slot.
                if (converter.TryConvert(primitive, out nominalPrimitive))
                {
                    MetrologyPrimitive metrologyPrimitive = nominalPrimitive as MetrologyPrimitive;
                    if (metrologyPrimitive == null)
                        continue;

                    AddPrimitiveInternal(metrologyPrimitive);
                }
            }
        }
        
        public MetrologyPrimitive Nominal { get; private set; }
        public MetrologyPrimitive Actual { get; private set; }

        /// <summary>
        /// Null means no verdict; RemoveActual resets it to null and SetActual sets it from
        /// inTolerance.
        /// </summary>
        private bool? _isValid;
        public bool? IsValid
        {
            get => _isValid;
            private set
            {
                _isValid = value;

                if (IsInitialize)
                    _publisher.Publish(new PropertyChangedEvent(Id, nameof(IsValid), value));
            }
        }
        
        /// <summary>
        /// The base setter runs first, so on a false-to-true change the feature's own
        /// MetrologyCreatedEvent goes out before the flag reaches the primitives.
        /// </summary>
        internal override bool IsInitialize
        {
            get => _isInitialize;
            set
            {
                base.IsInitialize = value;
                if (Nominal != null)
                    Nominal.IsInitialize = value;
                if (Actual != null)
                    Actual.IsInitialize = value;
            }
        }

        public event EventHandler<MetrologyPrimitive> OnNominalAdded;
        public event EventHandler<MetrologyPrimitive> OnActualAdded;

        public event EventHandler<FennoVan.Core.Data.BfKey> OnNominalRemoved;
        public event EventHandler<FennoVan.Core.Data.BfKey> OnActualRemoved;

        /// <summary>
        /// Builds a new Feature and fills it through the Map chain of the base classes and this
        /// class.
        /// </summary>
        internal override global::FennoVan.Core.Data.Item Convert()
        {
            Feature feature = new Feature();

            Map(feature);

            return feature;
        }

        internal override void Map(global::FennoVan.Core.Data.Item item)
        {
            base.Map(item);

            Feature feature = item as Feature;
            if (feature != null)
            {
                // The list is replaced each time, so mapping onto an existing Feature drops the
                // primitives it held; Nominal goes in first, then Actual.
                feature.Primitives = new List<Primitive>();

                if (Nominal != null)
                    feature.Primitives.Add(Nominal?.Convert() as Primitive);

                if (Actual != null)
                    feature.Primitives.Add(Actual?.Convert() as Primitive);

                feature.IsValid = IsValid;
            }
        }

        /// <summary>
        /// Shared by the load path and by SetNominal and SetActual. The primitive's IsActual flag
        /// picks the slot, and the Bf2Metrology indexer replaces any entry with the same Id instead
        /// of throwing.
        /// </summary>
        private void AddPrimitiveBasic(MetrologyPrimitive primitive)
        {
            primitive.Parent = this;

            Bf2Metrology[primitive.Id] = primitive;

            if (primitive.IsActual)
                Actual = primitive;
            else
                Nominal = primitive;
        }

        /// <summary>
        /// Raises OnActualAdded or OnNominalAdded but publishes nothing.
        /// </summary>
        internal void AddPrimitiveInternal(MetrologyPrimitive primitive)
        {
            AddPrimitiveBasic(primitive);

	        if (primitive.IsActual)
		        OnActualAdded?.Invoke(this, primitive);
	        else
		        OnNominalAdded?.Invoke(this, primitive);
        }

        /// <summary>
        /// IsActual is forced to false first so that AddPrimitiveBasic places the primitive in
        /// Nominal. When initialized, the created event is published before the ListItemAddedEvent
        /// that refers to it under "Primitives"; before initialization nothing is published here.
        /// </summary>
        public void SetNominal(MetrologyPrimitive primitive)
        {
            primitive.IsActual = false;
            AddPrimitiveBasic(primitive);
			
            if (IsInitialize)
            {
	            _publisher.Publish(new MetrologyCreatedEvent(primitive.Convert()));
	            _publisher.Publish(new ListItemAddedEvent(Id, "Primitives", primitive.Id, true));
            }
        }

        /// <summary>
        /// Does nothing when there is no nominal.
        /// </summary>
        public void RemoveNominal()
        {
	        if (Nominal != null)
	        {
		        Bf2Metrology.Remove(Nominal.Id);

				if (IsInitialize)
		        {
			        _publisher.Publish(new ListItemRemovedEvent(Id, "Primitives", Nominal.Id, -1, true));
			        _publisher.Publish(new ItemDeletedEvent(Nominal.Convert()));
		        }

		        // Cleared only after publishing, because both events read Nominal.Id and
		        // Nominal.Convert().
		        Nominal = null;
			}
        }

        /// <summary>
        /// Example: with an actual present and inTolerance true, the old actual is removed first,
        /// publishing its removal events and IsValid null when initialized. The new primitive is
        /// then published as created and added, and IsValid finally becomes true.
        /// </summary>
        public void SetActual(MetrologyPrimitive primitive, bool inTolerance = false)
        {
            if (Actual != null)
                RemoveActual();

            primitive.IsActual = true;

            AddPrimitiveBasic(primitive);

            if (IsInitialize)
            {
	            _publisher.Publish(new MetrologyCreatedEvent(primitive.Convert()));
	            _publisher.Publish(new ListItemAddedEvent(Id, "Primitives", primitive.Id, true));
            }

            IsValid = inTolerance;
        }

        /// <summary>
        /// Does nothing without an actual. Otherwise the removal is published before Actual is
        /// cleared, and IsValid returns to null because a verdict needs an actual.
        /// </summary>
        public void RemoveActual()
        {
	        if (Actual != null)
	        {
                Bf2Metrology.Remove(Actual.Id);

				if (IsInitialize)
		        {
			        _publisher.Publish(new ListItemRemovedEvent(Id, "Primitives", Actual.Id, -1, true));
			        _publisher.Publish(new ItemDeletedEvent(Actual.Convert()));
				}

                IsValid = null;
                Actual = null;
            }
        }

        /// <summary>
        /// Clears the slot named by primitive.IsActual whether or not it holds that primitive, and
        /// raises the matching removed event with the primitive's Id. Bf2Metrology is not touched
        /// and nothing is published.
        /// </summary>
        public void RemovePrimitiveInternal(MetrologyPrimitive primitive)
        {
            if (primitive.IsActual)
            {
                Actual = null;
                OnActualRemoved?.Invoke(this, primitive.Id);
            }
            else
            {
                Nominal = null;
                OnNominalRemoved?.Invoke(this, primitive.Id);
            }
        }

        /// <summary>
        /// Marks the primitives and then the feature as initialized through SetInitializeInternal,
        /// whose base version only sets the flag. Unlike the IsInitialize setter, this path
        /// publishes no created events.
        /// </summary>
        internal override void SetInitializeInternal()
        {
            Nominal?.SetInitializeInternal();
            Actual?.SetInitializeInternal();
            
            base.SetInitializeInternal();
        }
    }
}
