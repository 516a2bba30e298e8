/*
 * Moves every selected drawing item by one shared drag delta while keeping each item inside the
 * canvas, and shows a pan cursor. The cursor is set at construction and set again whenever an
 * OverridePromptChanged event fires while the thumb is loaded. Holding Space at mouse-down skips
 * the base mouse-down setup.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GARSALIA.Core;
using UI.BusinessLogic;
using UI.Interfaces.Managers;
using UI.Reporting.Wpf.Helpers;
using UI.Localization;
using Prism.Events;
using UI.WpfCore.CoreLogic;
using UI.Injection;

namespace UI.Reporting.Wpf.Thumbs
{
    /// <summary>
    /// Implements a thumb for moving items on the Drawing canvas
    /// </summary>
    public class MoveThumb : DrawingItemThumb
    {
        private IDisposable _cursorToken;

        public MoveThumb()
        {
            ToolTip = Strings.Move_the_item_to_a_different_location_in_your_Drawing_;
            UpdateCursor();

            Loaded += (sender, args) =>
            {
                // The subscription lasts only from Loaded to Unloaded, where its token is
                // disposed.
                _cursorToken = IoC.Current.Container.GetInstance<IEventAggregator>().GetEvent<OverridePromptChanged>().Subscribe(_ => { UpdateCursor(); });
            };

            Unloaded += (sender, args) =>
            {
                _cursorToken?.Dispose();
            };
        }

        protected override void OnDragDelta(Point dragDelta)
        {
            if (drawingItems != null)
            {
                // Override the drag delta to prevent pushing outside the canvas bounds
                foreach (var item in drawingItems)
                {
                    // This first pass shrinks the shared delta so every item stays between 0 and
                    // the canvas size minus the item size. For example, with a canvas width of
                    // 100, Left 90, Width 5 and a delta of 10, the position clamps to 95, so delta
                    // X becomes 5 for all items and their relative layout is kept.
                    var clampedX = (item.Left + dragDelta.X).Clamp(0, canvas.ActualWidth - item.Width);
                    // The tolerance keeps floating-point noise from rewriting the delta.
                    if (!clampedX.IsEqualWithinTolerance(item.Left + dragDelta.X, 1e-14))
                        dragDelta.X = clampedX - item.Left;
                    var clampedY = (item.Top + dragDelta.Y).Clamp(0, canvas.ActualHeight - item.Height);
                    if (!clampedY.IsEqualWithinTolerance(item.Top + dragDelta.Y, 1e-14))
                        dragDelta.Y = clampedY - item.Top;
                }

                // Move the item
                foreach (var item in drawingItems)
                {
                    // Clamping again bounds each item on its own in case a later item changed the
                    // delta after an earlier item was checked.
                    item.Left = (item.Left + dragDelta.X).Clamp(0, canvas.ActualWidth - item.Width);
                    item.Top = (item.Top + dragDelta.Y).Clamp(0, canvas.ActualHeight - item.Height);
                }
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // With Space held, the base handler is skipped, so the item, canvas and threshold
            // state are not refreshed.
            if (!Keyboard.IsKeyDown(Key.Space))
                base.OnMouseLeftButtonDown(e);

            // Leaving the event unhandled lets it keep routing to other handlers.
            e.Handled = false;
        }

        private void UpdateCursor()
        {
            IoC.Current.Container.GetInstance<IDispatcher>().BeginInvoke(() =>
                Cursor = (Cursor) IoC.Current.Container.GetInstance<ICursorManager>().GetCursor(SaCursors.Pan)); //can't update cursor outside of dispatcher
        }
    }
}
