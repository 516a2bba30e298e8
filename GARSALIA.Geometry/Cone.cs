/*
 * Models a cone whose apex sits at the frame origin: IncludedAngle sets the radius at each height
 * and Length caps the height. ProjectPoint works in the frame's local coordinates to find the
 * nearest point on the unbounded surface. ProjectPointBounded reuses that result and moves any
 * point past Length onto the base circle. Copying, Set, scaling, quantizing, equality and random
 * setup all carry IncludedAngle and Length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>
    /// A cone with its apex at the frame origin, opening along +Z. IncludedAngle is the full apex
    /// angle in degrees (radius at height z is z * tan(IncludedAngle / 2)); Length is the height.
    /// Projection is onto the unbounded nappe (z >= 0); the normal points away from the axis.
    /// </summary>
    [Serializable]
    public class Cone : GeometryBase, IDirection, IRay, ILength, IPointReducible
    {
        public double IncludedAngle { get; set; }
        public double Length { get; set; }

        public Cone()
        {
        }

        public Cone(NTransform frame, double includedAngle, double length) : base(frame)
        {
            IncludedAngle = includedAngle;
            Length = length;
        }

        public Cone(Cone source) : base(source)
        {
            IncludedAngle = source?.IncludedAngle ?? 0.0;
            Length = source?.Length ?? 0.0;
        }

        public new Cone MakeCopy()
        {
            return (Cone)MakeCopyOfThis();
        }

        public override void Set(GeometryBase source)
        {
            base.Set(source);
            if (source is Cone c)
            {
                IncludedAngle = c.IncludedAngle;
                Length = c.Length;
            }
        }

        /// <summary>
        /// Halving the degrees and converting to radians in one step, so an IncludedAngle of 60
        /// gives pi/6, which is 30 degrees.
        /// </summary>
        internal double HalfAngleRad => IncludedAngle * Math.PI / 360.0;

        /// <summary>Radius of the cone at height z above the apex.</summary>
        public double GetRadiusAtDistanceFromVertex(double z)
        {
            // For example, an IncludedAngle of 90 gives tan 45 = 1, so at z = 10 the radius is 10.
            return z * Math.Tan(HalfAngleRad);
        }

        public NVector GetReduciblePoint()
        {
            return GetOrigin();
        }

        public Ray GetRay()
        {
            return new Ray(GetOrigin(), GetAxis(), Length);
        }

        /// <summary>Sets Length to the largest height of pts above the apex.</summary>
        public void AdjustLengthUsingPoints(IEnumerable<INVector> pts)
        {
            var list = pts?.Where(p => p != null).Select(p => p.GetNVector()).ToList();
            // A null list, or one with no non-null points, leaves Length unchanged.
            if (list == null || list.Count == 0) return;
            var a = GetAxis();
            var o = GetOrigin();
            // Clamped at zero, so points that all lie behind the apex give a length of 0 rather
            // than a negative one.
            Length = Math.Max(0.0, list.Max(p => a.Dot(p - o)));
        }

        public override PointAndNormal ProjectPoint(NVector measuredPt)
        {
            var local = !Frame * measuredPt;
            double r = Math.Sqrt(local.x * local.x + local.y * local.y);
            double ux = 1.0, uy = 0.0;
            // On the axis the radial direction is undefined, so the frame X direction is used.
            if (r > 1e-15)
            {
                ux = local.x / r;
                uy = local.y / r;
            }
            // (s, c) is the unit generator direction in the (r, z) half-plane, and t projects the
            // point onto it. t is clamped to 0, so points behind the apex land on the apex. For
            // example, with IncludedAngle 90 the local point (0,0,2) gives t = 1.414, which
            // projects to (1,0,1).
            double s = Math.Sin(HalfAngleRad), c = Math.Cos(HalfAngleRad);
            // distance along the generator (r, z) = t (s, c)
            double t = Math.Max(0.0, r * s + local.z * c);
            var pt = Frame * new NVector(ux * t * s, uy * t * s, t * c);
            // (c, -s) is perpendicular to the generator (s, c) and points away from the axis.
            var n = Frame * new NUnitVector(ux * c, uy * c, -s);
            return new PointAndNormal(pt, Oriented(n));
        }

        /// <summary>Onto the surface up to height Length; held to the base circle beyond it (edgeProjection).</summary>
        public override PointAndNormal ProjectPointBounded(NVector measuredPt)
        {
            var pn = ProjectPoint(measuredPt);
            var local = !Frame * pn.point;
            // Only projections that lie beyond Length are moved. They go to the base circle at the
            // same angle around the axis, and the surface normal is kept.
            if (local.z <= Length) return pn;
            double r = Math.Sqrt(local.x * local.x + local.y * local.y);
            double rb = GetRadiusAtDistanceFromVertex(Length);
            // A projection lying on the axis falls back to the frame X direction on the base
            // circle.
            pn.point = Frame * (r > 1e-15 ? new NVector(local.x * rb / r, local.y * rb / r, Length) : new NVector(rb, 0, Length));
            pn.edgeProjection = true;
            return pn;
        }

        public override double? GetSize()
        {
            return Length;
        }

        public override bool ValidateGeometry()
        {
            // The angle must be strictly between 0 and 180, which keeps the half-angle tangent
            // finite and positive.
            return base.ValidateGeometry() && IncludedAngle > 0 && IncludedAngle < 180 && Length >= 0;
        }

        protected override void QuantizeSizes(double step)
        {
            Length = Q(Length, step);
        }

        public override void ScaleLength(double s)
        {
            base.ScaleLength(s);
            Length *= s;
        }

        public override void ScaleAngle(double s)
        {
            // Only the angle is scaled here; the base ScaleAngle is not called.
            IncludedAngle *= s;
        }

        public override bool IsEqualWithinTolerance(GeometryBase geom, double linearTolerance = 1E-14, double angleToleranceDeg = 1E-14,
                                                    bool treatOppositeDirectionAsEqual = false)
        {
            // Requires geom to be a Cone. The angle is compared against the angular tolerance and
            // Length against the linear one.
            return geom is Cone c && Near(IncludedAngle, c.IncludedAngle, angleToleranceDeg) && Near(Length, c.Length, linearTolerance) &&
                   base.IsEqualWithinTolerance(geom, linearTolerance, angleToleranceDeg, treatOppositeDirectionAsEqual);
        }

        public override void SetWithRandomData()
        {
            base.SetWithRandomData();
            // This gives a random included angle between 10 and 110 degrees.
            IncludedAngle = 10.0 + Rand.NextDouble() * 100.0;
            Length = RandomSize();
        }
    }
}
