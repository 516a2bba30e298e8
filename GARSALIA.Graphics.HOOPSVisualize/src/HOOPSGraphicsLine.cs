/*
 * Draws a straight segment from Frame's origin along its local z axis for Length units, with
 * optional open arrowheads at the start and the end. PushToScene checks the geometry first: if it
 * fails, it logs a warning and removes the existing scene geometry. Otherwise it deletes any
 * previous polygon and inserts a new one into the segment that SegMgr returns for this entity. The
 * pixel thickness goes into the segment group tags, and InitNewSegment applies it as the segment's
 * edge and line weight.
 */
using HPS;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// Graphics line entity
    /// </summary>
    internal class HOOPSGraphicsLine : HOOPSGraphicsWireGeometry, IGraphicsLine
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSGraphicsLine");

        /// <summary>
        /// Length of the graphics line entity
        /// </summary>
        public double Length { get; set; }

        /// <summary>
        /// Whether to draw arrow at the start of the line
        /// </summary>
        public bool DrawArrowAtStart { get; set; }

        /// <summary>
        /// Whether to draw arrow at the end of the line
        /// </summary>
        public bool DrawArrowAtEnd { get; set; }

        /// <summary>
        /// Thickness of the line in # of pixels
        /// </summary>
        public double LineThicknessInPixels { get; set; }

        /// <summary>
        /// Get entity specific vertices
        /// </summary>
        /// <returns></returns>
        public override List<NVector> GetEntityVertices()
        {
            var vertices = base.GetEntityVertices();

            // Both end points are given in world coordinates: the frame origin and Frame applied
            // to (0,0,Length).
            vertices.Add(Frame.GetTranslation());
            vertices.Add(Frame * new NVector(0, 0, Length));

            return vertices;
        }

        public override bool IsGeometryValid(out string msg)
        {
            if (!base.IsGeometryValid(out msg))
                return false;

            // Lengths and thicknesses that are zero or negative fall under the 1e-14 threshold and
            // are rejected.
            if (Length <= 1e-14)
            {
                msg = $"invalid length {Length}";
                return false;
            }

            if (LineThicknessInPixels <= 1e-14)
            {
                msg = $"invalid line thickness {LineThicknessInPixels}";
                return false;
            }

            // The geometry library's Line check runs on a copy of Frame with the same Length.
            var geom = new GARSALIA.Geometry.Line()
            {
                Frame = new NTransform(Frame),
                Length = Length
            };

            if (!geom.ValidateGeometry())
            {
                msg = $"failed geom base validation";
                return false;
            }

            return true;
        }

        public override string GetSegmentGroupTags()
        {
            var tags = base.GetSegmentGroupTags();

            // With the default thickness, the tags end in ",LineThicknessInPixels=2".
            tags += $",LineThicknessInPixels={LineThicknessInPixels}";

            return tags;
        }

        public HOOPSGraphicsLine(HOOPSGraphicsProvider graphicsProvider)
            : base(graphicsProvider)
        {
            LineThicknessInPixels = 2;
        }

        public override void InitNewSegment(SegmentKey seg)
        {
            base.InitNewSegment(seg);

            // Both the edge and the line weights are set in pixels, so the thickness applies to
            // the polygon however its outline is drawn.
            seg.GetEdgeAttributeControl().SetWeight((float)LineThicknessInPixels, HPS.Edge.SizeUnits.Pixels);
            seg.GetLineAttributeControl().SetWeight((float)LineThicknessInPixels, HPS.Line.SizeUnits.Pixels);
        }

        protected override void PushToScene()
        {
            // Failed validation removes the current geometry, so a stale line does not stay on
            // screen.
            ValidateGeomKey();

            if (!IsGeometryValid(out string msg))
            {
                logger.Warn($"geom validation failed: {msg}");
                InnerRemove(true);
                return;
            }

            var geom = GeomKey as PolygonKey;
            var pt0 = Frame.GetTranslation();
            var pt1 = Frame * new NVector(0, 0, Length);

            // Arrowhead half-width is 5% and depth is 10% of Length. For Length 10, the start
            // barbs are at local (±0.5, 0, 1) and the end barbs at (±0.5, 0, 9).
            const double headFrac = 0.05;
            const double headLengthFrac = 0.10;

            var halfHeadWidth = Length*headFrac;
            var headLength = Length * headLengthFrac;
            var pt01 = Frame * new NVector(-halfHeadWidth, 0, headLength);
            var pt02 = Frame * new NVector(halfHeadWidth, 0, headLength);
            var pt11 = Frame * new NVector(-halfHeadWidth, 0, Length - headLength);
            var pt12 = Frame * new NVector(halfHeadWidth, 0, Length - headLength);

            // An existing polygon is deleted and rebuilt, not edited in place.
            if (geom != null)
            {
                InnerRemove(true);
                geom = null;
                GeomKey = null;
            }

            _graphicsProvider.SegMgr.GetSegment(this, out SegmentKey seg);

            // Each arrow goes out to a barb and back to the tip twice, so every barb is drawn over
            // itself. Without arrows the polygon is just pt0 and pt1; with both arrows it has 10
            // points.
            var points = new List<NVector>();
            points.Add(pt0);

            if (DrawArrowAtStart)
            {
                points.Add(pt01);
                points.Add(pt0);
                points.Add(pt02);
                points.Add(pt0);
            }

            points.Add(pt1);

            if (DrawArrowAtEnd)
            {
                points.Add(pt11);
                points.Add(pt1);
                points.Add(pt12);
                points.Add(pt1);
            }


            var pts = points.Select(pt => pt.GetHPSPoint()).ToArray();
            geom = seg.InsertPolygon(pts);

            GeomKey = geom;

            // The new key is registered as live only if ValidateGeomKey accepts it.
            if (ValidateGeomKey())
                AddLiveKey(geom);
        }
    }
}
