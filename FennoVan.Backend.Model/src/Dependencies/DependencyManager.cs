using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Measurements;
using FennoVan.Backend.Model.Programs.Commands;
using FennoVan.Backend.Model.Cell;
using FennoVan.Backend.Model.Modelling.Components;
using FennoVan.Communication.Messaging.Data;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Framework;
using LanreFen.FennoVan.Core.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FennoVan.Backend.Model.Dependencies
{
	/// <summary>
	/// Tracks for one item its single owning collection, the reference collections that list it,
	/// and the dependency properties that point at it.
	/// </summary>
	public class DependencyManager
	{
		private readonly ThreadSafeList<DependencyProperty> _dependencyProperties;
		private readonly ThreadSafeList<ObservableReferenceCollection> _collectionsThatContainsMyOwner;
		private ObservableCollection _mainCollectionThatContainsMyOwner;

		private readonly Item _owner;

		public DependencyManager(Item owner)
		{
			_owner = owner;
			_dependencyProperties = new ThreadSafeList<DependencyProperty>();
			_collectionsThatContainsMyOwner = new ThreadSafeList<ObservableReferenceCollection>();
		}

		/// <summary>
		/// True when some item that points at the owner is not inside the owner's own subtree.
		/// </summary>
		public bool HasNonChildDependees
		{
			get
			{
				foreach (var prop in _dependencyProperties)
				{
					if (!IsChildOf(prop.Owner, _owner)) return true;
				}
				return false;
			}
		}

		public ObservableCollection MyContainer => _mainCollectionThatContainsMyOwner;

		internal bool IsThisListContainingMe(string listName)
		{
			return _mainCollectionThatContainsMyOwner.AmIThisList(listName);
		}

		/// <summary>
		/// Use this function to register the single parent of a model. A single parent promises that it is the only collection that holds
		/// a strong rf to this object.
		/// </summary>
		/// <param name="newParent">The parent object of this hold</param>
		/// <param name="collection">The main collection. Is never allowed to be null. Items must only be held in a single main collection</param>
		public void SetParent(Item newParent, ObservableCollection collection)
		{
			if (_owner.Parent != null)
			{
				if (IsChildOf(newParent, _owner))
				{
					// need special replace because item is inherited from main
					Detach(_owner);
				}
				else
				{
					_mainCollectionThatContainsMyOwner?.Remove(_owner);
				}
			}

			_owner.Parent = newParent;
			_mainCollectionThatContainsMyOwner = collection;

			// A visual item takes a visual parent as its physical parent; otherwise it inherits
			// the nearest visual ancestor, but only if it has none yet.
			if (_owner is VisualItem visualItem)
			{
				// user physicalparent of parent for physical items, for visual items the user visualparent
				if (newParent is IVisualModel physicalParent)
				{
					visualItem.PhysicalParent = physicalParent;
				}
				else
				{
					if (visualItem.PhysicalParent == null)
					{
						visualItem.PhysicalParent = newParent.FindParent<IVisualModel>();
					}
				}
			}
		}

		/// <summary>
		/// Walks up the parent chain recursively; null on either side yields false.
		/// </summary>
		private bool IsChildOf(Item itemInQuestion, Item potentialParent)
		{
			if (potentialParent == null || itemInQuestion == null) return false;

			// search for the first parent in question
			var parentInQuestion = itemInQuestion.FindParent<Item>();

			// no parent found means that the item is not a child of the potential parent
			if (parentInQuestion == null) return false;

			// parent found. Check if it is the potential parent or if it is a child of it
			return parentInQuestion == potentialParent || IsChildOf(parentInQuestion, potentialParent);
		}

		/// <summary>
		/// Moves the children up to the parent of the same kind and removes the item. When the
		/// parent kind does not match, the children are already cleared and are not re-added.
		/// </summary>
		private void Detach(Item item)
		{
			if (item is CellItemGroup cellItemGroup)
			{
				var children = cellItemGroup.Children.ToList();
				cellItemGroup.Children.Clear();
				if (!(cellItemGroup.Parent is CellItemGroup parentCollection))
				{
					Logger.Get(this).Error("Uups this should not happen. Parent in detach is not of the same type");
					return;
				}

				parentCollection.Children.AddRange(children);
				parentCollection.Children.Remove(item);
			}
			else if (item is Command command)
			{
				var children = command.Children.ToList();
				command.Children.Clear();
				if (!(command.Parent is Command parentCommand))
				{
					Logger.Get(this).Error("Uups this should not happen. Parent in detach is not of the same type");
					return;
				}

				parentCommand.Children.AddRange(children);
				parentCommand.Children.Remove(item);

			}
			else if (item is Link link)
			{
				var children = link.Children.ToList();
				link.Children.Clear();
				if (!(link.Parent is Link parentLink))
				{
					Logger.Get(this).Error("Uups this should not happen. Parent in detach is not of the same type");
					return;
				}

				parentLink.Children.AddRange(children);
				parentLink.Children.Remove(item);
			}
			else
			{
				Logger.Get(this).Error("Uups this should not happen. Detach failed because of wrong type conversion");
			}

		}

		/// <summary>
		/// Registering the same reference collection twice is ignored.
		/// </summary>
		public void Register(ObservableReferenceCollection collection)
		{
			if (_collectionsThatContainsMyOwner.Contains(collection)) return;

			_collectionsThatContainsMyOwner.Add(collection);
		}

		/// <summary>
		/// A measurement is deleted as soon as no reference collection lists it any more; other
		/// item kinds stay.
		/// </summary>
		public void Unregister(ObservableReferenceCollection collection)
		{
			_collectionsThatContainsMyOwner.Remove(collection);

			//no more parents so we can dispose this
			if (_collectionsThatContainsMyOwner.Count != 0) return;

			if (_owner is Measurement measurement)
			{
				measurement.Delete();
			}
		}

		public void Register(DependencyProperty dpProperty)
		{
			_dependencyProperties.Add(dpProperty);
		}

		public void Unregister(DependencyProperty dpProperty)
		{
			_dependencyProperties.Remove(dpProperty);
		}

		/// <summary>
		/// Cuts every link to owners outside the given set of Ids, including the main container
		/// when its owner is outside the set.
		/// </summary>
		public void ReleaseExternalDependencies(HashSet<BfKey> internalItems)
		{
			foreach (var property in _dependencyProperties)
			{
				if (!internalItems.Contains(property.Owner.Id))
				{
					property.Release();
				}
			}

			if (_mainCollectionThatContainsMyOwner?.IsOwnerExternal(internalItems) ?? false)
			{
				_mainCollectionThatContainsMyOwner?.Remove(_owner);
			}

			foreach (var col in _collectionsThatContainsMyOwner)
			{
				if (!col.IsOwnerExternal(internalItems)) continue;

				col.Remove(_owner);
				_collectionsThatContainsMyOwner.Remove(col);
			}
		}

		/// <summary>
		/// Notifies every referencing property, and every input collection among the reference
		/// collections, that the owner changed.
		/// </summary>
		public void NotifyDependeesOnChange()
		{
			foreach (var property in _dependencyProperties)
			{
				property.NotifyOwnerOnDependencyChanged();
			}

			foreach (var col in _collectionsThatContainsMyOwner)
			{
				(col as ObservableInputsCollection)?.NotifyOwnerOnDependencyChanged();
			}
		}
	}
}
