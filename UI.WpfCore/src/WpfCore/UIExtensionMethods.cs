/*
 * Helpers for moving an element into and out of whatever container holds it, placing a window
 * relative to the mouse cursor, keeping windows within the screen, and finding a descendant of a
 * given type in the visual tree. RemoveFromParent returns the parent and index that AddToParent
 * accepts, so an element can be taken out and later put back in the same slot.
 * PositionWindowUnderCursor finishes by calling EnsureWindowIsOnscreen.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using UI.Settings;
using Telerik.Windows.Controls.Docking;
using UI.WpfCore.Localization.Providers;

namespace UI.WpfCore
{
    public static class UIExtensionMethods
    {
        /// <summary>
        /// Chooses how to attach by the parent's type. Item and panel parents take an optional
        /// insert position. Decorator, ContentPresenter and ContentControl parents hold one child,
        /// so an existing child is replaced and index is ignored. A null parent or any other type
        /// does nothing.
        /// </summary>
        public static void AddToParent(this UIElement child, DependencyObject parent, int? index = null)
        {
            if (parent == null) return;

            if (parent is ItemsControl)
            {
                // An index outside 0 to Count throws from the collection's Insert.
                if (index != null)
                    ((ItemsControl)parent).Items.Insert(index.Value, child);
                else
                    ((ItemsControl)parent).Items.Add(child);
            }
            else if (parent is Panel)
            {
                if (index != null)
                    ((Panel)parent).Children.Insert(index.Value, child);
                else
                    ((Panel)parent).Children.Add(child);
            }
            else if (parent is Decorator)
                ((Decorator)parent).Child = child;
            else if (parent is ContentPresenter)
                ((ContentPresenter)parent).Content = child;
            else if (parent is ContentControl)
                ((ContentControl)parent).Content = child;
        }

        public static bool RemoveFromParent(this UIElement child, out DependencyObject parent, out int? index)
        {
            // Tries GetParent with true first and falls back to false when that yields no parent.
            parent = ParentChangedNotifierHelper.GetParent(child, true);
            if (parent == null)
                parent = ParentChangedNotifierHelper.GetParent(child, false);
            index = null;
            if (parent == null) return false;

            if (parent is ItemsControl)
            {
                if (((ItemsControl)parent).Items.Contains(child))
                {
                    // The index is captured before removal so AddToParent can reinsert at the same
                    // position. The single-child branches leave index null.
                    index = ((ItemsControl)parent).Items.IndexOf(child);
                    ((ItemsControl)parent).Items.Remove(child);
                    return true;
                }
            }
            else if (parent is Panel)
            {
                if (((Panel)parent).Children.Contains(child))
                {
                    index = ((Panel)parent).Children.IndexOf(child);
                    ((Panel)parent).Children.Remove(child);
                    return true;
                }
            }
            else if (parent is Decorator)
            {
                if (((Decorator)parent).Child == child)
                {
                    ((Decorator)parent).Child = null;
                    return true;
                }
            }
            else if (parent is ContentPresenter)
            {
                if (((ContentPresenter)parent).Content == child)
                {
                    ((ContentPresenter)parent).Content = null;
                    return true;
                }
            }
            else if (parent is ContentControl && ((ContentControl)parent).Content == child)
            {
                ((ContentControl)parent).Content = null;
                return true;
            }

            // Also reached when a parent is found but the child is not among its items, children
            // or content, or when the parent's type is unhandled.
            return false;
        }

        public static void PositionWindowUnderCursor(this Window window, Point windowOffset = new Point(),
                                                     HorizontalAlignment horizontalAnchor = HorizontalAlignment.Center,
                                                     VerticalAlignment verticalAnchor = VerticalAlignment.Center)
        {
            var currentScaleFactor = ApplicationRuntimeState.Instance.DisplayScaleFactor;

            Point cursorLocalPosition = Mouse.GetPosition(window);

            Point cursorDeviceIndependentPosition = window.PointToScreen(cursorLocalPosition);

            //At this point, any device independent measurements have been converted to device dependent measurements. (e.g. wpf 
            //points are 1/96 inch, so the new points need to be multiplied by (currentDpi / 96) to be usable.
            double horizontalPosition = (cursorDeviceIndependentPosition.X / currentScaleFactor) + windowOffset.X;
            // With a scale factor of 1.5 and the cursor at screen X 900, horizontalPosition is
            // 600. A 200-wide window then gets Left 600 with the Left anchor, 400 with Right, and
            // 500 otherwise, Stretch included.
            switch (horizontalAnchor)
            {
                case HorizontalAlignment.Left:
                    window.Left = horizontalPosition;
                    break;
                case HorizontalAlignment.Right:
                    window.Left = horizontalPosition - window.Width;
                    break;
                default:
                    window.Left = horizontalPosition - (window.Width / 2);
                    break;
            }

            double verticalPosition = (cursorDeviceIndependentPosition.Y / currentScaleFactor) + windowOffset.Y;
            switch (verticalAnchor)
            {
                case VerticalAlignment.Top:
                    window.Top = verticalPosition;
                    break;
                case VerticalAlignment.Bottom:
                    window.Top = verticalPosition - window.Height;
                    break;
                default:
                    window.Top = verticalPosition - (window.Height / 2);
                    break;
            }

            // Runs after both axes are set, so an anchor that pushes the window off screen is
            // corrected.
            window.EnsureWindowIsOnscreen();
        }

        public static void EnsureWindowIsOnscreen(this Window window)
        {
            // Size is clamped before position, so after the right and bottom checks the window
            // also stays inside the left and top edges. For example, in a work area from 0 to
            // 1920, a 400-wide window at Left 1700 moves to Left 1520.
            Rect workarea = WindowSupport.GarsaliaWindow.WorkAreaForScreenContainingWindow(window);
            if (workarea == Rect.Empty) return;
            //Height
            if (window.Height > workarea.Height)
                window.Height = workarea.Height;
            //Width
            if (window.Width > workarea.Width)
                window.Width = workarea.Width;
            //Top
            if (window.Top < workarea.Top)
                window.Top = workarea.Top;
            //Left
            if (window.Left < workarea.Left)
                window.Left = workarea.Left;
            //Right
            if (window.Left + window.Width > workarea.Right)
                window.Left = workarea.Right - window.Width;
            //Bottom
            if (window.Top + window.Height > workarea.Bottom)
                window.Top = workarea.Bottom - window.Height;
        }

        /// <summary>
        /// Clamps against the bounding rectangle of all monitors, not one screen's work area, so
        /// the window may span monitors or cover taskbars.
        /// </summary>
        public static void EnsureToolWindowIsOnscreen(this ToolWindow window)
        {
            //Height
            if (window.Height > SystemParameters.VirtualScreenHeight)
                window.Height = SystemParameters.VirtualScreenHeight;

            //Width
            if (window.Width > SystemParameters.VirtualScreenWidth)
                window.Width = SystemParameters.VirtualScreenWidth;

            // The virtual screen's left and top can be negative when a monitor sits left of or
            // above the primary one, so the far edges are computed from them.
            double right = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
            double bottom = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;

            //Top
            if (window.Top < SystemParameters.VirtualScreenTop)
                window.Top = SystemParameters.VirtualScreenTop;

            //Left
            if (window.Left < SystemParameters.VirtualScreenLeft)
                window.Left = SystemParameters.VirtualScreenLeft;

            //Right
            if ((window.Left + window.Width) > right)
                window.Left = right - window.Width;

            //Bottom
            if ((window.Top + window.Height) > bottom)
                window.Top = bottom - window.Height;
        }

        /// <summary>
        /// Searches depth-first below depObj, without testing depObj itself. Each child is tested
        /// before its descendants, and a child's whole subtree comes before its next sibling. The
        /// first match in that order is returned, or null if there is none.
        /// </summary>
        public static T GetChildOfType<T>(this DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null) return null;

            // Only visual children are searched, so content whose template is not yet applied is
            // not found.
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }
            return null;
        }
    }
}
