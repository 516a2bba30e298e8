/*
 * Models a segment that starts at the frame origin and runs Length along the frame Z axis. It can
 * be built from two points, from a Ray or from another line. ProjectPoint drops a point onto the
 * unbounded line. ProjectPointBounded clamps the foot to the ends and flags when that happened.
 * ReverseDirection swaps the ends in place, and IsEqualWithinTolerance relies on it to match
 * segments given in either sense. AdjustEndsToMatchExtrema refits the ends to a point set along
 * the current axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>
    /// A line segment from the frame origin along the frame Z axis, Length long.
    /// Projection is onto the unbounded line; the normal points from the line to the point.
    /// </summary>
    [Serializable]
    public class Line : GeometryBase, IDirection, IRay, ILength, IPointReducible
    {
        /// <summary>
        /// The extent from the origin along frame Z; ValidateGeometry accepts zero but not negative
        /// or NaN.
        /// </summary>
        public double Length { get; set; }

        public Line()
        {
        }

        public Line(NVector startPoint, NVector endPoint)
        {
            Set(startPoint, endPoint);
        }

        public Line(Ray ray)
        {
            Set(ray);
        }

        public Line(Line source) : base(source)
        {
            Length = source?.Length ?? 0.0;
        }

        public new Line MakeCopy()
        {
            return (Line)MakeCopyOfThis();
        }

        public override void Set(GeometryBase source)
        {
            base.Set(source);
            // Length is taken from any ILength source, not only from another Line.
            if (source is ILength l) Length = l.Length;
        }

        public void Set(NVector startPoint, NVector endPoint)
        {
            var d = endPoint - startPoint;
            Length = d.Length();
            // A zero-length segment keeps the frame's previous Z axis, because no direction can be
            // built from a zero vector.
            Frame.SetOriginAndZAxis(startPoint, Length > 0 ? new NUnitVector(d) : Frame.GetZAxis());
        }

        public void Set(Ray ray)
        {
            Frame.SetOriginAndZAxis(ray.startPoint, ray.normal);
            // The ray's normal serves as the direction, and a ray without a length gives a
            // zero-length segment.
            Length = ray.Length ?? 0.0;
        }

        internal NVector GetStartPoint()
        {
            return GetOrigin();
        }

        internal NVector GetEndPoint()
        {
            return GetOrigin() + GetAxis() * Length;
        }

        public void GetEndPoints(out NVector startPoint, out NVector endPoint)
        {
            startPoint = GetStartPoint();
            endPoint = GetEndPoint();
        }

        public NVector GetMidPoint()
        {
            return GetOrigin() + GetAxis() * (Length * 0.5);
        }

        /// <summary>The segment as a displacement (start to end).</summary>
        public NFreeVector GetFreeVector()
        {
            var d = GetAxis() * Length;
            return new NFreeVector(d.x, d.y, d.z);
        }

        public NVector GetReduciblePoint()
        {
            return GetMidPoint();
        }

        public Ray GetRay()
        {
            return new Ray(GetOrigin(), GetAxis(), Length);
        }

        /// <summary>Swaps the ends: the segment stays where it is.</summary>
        public override void ReverseDirection()
        {
            // The end is read before the flip because GetEndPoint depends on the axis; moving the
            // origin to it afterwards leaves the segment covering the same points.
            var end = GetEndPoint();
            Frame.FlipZAxisWhilePreservingXAxis();
            Frame.SetTranslation(end);
        }

        public void Reverse()
        {
            ReverseDirection();
        }

        /// <summary>Foot of pt on the unbounded line.</summary>
        internal NVector ProjectPointToLine(NVector pt)
        {
            var a = GetAxis();
            // The foot is not clamped, so it can lie before the start or past the end of the
            // segment.
            return GetOrigin() + a * a.Dot(pt - GetOrigin());
        }

        public override PointAndNormal ProjectPoint(NVector measuredPt)
        {
            var foot = ProjectPointToLine(measuredPt);
            var d = measuredPt - foot;
            // A point on the line has no direction to it, so the frame X axis stands in as the
            // normal.
            var n = d.Length() > 1e-15 ? new NUnitVector(d) : Frame.GetXAxis();
            return new PointAndNormal(foot, Oriented(n));
        }

        /// <summary>Foot on the segment: held to the nearer end outside it (edgeProjection).</summary>
        public override PointAndNormal ProjectPointBounded(NVector measuredPt)
        {
            var a = GetAxis();
            double t = a.Dot(measuredPt - GetOrigin());
            // Example with Length 10: t = -3 gives tc = 0 and edgeProjection true, while t = 4
            // gives tc = 4 and edgeProjection false.
            double tc = Math.Max(0.0, Math.Min(Length, t));
            var p = GetOrigin() + a * tc;
            var d = measuredPt - p;
            var n = d.Length() > 1e-15 ? new NUnitVector(d) : Frame.GetXAxis();
            return new PointAndNormal(p, Oriented(n)) { edgeProjection = tc != t };
        }

        /// <summary>
        /// Moves the ends so the segment spans the points' extent along the axis. With
        /// extendEndsToIntersection false the ends only move outward (the segment never shrinks).
        /// </summary>
        public void AdjustEndsToMatchExtrema(IEnumerable<INVector> pts, bool extendEndsToIntersection = true)
        {
            var list = pts?.Where(p => p != null).Select(p => p.GetNVector()).ToList();
            if (list == null || list.Count == 0) return;
            var a = GetAxis();
            var o = GetOrigin();
            // Positions are measured along the current axis from the current origin, so the
            // direction never changes, only the ends.
            double min = list.Min(p => a.Dot(p - o));
            double max = list.Max(p => a.Dot(p - o));
            if (!extendEndsToIntersection)
            {
                // Example with Length 10 and points at 2 and 7: with true the origin moves to 2
                // and Length becomes 5, while with false min = 0 and max = 10, so nothing moves.
                min = Math.Min(min, 0.0);
                max = Math.Max(max, Length);
            }
            Frame.SetTranslation(o + a * min);
            Length = max - min;
        }

        public override double? GetSize()
        {
            return Length;
        }

        public override bool ValidateGeometry()
        {
            return base.ValidateGeometry() && Length >= 0 && !double.IsNaN(Length);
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

        public override bool IsEqualWithinTolerance(GeometryBase geom, double linearTolerance = 1E-14, double angleToleranceDeg = 1E-14,
                                                    bool treatOppositeDirectionAsEqual = false)
        {
            // The exact-type test means that a Line never matches an instance of a derived type.
            if (!(geom is Line l) || geom.GetType() != GetType()) return false;
            if (!Near(Length, l.Length, linearTolerance)) return false;
            // The base check is run without opposite-as-equal because a reversed segment starts at
            // the other end, so its origin would not match. Reversing a copy of l lines up its
            // start with this start before comparing.
            if (base.IsEqualWithinTolerance(geom, linearTolerance, angleToleranceDeg, false)) return true;
            if (!treatOppositeDirectionAsEqual) return false;
            var r = l.MakeCopy();
            r.ReverseDirection();
            return base.IsEqualWithinTolerance(r, linearTolerance, angleToleranceDeg, false);
        }

        public override void SetWithRandomData()
        {
            base.SetWithRandomData();
            // Gives a length between 0.5 and 5.5 on top of the random frame.
            Length = RandomSize();
        }
    }
}
