/*
 * Holds a project's features in insertion order and registers each one in the shared Bf2Metrology
 * lookup. AddFeature and RemoveFeature publish list and deletion events under the owning project's
 * Id once IsInitialize is true, while the Internal variants only raise OnFeatureAdded and
 * OnFeatureRemoved locally. Setting IsInitialize or calling SetInitializeInternal passes the state
 * on to every feature held.
 */
using System;
using System.Collections.Generic;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging.Data;
using LanreFen.A2M.API.Interfaces;

namespace LanreFen.A2M.API.Model
{
    public class MetrologyFeatures : MetrologyItem, IEnumerable<MetrologyFeature>
    {
        /// <summary>
        /// Sets the field directly, so the collection publishes no created event of its own; each
        /// feature's setter publishes one on a false-to-true change.
        /// </summary>
        internal override bool IsInitialize
	    {
		    get => _isInitialize;
		    set
		    {
			    _isInitialize = value;
				foreach (MetrologyFeature feature in _features)
			    {
				    feature.IsInitialize = value;
				}
		    }
	    }

		private readonly List<MetrologyFeature> _features = new List<MetrologyFeature>();

        /// <summary>
        /// Parent is the project, and the list events use Parent.Id. Publishing goes through the
        /// publisher that the base default constructor takes from MetrologyComponent.
        /// </summary>
        internal MetrologyFeatures(IPublisher publisher, MetrologyProject parentProject)
        {
            Parent = parentProject;
        }

        /// <summary>
        /// Features get the project as their Parent, not this collection, so their mapped
        /// PhysicalParent is the project's Id.
        /// </summary>
        private void AddFeatureBasic(MetrologyFeature feature)
        {
            feature.Parent = Parent;
            _features.Add(feature);
            
            Bf2Metrology[feature.Id] = feature;
        }

        internal void AddFeatureInternal(MetrologyFeature feature)
        {
            AddFeatureBasic(feature);

            OnFeatureAdded?.Invoke(this, feature);
        }

        /// <summary>
        /// The feature's created event is published through its IsInitialize setter before the
        /// ListItemAddedEvent that names it.
        /// </summary>
        public void AddFeature(MetrologyFeature feature)
        {
            AddFeatureBasic(feature);
            
            if (IsInitialize)
            {
                feature.IsInitialize = true;

                _publisher.Publish(new ListItemAddedEvent(Parent.Id, "Features", feature.Id, true));
            }
        }

        internal void RemoveFeatureInternal(MetrologyFeature feature)
        {
            // Unknown or already removed features are ignored, so removing twice does nothing the
            // second time.
            if(!Bf2Metrology.ContainsKey(feature.Id))
                return;

            _features.Remove(feature);
            Bf2Metrology.Remove(feature.Id);

            OnFeatureRemoved?.Invoke(this, feature.Id);
        }
        
        public void RemoveFeature(MetrologyFeature feature)
        {
            if (!Bf2Metrology.ContainsKey(feature.Id))
                return;

            _features.Remove(feature);
            Bf2Metrology.Remove(feature.Id);

            if (IsInitialize)
            {
                _publisher.Publish(new ListItemRemovedEvent(Parent.Id, "Features", feature.Id, -1, true));
                _publisher.Publish(new ItemDeletedEvent(feature.Convert()));
            }
        }

        public event EventHandler<MetrologyFeature> OnFeatureAdded;
        public event EventHandler<FennoVan.Core.Data.BfKey> OnFeatureRemoved;

        internal override void SetInitializeInternal()
        {
            foreach (MetrologyFeature feature in _features)
            {
                feature.SetInitializeInternal();
            }

            base.SetInitializeInternal();
        }

        /// <summary>
        /// Empties the list only; Bf2Metrology entries stay, and nothing is published or raised.
        /// </summary>
        public void Clear()
        {
            _features.Clear();
        }

        public IEnumerator<MetrologyFeature> GetEnumerator() => _features.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
