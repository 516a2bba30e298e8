using System;
using System.Windows;
using System.Windows.Controls;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels;

namespace UI.Reporting.Wpf.Helpers
{
    /// <summary>Wrapper for a text box annotation: resized, not rotated.</summary>
    public class TextboxItemWrapper : DrawingItemWrapper
    {
        public TextboxItemWrapper(DrawingItemBaseToyViewModel toyVm)
            : base(toyVm, AdornerType.ResizeOnly)
        {
        }
    }

    /// <summary>
    /// Wrapper for a line annotation: edited by its two end points, which are kept in the line's
    /// view model in the wrapper's coordinates.
    /// </summary>
    public class LineItemWrapper : DrawingItemWrapper
    {
        public LineItemWrapper(DrawingAnnotationToyViewModel annotation)
            : base(annotation, AdornerType.TwoPoints)
        {
        }

        private LineAnnotationViewModel Line => (Content as FrameworkElement)?.DataContext as LineAnnotationViewModel;

        public double X1 { get => Line?.X1 ?? 0; set { if (Line != null) Line.X1 = value; } }
        public double Y1 { get => Line?.Y1 ?? 0; set { if (Line != null) Line.Y1 = value; } }
        public double X2 { get => Line?.X2 ?? 0; set { if (Line != null) Line.X2 = value; } }
        public double Y2 { get => Line?.Y2 ?? 0; set { if (Line != null) Line.Y2 = value; } }

        /// <summary>
        /// Moves and sizes the wrapper to the box around the two points, and shifts the points so
        /// they stay where they were on the page.
        /// </summary>
        public void AdjustBoundingBoxForPoints()
        {
            var line = Line;
            if (line == null)
                return;
            double minX = Math.Min(line.X1, line.X2), minY = Math.Min(line.Y1, line.Y2);
            var left = Canvas.GetLeft(this);
            var top = Canvas.GetTop(this);
            Canvas.SetLeft(this, (double.IsNaN(left) ? 0 : left) + minX);
            Canvas.SetTop(this, (double.IsNaN(top) ? 0 : top) + minY);
            line.X1 -= minX;
            line.X2 -= minX;
            line.Y1 -= minY;
            line.Y2 -= minY;
            Width = Math.Max(Math.Abs(line.X2 - line.X1), 1);
            Height = Math.Max(Math.Abs(line.Y2 - line.Y1), 1);
            line.TriggerBoundingBox();
        }
    }
}
