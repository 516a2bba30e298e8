/*
 * Draws a flat slot outline centred on Frame's origin in its local xy plane: a stadium shape for
 * Round or a rectangle for Square. PushToScene validates, removes any earlier polygon, and calls
 * Generate to fill the scratch lists _points and _lines. Generate maps the points into world
 * coordinates, then the points go into one HPS polygon in list order, and the scratch lists are
 * cleared again. _lines records edge index pairs, but the polygon is built from the order of
 * _points alone.
 */
using HPS;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// Graphics slot entity
    /// </summary>
    internal class HOOPSGraphicsSlot : HOOPSGraphicsWireGeometry, IGraphicsSlot
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSGraphicsSlot");

        /// <summary>
        /// Scratch buffers, filled only between Generate and the Clear at the end of PushToScene.
        /// </summary>
        private List<NVector> _points;
        private List<List<int>> _lines;

        /// <summary>
        /// Shape of this slot geometry
        /// </summary>
        public SlotShape Shape { get; set; }

        /// <summary>
        /// Length of this slot geometry 
        /// </summary>
        public double Length { get; set; }

        /// <summary>
        /// Width of this slot geometry
        /// </summary>
        public double Width { get; set; }

        public override bool IsGeometryValid(out string msg)
        {
            if (!base.IsGeometryValid(out msg))
                return false;

            if (Length <= 1e-14)
            {
                msg = $"invalid length {Length}";
                return false;
            }

            if (Width <= 1e-14)
            {
                msg = $"invalid width {Width}";
                return false;
            }

            // Only Round and Square are drawable. Any other enum value, for example a cast
            // integer, is rejected and its numeric value logged.
            if(Shape != SlotShape.Round && Shape != SlotShape.Square)
            {
                msg = $"invalid slot shape {Shape}, {(int) Shape}";
                return false;
            }

            // The geometry library's Slot check runs with the same frame, sizes and matching slot
            // type.
            var geom = new Slot()
            {
                Frame = new NTransform(Frame),
                Length = Length,
                Width = Width,
                SlotType = Shape == SlotShape.Round ? Slot.TypeOfSlot.Round : Slot.TypeOfSlot.Square
            };

            if (!geom.ValidateGeometry())
            {
                msg = $"failed geom base validation";
                return false;
            }

            return true;
        }

        public HOOPSGraphicsSlot(HOOPSGraphicsProvider graphicsProvider)
            : base(graphicsProvider)
        {
            // Clear leaves the scratch lists non-null before the first Generate.
            Shape = SlotShape.Round;
            Clear();
        }

        protected override void PushToScene()
        {
            ValidateGeomKey();

            if (!IsGeometryValid(out string msg))
            {
                logger.Warn($"geom validation failed: {msg}");
                InnerRemove(true);
                return;
            }

            var geom = GeomKey as PolygonKey;

            if (geom != null)
            {
                InnerRemove(true);
                geom = null;
                GeomKey = null;
            }

            _graphicsProvider.SegMgr.GetSegment(this, out SegmentKey seg);

            // Generate resets and refills _points, leaving them in world coordinates before they
            // are copied into the polygon.
            Generate();

            var pts = new HPS.Point[_points.Count()];

            for (int j = 0; j < _points.Count(); j++)
                pts[j] = _points[j].GetHPSPoint();

            geom = seg.InsertPolygon(pts);

            GeomKey = geom;

            if (ValidateGeomKey())
                AddLiveKey(geom);

            // The scratch points are released after the polygon has been built.
            Clear();
        }

        private void Clear()
        {
            _points = new List<NVector>();
            _lines = new List<List<int>>();     
        }

        /// <summary>
        /// Returns the index of the new point, which AddLine uses to refer to it.
        /// </summary>
        private int AddPoint(double x, double y, double z)
        {
            _points.Add(new NVector(x, y, z));
            return _points.Count() - 1;
        }

        private void AddLine(int p0, int p1)
        {
            var line = new List<int>();
            line.Add(p0);
            line.Add(p1);
            _lines.Add(line);
        }

        /// <summary>
        /// Maps every point in place through Frame, so after this call _points hold world
        /// coordinates.
        /// </summary>
        private void MultiplyBlob()
        {
            for (int i = 0; i < _points.Count(); i++)
                _points[i] = Frame * _points[i];
        }

        private bool IsRound()
        {
            return Shape == SlotShape.Round;
        }

        private void Generate()
        {

            var length = Length;
            var width = Width;

            // For a Round slot, the larger value becomes the straight length. For example, Length
            // 2 and Width 5 give length 5 and width 2, so r = 1. A Square slot keeps its axes as
            // given.
            if (width > length && IsRound())
            {
                var t = width;
                width = length;
                length = t;
            }

            Clear();
            if (IsRound())
            {
                // 48 points per end arc, so the angle step is 180/48 = 3.75 degrees.
                var faces = 48;

                var r = width / 2;
                var dang = 180.0 / faces;
                var ang = -90.0;

                int l_idx = 0;
                int p_idx = 0;
                int r_idx = 0;
                int s_idx = 0;
                // flength is half the straight-side length and the x offset of each arc centre.
                // For length 10 and width 4: r = 2 and flength = 3, so the arcs are centred at x =
                // ±3 and the slot spans x = ±5.
                var flength = ((length - width) / 2);

                int pt_idx = 0;
                // The right arc runs from -90 to 86.25 degrees (-90 + 47·3.75). Its first point is
                // (flength, -r), for example (3, -2).
                for (int i = 0; i < faces; i++)
                {
                    pt_idx = AddPoint(flength + r * Math.Cos(ang * (Math.PI / 180.0)), r * Math.Sin(ang * (Math.PI / 180.0)), 0);
                    if (i > 0)
                        AddLine(pt_idx - 1, pt_idx);
                    else
                        l_idx = pt_idx;
                    ang += dang;
                }

                // p_idx is the last right-arc point (index 47); the left arc then begins at index
                // 48.
                p_idx = pt_idx;
                pt_idx = 0;
                ang = 90;

                // The left arc starts at 90 degrees, which gives (-flength, r), and the angle
                // falls to -86.25. The x value is mirrored, so it sweeps counter-clockwise from
                // the top to near the bottom.
                for (int i = 0; i < faces; i++)
                {
                    pt_idx = AddPoint(-flength - r * Math.Cos(ang * (Math.PI / 180.0)), r * Math.Sin(ang * (Math.PI / 180.0)), 0);
                    if (i > 0)
                        AddLine(pt_idx - 1, pt_idx);
                    else
                        r_idx = pt_idx;
                    ang -= dang;
                }

                s_idx = pt_idx;

                // These two edges are the straight sides: top from the right arc's end to the left
                // arc's start, and bottom from the left arc's end back to the first point, for 96
                // points in all.
                AddLine(p_idx, r_idx);
                AddLine(s_idx, l_idx);
            }
            else
            {
                // Square corners sit at ±length/2 and ±width/2, added in the order top-left,
                // top-right, bottom-right, bottom-left, which the polygon follows.
                var flength = length / 2.0;
                var fwidth = width / 2.0;
                var tl_idx = AddPoint(-flength, fwidth, 0);
                var tr_idx = AddPoint(flength, fwidth, 0);
                var br_idx = AddPoint(flength, -fwidth, 0);
                var bl_idx = AddPoint(-flength, -fwidth, 0);

                AddLine(tl_idx, bl_idx);
                AddLine(bl_idx, br_idx);
                AddLine(br_idx, tr_idx);
                AddLine(tr_idx, tl_idx);
            }

            // Runs last, so all the shape maths above stays in local coordinates.
            MultiplyBlob();
        }
    }
}
