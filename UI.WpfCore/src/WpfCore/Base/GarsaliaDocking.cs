/*
 * Declares attached docking properties that WPF elements and Telerik tool windows carry: the tool
 * window a pane floats in, header visibility, float and close permissions, templates and header
 * strings. Each property has a static getter and setter that read or write the value on the object
 * passed in. SetToolWindow does more than store a value. It recomputes HeaderVisibility on the
 * previously stored window and again on the new one, so both stay correct after a pane moves.
 * GarsaliaPane calls it when it starts floating, using its parent tool window.
 */
using Prism.Events;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace UI.WpfCore.Base
{
    public class GarsaliaDocking : DependencyObject
    {
        /// <summary>
        /// GarsaliaPane passes Disposed as the initial value of its EventManager.
        /// </summary>
        public enum DockingState
        {
            /// <summary>
            /// GarsaliaPane fires Docked from its state-change handler once the pane is neither
            /// hidden nor floating and was not already marked docked.
            /// </summary>
            Docked,
            /// <summary>
            /// Fired by GarsaliaPane only when it goes from docked to floating. The first float of
            /// a pane that was never docked fires nothing.
            /// </summary>
            Floating,
            Disposed
        }

        /// <summary>
        /// Holds the ToolWindow a pane was last seen floating in. It has no default, so it is null
        /// until SetToolWindow runs.
        /// </summary>
        public static readonly DependencyProperty ToolWindowProperty = DependencyProperty.RegisterAttached("ToolWindow", typeof(ToolWindow), typeof(GarsaliaDocking));
        /// <summary>
        /// Defaults to Visible. ValidateHeaderVisibilityOnToolWindow overwrites it on a ToolWindow
        /// with either Visible or Collapsed.
        /// </summary>
        public static readonly DependencyProperty HeaderVisibilityProperty = DependencyProperty.RegisterAttached("HeaderVisibility", typeof(Visibility), typeof(GarsaliaDocking), new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Floating and user closing are both allowed unless an element sets these to false.
        /// </summary>
        public static readonly DependencyProperty CanFloatProperty = DependencyProperty.RegisterAttached("CanFloat", typeof(bool), typeof(GarsaliaDocking), new PropertyMetadata(true));
        public static readonly DependencyProperty CanUserCloseProperty = DependencyProperty.RegisterAttached("CanUserClose", typeof(bool), typeof(GarsaliaDocking), new PropertyMetadata(true));
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.RegisterAttached("HeaderTemplate", typeof(DataTemplate), typeof(GarsaliaDocking));
        public static readonly DependencyProperty TabbedTemplateProperty = DependencyProperty.RegisterAttached("TabbedTemplate", typeof(DataTemplate), typeof(GarsaliaDocking));
        /// <summary>
        /// The three header strings default to an empty string, not null.
        /// </summary>
        public static readonly DependencyProperty HeaderStringProperty = DependencyProperty.RegisterAttached("HeaderString", typeof(string), typeof(GarsaliaDocking), new PropertyMetadata(""));
        public static readonly DependencyProperty HeaderIconDescriptorProperty = DependencyProperty.RegisterAttached("HeaderIconDescriptor", typeof(string), typeof(GarsaliaDocking), new PropertyMetadata(""));
        public static readonly DependencyProperty TabbedHeaderProperty = DependencyProperty.RegisterAttached("TabbedHeader", typeof(string), typeof(GarsaliaDocking), new PropertyMetadata(""));

        public static ToolWindow GetToolWindow(DependencyObject d)
        {
            return (ToolWindow)d.GetValue(ToolWindowProperty);
        }

        public static void SetToolWindow(DependencyObject d, ToolWindow value)
        {
            // The old window is checked before it is overwritten. Without this step, a window the
            // pane has left would keep a header state counted while the pane was still inside it.
            ValidateHeaderVisibilityOnToolWindow(GetToolWindow(d));

            d.SetValue(ToolWindowProperty, value);

            // The new window is checked after it is stored. A null value is ignored by the null
            // check in the validator.
            ValidateHeaderVisibilityOnToolWindow(value);
        }

        /// <summary>
        /// The header is visible only when the tool window contains more than one RadPaneGroup that
        /// has items. For example, two groups with items give Visible, while one such group plus
        /// any number of empty groups gives Collapsed.
        /// </summary>
        private static void ValidateHeaderVisibilityOnToolWindow(ToolWindow toCheck)
        {
            // Null comes in when no window was stored yet, which happens on the first call, or
            // when null is being stored.
            if (toCheck == null)
            {
                return;
            }

            // ChildrenOfType walks the window's descendants. Empty groups are excluded, so a group
            // left behind after its last pane moved out does not count.
            Visibility visibility = toCheck.ChildrenOfType<RadPaneGroup>().Where(group => { return group.HasItems; }).Count() > 1
                ? Visibility.Visible
                : Visibility.Collapsed;

            // The result is written on the ToolWindow itself, not on the pane that triggered the
            // check.
            SetHeaderVisibility(toCheck, visibility);
        }

        public static Visibility GetHeaderVisibility(DependencyObject d)
        {
            return (Visibility)d.GetValue(HeaderVisibilityProperty);
        }

        public static void SetHeaderVisibility(DependencyObject d, Visibility value)
        {
            d.SetValue(HeaderVisibilityProperty, value);
        }

        public static bool GetCanFloat(DependencyObject d)
        {
            return (bool)d.GetValue(CanFloatProperty);
        }

        public static void SetCanFloat(DependencyObject d, bool value)

        {
            d.SetValue(CanFloatProperty, value);
        }

        public static bool GetCanUserClose(DependencyObject d)
        {
            return (bool)d.GetValue(CanUserCloseProperty);
        }

        public static void SetCanUserClose(DependencyObject d, bool value)

        {
            d.SetValue(CanUserCloseProperty, value);
        }

        public static DataTemplate GetHeaderTemplate(DependencyObject d)
        {
            return (DataTemplate)d.GetValue(HeaderTemplateProperty);
        }

        public static void SetHeaderTemplate(DependencyObject d, DataTemplate value)
        {
            d.SetValue(HeaderTemplateProperty, value);
        }

        public static DataTemplate GetTabbedTemplate(DependencyObject d)
        {
            return (DataTemplate)d.GetValue(TabbedTemplateProperty);
        }

        public static void SetTabbedTemplate(DependencyObject d, DataTemplate value)
        {
            d.SetValue(TabbedTemplateProperty, value);
        }

        public static string GetHeaderString(DependencyObject d)
        {
            return (string)d.GetValue(HeaderStringProperty);
        }

        public static void SetHeaderString(DependencyObject d, string value)
        {
            d.SetValue(HeaderStringProperty, value);
        }

        public static string GetHeaderIconDescriptor(DependencyObject d)
        {
            return (string)d.GetValue(HeaderIconDescriptorProperty);
        }

        public static void SetHeaderIconDescriptor(DependencyObject d, string value)
        {
            d.SetValue(HeaderIconDescriptorProperty, value);
        }

        public static string GetTabbedHeader(DependencyObject d)
        {
            return (string)d.GetValue(TabbedHeaderProperty);
        }

        public static void SetTabbedHeader(DependencyObject d, string value)
        {
            d.SetValue(TabbedHeaderProperty, value);
        }
    }
}
