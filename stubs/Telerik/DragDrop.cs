// Stand-in for Telerik UI for WPF DragDrop (DragDropManager, payloads, drag visuals) and the ListBox drag-drop
// behaviours: handlers are kept as routed events on the element; no drag operation is ever started here.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.DragDrop
{
    /// <summary>
    /// The event-argument classes only hold values set on them, payloads are WPF DataObjects, and
    /// the ListBox behaviour edits IList item sources directly with Remove and Insert.
    /// </summary>
    public class DragInitializeEventArgs : RadRoutedEventArgs
    {
        public object Data { get; set; }
        public object DragVisual { get; set; }
        public Point DragVisualOffset { get; set; }
        public Point RelativeStartPoint { get; set; }
        public DragDropEffects AllowedEffects { get; set; }
        public bool Cancel { get; set; }
    }

    public class DragEventArgs : RadRoutedEventArgs
    {
        private readonly Point _position;

        public DragEventArgs(object data, Point position)
        {
            Data = data;
            _position = position;
        }

        public object Data { get; }
        public DragDropEffects Effects { get; set; }
        public DragDropEffects AllowedEffects { get; set; }

        /// <summary>
        /// relativeTo is ignored, so every element gets the same stored point, whereas the library
        /// gives the position relative to that element.
        /// </summary>
        public Point GetPosition(IInputElement relativeTo) => _position;
    }

    public class GiveFeedbackEventArgs : RadRoutedEventArgs
    {
        public DragDropEffects Effects { get; set; }
        public Cursor Cursor { get; private set; }

        public void SetCursor(Cursor cursor) => Cursor = cursor;
    }

    public class DragDropCompletedEventArgs : RadRoutedEventArgs
    {
        public DragDropEffects Effects { get; set; }
        public object Data { get; set; }
    }

    public delegate void DragInitializeEventHandler(object sender, DragInitializeEventArgs e);
    public delegate void DragEventHandler(object sender, DragEventArgs e);
    public delegate void GiveFeedbackEventHandler(object sender, GiveFeedbackEventArgs e);
    public delegate void DragDropCompletedEventHandler(object sender, DragDropCompletedEventArgs e);

    public static class DragDropManager
    {
        public static readonly RoutedEvent DragInitializeEvent = Register<DragInitializeEventHandler>("DragInitialize");
        public static readonly RoutedEvent GiveFeedbackEvent = Register<GiveFeedbackEventHandler>("GiveFeedback");
        public static readonly RoutedEvent DropEvent = Register<DragEventHandler>("Drop");
        public static readonly RoutedEvent DragOverEvent = Register<DragEventHandler>("DragOver");
        public static readonly RoutedEvent DragLeaveEvent = Register<DragEventHandler>("DragLeave");
        public static readonly RoutedEvent DragEnterEvent = Register<DragEventHandler>("DragEnter");
        public static readonly RoutedEvent DragDropCompletedEvent = Register<DragDropCompletedEventHandler>("DragDropCompleted");

        private static RoutedEvent Register<T>(string name) =>
            EventManager.RegisterRoutedEvent(name, RoutingStrategy.Bubble, typeof(T), typeof(DragDropManager));

        private static void Add(DependencyObject element, RoutedEvent routedEvent, Delegate handler, bool handledEventsToo) =>
            ((UIElement)element).AddHandler(routedEvent, handler, handledEventsToo);

        private static void Remove(DependencyObject element, RoutedEvent routedEvent, Delegate handler) =>
            ((UIElement)element).RemoveHandler(routedEvent, handler);

        public static void AddDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler, bool handledEventsToo = false) => Add(element, DragInitializeEvent, handler, handledEventsToo);
        public static void RemoveDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler) => Remove(element, DragInitializeEvent, handler);
        public static void AddGiveFeedbackHandler(DependencyObject element, GiveFeedbackEventHandler handler, bool handledEventsToo = false) => Add(element, GiveFeedbackEvent, handler, handledEventsToo);
        public static void RemoveGiveFeedbackHandler(DependencyObject element, GiveFeedbackEventHandler handler) => Remove(element, GiveFeedbackEvent, handler);
        public static void AddDropHandler(DependencyObject element, DragEventHandler handler, bool handledEventsToo = false) => Add(element, DropEvent, handler, handledEventsToo);
        public static void RemoveDropHandler(DependencyObject element, DragEventHandler handler) => Remove(element, DropEvent, handler);
        public static void AddDragOverHandler(DependencyObject element, DragEventHandler handler, bool handledEventsToo = false) => Add(element, DragOverEvent, handler, handledEventsToo);
        public static void RemoveDragOverHandler(DependencyObject element, DragEventHandler handler) => Remove(element, DragOverEvent, handler);
        public static void AddDragLeaveHandler(DependencyObject element, DragEventHandler handler, bool handledEventsToo = false) => Add(element, DragLeaveEvent, handler, handledEventsToo);
        public static void RemoveDragLeaveHandler(DependencyObject element, DragEventHandler handler) => Remove(element, DragLeaveEvent, handler);
        public static void AddDragEnterHandler(DependencyObject element, DragEventHandler handler, bool handledEventsToo = false) => Add(element, DragEnterEvent, handler, handledEventsToo);
        public static void RemoveDragEnterHandler(DependencyObject element, DragEventHandler handler) => Remove(element, DragEnterEvent, handler);
        public static void AddDragDropCompletedHandler(DependencyObject element, DragDropCompletedEventHandler handler, bool handledEventsToo = false) => Add(element, DragDropCompletedEvent, handler, handledEventsToo);
        public static void RemoveDragDropCompletedHandler(DependencyObject element, DragDropCompletedEventHandler handler) => Remove(element, DragDropCompletedEvent, handler);
    }

    /// <summary>Payloads are plain WPF data objects keyed by format.</summary>
    public static class DragDropPayloadManager
    {
        /// <summary>
        /// The converter is ignored, so a payload holds only the formats later stored with SetData;
        /// the library's payload also asks the converter for other formats.
        /// </summary>
        public static IDataObject GeneratePayload(object converter) => new DataObject();

        public static object GetDataFromObject(object draggedData, string format) =>
            draggedData is IDataObject data && data.GetDataPresent(format) ? data.GetData(format) : null;

        public static void SetData(object draggedData, string format, object value) => ((IDataObject)draggedData).SetData(format, value);
    }

    public class DragVisual : ContentControl
    {
        public bool IsDraggingMultipleItems { get; set; }
    }
}

