using System;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>
    /// A circle centred on the frame origin in the frame XY plane (normal = frame Z).
    /// Projection: onto the plane, then radially onto the circle; the normal is the radial direction.
    /// </summary>
    [Serializable]
    public class Circle : GeometryBase, IRadius, IPlanar, IDirection, IPointReducible
    {
        public double Radius { get; set; }

        public double Diameter
        {
            get { return 2.0 * Radius; }
            set { Radius = value / 2.0; }
        }

        public Circle()
        {
        }

        public Circle(NTransform frame, double radius) : base(frame)
        {
            Radius = radius;
        }

        public Circle(NVector center, NUnitVector normal, double radius)
        {
            Frame.SetOriginAndZAxis(center, normal);
            Radius = radius;
        }

        public Circle(Circle source) : base(source)
        {
            Radius = source?.Radius ?? 0.0;
        }

        public new Circle MakeCopy()
        {
            return (Circle)MakeCopyOfThis();
        }

        public override void Set(GeometryBase source)
        {
            base.Set(source);
            if (source is IRadius r) Radius = r.Radius;
        }

        public NVector GetReduciblePoint()
        {
            return GetOrigin();
        }

        public void ReverseNormalDirection()
        {
            Frame.FlipZAxisWhilePreservingXAxis();
        }

        public Plane GetPlane()
        {
            return new Plane(Frame.MakeCopy());
        }

        /// <summary>Point on the circle at angleDeg from the frame X axis (about Z).</summary>
        internal NVector GetPointAtAngle(double angleDeg)
        {
            double a = angleDeg * Math.PI / 180.0;
            return Frame * new NVector(Radius * Math.Cos(a), Radius * Math.Sin(a), 0.0);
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
            var pt = Frame * new NVector(ux * Radius, uy * Radius, 0.0);
            var n = Frame * new NUnitVector(ux, uy, 0.0);
            return new PointAndNormal(pt, Oriented(n));
        }

        public override double? GetSize()
        {
            return Radius;
        }

        public override bool ValidateGeometry()
        {
            return base.ValidateGeometry() && Radius > 0 && !double.IsNaN(Radius);
        }

        protected override void QuantizeSizes(double step)
        {
            Radius = Q(Radius, step);
        }

        public override void ScaleLength(double s)
        {
            base.ScaleLength(s);
            Radius *= s;
        }

        public override bool IsEqualWithinTolerance(GeometryBase geom, double linearTolerance = 1E-14, double angleToleranceDeg = 1E-14,
                                                    bool treatOppositeDirectionAsEqual = false)
        {
            return geom is IRadius r && Near(Radius, r.Radius, linearTolerance) &&
                   base.IsEqualWithinTolerance(geom, linearTolerance, angleToleranceDeg, treatOppositeDirectionAsEqual);
        }

        public override void SetWithRandomData()
        {
            base.SetWithRandomData();
            Radius = RandomSize();
        }
    }

    /// <summary>
    /// A circular arc: the part of the circle from the frame X axis turning SpanDeg degrees about Z.
    /// </summary>
    [Serializable]
    public class Arc : Circle
    {
        public double SpanDeg { get; set; }

        public Arc()
        {
        }

        public Arc(Arc source) : base(source)
        {
            SpanDeg = source?.SpanDeg ?? 0.0;
        }

        public new Arc MakeCopy()
        {
            return (Arc)MakeCopyOfThis();
        }

        public NVector GetStartPoint()
        {
            return GetPointAtAngle(0.0);
        }

        public NVector GetEndPoint()
        {
            return GetPointAtAngle(SpanDeg);
        }

        public NVector GetMidPoint()
        {
            return GetPointAtAngle(SpanDeg / 2.0);
        }

        /// <summary>Unit vectors from the centre to the start and to the end of the arc.</summary>
        public void GetSpanVectors(out NUnitVector startVector, out NUnitVector endVector)
        {
            double a = SpanDeg * Math.PI / 180.0;
            startVector = Frame.GetXAxis();
            endVector = Frame * new NUnitVector(Math.Cos(a), Math.Sin(a), 0.0);
        }

        /// <summary>The same arc run the other way: it starts at the old end and turns about -Z.</summary>
        public void ReverseArcDirection()
        {
            GetSpanVectors(out _, out var end);
            Frame.SetRotationZAxisXAxis(Frame.GetZAxis().GetReverse(), end);
        }

        /// <summary>
        /// Switches to the opposite (supplementary) angle: the arc turns the other way from the
        /// same start and spans 180 - SpanDeg.
        /// </summary>
        public void ReverseAngle()
        {
            Frame.FlipZAxisWhilePreservingXAxis();
            SpanDeg = 180.0 - SpanDeg;
        }

        public override bool ValidateGeometry()
        {
            return base.ValidateGeometry() && Math.Abs(SpanDeg) > 1e-14 && Math.Abs(SpanDeg) <= 360.0;
        }

        public override void SetWithRandomData()
        {
            base.SetWithRandomData();
            SpanDeg = 10.0 + Rand.NextDouble() * 340.0;
        }
    }
}
