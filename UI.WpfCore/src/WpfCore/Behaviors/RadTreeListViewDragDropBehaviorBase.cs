using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TreeListView;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Base;
using UI.WpfCore.CoreLogic;
using UI.Interfaces.UI;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;
using DragDropEffects = System.Windows.DragDropEffects;

namespace UI.WpfCore.Behaviors
{
    /// <summary>
    /// Base for tree list reordering. It records which realized rows are selected when a drag
    /// starts, builds the payload and preview, and shows or refuses the drop line. Subclasses
    /// decide what OnDragOver and OnDrop do.
    /// </summary>
    public abstract class RadTreeListViewDragDropBehaviorBase : System.Windows.Interactivity.Behavior<RadTreeListView>
    {
        /// <summary>
        /// <see cref="OnDrop(object, DragEventArgs)"/> needs to be implemented in child classes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        protected abstract void OnDrop(object sender, DragEventArgs e);

        /// <summary>
        /// <see cref="OnDragOver(object, DragEventArgs)"/> needs to be implemented in child class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        protected abstract void OnDragOver(object sender, DragEventArgs e);

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            // A behavior put on a tree that is already shown gets no Loaded until the next load,
            // so it registers its drag handlers now.
            if (AssociatedObject.IsLoaded)
            {
                AssociatedObject_Loaded(AssociatedObject, null);
            }
        }

        /// <summary>
        /// Takes the handlers off the tree, so a detached behavior no longer runs beside its
        /// replacement.
        /// </summary>
        protected override void OnDetaching()
        {
            // The unload cleanup takes the handlers off and subscribes Loaded again, so Loaded is
            // unsubscribed before and after it, loaded or not.
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject_Unloaded(AssociatedObject, null);
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            base.OnDetaching();
        }

        //required for "DropLineControl"
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded is swapped for Unloaded, and back again on unload, so each load registers the
            // drag handlers exactly once and a reload does not stack duplicates.
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;

