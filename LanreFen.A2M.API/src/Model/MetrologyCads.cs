/*
 * Holds a project's CAD primitives in a list and keeps Bf2Metrology in step with it. The internal
 * add and remove methods apply changes that came from the bus and only raise OnCadAdded or
 * OnCadRemoved. The public AddCad and RemoveCad update locally and publish bus events only once
 * the collection is initialised. Initialisation flows downward: setting IsInitialize or calling
 * SetInitializeInternal reaches each cad.
 */
#region Usings

using System;
using System.Collections;
using System.Collections.Generic;

using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Core.Data;
using LanreFen.A2M.API.Messages;
using LanreFen.A2M.API.Model.Primitives;
using LanreFen.FennoVan.Core.Data;

#endregion

namespace LanreFen.A2M.API.Model
{
    public class MetrologyCads : MetrologyItem, IEnumerable<MetrologyCadPrimitive>
    {
        internal override bool IsInitialize
        {
            get => _isInitialize;
            // Setting the flag copies it to each cad already held.
            set
            {
                _isInitialize = value;
                foreach (var cad in _cads)
                {
                    cad.IsInitialize = value;
                }
            }
        }

        private readonly List<MetrologyCadPrimitive> _cads = new List<MetrologyCadPrimitive>();

        internal MetrologyCads(IPublisher publisher, MetrologyProject parentProject)
        {
            // The parent project's Id is the owner used in the published list events.
            Parent = parentProject;
        }

        private void AddCadBasic(MetrologyCadPrimitive cad)
        {
            cad.Parent = this; 
            _cads.Add(cad);
            // Indexer assignment replaces any existing entry with the same id.
            Bf2Metrology[cad.Id] = cad;
        }

        internal void AddCadInternal(MetrologyCadPrimitive cad)
        {
            AddCadBasic(cad);
            OnCadAdded?.Invoke(this, cad);
        }

        public void AddCad(MetrologyCadPrimitive cad)
        {
            AddCadBasic(cad);
            // Before initialisation the cad is only recorded locally; afterwards the creation is
            // published first, then its addition to the Primitives list.
            if (IsInitialize)
            {
                cad.IsInitialize = IsInitialize;
                _publisher.Publish(new MetrologyCreatedEvent(cad.Convert()));
                _publisher.Publish(new ListItemAddedEvent(Parent.Id, "Primitives", cad.Id, true));
            }
        }

        internal void RemoveCadInternal(MetrologyCadPrimitive cad)
        {
            // Unknown ids return early, so a second removal raises no second OnCadRemoved.
            if (!Bf2Metrology.ContainsKey(cad.Id))
            {
                return;
            }

            _cads.Remove(cad);
            Bf2Metrology.Remove(cad.Id);
            OnCadRemoved?.Invoke(this, cad.Id);
        }

        public void RemoveCad(MetrologyCadPrimitive cad)
        {
            if (!Bf2Metrology.ContainsKey(cad.Id))
            {
                return;
            }
            _cads.Remove(cad);
            Bf2Metrology.Remove(cad.Id);
            // The list removal is published before the deletion.
            if (IsInitialize)
            {
                _publisher.Publish(new ListItemRemovedEvent(Parent.Id, "Primitives", cad.Id, -1, true));
                _publisher.Publish(new ItemDeletedEvent(cad.Convert()));
            }
        }

        internal override void SetInitializeInternal()
        {
            // Children are initialised before the collection itself.
            foreach (var cad in _cads)
            {
                cad.SetInitializeInternal();
            }
            base.SetInitializeInternal();
        }

        public event EventHandler<MetrologyCadPrimitive> OnCadAdded;
        public event EventHandler<BfKey> OnCadRemoved;

        public void Clear()
        {
            // Empties the list only; Bf2Metrology entries stay and no events are raised.
            _cads.Clear();
        }

        public IEnumerator<MetrologyCadPrimitive> GetEnumerator()
        {
            return _cads.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
