namespace UI.WpfCore.Services
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Visibility helper extensions
    /// </summary>
    public static class UiHelper
    {
        /// <summary>
        /// Checks whether an element is entirely visible within a container
        /// </summary>
        /// <param name="i_element"> Target element </param>
        /// <param name="i_container"> Parent container</param>
        /// <param name="i_heightOffset"> Height offset </param>
        /// <param name="i_widthOffset"> Width offset </param>
        /// <returns> Indicator for whether element is fully visible </returns>
        public static bool IsFullyVisible(this FrameworkElement i_element, FrameworkElement i_container, double i_heightOffset = 0D, double i_widthOffset = 0D)
        {
            // Collapsed or hidden elements, or ones not in a shown tree, always count as not
            // visible.
            if (!i_element.IsVisible)
                return false;

            // The offsets enlarge the checked area; for example, a 100 by 20 element with height
            // offset 10 must fit a 100 by 30 box inside the container.
            Rect bounds = i_element.TransformToVisual(i_container).TransformBounds(new Rect(0.0, 0.0, i_element.ActualWidth + i_widthOffset, i_element.ActualHeight + i_heightOffset));
            var rect = new Rect(0.0, 0.0, i_container.ActualWidth, i_container.ActualHeight);
            
            return rect.Contains(bounds);
        }

        /// <summary>
        /// Find parent of a depdendency object by type.
        /// </summary>
        /// <typeparam name="T">Type to search for.</typeparam>
        /// <param name="Elt">Child element</param>
        /// <returns>The found parent.</returns>
        public static T FindVisualAncestorOfType<T>(this DependencyObject Elt) where T : DependencyObject
        {
            // Walks the visual tree, and at each step also checks the logical Parent, which
            // catches ancestors outside the visual chain.
            for (DependencyObject parentObject = VisualTreeHelper.GetParent(Elt); parentObject is not null; parentObject = VisualTreeHelper.GetParent(parentObject))
            {
                if (parentObject is T result) return result;

                if (parentObject is FrameworkElement frameworkElement)
                {
                    if (frameworkElement.Parent is not null && frameworkElement.Parent is T)
                    {
                        return frameworkElement.Parent as T;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Find child(ren) of a depdendency object by type.
        /// </summary>
        /// <typeparam name="T">Type to search for.</typeparam>
        /// <param name="depObj">Parent element</param>
        /// <returns>The found children.</returns>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                // Depth-first in pre-order: each match is yielded before its own descendants, and
                // nested matches are yielded too.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
    }
}
