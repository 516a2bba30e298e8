/*
 * Draws a drawing item's edit handles as thumbs in its adorner layer. Each subclass adds its
 * thumbs in its constructor through AddThumb or AddResizeThumbs. The base keeps them as visual
 * children and in a layout list. On each arrange it places every thumb just outside the item's
 * bounds from its alignments, then lets PlaceThumb move it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using UI.Reporting.Wpf.Thumbs;

namespace UI.Reporting.Wpf.Adorners
{
    /// <summary>
    /// Base of the edit handles drawn over a drawing item wrapper: the thumbs get the wrapper as
    /// DataContext (the thumbs act on it) and are laid out over its bounds.
    /// </summary>
    public abstract class DrawingItemAdorner : Adorner
    {
        /// <summary>
        /// Owns the thumbs as visual children of this adorner; VisualChildrenCount and
        /// GetVisualChild expose it so WPF renders and hit-tests them.
        /// </summary>
        private readonly VisualCollection _visuals;
        /// <summary>
        /// Holds the same thumbs as FrameworkElement, walked in ArrangeOverride to read their size
        /// and alignment.
        /// </summary>
        private readonly List<FrameworkElement> _thumbs = new List<FrameworkElement>();

        protected DrawingItemAdorner(ContentControl designerItem) : base(designerItem)
        {
            _visuals = new VisualCollection(this);
            DesignerItem = designerItem;
        }

        protected ContentControl DesignerItem { get; }

        /// <summary>
        /// The alignments here only record where the thumb goes for ArrangeOverride; no panel lays
        /// it out.
        /// </summary>
        protected void AddThumb(FrameworkElement thumb, HorizontalAlignment h, VerticalAlignment v, double size = 7)
        {
            thumb.DataContext = DesignerItem;
            thumb.Width = size;
            thumb.Height = size;
            thumb.HorizontalAlignment = h;
            thumb.VerticalAlignment = v;
            _thumbs.Add(thumb);
            _visuals.Add(thumb);
        }

        protected void AddResizeThumbs()
        {
            // Adds eight thumbs, one for each combination of the three rows and three columns
            // except the middle one, which would cover the item's centre.
            foreach (var v in new[] { VerticalAlignment.Top, VerticalAlignment.Center, VerticalAlignment.Bottom })
            foreach (var h in new[] { HorizontalAlignment.Left, HorizontalAlignment.Center, HorizontalAlignment.Right })
                if (v != VerticalAlignment.Center || h != HorizontalAlignment.Center)
                    AddThumb(new ResizeThumb { Cursor = System.Windows.Input.Cursors.SizeAll }, h, v);
        }

        protected override int VisualChildrenCount => _visuals.Count;

        protected override Visual GetVisualChild(int index) => _visuals[index];

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (var thumb in _thumbs)
            {
                // With a 100 x 50 item and 7-unit thumbs, Left gives x = -7 and Right gives x =
                // 100, so the thumb sits just outside the edge; Center gives (100 - 7) / 2 = 46.5.
                var x = thumb.HorizontalAlignment == HorizontalAlignment.Left ? -thumb.Width : thumb.HorizontalAlignment == HorizontalAlignment.Right ? finalSize.Width : (finalSize.Width - thumb.Width) / 2;
                // Vertically the same rule applies: Top gives y = -7, Bottom gives y = 50, and
                // Center gives (50 - 7) / 2 = 21.5.
                var y = thumb.VerticalAlignment == VerticalAlignment.Top ? -thumb.Height : thumb.VerticalAlignment == VerticalAlignment.Bottom ? finalSize.Height : (finalSize.Height - thumb.Height) / 2;
                PlaceThumb(thumb, finalSize, ref x, ref y);
                thumb.Arrange(new Rect(x, y, thumb.Width, thumb.Height));
            }
            return finalSize;
        }

        /// <summary>
        /// Hook for subclasses to override the computed position; the default keeps it.
        /// </summary>
        protected virtual void PlaceThumb(FrameworkElement thumb, Size finalSize, ref double x, ref double y)
        {
        }
    }

    /// <summary>Resize handles on the corners and edges and a rotate handle above the item.</summary>
    public class ResizeRotateAdorner : DrawingItemAdorner
    {
        public ResizeRotateAdorner(ContentControl designerItem) : base(designerItem)
        {
            AddResizeThumbs();
            AddThumb(new RotateThumb(), HorizontalAlignment.Center, VerticalAlignment.Top, 10);
        }

        protected override void PlaceThumb(FrameworkElement thumb, Size finalSize, ref double x, ref double y)
        {
            // The 10-unit rotate thumb would sit at y = -10 and overlap the top-centre resize
            // thumb; this lifts it to -40, clear of that row.
            if (thumb is RotateThumb)
                y = -4 * thumb.Height;
        }
    }

    /// <summary>Resize handles only.</summary>
    public class ResizeAdorner : DrawingItemAdorner
    {
        public ResizeAdorner(ContentControl designerItem) : base(designerItem)
        {
            AddResizeThumbs();
        }
    }

    /// <summary>A rotate handle only.</summary>
    public class RotateAdorner : DrawingItemAdorner
    {
        public RotateAdorner(ContentControl designerItem) : base(designerItem)
        {
            AddThumb(new RotateThumb(), HorizontalAlignment.Center, VerticalAlignment.Top, 10);
        }
    }

    /// <summary>A handle on each end point of a line item.</summary>
    public class TwoPointAdorner : DrawingItemAdorner
    {
        public TwoPointAdorner(ContentControl designerItem) : base(designerItem)
        {
            AddThumb(new MovePointThumb { FirstPoint = true }, HorizontalAlignment.Left, VerticalAlignment.Top);
            AddThumb(new MovePointThumb { FirstPoint = false }, HorizontalAlignment.Left, VerticalAlignment.Top);
        }

        protected override void PlaceThumb(FrameworkElement thumb, Size finalSize, ref double x, ref double y)
        {
            // Any other content control keeps the position worked out from the alignments.
            var line = DesignerItem as Helpers.LineItemWrapper;
            if (line == null)
                return;
            var first = ((MovePointThumb)thumb).FirstPoint;
            // Centres the thumb on its end point in the wrapper's coordinates; a point at (20, 30)
            // with a 7-unit thumb puts it at (16.5, 26.5).
            x = (first ? line.X1 : line.X2) - thumb.Width / 2;
            y = (first ? line.Y1 : line.Y2) - thumb.Height / 2;
        }
    }
}
