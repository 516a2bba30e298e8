using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UI.WpfCore.CoreLogic
{
    /// <summary>
    /// Offers a collection of helper utilities that handle specific issues in the WPF runtime, such as traversing the
    /// logical or visual tree to directly identify values <br/>
    /// 
    /// The most common use case for these are to seek out UIElements throughout Xaml views, typically when one cannot
    /// rely on direct object binding or dependency properties to interface directly with the underpinning viewmodels <br/>
    /// 
    /// NOTE: Code smells around these explicit UI implementations are common, but most often rationalized as coming into
    /// play within the context of specific controls, where those controls do not support binding in an easy way such as
    /// the DockingManager and associated controls
    /// </summary>
    public static class VisualHelpers
    {
        /// <summary>Returns the child view child of the specified type.</summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="depObj">The dependency object.</param>
        /// <returns></returns>
        public static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            // Depth-first search: a child's whole subtree is searched before its next sibling, so
            // the first match in that order wins. A null root yields default(T), which is null
            // here.
            if (depObj != null)
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T) return (T)child;

                    // A child that is not a T is searched recursively; a match found deeper ends
                    // the search at once.
                    var childItem = FindVisualChild<T>(child);
                    if (childItem != null) return childItem;
                }
            return default(T);
        }

        /// <summary>
        /// Removes a visual child from a parent object, using whatever available parent-child relationship can be
        /// resolved
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="child"></param>
        public static void RemoveChild(DependencyObject parent, UIElement child)
        {
            // The parent kinds are tried in order, and the first one that matches decides the
            // outcome. Any other parent type leaves the tree unchanged.
            var panel = parent as Panel;
            if(panel != null)
            {
                panel.Children.Remove(child);
                return;
            }
            var decorator = parent as Decorator;
            if(decorator != null)
            {
                // A Decorator, ContentPresenter or ContentControl is only cleared when it holds
                // this exact child. A different child is left in place.
                if(decorator.Child == child)
                {
                    decorator.Child = null;
                }
                return;
            }
            var contentPresenter = parent as ContentPresenter;
            if(contentPresenter != null)
            {
                if(contentPresenter.Content == child)
                {
                    contentPresenter.Content = null;
                }
                return;
            }
            var contentControl = parent as ContentControl;
            if(contentControl != null)
            {
                if(contentControl.Content == child)
                {
                    contentControl.Content = null;
                }
                return;
            }

            
        }

        /// <summary>
        /// Attempts to backwards traverse the visual tree until we find the next ancestor with the matching type to
        /// <typeparamref name="T"/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dependencyObject"></param>
        /// <returns></returns>
        public static T FindAncestor<T>(this FrameworkElement dependencyObject) where T : FrameworkElement
        {
            if (dependencyObject == null) return null;
            // The logical parent is preferred, and the visual parent is used only when there is
            // none. A parent that is not a FrameworkElement ends the walk with null.
            var fe = dependencyObject.Parent as FrameworkElement ?? VisualTreeHelper.GetParent(dependencyObject) as FrameworkElement;
            return fe as T ?? FindAncestor<T>(fe);
        }

        /// <summary>
        /// Walks up the tree like FindAncestor and returns the first ancestor implementing the
        /// interface <typeparamref name="T"/>, or null.
        /// </summary>
        public static T FindInterfacedAncestor<T>(this FrameworkElement dependencyObject) where T : class
        {
            if (dependencyObject == null) return null;
            var fe = dependencyObject.Parent as FrameworkElement ?? VisualTreeHelper.GetParent(dependencyObject) as FrameworkElement;
            return fe as T ?? FindInterfacedAncestor<T>(fe);
        }
        /// <summary>
        /// Traverse the logical tree hierachy and list all controls that match <typeparamref name="T"/> 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static List<T> GetLogicalChildCollection<T>(object parent) where T : DependencyObject
        {
            var logicalCollection = new List<T>();
            GetLogicalChildCollection(parent as DependencyObject, logicalCollection);
            return logicalCollection;
        }


        private static void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection) where T : DependencyObject
        {
            // Every match in the subtree is collected, not only direct children, in depth-first
            // pre-order. Non-DependencyObject children such as strings are skipped along with
            // their subtrees.
            var children = LogicalTreeHelper.GetChildren(parent);
            foreach (var child in children)
            {
                if (child is DependencyObject)
                {
                    var depChild = child as DependencyObject;
                    if (child is T)
                    {
                        logicalCollection.Add(child as T);
                    }

                    GetLogicalChildCollection(depChild, logicalCollection);
                }
            }
        }

        /// <summary>
        /// Each char is converted to one byte. Convert.ToByte throws OverflowException for any char
        /// above 255, for example '€' (U+20AC). A null input throws.
        /// </summary>
        public static byte[] stringToByteArray(string input) {
            var returnList = new List<byte>();
            foreach (var thisChar in input.ToCharArray())
            {
                returnList.Add(Convert.ToByte(thisChar));
            }
            return returnList.ToArray();
        }

        /// <summary>
        /// Each byte maps to the char with the same code, 0 to 255. The result round-trips with
        /// stringToByteArray only for chars up to 255.
        /// </summary>
        public static string byteArrayToString(byte[] input) {
            string returnString = "";
            foreach (var thisByte in input)
            {
                returnString += Convert.ToChar(thisByte).ToString();
            }
            return returnString;
        }

        /// <summary>
        /// bNum is 1-based: bNum 1 tests the lowest bit. For example, getBit(0x04, 3) is true.
        /// </summary>
        public static bool getBit(byte b, int bNum) {
            return (b & (1 << (bNum - 1))) != 0;
        }

        /// <summary>
        /// pos is 0-based, unlike getBit: setBit(ref b, 2, true) sets the same bit that getBit(b,
        /// 3) reads.
        /// </summary>
        public static void setBit(ref byte aByte, int pos, bool value) {
            if (value)
                aByte = (byte) (aByte | (1 << pos));
            else 
                aByte = (byte) (aByte & ~(1 << pos));
        }  


    }
}
