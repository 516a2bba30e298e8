using System;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>
    /// An unbounded plane through the frame origin with normal along the frame Z axis.
    /// </summary>
    [Serializable]
    public class Plane : GeometryBase, IPlanar, IDirection, IPointReducible
    {
        public Plane()
        {
        }

        public Plane(NTransform frame) : base(frame)
        {
        }

        public Plane(NVector origin, NUnitVector normal)
        {
            Frame.SetOriginAndZAxis(origin, normal);
        }

        public Plane(Plane source) : base(source)
        {
        }

        public new Plane MakeCopy()
        {
            return (Plane)MakeCopyOfThis();
        }

        public NUnitVector GetNormal()
        {
            return Frame.GetZAxis();
        }

        public Plane GetPlane()
        {
            return this;
        }

        public NVector GetReduciblePoint()
        {
            return GetOrigin();
        }

        /// <summary>Signed distance of pt from the plane, positive on the normal side.</summary>
        public double EvaluatePoint(NVector pt)
        {
            return GetNormal().Dot(pt - GetOrigin());
        }

        public NVector ProjectPointToPlane(NVector pt)
        {
            var n = GetNormal();
            return pt - n * n.Dot(pt - GetOrigin());
        }

        public override PointAndNormal ProjectPoint(NVector measuredPt)
        {
            return new PointAndNormal(ProjectPointToPlane(measuredPt), Oriented(GetNormal()));
        }

        /// <summary>A copy moved by distance along its normal.</summary>
        public Plane MakeOffsetCopy(double distance)
        {
            var copy = MakeCopy();
            copy.Frame.ShiftTranslationAlongZAxis(distance);
            return copy;
        }

        public void ReverseNormalDirection()
        {
            Frame.FlipZAxisWhilePreservingXAxis();
        }

        /// <summary>
        /// The plane as normal . p = distance, with normal and distance given in frame's coordinates
        /// (distance: signed distance of frame's origin side, along the normal).
        /// </summary>
        public void GetCoefficientsInFrame(NTransform frame, out NUnitVector normal, out double distance)
        {
            var inv = !frame;
            normal = inv * GetNormal();
            distance = normal.Dot(inv * GetOrigin());
        }

        /// <summary>
        /// Puts the plane at normal . p = distance in frame's coordinates. The origin moves
        /// straight onto the new plane, so the plane keeps its place within itself.
        /// </summary>
        public void SetFromCoefficientsInFrame(NTransform frame, NUnitVector normal, double distance)
        {
            var n = frame * new NUnitVector(normal);
            var onPlane = frame * (normal * distance);
            var origin = GetOrigin();
            origin = origin - n * n.Dot(origin - onPlane);
            if (GetNormal().IsEqualWithinTolerance(n, 1e-15))
                Frame.SetTranslation(origin);
            else
                Frame.SetOriginAndZAxis(origin, n);
        }

        public void SetFromCoefficients(NUnitVector normal, double distance)
        {
            SetFromCoefficientsInFrame(new NTransform(), normal, distance);
        }

        /// <summary>Where the line through pt along dir meets the plane; null when parallel.</summary>
        internal NVector IntersectLine(NVector pt, NVector dir)
        {
            double denom = GetNormal().Dot(dir);
            if (Math.Abs(denom) < 1e-15) return null;
            double t = GetNormal().Dot(GetOrigin() - pt) / denom;
            return pt + dir * t;
        }

        public override bool IsEqualWithinTolerance(GeometryBase geom, double linearTolerance = 1E-14, double angleToleranceDeg = 1E-14,
                                                    bool treatOppositeDirectionAsEqual = false)
        {
            // a plane and a bounded plane on the same plane match, either way round
            if (!(geom is Plane p)) return false;
            double angle = GetNormal().AngleBetween(p.GetNormal());
            if (treatOppositeDirectionAsEqual) angle = Math.Min(angle, 180.0 - angle);
            if (angle > angleToleranceDeg) return false;
            // same plane: the other origin lies on this plane
            return Math.Abs(EvaluatePoint(p.GetOrigin())) <= linearTolerance;
        }
    }
}