            // The final true makes these handlers run even for events the tree has already marked
            // handled.
            DragDropManager.AddDragInitializeHandler((DependencyObject)AssociatedObject, OnDragInitialize, true);
            //Override the give feedback, to prevent the drop point cursor from ruining the look of the ordering context maker.
            DragDropManager.AddGiveFeedbackHandler((DependencyObject) AssociatedObject, OnGiveFeedback, true);
            DragDropManager.AddDropHandler((DependencyObject)AssociatedObject, OnDrop, true);
            DragDropManager.AddDragOverHandler((DependencyObject)AssociatedObject, OnDragOver, true);
            DragDropManager.AddDragLeaveHandler((DependencyObject)AssociatedObject, OnDragLeave, true);
        }

        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.Unloaded -= AssociatedObject_Unloaded;

            DragDropManager.RemoveDragInitializeHandler((DependencyObject)AssociatedObject, OnDragInitialize);
            DragDropManager.RemoveGiveFeedbackHandler((DependencyObject) AssociatedObject, OnGiveFeedback);
            DragDropManager.RemoveDropHandler((DependencyObject)AssociatedObject, OnDrop);
            DragDropManager.RemoveDragOverHandler((DependencyObject)AssociatedObject, OnDragOver);
            DragDropManager.RemoveDragLeaveHandler((DependencyObject)AssociatedObject, OnDragLeave);
        }

        /// <summary>
        /// This is null until the template is applied or if the template has no part with this
        /// name. Callers use it without a check.
        /// </summary>
        protected FrameworkElement DropLineControl => AssociatedObject.Template.FindName("DragBetweenItemsFeedback", AssociatedObject) as FrameworkElement;

        /// <summary>
        /// These are positions in the list of realized TreeListViewRow elements captured at drag
        /// start. SetDropLineVisibility compares them against the same enumeration.
        /// </summary>
        private List<int> _indexesOfSelected = new List<int>();

        private bool _lastItemSelected = false;

        /// <summary>
        /// Sorts the list in place as a side effect. Zero or one index counts as contiguous.
        /// Example: {3,1,2} becomes 1,2,3 and is true; {1,3} is false.
        /// </summary>
        private bool _contiguousIndexes
        {
            get
            {
                _indexesOfSelected.Sort();
                if (_indexesOfSelected.Count > 1)
                {
                    for (int i = 0; i < _indexesOfSelected.Count; i++)
                    {
                        if (i + 1 < _indexesOfSelected.Count && _indexesOfSelected[i] + 1 != _indexesOfSelected[i + 1])
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Returns the insertion index among the parent's children. The upper half of the row gives
        /// that cubby's index and the lower half gives index + 1. Example: row at index 2, lower
        /// half, gives 3. The result is -1 when the pointer is not over a cubby.
        /// </summary>
        protected static int GetIndexForDrop(DragEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            var cubbyVm = element?.DataContext as CubbyViewModel;
            if (cubbyVm != null)
            {
                var nearestRow = element.ParentOfType<TreeListViewRow>();
                var nearestRowHeight = nearestRow.ActualHeight;
                var mousePosition = e.GetPosition(nearestRow);

                var dropLocation = mousePosition.Y < nearestRowHeight / 2 ? TreeListViewDropPosition.Before : TreeListViewDropPosition.After;

                Cubby DroppedCubby = cubbyVm.Cubby;
                var parent = cubbyVm.GetToy().GetParent();
                int index;

                if (dropLocation == TreeListViewDropPosition.Before)
                {
                    index = parent.GetChildren().IndexOf(DroppedCubby);
                    return index;
                }
                else
                {
                    index = parent.GetChildren().IndexOf(DroppedCubby);
                    // If the cubby is not among its parent's children, an After drop yields 0. A
                    // Before drop yields -1.
                    index = index >= 0 ? index + 1 : 0;
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns null when there is no payload or no DropIndicationDetails under "DragData", the
        /// key OnDragInitialize stores it under.
        /// </summary>
        protected static DropIndicationDetails GetDataFromTreeDrop(DragEventArgs e)
        {
            var payload = e.Data;
            if (payload == null)
            {
                return null;
            }

            var data = DragDropPayloadManager.GetDataFromObject(payload, "DragData");
            return data as DropIndicationDetails;
        }

        /// <summary>
        /// Refuses drops that would not move anything: onto a selected row, or beside a contiguous
        /// selection. Example: rows 2–4 are selected. The lower half of row 1 (After, 2 selected)
        /// and the upper half of row 5 (Before, 4 selected) are both refused.
        /// </summary>
        protected void SetDropLineVisibility(DragEventArgs e)
        {
            var nearestRow = e.OriginalSource as TreeListViewRow ?? (e.OriginalSource as FrameworkElement)?.ParentOfType<TreeListViewRow>();
            if (nearestRow != null)
            {
                if (nearestRow.IsSelected)
                {
                    PreventDrop(e);
                    return;
                }
                var nearestRowHeight = nearestRow.ActualHeight;
                var mousePosition = e.GetPosition(nearestRow);

                var dropLocation = mousePosition.Y < nearestRowHeight / 2 ? TreeListViewDropPosition.Before : TreeListViewDropPosition.After;


                int index = AssociatedObject.ChildrenOfType<TreeListViewRow>().ToList().IndexOf(nearestRow);
                
                // A non-contiguous selection is always allowed next to its members, since dropping
                // gathers the items together.
                if (_contiguousIndexes)
                {
                    if ((dropLocation == TreeListViewDropPosition.After && _indexesOfSelected.Contains(index + 1)) ||
                        (dropLocation == TreeListViewDropPosition.Before && _indexesOfSelected.Contains(index - 1)))
                    {
                        PreventDrop(e);
                        return;
                    }
                }

                nearestRow.SetValue(RadTreeListView.DropPositionProperty, dropLocation);
            }
            else
            {
                // The pointer is not over any row, so the drop would append at the end. If a
                // contiguous selection already ends at the last row, appending changes nothing.
                if (_contiguousIndexes && _lastItemSelected)
                {
                    PreventDrop(e);
                    return;
                }
                // Places the line below the last row. Example: 10 items with RowHeight 24 gives
                // 10*24 - 4 = 236.
                this.DropLineControl.RenderTransform = new TranslateTransform(0,AssociatedObject.Items.Count*AssociatedObject.RowHeight - 4);
                this.DropLineControl.Width = AssociatedObject.ActualWidth - 2;
            }
            this.DropLineControl.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the line, shows no-drop, and marks the event handled so later handlers do not
        /// restore an effect.
        /// </summary>
        protected void PreventDrop(DragEventArgs e)
        {
            DropLineControl.Visibility = Visibility.Collapsed;
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private static void OnGiveFeedback(object sender, GiveFeedbackEventArgs args)
        {
            args.SetCursor(Cursors.Arrow);
            // Handled stops the default drag cursor from replacing the arrow.
            args.Handled = true;
        }

        /// <summary>
        /// State is reset for every drag. A pending name edit on an enclosing control is accepted
        /// or cancelled first so it does not stay open during the drag.
        /// </summary>
        protected virtual void OnDragInitialize(object sender, DragInitializeEventArgs e)
        {
            _indexesOfSelected.Clear();
            _lastItemSelected = false;
            var nearestRow = e.OriginalSource as TreeListViewRow ?? (e.OriginalSource as FrameworkElement)?.ParentOfType<TreeListViewRow>();
            this.AssociatedObject.FindInterfacedAncestor<IEditableName>()?.AcceptOrCancelEdit();

            var source = AssociatedObject.ChildrenOfType<TreeListViewRow>().ToList();
            List<TreeListViewRow> selectedRows = new List<TreeListViewRow>();

            // A snapshot of SelectedItems. A row counts as selected if its view model says so or
            // it appears here.
            List<object> cachedSelectedItems = new List<object>(AssociatedObject.SelectedItems);

            foreach (var item in source)
            {
                var cubby = item.DataContext as CubbyViewModel;
                if (cubby != null)
                {
                    if (cubby.IsSelected || cachedSelectedItems.Contains(cubby))
                    {
                        selectedRows.Add(item);
                        _indexesOfSelected.Add(source.IndexOf(item));
                        // Marks whether the selection includes the last realized row. The else
                        // branch of SetDropLineVisibility relies on this.
                        if (item == source.Last())
                        {
                            _lastItemSelected = true;
                        }
                    }
                }
            }

            // If the drag did not start on a row or nothing is selected, no payload or visual is
            // set.
            if (nearestRow != null && selectedRows.Any())
            {
                var payload = DragDropPayloadManager.GeneratePayload(null);

                // Dragged cubbies are listed in visual row order, not selection order.
                var viewModels = selectedRows.Select(row => row.DataContext as CubbyViewModel);
                var currentDragData = new DropIndicationDetails()
                {
                    CurrentDraggedCubbies = viewModels.ToList(),
                    DragSource = this.AssociatedObject
                };

                e.DragVisual = new DragVisual
                {
                    Content = currentDragData,
                    ContentTemplate = AssociatedObject.Resources["DraggedItemTemplate"] as DataTemplate,
                    IsDraggingMultipleItems = currentDragData.CurrentDraggedCubbies.Count > 1,
                };
                
                payload.SetData("DragData", currentDragData);
                e.Data = payload;
                // The preview sits 12 px right of and below the start point. Example: (40, 10)
                // gives (52, 22).
                e.DragVisualOffset = new Point(e.RelativeStartPoint.X + 12, e.RelativeStartPoint.Y + 12);
            }
        }

        private void OnDragLeave(object sender, DragEventArgs e)
        {
            // Leave also fires as the pointer crosses elements inside the tree, so the line is
            // hidden only once the pointer is outside the tree's bounds.
            var dropPosition = e.GetPosition(this.AssociatedObject);
            //if mouse leaves the Treeview(and changes the current drop position as a result)
            if (dropPosition.X < 0 || dropPosition.Y < 0
                || dropPosition.X > AssociatedObject.ActualWidth || dropPosition.Y > AssociatedObject.ActualHeight)
            {
                DropLineControl.Visibility = Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// View model encapsulting the details of the Drop operation
    /// </summary>
    public class DropIndicationDetails : GarsaliaLightVmBase
    {
        private bool _isVisible = true;
        private Telerik.Windows.Controls.TreeListViewDropPosition _currentDropPosition;
        private List<CubbyViewModel> _currentDraggedCubbies;
        private object _dropContent;
        private object _dropTargetContent;

        /// <summary>
        /// The drag preview lists at most this many cubbies and summarises the rest.
        /// </summary>
        private const int MAX_LIST_SIZE = 5;

        /// <summary>
        /// Gets or sets the source of the drag.
        /// </summary>
        public System.Windows.FrameworkElement DragSource { get; set; }

        /// <summary>
        /// Truncation text (ex: X more elements) to show in the drag visual if there are too many elements being dragged
        /// </summary>
        public string TruncationText { get; private set; }


        /// <summary>
        /// Gets or sets the position where the item is be dragged, relative to the current drop target.
        /// </summary>
        /// <value>The current drop position.</value>
        public Telerik.Windows.Controls.TreeListViewDropPosition CurrentDropPosition
        {
            get { return this._currentDropPosition; }
            set
            {
                if (this._currentDropPosition == value)
                {
                    return;
                }

                this._currentDropPosition = value;
                // DropMessage is built from this value, so it is re-raised. An equal value raises
                // nothing.
                this.RaisePropertyChanged(nameof(DropMessage));
            }
        }

        /// <summary>
        /// Cubbies to show in the tooltip while dragging.
        /// </summary>
        /// <remarks>
        /// If the actual list size is larger than <see cref="MAX_LIST_SIZE"/>, return a truncated list for the UI's comfort.
        /// </remarks>
        public List<CubbyViewModel> TruncatedListForDragVisual => _currentDraggedCubbies.Take(MAX_LIST_SIZE).ToList();

        /// <summary>
        /// Full list of the cubbies being dragged
        /// </summary>
        public List<CubbyViewModel> CurrentDraggedCubbies
        {
            get => _currentDraggedCubbies;
            set
            {
                _currentDraggedCubbies = value;
                // The value must be non-null because Count is read immediately. Example: 8 cubbies
                // show 5, and the text is formatted with 3. With 5 or fewer the text is empty.
                var count = value.Count;
                TruncationText = count > MAX_LIST_SIZE ?
                    string.Format(UI.Localization.Strings.NMoreForDragVisual, count - MAX_LIST_SIZE)
                    : string.Empty;
                // Both properties are derived from the list, so each assignment re-raises them.
                RaisePropertyChanged(nameof(TruncationText));
                RaisePropertyChanged(nameof(TruncatedListForDragVisual));
            }
        }

        /// <summary>
        /// Converts the <see cref="CurrentDropPosition"/> to a string representation.
        /// </summary>
        /// <value>A string describing where the item is to be dropped.</value>
        public string DropMessage
        {
            get
            {
                return string.Format(UI.Localization.Strings.Drop__0_, this.CurrentDropPosition);
            }
        }

        /// <summary>
        /// A binding of the selected Cubby in the drag tooltip view
        /// </summary>
        public object DropContent
        {
            get => this._dropContent;
            set
            {
                this._dropContent = value;
                this.RaisePropertyChanged(nameof(DropContent));
            }
        }

        /// <summary>
        /// Default binding to drag tooltip.
        /// </summary>
        public object DropTargetContent
        {
            get
            {
                return this._dropTargetContent;
            }
            set
            {
                this._dropTargetContent = value;
                this.RaisePropertyChanged(nameof(DropTargetContent));
            }
        }

        /// <summary>
        /// IsVisible, used to show the Defalut message if tree view is empty
        /// </summary>
        public bool IsVisible
        {
            get => this._isVisible; 
            set
            {
                this._isVisible = value;
                this.RaisePropertyChanged(nameof(IsVisible));
            }
        }
    }
}
