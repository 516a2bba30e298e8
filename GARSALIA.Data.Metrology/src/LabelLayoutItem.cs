using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    public class LabelLayoutItem
    {
        public NRectangle labelRect = new NRectangle();  // this is the rect for the label in screen coordinates
        public NVector2D anchorPoint;                    // this is the location in the model upon which the labels are anchored
        /// <summary>
        /// The optimization relies only on this flag. Hidden labels stay in the list.
        /// </summary>
        public bool show = true;                         // this is computed state because some labels might be culled away (rely only on show in the optimization)
        public bool anchorOccluded;                      // not currently used
        /// <summary>
        /// Shallow copied by Set. Both copies share the same object.
        /// </summary>
        public object sourceData;                        // There really is no type, but arbitrary data can be preserved if you need it.

        /// <summary>
        /// Constructor 
        /// </summary>
        public LabelLayoutItem()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="source"></param>
        public LabelLayoutItem(LabelLayoutItem source)
        {
            Set(source);
        }

        /// <summary>
        /// Sets the data from a source of this class
        /// </summary>
        /// <param name="source"></param>
        public void Set(LabelLayoutItem source)
        {
            this.show = source.show;
            this.labelRect = source.labelRect.MakeCopy();
            // A null anchor stays null. Those labels get no leader line and keep a plain
            // rectangular footprint.
            this.anchorPoint = source.anchorPoint?.MakeCopy();
            this.anchorOccluded = source.anchorOccluded;
            this.sourceData = source.sourceData;
        }

        public NRectangle GetEnlargedLabelRect(double margin)
        {
            NRectangle result = labelRect.MakeCopy();
            result.AddMargin(margin);
            return result;
        }

        /// <summary>
        /// Gets a line from the anchor point to the nearest point on the perimeter of the label
        /// or its center if the acnhor point os inside the label
        /// </summary>
        /// <returns></returns>
        public Ray2D GetLeaderLine()
        {
            // connect to the nearest vertex, but do not intersect the border of the label.
            if (anchorPoint == null)
                return null;
            // The centre is used when no closest vertex is returned.
            NVector2D p = labelRect.FindClosestVertex(anchorPoint) ?? labelRect.Center;
            Ray2D ray = new Ray2D();
            ray.Set(anchorPoint, p);
            return ray;
        }

        /// <summary>
        /// This function increases the size of the label, and the polygon it encapsulates
        /// in the direction away from the anchor point as needed
        /// </summary>
        /// <param name="margin"></param>
        /// <returns>A polygon that occupies more space than the underlying label. </returns>
        public NPolygon GetOccupiedPolygon(double margin)
        {
            // The occupied area is the label widened by the margin, plus the wedge reaching out to
            // the anchor. This way leader lines count as occupied space.
            var rect = GetEnlargedLabelRect(margin);
            if ((anchorPoint == null) || (rect.IsPointInside(anchorPoint)))
                return rect.ToPolygon();

            NVector2D p = anchorPoint;
            NVector2D tl = rect.TopLeft;
            NVector2D tr = rect.TopRight;
            NVector2D br = rect.BottomRight;
            NVector2D bl = rect.BottomLeft;

            // This function returns a polygon with the vertex list made in the right order (starting with the anchor point)
            if (p.x < tl.x)
            {
                if (p.y < tl.y) //upper left corner area
                    return new NPolygon(new System.Collections.Generic.List<NVector2D>() {p, tr, br, bl});
                else if (p.y > bl.y) // lower left corner area
                    return new NPolygon(new System.Collections.Generic.List<NVector2D>() { p, tl, tr, br});
                else // left side
                    return new NPolygon(new System.Collections.Generic.List<NVector2D>() { p, tl, tr, br, bl });
            }
            else if (p.x < tr.x)
            {
                // Anchors directly above or below the rectangle land here. Anything not above is
                // treated as below.
                if (p.y < tr.y) // top middle area, occluded by label
                    return new NPolygon(new System.Collections.Generic.List<NVector2D>() { p, tr, br, bl, tl});
                else 
                    return new NPolygon(new System.Collections.Generic.List<NVector2D>() { p, bl, tl, tr, br});
            }
            else  // beyond the right side
            {
                if (p.y < tr.y) // upper right corner,
                    return new NPolygon(new System.Collections.Generic.List<NVector2D>() { p, br, bl, tl });
                else if (p.y > br.y) // lower right corner
                    return new NPolygon(new System.Collections.Generic.List<NVector2D>() { p, bl, tl, tr });
                else  // right edge
                    return new NPolygon(new System.Collections.Generic.List<NVector2D>() { p, br, bl, tl, tr });
            }
        }
    }
}
