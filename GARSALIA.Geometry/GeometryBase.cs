using System;
using System.Collections.Generic;
using System.Threading;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>
    /// Base of every shape. A shape is placed by its Frame: the frame origin is the shape's origin
    /// (centre, start point or apex) and the frame Z axis its axis or normal. Normals returned by
    /// projection point away from the material unless InwardPositiveNormals is set.
    /// </summary>
    [Serializable]
    public class GeometryBase : IProjectionTarget
    {
        protected static readonly Random Rand = new Random(12345);

        private NTransform _frame = new NTransform();

        public NTransform Frame
        {
            get { return _frame; }
            set { _frame = value ?? new NTransform(); }
        }

        /// <summary>The same as Frame (the name the toys use).</summary>
        public NTransform Transform
        {
            get { return Frame; }
            set { Frame = value; }
        }

        public bool InwardPositiveNormals { get; set; }

        public string Name { get; set; }

        public GeometryBase()
        {
        }

        public GeometryBase(NTransform frame)
        {
            Frame = frame?.MakeCopy();
        }

        public GeometryBase(GeometryBase source)
        {
            if (source != null)
                SetBase(source);
        }

        private void SetBase(GeometryBase source)
        {
            Frame = source.Frame?.MakeCopy();
            InwardPositiveNormals = source.InwardPositiveNormals;
            Name = source.Name;
        }

        /// <summary>Copies the frame, normal convention and name; shapes add their own sizes.</summary>
        public virtual void Set(GeometryBase source)
        {
            if (source == null) return;
            SetBase(source);
        }

        /// <summary>A copy of the same runtime type.</summary>
        public GeometryBase MakeCopy()
        {
            return MakeCopyOfThis();
        }

        protected virtual GeometryBase MakeCopyOfThis()
        {
            var copy = (GeometryBase)MemberwiseClone();
            copy._frame = _frame.MakeCopy();
            return copy;
        }

        public NVector GetOrigin()
        {
            return Frame.GetTranslation();
        }

        public void SetOrigin(NVector origin)
        {
            Frame.SetTranslation(origin);
        }

        public NUnitVector GetAxis()
        {
            return Frame.GetZAxis();
        }

        public virtual NUnitVector GetDirection()
        {
            return GetAxis();
        }

        /// <summary>Turns the axis around (frame Z flipped, X kept).</summary>
        public virtual void ReverseDirection()
        {
            Frame.FlipZAxisWhilePreservingXAxis();
        }

        /// <summary>A characteristic size of the shape (radius, length ...); null when it has none.</summary>
        public virtual double? GetSize()
        {
            return null;
        }

        /// <summary>True when the sizes make a real shape (positive radii, lengths ...).</summary>
        public virtual bool ValidateGeometry()
        {
            return Frame != null;
        }

        /// <summary>Scales every length (frame position included).</summary>
        public virtual void ScaleLength(double s)
        {
            Frame.ScaleTranslation(s);
        }

        /// <summary>Scales every angle-valued size (e.g. a cone's included angle).</summary>
        public virtual void ScaleAngle(double s)
        {
        }

        /// <summary>Rounds the origin and the sizes to multiples of step.</summary>
        public void Quantize(double step)
        {
            if (!(step > 0)) return;
            var o = GetOrigin();
            Frame.SetTranslation(new NVector(Q(o.x, step), Q(o.y, step), Q(o.z, step)));
            QuantizeSizes(step);
        }

        protected virtual void QuantizeSizes(double step)
        {
        }

        protected static double Q(double v, double step)
        {
            return Math.Round(v / step) * step;
        }

        public void Scale(double s)
        {
            ScaleLength(s);
        }

        /// <summary>Scales lengths by sLength and angles by sAngle.</summary>
        public void Scale(double sLength, double sAngle)
        {
            ScaleLength(sLength);
            ScaleAngle(sAngle);
        }

        /// <summary>A copy expressed in other units.</summary>
        public GeometryBase Convert(UnitsProfile from, UnitsProfile to)
        {
            var copy = MakeCopy();
            if (from == null || to == null || from == to) return copy;
            copy.ScaleLength(UnitOfLength.GetConversionFactor(from.LengthUnits, to.LengthUnits));
            copy.ScaleAngle(UnitOfAngle.GetConversionFactor(from.AngleUnits, to.AngleUnits));
            return copy;
        }


        /// <summary>Closest point on the shape and the normal there; null where there is none.</summary>
        public virtual PointAndNormal ProjectPoint(NVector measuredPt)
        {
            return null;
        }

        public virtual IList<PointAndNormal> ProjectPoints(IList<NVector> measuredPts, CancellationTokenSource cancelToken = null)
        {
            return this.ProjectPointsUsingSingle(measuredPts, cancelToken);
        }

        /// <summary>
        /// Projection onto the finite shape (segment, height, outline); edgeProjection is set where
        /// the point had to be held to a boundary. Unbounded shapes project as ProjectPoint.
        /// </summary>
        public virtual PointAndNormal ProjectPointBounded(NVector measuredPt)
        {
            return ProjectPoint(measuredPt);
        }

        /// <summary>
        /// Projects pt and gives its distance along the projection normal less offset (a probe
        /// radius). With ignoreNormalDirection the outward normal is used whatever
        /// InwardPositiveNormals says. False when the projection fails.
        /// </summary>
        public bool ProjectPointToPrimitiveAndGetSignedDistance(NVector pt, double offset, out double signedDistance,
                                                                bool ignoreNormalDirection = false)
        {
            signedDistance = double.NaN;
            var pn = pt == null ? null : ProjectPoint(pt);
            if (pn?.point == null) return false;
            if (pn.normal == null)
            {
                signedDistance = pn.point.Distance(pt) - offset;
                return true;
            }
            var n = ignoreNormalDirection && InwardPositiveNormals ? pn.normal.GetReverse() : pn.normal;
            signedDistance = n.Dot(pt - pn.point) - offset;
            return true;
        }

        public void FlipZAxisWhilePreservingXAxis()
        {
            Frame.FlipZAxisWhilePreservingXAxis();
        }

        /// <summary>Reverses the direction when it points against desired.</summary>
        public void FlipZAxisToMatchDesired(NVector desired)
        {
            if (desired != null && GetAxis().Dot(desired) < 0)
                ReverseDirection();
        }

        /// <summary>
        /// How unlike another shape this one is (0 = same place, direction and size): origin
        /// distance plus size difference plus the axis angle (direction sense ignored) in radians
        /// times the larger size.
        /// </summary>
        public double GetDifferenceScore(GeometryBase other)
        {
            if (other == null) return double.MaxValue;
            double size = GetSize() ?? 0.0, otherSize = other.GetSize() ?? 0.0;
            double angleDeg = GetAxis().AngleBetween(other.GetAxis());
            angleDeg = Math.Min(angleDeg, 180.0 - angleDeg);
            return GetOrigin().Distance(other.GetOrigin()) + Math.Abs(size - otherSize) +
                   angleDeg * Math.PI / 180.0 * Math.Max(1.0, Math.Max(size, otherSize));
        }

        /// <summary>
        /// Same type and frames equal within the tolerances (angle in degrees). Shapes compare their sizes too.
        /// </summary>
        public virtual bool IsEqualWithinTolerance(GeometryBase geom, double linearTolerance = 1E-14, double angleToleranceDeg = 1E-14,
                                                   bool treatOppositeDirectionAsEqual = false)
        {
            if (geom == null || geom.GetType() != GetType()) return false;
            if (!GetOrigin().IsEqualWithinTolerance(geom.GetOrigin(), linearTolerance)) return false;
            double angle = GetAxis().AngleBetween(geom.GetAxis());
            if (treatOppositeDirectionAsEqual) angle = Math.Min(angle, 180.0 - angle);
            return angle <= angleToleranceDeg;
        }

        protected static bool Near(double a, double b, double tol)
        {
            return Math.Abs(a - b) <= tol;
        }

        /// <summary>Random frame (test data); shapes add random sizes.</summary>
        public virtual void SetWithRandomData()
        {
            var frame = new NTransform();
            frame.Set(Rand.NextDouble() * 10, Rand.NextDouble() * 10, Rand.NextDouble() * 10,
                      Rand.NextDouble() * 360, Rand.NextDouble() * 360, Rand.NextDouble() * 360);
            Frame = frame;
            InwardPositiveNormals = Rand.Next(2) == 1;
        }

        protected static double RandomSize()
        {
            return 0.5 + Rand.NextDouble() * 5.0;
        }

        /// <summary>Normal flipped when the shape counts inward normals as positive.</summary>
        protected NUnitVector Oriented(NUnitVector outward)
        {
            return InwardPositiveNormals ? outward.GetReverse() : outward;
        }

        public override string ToString()
        {
            return $"{GetType().Name} {Name} origin {GetOrigin()} axis {GetAxis()}";
        }
    }
}
