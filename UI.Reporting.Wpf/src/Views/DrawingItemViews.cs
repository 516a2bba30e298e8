using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Graphics3D.Views;
using UI.WpfCore.Views;

namespace UI.Reporting.Wpf.Views
{
    // The views of the drawing items that DrawingItemViewFactory makes. Each stretches to its
    // wrapper; its DataContext is the item's annotation or toy view model.

    /// <summary>A 3-D graphical view item: the graphics pane with its controls docked above it.</summary>
    public class DrawingGraphicsWithControlsView : UserControl, IDisposable, IDrawingEditControls
    {
        public DrawingGraphicsWithControlsView()
        {
            GraphicsControlsView = new GraphicsControlsView();
            GraphicsView3D = new GraphicsPaneView();
            var dock = new DockPanel { LastChildFill = true };
            DockPanel.SetDock(GraphicsControlsView, Dock.Top);
            dock.Children.Add(GraphicsControlsView);
            dock.Children.Add(GraphicsView3D);
            Content = dock;
        }

        public GraphicsControlsView GraphicsControlsView { get; }

        public GraphicsPaneView GraphicsView3D { get; }

        public void SetControlsVisibility(bool visible) => GraphicsControlsView.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;

        public void Dispose() => GraphicsView3D.Dispose();
    }

    /// <summary>The leader line from a callout to its anchor in the graphical view.</summary>
    public class DrawingLeaderLineView : Canvas
    {
        public DrawingLeaderLineView(DrawingCalloutToyViewModel callout)
        {
            IsHitTestVisible = false;
            var line = new Line { Stroke = Brushes.Black, StrokeThickness = 1, DataContext = callout };
            line.SetBinding(Line.X1Property, new Binding("CalloutAnchor.X"));
            line.SetBinding(Line.Y1Property, new Binding("CalloutAnchor.Y"));
            line.SetBinding(Line.X2Property, new Binding("GraphicsAnchor.X"));
            line.SetBinding(Line.Y2Property, new Binding("GraphicsAnchor.Y"));
            line.SetBinding(VisibilityProperty, new Binding("AnchorVisible") { Converter = new BooleanToVisibilityConverter() });
            Children.Add(line);
        }
    }

    /// <summary>A callout item, shown with the callout view of the 3-D pane.</summary>
    public class DrawingCalloutView : UserControl
    {
        public DrawingCalloutView()
        {
            DataContextChanged += (s, e) => Content = e.NewValue is DrawingCalloutToyViewModel vm ? new Viewbox { Child = new CalloutView(vm.CalloutCubbyVm, null) } : null;
        }
    }

    /// <summary>A regional-value callout item, shown with the slim callout view.</summary>
    public class DrawingCalloutSlimView : UserControl
    {
        public DrawingCalloutSlimView()
        {
            DataContextChanged += (s, e) => Content = e.NewValue is DrawingCalloutToyViewModel vm ? new Viewbox { Child = new CalloutSlimView(vm.CalloutCubbyVm, null) } : null;
        }
    }

    /// <summary>A text box annotation: a rich text box holding the annotation's RTF.</summary>
    public class DrawingTextBoxView : UserControl
    {
        public DrawingTextBoxView()
        {
            TextBox = new RadRichTextBox { IsReadOnly = true, Background = Brushes.Transparent, BorderThickness = new Thickness(0) };
            Content = TextBox;
        }

        public RadRichTextBox TextBox { get; }
    }

    /// <summary>An ellipse annotation.</summary>
    public class DrawingEllipseView : UserControl
    {
        public DrawingEllipseView()
        {
            var shape = new Ellipse { Stroke = Brushes.Black, Stretch = Stretch.Fill };
            shape.SetBinding(Shape.StrokeThicknessProperty, new Binding("StrokeSize"));
            Content = shape;
        }
    }

    /// <summary>A rectangle annotation.</summary>
    public class DrawingRectangleView : UserControl
    {
        public DrawingRectangleView()
        {
            var shape = new Rectangle { Stroke = Brushes.Black, Stretch = Stretch.Fill };
            shape.SetBinding(Shape.StrokeThicknessProperty, new Binding("StrokeSize"));
            Content = shape;
        }
    }

    /// <summary>A line annotation between its two points.</summary>
    public class DrawingLineView : UserControl
    {
        public DrawingLineView()
        {
            var line = new Line { Stroke = Brushes.Black };
            line.SetBinding(Line.X1Property, new Binding("X1"));
            line.SetBinding(Line.Y1Property, new Binding("Y1"));
            line.SetBinding(Line.X2Property, new Binding("X2"));
            line.SetBinding(Line.Y2Property, new Binding("Y2"));
            line.SetBinding(Shape.StrokeThicknessProperty, new Binding("StrokeSize"));
            Content = new Canvas { Children = { line } };
        }
    }

    /// <summary>An image annotation.</summary>
    public class DrawingImageView : UserControl
    {
        public DrawingImageView()
        {
            var image = new Image { Stretch = Stretch.Uniform };
            image.SetBinding(Image.SourceProperty, new Binding("Image"));
            Content = image;
        }
    }

    /// <summary>The content region of a page template: a dashed frame where report content goes.</summary>
    public class DrawingContentRegionView : UserControl
    {
        public DrawingContentRegionView()
        {
            Content = new Rectangle { Stroke = Brushes.Gray, StrokeDashArray = new DoubleCollection { 4, 2 }, Stretch = Stretch.Fill };
        }
    }

    /// <summary>A colour bar item, shown with the colour bar view.</summary>
    public class DrawingColorBarView : UserControl
    {
        public DrawingColorBarView()
        {
            Content = new Viewbox { Child = new ColorBarView() };
        }
    }

    /// <summary>The rubber-band box drawn while box-selecting in the drawing window.</summary>
    public class DrawingSelectionView : UserControl
    {
        public DrawingSelectionView()
        {
            Content = new Rectangle { Stroke = SystemColors.HighlightBrush, StrokeDashArray = new DoubleCollection { 2, 2 }, Fill = Brushes.Transparent };
        }
    }
}