namespace Telerik.Windows.DragDrop.Behaviors
{
    /// <summary>What a ListBox drag-drop behaviour sees of one drag.</summary>
    public class DragDropState
    {
        public bool IsSameControl { get; set; }
        public int InsertIndex { get; set; }
        public IEnumerable DraggedItems { get; set; }
        public IList SourceItemsSource { get; set; }
        public IList DestinationItemsSource { get; set; }
        public ModifierKeys KeyStates { get; set; }
    }

    /// <summary>Moves (or copies with Ctrl) dragged items between the ItemsSource lists of list boxes.</summary>
    public class ListBoxDragDropBehavior : DependencyObject
    {
        /// <summary>
        /// Nothing here reads AllowReorder, so Drop reorders within one list box even when it is
        /// false; in the library, false stops reordering inside the same control.
        /// </summary>
        public bool AllowReorder { get; set; } = true;

        public virtual bool CanDrop(DragDropState state) => state.DestinationItemsSource != null;

        public virtual bool CanStartDrag(DragDropState state) => true;

        public virtual void Drop(DragDropState state)
        {
            var insertIndex = state.InsertIndex;
            if (IsMovingItems(state) && state.IsSameControl)
            {
                foreach (var item in state.DraggedItems)
                    if (state.DestinationItemsSource.IndexOf(item) < insertIndex)
                        insertIndex--;
                RemoveItems(state.DestinationItemsSource, state.DraggedItems);
            }
            InsertItems(state.DestinationItemsSource, insertIndex, state.DraggedItems);
        }

        public virtual void DragDropCompleted(DragDropState state)
        {
            if (!state.IsSameControl && IsMovingItems(state))
                RemoveItems(state.SourceItemsSource, state.DraggedItems);
        }

        public virtual void DragDropCanceled(DragDropState state)
        {
        }

        protected virtual bool IsMovingItems(DragDropState state) => (state.KeyStates & ModifierKeys.Control) == 0;

        protected virtual IEnumerable CopyDraggedItems(DragDropState state) => state.DraggedItems;

        protected static void RemoveItems(IList list, IEnumerable items)
        {
            foreach (var item in new ArrayList(items as ICollection ?? new ArrayList(System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<object>(items)))))
                list.Remove(item);
        }

        protected static void InsertItems(IList list, int index, IEnumerable items)
        {
            if (index < 0 || index > list.Count)
                index = list.Count;
            foreach (var item in items)
                list.Insert(index++, item);
        }
    }
}

namespace Telerik.Windows.Controls.DragDrop
{
    /// <summary>Shows a line where a dragged list-box item would land.</summary>
    public class LinearDropVisualProvider
    {
        public virtual FrameworkElement CreateDropVisual() => new Border { Height = 2, Background = SystemColors.HighlightBrush, IsHitTestVisible = false };

        /// <summary>
        /// Empty body: the drop line is never placed, while the library positions it beside the
        /// container at the drop spot.
        /// </summary>
        public virtual void VisualizeDropPlaceholderStarted(RadListBoxItem container, Panel panel, object dataItem, FrameworkElement dropVisual)
        {
        }
    }
}
