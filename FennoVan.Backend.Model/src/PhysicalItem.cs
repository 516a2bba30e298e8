/*
 * Adds mass, centre of gravity and collider settings to a visual item, together with a reference
 * list of items whose collisions are ignored. The data constructor reads these values from a
 * Core.Data.PhysicalItem and Convert writes them back, with ignored items stored as their keys in
 * both directions. Setters publish through Set, and OnPropertyChanged and OnListChanged apply
 * incoming changes by property or list name before passing on to the base class. Static helpers
 * gather the cell items found under items and cell item groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Collision;
using LanreFen.FennoVan.Core.Math;
using FennoVan.Backend.Model.Cell;
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Communication.Messaging.Data;

namespace FennoVan.Backend.Model
{
    [TypeMapping(typeof(Core.Data.PhysicalItem))]
    public class PhysicalItem : VisualItem
    {
		private Vector _centerOfGravity = Vector.Zero;
		private double _mass;
		private bool _isColliding;
        private ColliderType _colliderType = ColliderType.Automatic;
        private bool _isColliderEnabled = true;
        private double _colliderClearance;
        private bool _ignoreFloorCollisions;

        internal PhysicalItem(IModelManager modelManager)
            : base(modelManager)
        {
            // The list name given here is the same string that OnListChanged and GetListByName
            // match, so renaming it in one place breaks routing of list changes.
            CollisionsToIgnore = new ObservableReferenceCollection(this, "CollisionsToIgnore", ModelManager);
        }

        internal PhysicalItem(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            CollisionsToIgnore = new ObservableReferenceCollection(this, "CollisionsToIgnore", ModelManager);
            // Data that is not a physical item leaves the defaults: zero centre of gravity, mass
            // 0, automatic collider, collider enabled, clearance 0 and floor collisions not
            // ignored.
            if (!(item is Core.Data.PhysicalItem physItem))
                return;

            // A null centre of gravity in the data becomes Vector.Zero, so the model property
            // starts non-null.
            _centerOfGravity = physItem.CenterOfGravity ?? Vector.Zero;
            _mass = physItem.Mass;
            _colliderType = physItem.ColliderType;
            _isColliderEnabled = physItem.IsColliderEnabled;
            _colliderClearance = physItem.ColliderClearance;
            _ignoreFloorCollisions = physItem.IgnoreFloorCollisions;
            // Each key is registered with the converter against the collection instead of being
            // added as an item here.
            foreach (BfKey collisionsToIgnore in physItem.CollisionsToIgnore)
                converter.RegisterReference(CollisionsToIgnore, collisionsToIgnore);
        }

        public override string DefaultName
        {
            get
            {
                return "Physical Item";
            }
        }

        public Vector CenterOfGravity
		{
			get { return _centerOfGravity; }
			set { Set(ref _centerOfGravity, value); }
		}
            
		public double Mass
		{
			get { return _mass; }
			set { Set(ref _mass, value); }
		}

		public bool IsColliding
		{
			get { return _isColliding; }
			set { Set(ref _isColliding, value); }
		}

	    public ColliderType ColliderType
	    {
	        get { return _colliderType; }
	        set
	        {
	            Set(ref _colliderType, value);
	        }
	    }

		public double ColliderClearance
		{
			get { return _colliderClearance; }
			set { Set(ref _colliderClearance, value); }
		}

	    public bool IsColliderEnabled
	    {
	        get { return _isColliderEnabled; }
	        set
	        {
	            Set(ref _isColliderEnabled, value);
	        }
	    }

        public bool IgnoreFloorCollisions
        {
            get { return _ignoreFloorCollisions; }
            set { Set(ref _ignoreFloorCollisions, value); }
        }

        public ObservableReferenceCollection CollisionsToIgnore { get; }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.PhysicalItem physItem)
            {
                // The null-conditional keeps a null centre of gravity null in the data item.
                physItem.CenterOfGravity = CenterOfGravity?.Clone();
                physItem.Mass = Mass;
                physItem.ColliderType = ColliderType;
                physItem.ColliderClearance = ColliderClearance;
                physItem.IsColliderEnabled = IsColliderEnabled;
                physItem.IgnoreFloorCollisions = IgnoreFloorCollisions;
                // Ignored items are stored by their Id, matching the keys the data constructor
                // registers.
                foreach (Item itemToIgnore in CollisionsToIgnore)
                    physItem.CollisionsToIgnore.Add(itemToIgnore.Id);
            }
            // The base call runs last and fills the fields that VisualItem and Item own, such as
            // Id, Name and SalesInfo.
            base.Convert(converter, item);
        }

        public static List<VisualItem> GetAllPhysicals(Item item)
		{
            // Wraps the single item in a list, so a cell item yields itself and a group yields the
            // cell items found inside it.
            return GetAllVisuals(new List<Item>{item});
		}

        public static List<VisualItem> GetAllVisuals(IEnumerable<Item> items)
        {
            var result = new List<VisualItem>();
            foreach (var item in items)
            {
                // Groups are searched recursively through their Children, so nested groups
                // contribute their cell items as well.
                if (item is CellItemGroup cg)
                    result.AddRange(GetAllVisuals(cg.Children));
                if (item is CellItem ri)
                    result.Add(ri);
            }

            // Duplicates are dropped by Contains while keeping the first-occurrence order; for
            // example, a cell item passed directly and also found inside a passed group appears
            // once.
            var nonDuplicated = new List<VisualItem>();
            foreach (var visualItem in result)
            {
                if (!nonDuplicated.Contains(visualItem))
                    nonDuplicated.Add(visualItem);
            }
            return nonDuplicated;
        }
        
        public virtual void UnassignChild()
        {
            // Nothing to unassign, child class should override this if it wants to do anything.
        }

        /// <summary>
        /// Fields are written directly and cast to their declared types, so no new change is
        /// published; unmatched names such as Name still reach the base handlers through the call
        /// below.
        /// </summary>
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case "CenterOfGravity":
                    _centerOfGravity = (Vector)newValue;
                    break;
                case "Mass":
                    _mass = (double)newValue;
                    break;
                case "IsColliding":
                    _isColliding = (bool)newValue;
                    break;
                case "ColliderType":
                    _colliderType = (ColliderType)newValue;
                    break;
                case "IsColliderEnabled":
                    _isColliderEnabled = (bool)newValue;
                    break;
                case "ColliderClearance":
                    _colliderClearance = (double)newValue;
                    break;
                case "IgnoreFloorCollisions":
                    _ignoreFloorCollisions = (bool)newValue;
                    break;
            }
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        public override void OnListChanged(string listName, ListChangedEvent listMessage)
        {
            // Only changes to the list named "CollisionsToIgnore" are applied here; every change
            // is still passed on to the base class.
            if (listName == "CollisionsToIgnore")
                CollisionsToIgnore.HandleListChanged(listMessage);
            base.OnListChanged(listName, listMessage);
        }

        public override IObservableList<Item> GetListByName(string listName)
        {
            // Names not handled here go to the base class, and the base Item returns null for any
            // name.
            if (listName == "CollisionsToIgnore")
                return CollisionsToIgnore;
            return base.GetListByName(listName);
        }
    }
}
