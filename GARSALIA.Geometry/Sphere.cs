/*
 * Models a sphere whose centre is the frame origin and whose size is a single stored Radius, and
 * projects measured points radially onto its surface. Diameter is derived from Radius. Set,
 * ScaleLength, QuantizeSizes and SetWithRandomData each let the base class handle the frame and
 * then adjust Radius. Equality ignores orientation entirely.
 */
using System;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>A sphere centred on the frame origin. The normal is radial.</summary>
    [Serializable]
    public class Sphere : GeometryBase, IRadius, IPointReducible
    {
        public double Radius { get; set; }

        /// <summary>
        /// Diameter has no storage of its own: setting 10 stores Radius 5, and reading gives back 2
        /// × 5 = 10.
        /// </summary>
        public double Diameter
        {
            get { return 2.0 * Radius; }
            set { Radius = value / 2.0; }
        }

        public Sphere()
        {
        }

        public Sphere(NVector center, double radius)
        {
            Frame.SetTranslation(center);
            Radius = radius;
        }

        public Sphere(Sphere source) : base(source)
        {
            // With a null source the radius falls back to 0, which ValidateGeometry then rejects.
            Radius = source?.Radius ?? 0.0;
        }

        public new Sphere MakeCopy()
        {
            return (Sphere)MakeCopyOfThis();
        }

        public override void Set(GeometryBase source)
        {
            base.Set(source);
            // Any IRadius source supplies the radius, not only a Sphere; a Torus source gives its
            // MajorRadius, because Torus.Radius returns that.
            if (source is IRadius r) Radius = r.Radius;
        }

        public NVector GetReduciblePoint()
        {
            return GetOrigin();
        }

        public override PointAndNormal ProjectPoint(NVector measuredPt)
        {
            var c = GetOrigin();
            var d = measuredPt - c;
            // A measured point at the centre (length ≤ 1e-15) has no radial direction, so the
            // frame Z axis is used. Example: centre (0,0,0), radius 2, measured (3,0,0) gives u =
            // (1,0,0) and surface point (2,0,0).
            var u = d.Length() > 1e-15 ? new NUnitVector(d) : Frame.GetZAxis();
            return new PointAndNormal(c + u * Radius, Oriented(u));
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
            // Radius is scaled by the same factor after the base call, e.g. radius 5 with s = 2
            // becomes 10.
            Radius *= s;
        }

        /// <summary>Spheres have no direction: only centre and radius are compared.</summary>
        public override bool IsEqualWithinTolerance(GeometryBase geom, double linearTolerance = 1E-14, double angleToleranceDeg = 1E-14,
                                                    bool treatOppositeDirectionAsEqual = false)
        {
            // The exact runtime types must match, so an instance of a subclass never equals a
            // plain Sphere, even with the same centre and radius. The angle tolerance and
            // treatOppositeDirectionAsEqual are not used.
            return geom is Sphere s && geom.GetType() == GetType() && Near(Radius, s.Radius, linearTolerance) &&
                   GetOrigin().IsEqualWithinTolerance(s.GetOrigin(), linearTolerance);
        }

        public override void SetWithRandomData()
        {
            base.SetWithRandomData();
            Radius = RandomSize();
        }
    }
}
