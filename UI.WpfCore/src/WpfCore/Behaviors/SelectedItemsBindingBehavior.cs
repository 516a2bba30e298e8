using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using UI.BusinessLogic;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;

namespace UI.WpfCore.Behaviors
{
	/// <summary>
	/// This behavior exists because <see cref="T:Telerik.Windows.Controls.RadTreeListView"/> does not support a SelectedItems binding property.
	/// This allows the user to attach the SelectedItems collection from the UI to the DataContext.
	/// </summary>
	public class SelectedItemsBindingBehavior : Behavior<RadTreeListView>
	{
		/// <summary>
		/// Set while OnSelectedChanged synchronizes the lists, so that SelectionChanging events
		/// raised by that work are not sent back to the view model.
		/// </summary>
		private bool _syncing = false;

		/// <summary>
		/// Gets or sets the SelectedItems of the RadTreeListView.  Should be bound TWO-WAY.
		/// </summary>
		public INotifyCollectionChanged SelectedItems
		{
			get { return (INotifyCollectionChanged)GetValue(SelectedItemsProperty); }
			set { SetValue(SelectedItemsProperty, value); }
		}

		/// <summary>
		/// Backing field of SelectedItemsProperty
		/// </summary>
		public static readonly DependencyProperty SelectedItemsProperty =
			DependencyProperty.Register(
				nameof(SelectedItems), 
				typeof(INotifyCollectionChanged), 
				typeof(SelectedItemsBindingBehavior),
				new PropertyMetadata(null, SelectedItemsChanged));

		private static void SelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SelectedItemsBindingBehavior behavior = d as SelectedItemsBindingBehavior;
			behavior?.LoadEvents();
		}

		/// <summary>
		/// Runs each time SelectedItems is set. AssociatedObject is used without a null check, so
		/// the behavior must already be attached by then.
		/// </summary>
		private void LoadEvents()
		{
			AssociatedObject.SelectionChanging += OnTreeChanging;
			SelectedItems.CollectionChanged += OnSelectedChanged;
			Transfer(SelectedItems as IList, AssociatedObject?.SelectedItems);
		}

		private void OnSelectedChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			_syncing = true;
			Transfer(SelectedItems as IList, AssociatedObject?.SelectedItems);
			_syncing = false; 
		}

		private void OnTreeChanging(object sender, SelectionChangingEventArgs e)
		{
			if (!_syncing)
			{
				// Null added or removed lists become empty lists, so the handler always receives
				// two lists.
				var addedItems = e.AddedItems?.Cast<IDataTreeNode>().ToList() ?? new List<IDataTreeNode>();
				var removedItems = e.RemovedItems?.Cast<IDataTreeNode>().ToList() ?? new List<IDataTreeNode>();
				object dataContext = AssociatedObject.DataContext;
				var selectionChangedHandler = dataContext as ISelectionChanged;

				if (selectionChangedHandler != null)
				{
					// The selection change is passed on asynchronously through the dispatcher.
					AssociatedObject.Dispatcher.BeginInvoke((System.Action)(() =>
						selectionChangedHandler.SelectionChanged(addedItems, removedItems, SelectionSource.View, Keyboard.Modifiers != ModifierKeys.Control)));
				}
			}
		}

		/// <summary>
		/// Transfers SelectedItems from one list to another.
		/// </summary>
		/// <param name="target">The target list.</param>
		/// <param name="source">The source list.</param>
		public static void Transfer(IList target, IList source)
		{
			// Does nothing if either side is null, for example when the bound collection is not an
			// IList.
			if (target == null || source == null)
			{
				return;
			}
			source.Synchronize(target);
		}
	}
}
