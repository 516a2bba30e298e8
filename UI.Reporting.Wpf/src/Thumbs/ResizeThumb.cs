/*
 * Resizes a designer item on a canvas from a handle whose alignment says which edges move. Top and
 * Left handles move the item's canvas position as well as its size, Bottom and Right handles
 * change size only, and Stretch on an axis leaves that axis alone. A size adorner is shown for the
 * length of a drag. While the view model locks the aspect ratio, or Shift is held, the dimension
 * that is out of proportion is brought back to the ratio the content had when the drag began. The
 * Shift key handlers replay a zero-length drag, so the lock switches on or off without a mouse
 * move.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using UI.BusinessLogic;
using UI.Reporting.Wpf.Adorners;

namespace UI.Reporting.Wpf.Thumbs
{
    public class ResizeThumb : DrawingItemThumb
    {
        private Adorner adorner;
        /// <summary>
        /// Width over height of the item's content at drag start; every ratio correction during the
        /// drag aims at this value.
        /// </summary>
        private double originalAspectRatio;

        /// <summary>
        /// Shift is tracked here only to react once per press and once per release; the lock itself
        /// reads Keyboard.Modifiers.
        /// </summary>
        private bool shiftDown;
        private bool inDrag;

        public ResizeThumb()
        {
            ToolTip = Localization.Strings.Resize_your_item__NOTE__An_embedded_graphics_item_is_resized__Anything_else_is_scaled_;
            Focusable = true;
        }

        protected override void OnDragStarted()
        {
            base.OnDragStarted();

            if (canvas != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(canvas);
                if (layer != null)
                {
                    adorner = new SizeAdorner(designerItem);
                    layer.Add(adorner);
                }

                FrameworkElement element = designerItem.Content as FrameworkElement;
                originalAspectRatio = element.ActualWidth / element.ActualHeight;
            }

            inDrag = true;
            // Taking focus lets the preview key handlers see Shift presses during the drag; the
            // constructor makes the thumb focusable for this.
            Focus();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (inDrag)
            {
                if ((e.Key == Key.LeftShift) || (e.Key == Key.RightShift))
                {
                    if (!shiftDown)
                    {
                        shiftDown = true;
                        // Reruns the resize with no movement so the ratio lock takes
                        // effect at once, without waiting for the mouse to move.
                        OnDragDelta(new Point(0, 0));
                    }
                }
            }

            // After the Shift check, the event still goes through the normal key-down handling.
            OnKeyDown(e);
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            if (inDrag)
            {
                if ((e.Key == Key.LeftShift) || (e.Key == Key.RightShift))
                {
                    if (shiftDown)
                    {
                        shiftDown = false;
                        // Reruns the resize with no movement so releasing Shift frees the ratio straight away.
                        OnDragDelta(new Point(0, 0));
                    }
                }
            }

            OnKeyUp(e);
        }

        protected override void OnDragDelta(Point dragDelta)
        {
            if (designerItem != null)
            {
                double top, left;

                // A NaN or infinite minimum counts as zero, so the clamps below always have a
                // finite floor.
                double minWidth = designerItem.MinWidth.IsNaNOrInfinity() ? 0 : designerItem.MinWidth;
                double minHeight = designerItem.MinHeight.IsNaNOrInfinity() ? 0 : designerItem.MinHeight;

                // Vertical
                switch (VerticalAlignment)
                {
                    case VerticalAlignment.Top:
                        // The clamp stops the item shrinking below its minimum height. With height
                        // 100, minimum 20 and a drag of 95 downward, top is 80, so the item moves
                        // down 80 and becomes 20 tall.
                        top = Math.Min(dragDelta.Y, designerItem.Height - minHeight);
                        Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + top);
                        designerItem.Height -= top;
                        break;

                    case VerticalAlignment.Bottom:
                        // For the bottom edge a downward drag grows the item, hence the negated
                        // delta; the same clamp applies.
                        top = Math.Min(-dragDelta.Y, designerItem.Height - minHeight);
                        designerItem.Height -= top;
                        break;
                }

                // Horizontal
                switch (HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        left = Math.Min(dragDelta.X, designerItem.Width - minWidth);
                        Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + left);
                        designerItem.Width -= left;
                        break;

                    case HorizontalAlignment.Right:
                        left = Math.Min(-dragDelta.X, designerItem.Width - minWidth);
                        designerItem.Width -= left;
                        break;
                }

                UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingItemBaseToyViewModel viewModel = designerItem.DataContext as UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingItemBaseToyViewModel;
                if ((viewModel != null && viewModel.LockAspectRatio) ||
                    ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
                {
                    // If width over height fell below the original ratio, the item is too tall for
                    // its width, so the height is brought to width divided by the ratio. Otherwise
                    // the width is brought to height times the ratio. Side handles always derive
                    // height from width, and top or bottom handles always derive width from
                    // height.
                    double deltaAR = designerItem.Width / designerItem.Height;

                    if (deltaAR < originalAspectRatio ||
                        VerticalAlignment == System.Windows.VerticalAlignment.Stretch)
                    {
                        if (HorizontalAlignment != System.Windows.HorizontalAlignment.Stretch)
                        {
                            // With an original ratio of 2 and an item now 150 by 100, width over
                            // height is 1.5 and dy is 150 / 2 - 100 = -25, so the height becomes
                            // 75. For a Top handle the item also moves down 25, so its bottom edge
                            // stays put.
                            double dy = (designerItem.Width / originalAspectRatio) - designerItem.Height;

                            if (VerticalAlignment == System.Windows.VerticalAlignment.Top)
                            {
                                Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) - dy);
                                designerItem.Height += dy;
                                // Returning here skips the width correction below, so only one
                                // dimension is adjusted per call.
                                return;
                            }

                            designerItem.Height = designerItem.Width / originalAspectRatio;
                            return;
                        }
                    }

                    if (deltaAR > originalAspectRatio ||
                        HorizontalAlignment == System.Windows.HorizontalAlignment.Stretch)
                    {
                        if (VerticalAlignment != System.Windows.VerticalAlignment.Stretch)
                        {
                            // dx is the width change that restores the ratio; for a Left handle
                            // the item shifts left by dx, so its right edge stays put.
                            double dx = (originalAspectRatio * designerItem.Height) - designerItem.Width;

                            if (HorizontalAlignment == System.Windows.HorizontalAlignment.Left)
                            {
                                Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) - dx);
                                designerItem.Width += dx;
                                return;
                            }
                            designerItem.Width = originalAspectRatio * designerItem.Height;
                        }
                    }
                }
            }
        }

        protected override void OnDragEnded()
        {
            base.OnDragEnded();

            if (adorner != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(canvas);
                if (layer != null)
                {
                    layer.Remove(adorner);
                }
                adorner = null;
            }

            // Clearing both flags stops Shift tracking, so a Shift press or release after the drag
            // triggers no resize.
            inDrag = false;
            shiftDown = false;
        }
    }
}
