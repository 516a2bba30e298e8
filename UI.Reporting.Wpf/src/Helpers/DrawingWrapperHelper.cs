/*
 * Binds a drawing item wrapper to its toy view model. The bindings cover size, canvas position,
 * z-order, selection, visibility, the selectable and edit-mode flags, and the rotation and scale
 * transforms. All of them are two-way, so moving or resizing the element writes back to the view
 * model, and view model changes move the element.
 */
namespace UI.Reporting.Wpf.Helpers
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using BusinessLogic.ViewModels.Toys.Drawings;
    using WpfCore.Converters;

    /// <summary>
    /// Static helper for DrawingItemWrapper initialization.
    /// </summary>
    internal static class DrawingWrapperHelper
    {
        /// <summary>
        /// Initializes the specified element with the Toy View Model passed in.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="toyVm">The toy vm.</param>
        public static void Initialize(FrameworkElement element, DrawingItemBaseToyViewModel toyVm)
        {
            // Each binding below names toyVm as its Source, so none of them depends on this
            // DataContext.
            element.DataContext = toyVm;
            element.SetBinding(FrameworkElement.WidthProperty, new Binding("Width") { Source = toyVm, Mode = BindingMode.TwoWay });
            element.SetBinding(FrameworkElement.HeightProperty, new Binding("Height") { Source = toyVm, Mode = BindingMode.TwoWay });
            element.SetBinding(Canvas.TopProperty, new Binding("Top") { Source = toyVm, Mode = BindingMode.TwoWay });
            element.SetBinding(Canvas.LeftProperty, new Binding("Left") { Source = toyVm, Mode = BindingMode.TwoWay });
            element.SetBinding(Panel.ZIndexProperty, new Binding("ZIndex") { Source = toyVm, Mode = BindingMode.TwoWay });
            // Selection is carried on the Selector.IsSelected attached property, which works on
            // any element.
            element.SetBinding(System.Windows.Controls.Primitives.Selector.IsSelectedProperty, new Binding("IsSelected") { Source = toyVm, Mode = BindingMode.TwoWay });
            // The converter maps the toy's VisibilityState to a WPF Visibility value.
            element.SetBinding(UIElement.VisibilityProperty, new Binding("VisibilityState") { Source = toyVm, Mode = BindingMode.TwoWay, Converter = new VisibilityStateConverter() });
            element.SetBinding(DrawingItemWrapper.SelectableProperty, new Binding("Selectable") { Source = toyVm, Mode = BindingMode.TwoWay });
            element.SetBinding(DrawingItemWrapper.InEditModeProperty, new Binding("InEditMode") { Source = toyVm, Mode = BindingMode.TwoWay });

            // The element must already hold a RotateTransform as its RenderTransform and a
            // ScaleTransform as its LayoutTransform. Otherwise the as-cast yields null and
            // BindingOperations.SetBinding throws ArgumentNullException.
            BindingOperations.SetBinding(element.RenderTransform as RotateTransform, RotateTransform.AngleProperty, new Binding("Angle") { Source = toyVm, Mode = BindingMode.TwoWay });
            // Scale goes on the layout transform, so it changes the space the element takes up,
            // e.g. Width 100 with ScaleX 2 occupies 200 units.
            BindingOperations.SetBinding(element.LayoutTransform as ScaleTransform, ScaleTransform.ScaleXProperty, new Binding("ScaleX") { Source = toyVm, Mode = BindingMode.TwoWay });
            BindingOperations.SetBinding(element.LayoutTransform as ScaleTransform, ScaleTransform.ScaleYProperty, new Binding("ScaleY") { Source = toyVm, Mode = BindingMode.TwoWay });
        }
    }
}
