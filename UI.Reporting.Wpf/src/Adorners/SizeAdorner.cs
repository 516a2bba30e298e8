/*
 * Renders the adorned element's size as text in its adorner layer.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace UI.Reporting.Wpf.Adorners
{
    /// <summary>
    /// Shows the adorned item's width x height below it while it is drawn or resized.
    /// </summary>
    public class SizeAdorner : Adorner
    {
        public SizeAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // Mouse input passes through the label to the item being drawn or resized.
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var element = (FrameworkElement)AdornedElement;
            // A NaN Width means no size was set, so the laid-out ActualWidth is used instead;
            // height works the same way.
            var width = double.IsNaN(element.Width) ? element.ActualWidth : element.Width;
            var height = double.IsNaN(element.Height) ? element.ActualHeight : element.Height;
            var text = new FormattedText(string.Format(CultureInfo.CurrentCulture, "{0:0} x {1:0}", width, height),
                CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 11, Brushes.Black, 1.0);
            // The label sits 2 units below the bottom edge; {0:0} rounds, so 120.6 by 40.2 reads
            // 121 x 40.
            drawingContext.DrawText(text, new Point(0, height + 2));
        }
    }
}
