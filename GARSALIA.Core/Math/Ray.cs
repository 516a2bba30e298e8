using System;

namespace GARSALIA.Core
{
    /// <summary>A start point and a direction, with an optional length along it.</summary>
    [Serializable]
    public class Ray
    {
        public NVector startPoint = new NVector();
        public NUnitVector normal = new NUnitVector();
        public double? Length;

        public Ray() { }

        public Ray(NVector start, NVector direction, double? length = null)
        {
            startPoint = new NVector(start);
            normal = new NUnitVector(direction);
            Length = length;
        }

        public Ray(Ray r) : this(r.startPoint, r.normal, r.Length) { }

        public Ray GetRay() => this;
        public Ray MakeCopy() => new Ray(this);

        /// <summary>The point half the length along the ray (the start point when there is no length).</summary>
        public NVector GetMidPoint() => startPoint + normal * ((Length ?? 0.0) / 2);

        /// <summary>Start and end points; false (both null) when the ray has no length.</summary>
        public bool GetEndPoints(out NVector start, out NVector end)
        {
            start = end = null;
            if (!Length.HasValue)
                return false;
            start = new NVector(startPoint);
            end = startPoint + normal * Length.Value;
            return true;
        }

        /// <summary>The foot of the perpendicular from pt onto the ray's line.</summary>
        public NVector ProjectPointToRay(NVector pt) => startPoint + normal * (pt - startPoint).Dot(normal);

        /// <summary>Signed distance from the start point to pt's foot along the direction.</summary>
        public double DistanceAlongRayToPoint(NVector pt) => (pt - startPoint).Dot(normal);

        /// <summary>Maps the ray by t in place (start as a point, direction by rotation).</summary>
        public void Transform(NTransform t)
        {
            startPoint = t * startPoint;
            normal = t.MultiplyRot(normal);
        }

        public override string ToString() => $"Ray {startPoint} -> {normal}";
    }
}
