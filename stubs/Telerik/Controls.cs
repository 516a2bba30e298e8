// Stand-in for Telerik UI for WPF basic controls (masked input, context menu, menu item, button, list box item,
// style manager): compile-only replacements over the plain WPF controls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class RadMaskedTextInput : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(string), typeof(RadMaskedTextInput),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Mask is only stored. Typing is not checked against it, and Value is not kept in step
        /// with Text, unlike Telerik's masked input.
        /// </summary>
        public string Mask { get; set; }
        public Style ClearButtonStyle { get; set; }
        public System.Windows.Input.ICommand ClearCommand { get; set; }
    }

    public class RadButton : Button
    {
    }

    public class RadMenuItem : MenuItem
    {
    }

    public class RadListBoxItem : ListBoxItem
    {
        public ItemsControl ParentSelector => ItemsControl.ItemsControlFromItemContainer(this);
    }

    public class RadContextMenu : ContextMenu
    {
        public static readonly DependencyProperty ContextMenuProperty =
            DependencyProperty.RegisterAttached("ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu));

        public static RadContextMenu GetContextMenu(DependencyObject element) => (RadContextMenu)element.GetValue(ContextMenuProperty);
        public static void SetContextMenu(DependencyObject element, RadContextMenu value) => element.SetValue(ContextMenuProperty, value);

        /// <summary>The element of type T under the placement point, or null.</summary>
        public T GetClickedElement<T>() where T : DependencyObject
        {
            var target = PlacementTarget;
            if (target == null)
                return null;
            var hit = target.InputHitTest(Mouse.GetPosition(target)) as DependencyObject;
            while (hit != null && !(hit is T))
                hit = VisualTreeHelper.GetParent(hit);
            return hit as T;
        }
    }

    public class Theme
    {
    }

    public static class StyleManager
    {
        /// <summary>
        /// The theme is only stored, and nothing restyles the element, unlike Telerik's
        /// StyleManager, which applies the theme's styles.
        /// </summary>
        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.RegisterAttached("Theme", typeof(Theme), typeof(StyleManager));

        public static Theme GetTheme(DependencyObject element) => (Theme)element.GetValue(ThemeProperty);
        public static void SetTheme(DependencyObject element, Theme value) => element.SetValue(ThemeProperty, value);
    }
}
