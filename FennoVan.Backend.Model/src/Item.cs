/*
 * Base model object that carries an identity key, a name, sales data, a parent link and lifecycle
 * flags, and routes its changes through an IModelManager. Initialize first registers every item
 * that IterateAllTopDown reaches, then initializes this one; Delete releases dependencies that
 * point outside the subtree before running the shared deletion steps. Property setters go through
 * the Set helpers, which publish old and new values to the manager, while OnPropertyChanged writes
 * incoming values straight into the backing fields. FindParent, IsChildOf, GetCommonParent and
 * SelectAllInBetween navigate the parent chain and the tree below a common ancestor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using FennoVan.Core.Data.Sales;
using LanreFen.FennoVan.Core.Framework;
using LanreFen.FennoVan.Core.Interfaces;
using LanreFen.FennoVan.Core.Math;
using FennoVan.Backend.Model.Cell;
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Features;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Primitives;
using FennoVan.Backend.Model.Programs.Commands;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services.Business;

namespace FennoVan.Backend.Model
{
	public class Item : ISelectable, IDependency
	{
		private bool _isSelected;
		private SalesInfo _salesInfo;
		private string _name = "Item";

		internal Item(IModelManager modelManager)
		{
			// DefaultName is virtual, so a derived type's override is used here, for example
			// "Physical Item" for a PhysicalItem.
			_name = DefaultName;
			Id = new BfKey(Guid.NewGuid());
			DependencyManager = new DependencyManager(this);
			ModelManager = modelManager;
		}

		internal Item(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
		{
			if (item is Core.Data.Item newItem)
			{
				// With keepDataId false the item gets a fresh key instead of the data item's Id; a
				// null data name falls back to DefaultName.
				Id = keepDataId ? newItem.Id : new BfKey(Guid.NewGuid());
				_name = newItem.Name ?? DefaultName;
				_salesInfo = newItem.SalesInfo;
			}
			else
			{
				_name = DefaultName;
				Id = new BfKey(System.Guid.NewGuid());
			}

			DependencyManager = new DependencyManager(this);
			ModelManager = modelManager;
		}
        
		public virtual string DefaultName
		{
			get{ return "Item";}
		}

		internal Item Parent { get; set; }

		public bool HasNonChildDependees
		{
			get { return DependencyManager.HasNonChildDependees; }
		}

		public DependencyManager DependencyManager { get; }

		internal IModelManager ModelManager { get; }

		public bool WasInitialized { get; private set; }
		public bool WasDeleted { get; private set; }
		public bool WasRegistered { get; private set; }
		public bool IsDeleting { get; private set; }

		public BfKey Id { get; }

        public bool IsSelected
		{
			get { return _isSelected; }
			set { this.SetNoUndo(ref _isSelected, value); }
		}
        
		public virtual string Name
		{
			get { return _name; }
			set { this.Set(ref _name, value); }
		}		

		public SalesInfo SalesInfo
		{
			get { return _salesInfo; }
			set { this.Set(ref _salesInfo, value); }
		}

        public void Initialize(bool publish = true)
		{
			// Registration runs over everything IterateAllTopDown visits before this item is
			// initialized; the base walk visits only this item, and overrides can descend further.
			IterateAllTopDown(RegisterItem);
			InitializeInternal(publish);
		}

		private static void RegisterItem(Item item)
		{
			// The flag is checked and set under the item's lock, so an item reached twice or from
			// two threads registers only once; the manager call itself runs outside the lock.
			lock (item)
			{
				if (item.WasRegistered)
					return;
				item.WasRegistered = true;
			}

			item.ModelManager.RegisterItem(item);
		}

		internal virtual void InitializeInternal(bool publish)
		{
			// Resetting WasDeleted and IsDeleting here lets an item that was deleted be
			// initialized again, since Delete clears WasInitialized.
			lock (this)
			{
				if (WasInitialized)
					return;
				WasInitialized = true;
				WasDeleted = false;
				IsDeleting = false;
			}

			// With publish false no creation is published, but OnInitializing still runs and
			// receives the same flag.
			if (publish)
				ModelManager.PublishCreated(this);

			OnInitializing(publish);
		}

		protected virtual void OnInitializing(bool publish)
		{
		}

		public void Delete()
		{
			// IsDeleting guards against re-entry; clearing WasInitialized and WasRegistered means
			// a later Initialize will register and initialize this item again.
			lock (this)
			{
				if (IsDeleting)
					return;
				IsDeleting = true;
				WasInitialized = false;
				WasRegistered = false;
			}
            
		    // Dependencies are released before the deletion hooks and the PublishDeleted call run.
		    ReleaseDependencyManager();

			ActualDelete();

            
        }

        private void ReleaseDependencyManager()
        {
            // The first pass collects every key in the subtree so that the second pass can tell
            // internal dependencies from external ones; doing both in one pass would miss items
            // reached later in the walk.
            HashSet<BfKey> childKeys = new HashSet<BfKey>();
            IterateAllTopDown(delegate (Item item)
            {
                childKeys.Add(item.Id);
            });
            IterateAllTopDown(delegate (Item item)
            {
                item.DependencyManager.ReleaseExternalDependencies(childKeys);
            });
        }

		/// <summary>
		/// Follows the same guard and flag changes as Delete but skips releasing the dependency
		/// manager.
		/// </summary>
		internal void DeleteInternal()
		{
			lock (this)
			{
				if (IsDeleting)
					return;
				IsDeleting = true;
				WasInitialized = false;
				WasRegistered = false;
			}

			ActualDelete();
		}

		private void ActualDelete()
		{
			// OnDeleting runs before the deletion is published, and WasDeleted becomes true only
			// afterwards, so during both steps IsDeleting is true while WasDeleted is still false.
			OnDeleting();

			ModelManager.PublishDeleted(this);

			lock (this)
			{
				WasDeleted = true;
			}
		}

		protected virtual void OnDeleting()
		{
		}

		internal virtual void OnListChanged(string listName)
		{
		}

		public virtual void Accept(IUpdateVisitor visitor)
		{
		}

		public virtual void Drop(List<Item> dropItems, DropPosition dropPosition)
		{
		}
        
		public virtual void Drop(List<Item> dropItems, string listName, DropPosition dropPostion)
		{
		}

		/// <summary>
		/// The base item exposes no named lists; derived types return their own collection for a
		/// matching name.
		/// </summary>
		public virtual IObservableList<Item> GetListByName(string name)
		{
			return null;
		}

		public T Clone<T>() where T : Item
		{
			// When this item is not a T, the as cast yields null and that null is what
			// ModelManager.Clone receives.
			return ModelManager.Clone<T>(this as T);
		}

	    public override int GetHashCode()
	    {
	        return Id.GetHashCode();
	    }

		public virtual Success Validate()
		{
			// The base item always validates as successful; derived types override this to add
			// checks.
			return (Success)true;
		}

		/// <summary>
		/// The search starts at Parent, not at this item, and returns the nearest ancestor of type
		/// T, or null when the chain ends without one.
		/// </summary>
		public T FindParent<T>() where T : class
		{
            // work our way up the parents and see if we find one that "is" the one we are looking for
            if (Parent is T)
                return Parent as T;

            if (Parent != null)
                return Parent.FindParent<T>();

            return null;
		}

		public bool IsChildOf(Item potentialParent)
		{
			// Walks every ancestor, so a grandparent matches too; an item is never a child of
			// itself.
			for (Item parent = FindParent<Item>(); parent != null; parent = parent.FindParent<Item>())
			{
				if (parent == potentialParent)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The first item sets the candidate to its own parent. Later items move the candidate up
		/// its ancestors until they are below it. The result can
		/// be null for top-level items or an empty sequence.
		/// </summary>
		public static Item GetCommonParent(IEnumerable<Item> items)
		{
			Item parent = null;
			bool first = true;
			foreach (Item item in items)
			{
				if (first)
				{
					// The candidate starts at the first item's parent, not at the item, so a
					// single item, or the same item given twice, yields its parent.
					parent = item.FindParent<Item>();
					first = false;
					continue;
				}

				// if the current item is not a child of the parent we are in right now,
				// then the candidate moves up until it contains the item
				while (parent != null && !item.IsChildOf(parent))
					parent = parent.FindParent<Item>();
			}
			return parent;
		}

		internal virtual void IterateAllTopDown(Action<Item> actionOnItem)
		{
			actionOnItem(this);
		}

        internal virtual void IterateTreeTopDown(Action<Item> actionOnItem)
        {
            actionOnItem(this);
        }	

        /// <summary>
        /// Both end items are included, and they may be passed in either order, because selection
        /// starts at whichever one the walk meets first and stops after the other.
        /// </summary>
        public List<Item> SelectAllInBetween(Item item1, Item item2)
        {
            // If the items have no common parent, the result is empty.
            Item parent = GetCommonParent(new List<Item> { item1, item2 });
            if (parent == null)
            {
                return new List<Item>();
            }
            List<Item> selectedItems = new List<Item>();
            bool selectionStarted = false;
            bool selectionStopped = false;
            

            // Two primitives must both be direct children of the common parent, which must be a
            // VisualItem, and only its Primitives list is walked.
            if (item1 is Primitive && item2 is Primitive)
            {
                if ((item1.Parent != parent) || (item2.Parent != parent))
                {
                    return new List<Item>();
                }
                VisualItem visualItem = parent as VisualItem;
                if (visualItem == null)
                {
                    return new List<Item>();
                }
                visualItem.Primitives.IterateTreeTopDown(delegate (Item item)
                {
                    if (!selectionStopped)
                    {
                        if (item == item1 || item == item2) {
                            if(selectionStarted)
                            {
                                selectionStopped = true;                              
                            } else
                            {
                                selectionStarted = true;
                            }                                
                        }

                        if (selectionStarted)
                        {
                            selectedItems.Add(item);
                        }
                    }
                    
                });
                return selectedItems;
            }

            // For features the whole parent tree is walked, but only Feature and Group items are
            // collected, so other items between the two ends are skipped.
            if (item1 is Feature && item2 is Feature)
            {
                parent.IterateTreeTopDown(delegate (Item item)
                {
                    if (!selectionStopped)
                    {
                        if (item == item1 || item == item2)
                        {
                            if (selectionStarted)
                            {
                                selectionStopped = true;
                            }
                            else
                            {
                                selectionStarted = true;
                            }
                        }

                        if (selectionStarted)
                        {
                            if(item is Feature || item is Group)
                            {
                                selectedItems.Add(item);
                            }                            
                        }
                    }

                });
                return selectedItems;
            }

            // This branch applies only when item1 sits in a list named "Preconditions"; the parent
            // must be a Command, and only its Preconditions list is walked.
            if (item1 is Command && item2 is Command && item1.DependencyManager.IsThisListContainingMe("Preconditions"))
            {
                
                if ((item1.Parent != parent) || (item2.Parent != parent))
                {
                    return new List<Item>();
                }
                Command commandParent = parent as Command;
                if (commandParent == null)
                {
                    return new List<Item>();
                }
                commandParent.Preconditions.IterateTreeTopDown(delegate (Item item)
                {
                    if (!selectionStopped)
                    {
                        if (item == item1 || item == item2)
                        {
                            if (selectionStarted)
                            {
                                selectionStopped = true;
                            }
                            else
                            {
                                selectionStarted = true;
                            }
                        }

                        if (selectionStarted)
                        {
                            selectedItems.Add(item);
                        }
                    }

                });
                return selectedItems;
            }

            // In any other case every item of the common parent's tree between the two ends is
            // collected, whatever its type.
            parent.IterateTreeTopDown(delegate (Item item)
            {
                if (!selectionStopped)
                {
                    if (item == item1 || item == item2)
                    {
                        if (selectionStarted)
                        {
                            selectionStopped = true;
                        }
                        else
                        {
                            selectionStarted = true;
                        }
                    }

                    if (selectionStarted)
                    {
                        selectedItems.Add(item);                        
                    }
                }

            });
            return selectedItems;
        }

        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			// An equal value returns false and publishes nothing, so setting a property to its
			// current value is a no-op.
			if (EqualityComparer<T>.Default.Equals(field, value))
				return false;
          
        	// The old value is captured before the assignment so that the published change carries
        	// both values.
        	var oldValue = field;
			field = value;
            
        	ModelManager.PublishPropertyChanged(this, propertyName, oldValue, value, true);
			return true;
		}

        protected bool SetAndScheduleUpdate<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            var oldValue = field;
            field = value;

            ModelManager.PublishPropertyChanged(this, propertyName, oldValue, value, true);
            // The update is scheduled only after the change has been published.
            ModelManager.ScheduleUpdate(this);
            return true;
        }

        protected bool Set<T>(ref T field, T value, Action<T, T> onChangedOldNew, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return false;
			var oldValue = field;
			field = value;
            // The callback sees the field already updated and runs before the change is published.
            onChangedOldNew(oldValue, value);
			ModelManager.PublishPropertyChanged(this, propertyName, oldValue, value, true);
			return true;
		}

		protected bool Set<T>(ref T field, T value, bool condition, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return false;

			// Equality is checked first, so a false condition also returns false and leaves the
			// field unchanged.
			if (!condition)
				return false;
			var oldValue = field;
			field = value;
			ModelManager.PublishPropertyChanged(this, propertyName, oldValue, value, true);
			return true;
		}

		protected bool SetNoEvent<T>(ref T field, T value, Action<T, T> onChangedOldNew, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return false;
			var oldValue = field;
			field = value;
			// Only the callback runs; no property change reaches the ModelManager.
			onChangedOldNew(oldValue, value);
			return true;
		}

        protected bool SetNoUndo<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            var oldValue = field;
            field = value;
            // Differs from Set only in passing false as the last flag to PublishPropertyChanged;
            // IsSelected uses this path.
            ModelManager.PublishPropertyChanged(this, propertyName, oldValue, value, false);
            return true;
        }

		public List<TC> GetChildren<TC>(ObservableCollection collection)
		{
			// Filters with the is test and keeps the collection's order, so items of derived types
			// of TC are included too.
			return collection.Where(child => child is TC).Cast<TC>().ToList();
		}

		internal virtual void Convert(ModelToDataConverter converter, Core.Data.Item item)
		{
			// Derived overrides fill their own fields and then call this base version, which
			// writes the key, the name and the sales data.
			item.Id = Id;
			item.Name = Name;
			item.SalesInfo = SalesInfo;
		}

		internal virtual void OnDependencyChanged()
		{
		}
        public virtual void OnTransformChanged(Transform transform)
        {
        }
		public virtual void OnPropertyChanged(string propertyName, object oldValue, object newValue)
		{
			// Values are assigned straight to the backing fields, bypassing Set, so applying a
			// change here publishes no new change; for Name the manager's UpdateName is called
			// before the field is written.
			switch (propertyName)
			{
				case "Name":
					ModelManager.UpdateName(this, (string) newValue);
					this._name = (string) newValue;
					break;
				case "SalesInfo":
					_salesInfo = newValue as SalesInfo;
					break;
			}
		}
		public virtual void OnListChanged(string listName, ListChangedEvent listMessage)
		{
		}
	}
}
