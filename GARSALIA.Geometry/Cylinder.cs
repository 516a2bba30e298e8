using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>
    /// A cylinder whose axis starts at the frame origin and runs Length along the frame Z axis.
    /// Projection is onto the unbounded surface; the normal is radial from the axis.
    /// </summary>
    [Serializable]
    public class Cylinder : GeometryBase, IRadius, IDirection, IRay, ILength, IPointReducible
    {
        public double Radius { get; set; }
        public double Length { get; set; }

        public double Diameter
        {
            get { return 2.0 * Radius; }
            set { Radius = value / 2.0; }
        }

        public Cylinder()
        {
        }

        public Cylinder(NVector startPoint, NVector endPoint, double radius)
        {
            SetEndPoints(startPoint, endPoint);
            Radius = radius;
        }

        public Cylinder(Cylinder source) : base(source)
        {
            Radius = source?.Radius ?? 0.0;
            Length = source?.Length ?? 0.0;
        }

        public new Cylinder MakeCopy()
        {
            return (Cylinder)MakeCopyOfThis();
        }

        public override void Set(GeometryBase source)
        {
            base.Set(source);
            if (source is IRadius r) Radius = r.Radius;
            if (source is ILength l) Length = l.Length;
        }

        /// <summary>Puts the axis through origin along direction (sizes unchanged).</summary>
        public void Set(NVector origin, NUnitVector direction)
        {
            Frame.SetOriginAndZAxis(origin, direction);
        }

        public void GetEndPoints(out NVector startPoint, out NVector endPoint)
        {
            startPoint = GetOrigin();
            endPoint = GetOrigin() + GetAxis() * Length;
        }

        /// <summary>Puts the axis from startPoint to endPoint (the frame X axis is kept as near as possible).</summary>
        public void SetEndPoints(NVector startPoint, NVector endPoint)
        {
            var d = endPoint - startPoint;
            Length = d.Length();
            Frame.SetOriginAndZAxis(startPoint, Length > 0 ? new NUnitVector(d) : Frame.GetZAxis());
        }

        public NVector GetMidPoint()
        {
            return GetOrigin() + GetAxis() * (Length * 0.5);
        }

        public NVector GetReduciblePoint()
        {
            return GetMidPoint();
        }

        public Ray GetRay()
        {
            return new Ray(GetOrigin(), GetAxis(), Length);
        }

        /// <summary>The circle at the start of the axis.</summary>
        public Circle GetCircle()
        {
            return new Circle(Frame.MakeCopy(), Radius) { InwardPositiveNormals = InwardPositiveNormals };
        }

        /// <summary>Swaps the ends: the cylinder stays where it is.</summary>
        public override void ReverseDirection()
        {
            GetEndPoints(out _, out var end);
            Frame.FlipZAxisWhilePreservingXAxis();
            Frame.SetTranslation(end);
        }

        public void Reverse()
        {
            ReverseDirection();
        }

        /// <summary>
        /// Moves the start by startShift and the end by endShift along the axis (positive = towards
        /// +Z), e.g. (-d, d) lengthens the cylinder by d at each end.
        /// </summary>
        public void StretchLength(double startShift, double endShift)
        {
            Frame.ShiftTranslationAlongZAxis(startShift);
            Length += endShift - startShift;
        }

        public override PointAndNormal ProjectPoint(NVector measuredPt)
        {
            var local = !Frame * measuredPt;
            double r = Math.Sqrt(local.x * local.x + local.y * local.y);
            double ux = 1.0, uy = 0.0;
            if (r > 1e-15)
            {
                ux = local.x / r;
                uy = local.y / r;
            }
            var pt = Frame * new NVector(ux * Radius, uy * Radius, local.z);
            var n = Frame * new NUnitVector(ux, uy, 0.0);
            return new PointAndNormal(pt, Oriented(n));
        }

        public override double? GetSize()
        {
            return Length;
        }

        /// <summary>Onto the surface between the end circles; held to an end circle beyond them (edgeProjection).</summary>
        public override PointAndNormal ProjectPointBounded(NVector measuredPt)
        {
            var pn = ProjectPoint(measuredPt);
            var local = !Frame * pn.point;
            double zc = Math.Max(0.0, Math.Min(Length, local.z));
            if (zc == local.z) return pn;
            local.z = zc;
            pn.point = Frame * local;
            pn.edgeProjection = true;
            return pn;
        }

        public override bool ValidateGeometry()
        {
            return base.ValidateGeometry() && Radius > 0 && Length >= 0 && !double.IsNaN(Radius) && !double.IsNaN(Length);
        }

        protected override void QuantizeSizes(double step)
        {
            Radius = Q(Radius, step);
            Length = Q(Length, step);
        }

        public override void ScaleLength(double s)
        {
            base.ScaleLength(s);
            Radius *= s;
            Length *= s;
        }

        public override bool IsEqualWithinTolerance(GeometryBase geom, double linearTolerance = 1E-14, double angleToleranceDeg = 1E-14,
                                                    bool treatOppositeDirectionAsEqual = false)
        {
            if (!(geom is Cylinder c) || geom.GetType() != GetType()) return false;
            if (!Near(Radius, c.Radius, linearTolerance)) return false;
            double angle = GetAxis().AngleBetween(c.GetAxis());
            if (treatOppositeDirectionAsEqual) angle = Math.Min(angle, 180.0 - angle);
            if (angle > angleToleranceDeg) return false;
            // same axis (a cylinder measured over part of its length matches): the other origin lies on this axis
            var local = !Frame * c.GetOrigin();
            return Math.Sqrt(local.x * local.x + local.y * local.y) <= linearTolerance;
        }

        public override void SetWithRandomData()
        {
            base.SetWithRandomData();
            Radius = RandomSize();
            Length = RandomSize();
        }
    }
}
