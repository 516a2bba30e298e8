/*
 * Models a slot outline lying in its frame's XY plane and finds the nearest outline point to a
 * measured point. ProjectPoint moves the point into frame coordinates and picks an outline by
 * SlotType: a rectangle through ProjectToRectangle, two unbounded lines for Open, or else a
 * segment of half-length Length/2 − Width/2 swept by radius Width/2. It then maps the point and
 * the in-plane normal back through Frame. Length, Width and SlotType are copied, scaled, quantized
 * and compared alongside the base frame state.
 */
using System;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>
    /// A slot outline centred on the frame origin in the frame XY plane: overall Length along
    /// frame X, Width along frame Y. Square slots are rectangles; Open slots are the two long
    /// sides only; every other type has semicircular ends of radius Width / 2. Projection is onto
    /// the outline (in the plane); the normal is the in-plane outward normal.
    /// </summary>
    [Serializable]
    public class Slot : GeometryBase, IPlanar, IDirection, ILength, IPointReducible
    {
        public enum TypeOfSlot
        {
            Slot,
            /// <summary>
            /// Round shares value 0 with Slot, so after assignment the two read back identically;
            /// Square is pinned to 2, leaving 1 unused and making Open 3.
            /// </summary>
            Round = Slot,
            Square = 2,
            Open,
            ThroughSlot,
            Shortened,
            Linear,
            Spiral,
        }

        public double Length { get; set; }
        public double Width { get; set; }
        public TypeOfSlot SlotType { get; set; }

        public Slot()
        {
        }

        public Slot(NTransform frame, double length, double width, TypeOfSlot slotType = TypeOfSlot.Slot) : base(frame)
        {
            Length = length;
            Width = width;
            SlotType = slotType;
        }

        public Slot(Slot source) : base(source)
        {
            if (source == null) return;
            Length = source.Length;
            Width = source.Width;
            SlotType = source.SlotType;
        }

        public new Slot MakeCopy()
        {
            return (Slot)MakeCopyOfThis();
        }

        public override void Set(GeometryBase source)
        {
            base.Set(source);
            if (source is Slot s)
            {
                Length = s.Length;
                Width = s.Width;
                SlotType = s.SlotType;
            }
        }

        public NVector GetReduciblePoint()
        {
            return GetOrigin();
        }

        public void ReverseNormalDirection()
        {
            // Flipping Z while keeping X leaves the Length axis in place, so only the side the
            // normal faces changes.
            Frame.FlipZAxisWhilePreservingXAxis();
        }

        public Plane GetPlane()
        {
            // The frame is copied, so moving the returned plane does not move the slot.
            return new Plane(Frame.MakeCopy());
        }

        public override PointAndNormal ProjectPoint(NVector measuredPt)
        {
            // Maps the measured point into frame coordinates; the local z is ignored below, so
            // points off the plane project as if dropped onto it.
            var local = !Frame * measuredPt;
            double x, y, nx, ny;
            double hl = Length / 2, hw = Width / 2;
            if (SlotType == TypeOfSlot.Square)
            {
                ProjectToRectangle(hl, hw, local.x, local.y, out x, out y, out nx, out ny);
            }
            else if (SlotType == TypeOfSlot.Open)
            {
                // the two long sides, as unbounded lines
                x = local.x;
                // A point exactly on the centre line (y = 0) goes to the +Y side.
                ny = local.y < 0 ? -1 : 1;
                y = ny * hw;
                nx = 0;
            }
            else
            {
                // This is the half-length of the straight part, clamped at 0 so a slot wider than
                // it is long becomes a circle. With Length 10 and Width 4, a is 3, and local (4,
                // 3) gives qx 3 and normal (1, 3)/√10. The outline point is then about (3.632,
                // 1.897).
                double a = Math.Max(0.0, hl - hw);
                double qx = Math.Max(-a, Math.Min(a, local.x));
                double dx = local.x - qx, dy = local.y;
                double d = Math.Sqrt(dx * dx + dy * dy);
                // A point on the centre segment has no unique nearest point, so it takes the +Y
                // side.
                if (d > 1e-15)
                {
                    nx = dx / d;
                    ny = dy / d;
                }
                else
                {
                    nx = 0;
                    ny = 1;
                }
                x = qx + hw * nx;
                y = hw * ny;
            }
            var pt = Frame * new NVector(x, y, 0.0);
            // The normal has zero z, so it stays in the slot's plane after mapping.
            var n = Frame * new NUnitVector(nx, ny, 0.0);
            return new PointAndNormal(pt, Oriented(n));
        }

        private static void ProjectToRectangle(double hl, double hw, double px, double py, out double x, out double y, out double nx, out double ny)
        {
            bool inside = Math.Abs(px) <= hl && Math.Abs(py) <= hw;
            if (inside)
            {
                // nearest side
                double dxSide = hl - Math.Abs(px), dySide = hw - Math.Abs(py);
                // For a point inside the rectangle, ties go to the long (Y) sides. With hl 5 and
                // hw 2, (4.5, 0.5) has distances 0.5 and 1.5, so it goes to (5, 0.5) with normal
                // (1, 0).
                if (dxSide < dySide)
                {
                    nx = px < 0 ? -1 : 1; ny = 0;
                    x = nx * hl; y = py;
                }
                else
                {
                    nx = 0; ny = py < 0 ? -1 : 1;
                    x = px; y = ny * hw;
                }
                return;
            }
            // Outside, clamping gives the nearest edge or corner point, and d is nonzero there.
            // For example, (7, 3) clamps to (5, 2) with normal (2, 1)/√5.
            x = Math.Max(-hl, Math.Min(hl, px));
            y = Math.Max(-hw, Math.Min(hw, py));
            double dx = px - x, dy = py - y, d = Math.Sqrt(dx * dx + dy * dy);
            nx = dx / d;
            ny = dy / d;
        }

        public override double? GetSize()
        {
            // Only Length is reported as the size; Width is not included.
            return Length;
        }

        public override bool ValidateGeometry()
        {
            return base.ValidateGeometry() && Length > 0 && Width > 0;
        }

        protected override void QuantizeSizes(double step)
        {
            Length = Q(Length, step);
            Width = Q(Width, step);
        }

        public override void ScaleLength(double s)
        {
            base.ScaleLength(s);
            Length *= s;
            Width *= s;
        }

        public override bool IsEqualWithinTolerance(GeometryBase geom, double linearTolerance = 1E-14, double angleToleranceDeg = 1E-14,
                                                    bool treatOppositeDirectionAsEqual = false)
        {
            // The type and sizes are checked before the base comparison, so a mismatch there skips
            // the frame check.
            return geom is Slot s && s.SlotType == SlotType && Near(Length, s.Length, linearTolerance) && Near(Width, s.Width, linearTolerance) &&
                   base.IsEqualWithinTolerance(geom, linearTolerance, angleToleranceDeg, treatOppositeDirectionAsEqual);
        }

        public override void SetWithRandomData()
        {
            base.SetWithRandomData();
            Width = RandomSize();
            // The slot is at least as long as it is wide whenever RandomSize returns nonnegative
            // values.
            Length = Width + RandomSize();
        }
    }
}
