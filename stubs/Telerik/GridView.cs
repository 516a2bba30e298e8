// Stand-in for Telerik UI for WPF GridView / TreeListView (RadGridView, RadTreeListView, rows, cells, columns,
// keyboard command provider, edit and sort events): compile-only replacement over a plain WPF ItemsControl.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Controls are plain properties and events over an ItemsControl, and only the few method
    /// bodies below do anything.
    /// </summary>
    public enum SortingState
    {
        None,
        Ascending,
        Descending
    }

    public enum TreeListViewDropPosition
    {
        Before,
        Inside,
        After
    }

    public class GridViewColumn : DependencyObject
    {
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register(nameof(IsVisible), typeof(bool), typeof(GridViewColumn), new PropertyMetadata(true));

        public object Header { get; set; }
        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }
        public SortingState SortingState { get; set; }
        public string SortMemberPath { get; set; }
        public string UniqueName { get; set; }
    }

    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
    }

    public class RadGridView : GridViewDataControl
    {
    }

    public class RadTreeListView : GridViewDataControl
    {
        public static readonly DependencyProperty DropPositionProperty =
            DependencyProperty.RegisterAttached("DropPosition", typeof(TreeListViewDropPosition), typeof(RadTreeListView));

        /// <summary>Selects the item and brings it into view.</summary>
        public void ExpandItemIntoView(object item, bool expandItem)
        {
            // expandItem is ignored and nothing is expanded or scrolled; only SelectedItem
            // changes. The library expands the item's parents and scrolls it into view.
            SelectedItem = item;
        }
    }

    public class SelectionChangeEventArgs : RadRoutedEventArgs
    {
        public IList AddedItems { get; set; }
        public IList RemovedItems { get; set; }
    }

    public class SelectionChangingEventArgs : RadRoutedEventArgs
    {
        public SelectionChangingEventArgs(IList addedItems, IList removedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public IList AddedItems { get; }
        public IList RemovedItems { get; }
        public bool Cancel { get; set; }
    }

    public static class RadGridViewCommands
    {
        public static readonly RoutedUICommand BeginEdit = new RoutedUICommand("BeginEdit", nameof(BeginEdit), typeof(RadGridViewCommands));
        public static readonly RoutedUICommand CommitEdit = new RoutedUICommand("CommitEdit", nameof(CommitEdit), typeof(RadGridViewCommands));
        public static readonly RoutedUICommand CancelCellEdit = new RoutedUICommand("CancelCellEdit", nameof(CancelCellEdit), typeof(RadGridViewCommands));
    }

    public interface IKeyboardCommandProvider
    {
        IEnumerable<ICommand> ProvideCommandsForKey(Key key);
    }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>Grid and tree-list base: items, selection, columns, current cell and edit state.</summary>
    public class GridViewDataControl : ItemsControl
    {
        public object SelectedItem { get; set; }
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        /// <summary>
        /// No event is raised anywhere in this stub; the control raises them on sorting,
        /// navigation, editing, loading and selection.
        /// </summary>
        public event EventHandler<GridViewSortingEventArgs> Sorting;
        public event EventHandler<GridViewCurrentCellChangedEventArgs> CurrentCellChanged;
        public event EventHandler<GridViewCellValidatingEventArgs> CellValidating;
        public event EventHandler<GridViewCellEditEndedEventArgs> CellEditEnded;
        public event EventHandler<RowLoadedEventArgs> RowLoaded;
        public event EventHandler<SelectionChangingEventArgs> SelectionChanging;
        public event EventHandler<SelectionChangeEventArgs> SelectionChanged;
        public event EventHandler<CellEventArgs> CellLoaded;

        public GridViewColumnCollection Columns { get; } = new GridViewColumnCollection();
        public GridViewCell CurrentCell { get; set; }
        public GridViewRow RowInEditMode { get; set; }
        public double RowHeight { get; set; } = 24;
        public IKeyboardCommandProvider KeyboardCommandProvider { get; set; }

        /// <summary>
        /// Always returns true with no validation and no CellEditEnded, whereas the library
        /// validates and returns false on failure.
        /// </summary>
        public bool CommitEdit()
        {
            if (RowInEditMode == null)
                return true;
            RowInEditMode = null;
            return true;
        }

        public bool CancelEdit()
        {
            RowInEditMode = null;
            return true;
        }
    }

    public class GridViewRowItem : Control
    {
    }

    public class GridViewRow : GridViewRowItem
    {
        public bool IsSelected { get; set; }
        public IList<GridViewCellBase> Cells { get; } = new List<GridViewCellBase>();
    }

    public class GridViewCellBase : ContentControl
    {
        public GridViewColumn Column { get; set; }
    }

    public class GridViewCell : GridViewCellBase
    {
        public bool IsInEditMode { get; set; }
        public bool IsValid { get; set; } = true;
        public GridViewRowItem ParentRow { get; set; }
    }

    public class GridViewHeaderCell : GridViewCellBase
    {
    }

    public enum GridViewEditAction
    {
        Commit,
        Cancel
    }

    public class RowLoadedEventArgs : EventArgs
    {
        public GridViewRowItem Row { get; set; }
        public object DataElement { get; set; }
    }

    public class CellEventArgs : EventArgs
    {
        public GridViewCellBase Cell { get; set; }
    }

    public class GridViewSortingEventArgs : RadRoutedEventArgs
    {
        public GridViewColumn Column { get; set; }
        public bool Cancel { get; set; }
    }

    public class GridViewCurrentCellChangedEventArgs : RadRoutedEventArgs
    {
        public GridViewCell NewCell { get; set; }
        public GridViewCell OldCell { get; set; }
    }

    public class GridViewCellValidatingEventArgs : RadRoutedEventArgs
    {
        public GridViewCell Cell { get; set; }
        public GridViewRowItem Row { get; set; }
        public object NewValue { get; set; }
        public object OldValue { get; set; }
        public bool IsValid { get; set; } = true;
        public object ErrorMessage { get; set; }
    }

    public class GridViewCellEditEndedEventArgs : RadRoutedEventArgs
    {
        public GridViewCell Cell { get; set; }
        public GridViewEditAction EditAction { get; set; }
        public object NewData { get; set; }
        public object OldData { get; set; }
    }

    /// <summary>The grid's default key handling: arrow and paging keys move the current row, F2 begins an edit.</summary>
    public class DefaultKeyboardCommandProvider : IKeyboardCommandProvider
    {
        private readonly GridViewDataControl _grid;

        public DefaultKeyboardCommandProvider(GridViewDataControl grid)
        {
            _grid = grid;
        }

        public virtual IEnumerable<ICommand> ProvideCommandsForKey(Key key)
        {
            // Arrow and paging keys fall to the default and get no command, unlike the library's
            // provider, which returns navigation commands for them.
            switch (key)
            {
                case Key.F2:
                    return new List<ICommand> { RadGridViewCommands.BeginEdit };
                case Key.Return:
                case Key.Tab:
                    return new List<ICommand> { RadGridViewCommands.CommitEdit };
                case Key.Escape:
                    return new List<ICommand> { RadGridViewCommands.CancelCellEdit };
                default:
                    return new List<ICommand>();
            }
        }
    }
}

namespace Telerik.Windows.Controls.TreeListView
{
    public class TreeListViewRow : GridViewRow
    {
        public bool IsExpanded { get; set; }
    }
}
