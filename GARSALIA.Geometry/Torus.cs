/*
 * Models a torus in its own frame, centred on the origin around the Z axis, and projects measured
 * points onto its tube surface. ProjectPoint works in local coordinates: it finds the point's
 * azimuth around Z, then the nearest spot on the tube centre circle of MajorRadius, then steps
 * MinorRadius outward from that spot, and finally maps the point and normal back through Frame.
 * Radius aliases MajorRadius, so code that reads IRadius sees the major radius. Equality compares
 * both radii and leaves the frame to the base class, with a flipped axis counted as equal.
 */
using System;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>
    /// A torus centred on the frame origin around the frame Z axis: the tube centre circle has
    /// MajorRadius in the XY plane, the tube MinorRadius. The normal points out of the tube.
    /// </summary>
    [Serializable]
    public class Torus : GeometryBase, IRadius, IDirection, IPointReducible
    {
        public double MajorRadius { get; set; }
        public double MinorRadius { get; set; }

        /// <summary>The major radius (the feature's radius).</summary>
        public double Radius
        {
            get { return MajorRadius; }
            set { MajorRadius = value; }
        }

        public Torus()
        {
        }

        public Torus(NTransform frame, double majorRadius, double minorRadius) : base(frame)
        {
            MajorRadius = majorRadius;
            MinorRadius = minorRadius;
        }

        public Torus(Torus source) : base(source)
        {
            MajorRadius = source?.MajorRadius ?? 0.0;
            MinorRadius = source?.MinorRadius ?? 0.0;
        }

        public new Torus MakeCopy()
        {
            return (Torus)MakeCopyOfThis();
        }

        public override void Set(GeometryBase source)
        {
            base.Set(source);
            // Only a Torus source copies the radii; any other source leaves both radii unchanged.
            if (source is Torus t)
            {
                MajorRadius = t.MajorRadius;
                MinorRadius = t.MinorRadius;
            }
        }

        public NVector GetReduciblePoint()
        {
            return GetOrigin();
        }

        public override PointAndNormal ProjectPoint(NVector measuredPt)
        {
            // The measured point is brought into the torus's own coordinates; Frame * maps the
            // results back at the end.
            var local = !Frame * measuredPt;
            double r = Math.Sqrt(local.x * local.x + local.y * local.y);
            // A point on the Z axis (r ≤ 1e-15) is equally near every azimuth, so the local X
            // direction is chosen.
            double ux = 1.0, uy = 0.0;
            if (r > 1e-15)
            {
                ux = local.x / r;
                uy = local.y / r;
            }
            // nearest point of the tube centre circle, then out to the tube surface
            double dr = r - MajorRadius, dz = local.z;
            // d is the distance, in the (radial, z) half-plane, from the measured point to the
            // nearest point of the tube centre circle.
            double d = Math.Sqrt(dr * dr + dz * dz);
            double nr = 1.0, nz = 0.0;
            // A point lying exactly on the tube centre circle has no direction to it, so the
            // normal defaults to straight outward (nr = 1, nz = 0).
            if (d > 1e-15)
            {
                nr = dr / d;
                nz = dz / d;
            }
            // Worked example with MajorRadius 10 and MinorRadius 2: local (15,0,0) gives r = 15,
            // dr = 5, d = 5, nr = 1, so pr = 12 and the point is (12,0,0); local (10,0,3) gives dr
            // = 0, dz = 3, nz = 1, so the point is (10,0,2) with normal (0,0,1).
            double pr = MajorRadius + MinorRadius * nr;
            var pt = Frame * new NVector(ux * pr, uy * pr, MinorRadius * nz);
            var n = Frame * new NUnitVector(ux * nr, uy * nr, nz);
            return new PointAndNormal(pt, Oriented(n));
        }

        public override double? GetSize()
        {
            // The reported size is the major radius alone.
            return MajorRadius;
        }

        public override bool ValidateGeometry()
        {
            // Both radii must be positive; the minor radius is not compared with the major.
            return base.ValidateGeometry() && MajorRadius > 0 && MinorRadius > 0;
        }

        protected override void QuantizeSizes(double step)
        {
            MajorRadius = Q(MajorRadius, step);
            MinorRadius = Q(MinorRadius, step);
        }

        public override void ScaleLength(double s)
        {
            base.ScaleLength(s);
            MajorRadius *= s;
            MinorRadius *= s;
        }

        public override bool IsEqualWithinTolerance(GeometryBase geom, double linearTolerance = 1E-14, double angleToleranceDeg = 1E-14,
                                                    bool treatOppositeDirectionAsEqual = false)
        {
            // true is passed for treatOppositeDirectionAsEqual whatever the caller asked for, so a
            // torus with its axis reversed still matches.
            return geom is Torus t && Near(MajorRadius, t.MajorRadius, linearTolerance) && Near(MinorRadius, t.MinorRadius, linearTolerance) &&
                   base.IsEqualWithinTolerance(geom, linearTolerance, angleToleranceDeg, true);
        }

        public override void SetWithRandomData()
        {
            base.SetWithRandomData();
            MinorRadius = RandomSize();
            // MajorRadius is built on top of MinorRadius, so it exceeds MinorRadius whenever
            // RandomSize returns a positive value.
            MajorRadius = MinorRadius + RandomSize();
        }
    }
}
