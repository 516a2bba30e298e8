/*
 * Keeps a RadTreeListView's selection in step with PropertyPanelInputCubbyManager.SelectedItems on
 * a PromptInputsWrapper data context, and that collection decides the outcome. A selection change
 * made in the tree is cancelled and replayed onto the collection later through the dispatcher.
 * Each change to the collection is copied whole back into the tree's SelectedItems, with _syncing
 * set so the tree's own SelectionChanging events from that copy are let through.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using UI.BusinessLogic.Bindables;
using UI.Interfaces.Data;
using Telerik.Windows.Controls;

namespace UI.Navigation.Wpf.Behaviors
{
    public class SelectedItemsInputBucketWrapperBindingBehavior : Behavior<RadTreeListView>
    {
        /// <summary>
        /// Held weakly so the behavior does not keep the view model's collection alive. Selected
        /// returns null before a wrapper is found or after the collection is collected.
        /// </summary>
        private System.WeakReference<INotifyCollectionChanged> _selectedItems;
        private bool _syncing;

        private INotifyCollectionChanged Selected
        {
            get
            {
                INotifyCollectionChanged vm;
                return _selectedItems != null && _selectedItems.TryGetTarget(out vm) ? vm : null;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Checks the data context at once because it may already be set when attaching. The
            // change event is wired only if no wrapper is present yet.
            AssociatedObjectOnDataContextChanged(AssociatedObject, default(DependencyPropertyChangedEventArgs));
            if (!(AssociatedObject.DataContext is PromptInputsWrapper))
            {
                AssociatedObject.DataContextChanged += AssociatedObjectOnDataContextChanged;
            }
        }

        private void AssociatedObjectOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Detaches from the previous collection while _selectedItems still points to it.
            UnsubscribeFromEvents();
            var current = AssociatedObject.DataContext as PromptInputsWrapper;
            if (current != null)
            {
                // Once a wrapper is found, later DataContext changes are no longer followed.
                AssociatedObject.DataContextChanged -= AssociatedObjectOnDataContextChanged;
                _selectedItems = new System.WeakReference<INotifyCollectionChanged>(current.PropertyPanelInputCubbyManager.SelectedItems);
                Transfer(Selected as IList, (ObservableCollection<object>)AssociatedObject.SelectedItems);
                SubscribeToEvents();
            }
        }

        private void OnSelectedChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _syncing = true;
            Transfer(Selected as IList, (ObservableCollection<object>)(AssociatedObject?.SelectedItems));
            _syncing = false;
        }

        private void OnTreeChanging(object sender, SelectionChangingEventArgs e)
        {
            if (!_syncing)
            {
                e.Cancel = true;
                // Hidden nodes are dropped from the added set, and Cast throws on any item that is
                // not an IDataTreeNode. For example, with A selected, clicking B gives added {B}
                // and removed {A}. The tree stays unchanged until the queued action adds B and
                // removes A, and each of those edits rewrites the tree through OnSelectedChanged.
                var addedItems = e.AddedItems?.Cast<IDataTreeNode>().Where(node => node.IsVisible).ToList() ?? new List<IDataTreeNode>();
                var removedItems = e.RemovedItems?.Cast<IDataTreeNode>().ToList() ?? new List<IDataTreeNode>();
                var d = AssociatedObject.DataContext;
                if (d is PromptInputsWrapper vm)
                {
                    AssociatedObject.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        foreach (var added in addedItems.OfType<PropertyPanelCubbyVm>())
                        {
                            // The Contains check keeps duplicates out of the collection.
                            if (!vm.PropertyPanelInputCubbyManager.SelectedItems.Contains(added))
                                vm.PropertyPanelInputCubbyManager.SelectedItems.Add(added);
                        }
                        foreach (var removed in removedItems.OfType<PropertyPanelCubbyVm>())
                        {
                            vm.PropertyPanelInputCubbyManager.SelectedItems.Remove(removed);
                        }
                    }));
                }
            }
        }

        private void SubscribeToEvents()
        {
            var treeView = AssociatedObject;
            if (treeView != null)
            {
                // Unsubscribing first keeps each handler attached only once, even when this runs
                // repeatedly.
                UnsubscribeFromEvents();
                treeView.SelectionChanging += OnTreeChanging;
                if (Selected != null)
                {
                    Selected.CollectionChanged += OnSelectedChanged;
                }
            }
        }

        private void UnsubscribeFromEvents()
        {
            var treeView = AssociatedObject;
            if (treeView != null)
            {
                treeView.SelectionChanging -= OnTreeChanging;
                if (Selected != null)
                {
                    Selected.CollectionChanged -= OnSelectedChanged;
                }
            }
        }

        public static void Transfer(IList source, IList target)
        {
            if (source == null || target == null)
            {
                return;
            }
            // Replaces the target's contents with the source's, in source order. A null on either
            // side leaves the target untouched.
            target.Clear();

            foreach (object item in source)
            {
                target.Add(item);
            }
        }
    }
}
