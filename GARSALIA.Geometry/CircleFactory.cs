using System;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>Circles constructed from points and from intersections of shapes.</summary>
    public static class CircleFactory
    {
        /// <summary>The circle through three points; fails when they are (nearly) collinear.</summary>
        public static bool MakeCircle(NVector p1, NVector p2, NVector p3, out Circle circle, out string reason)
        {
            circle = null;
            reason = null;
            var a = p2 - p1;
            var b = p3 - p1;
            var n = a.Cross(b);
            double n2 = n.Dot(n);
            if (n2 <= 1e-24 * a.Dot(a) * b.Dot(b) || n2 == 0)
            {
                reason = "points are collinear";
                return false;
            }
            // circumcentre: p1 + ((|a|^2 b - |b|^2 a) x n) / (2 |n|^2)
            var c = p1 + (b * a.Dot(a) - a * b.Dot(b)).Cross(n) * (1.0 / (2.0 * n2));
            circle = new Circle(c, new NUnitVector(n), c.Distance(p1));
            return true;
        }

        /// <summary>
        /// The circle a ball of radius probeRadius centred at point cuts from the plane (its contact
        /// circle); fails when the point is farther from the plane than the radius.
        /// </summary>
        public static bool MakeCircle(Plane plane, NVector point, double probeRadius, out Circle circle, out string reason)
        {
            circle = null;
            reason = null;
            double d = Math.Abs(plane.EvaluatePoint(point));
            double r = Math.Abs(probeRadius);
            if (d > r)
            {
                reason = "point to plane distance exceeds probe radius";
                return false;
            }
            circle = new Circle(plane.ProjectPointToPlane(point), plane.GetNormal(), Math.Sqrt(r * r - d * d));
            return true;
        }

        /// <summary>The cylinder's circle where its axis pierces the plane; fails when the axis lies parallel to it.</summary>
        public static bool MakeCircle(Plane plane, Cylinder cylinder, out Circle circle, out string reason)
        {
            circle = null;
            reason = null;
            var axis = cylinder.GetAxis();
            var c = plane.IntersectLine(cylinder.GetOrigin(), axis);
            if (c == null)
            {
                reason = "cylinder axis is parallel to the plane";
                return false;
            }
            circle = new Circle(c, OrientLike(axis, plane.GetNormal()), cylinder.Radius);
            return true;
        }

        /// <summary>The cone's circle where its axis pierces the plane; fails when parallel or behind the apex.</summary>
        public static bool MakeCircle(Plane plane, Cone cone, out Circle circle, out string reason)
        {
            circle = null;
            reason = null;
            var axis = cone.GetAxis();
            var c = plane.IntersectLine(cone.GetOrigin(), axis);
            if (c == null)
            {
                reason = "cone axis is parallel to the plane";
                return false;
            }
            double h = axis.Dot(c - cone.GetOrigin());
            if (h <= 0)
            {
                reason = "plane does not cut the cone";
                return false;
            }
            circle = new Circle(c, OrientLike(axis, plane.GetNormal()), cone.GetRadiusAtDistanceFromVertex(h));
            return true;
        }

        /// <summary>The circle where the cone's radius equals the cylinder's (taken about the cone axis).</summary>
        public static bool MakeCircle(Cone cone, Cylinder cylinder, out Circle circle, out string reason)
        {
            circle = null;
            reason = null;
            double tan = Math.Tan(cone.HalfAngleRad);
            if (!(tan > 1e-15) || !(cylinder.Radius > 0))
            {
                reason = "cone or cylinder is degenerate";
                return false;
            }
            double h = cylinder.Radius / tan;
            var axis = cone.GetAxis();
            circle = new Circle(cone.GetOrigin() + axis * h, axis, cylinder.Radius);
            return true;
        }

        private static NUnitVector OrientLike(NUnitVector v, NVector like)
        {
            return v.Dot(like) < 0 ? v.GetReverse() : v.MakeCopy();
        }
    }

    /// <summary>Spheres constructed from points.</summary>
    public static class SphereFactory
    {
        /// <summary>The sphere through four points; fails when they are (nearly) coplanar.</summary>
        public static bool MakeSphere(NVector p1, NVector p2, NVector p3, NVector p4, out Sphere sphere, out string reason)
        {
            sphere = null;
            reason = null;
            // 2 (pi - p1) . c = |pi|^2 - |p1|^2 for i = 2..4
            var a = p2 - p1;
            var b = p3 - p1;
            var d = p4 - p1;
            double det = a.Dot(b.Cross(d));
            double scale = a.Length() * b.Length() * d.Length();
            if (Math.Abs(det) <= 1e-12 * scale || scale == 0)
            {
                reason = "points are coplanar";
                return false;
            }
            double ra = a.Dot(a) / 2, rb = b.Dot(b) / 2, rd = d.Dot(d) / 2;
            // solve [a; b; d] x = [ra; rb; rd] by Cramer's rule (x is the centre relative to p1)
            var x = (b.Cross(d) * ra + d.Cross(a) * rb + a.Cross(b) * rd) * (1.0 / det);
            sphere = new Sphere(p1 + x, x.Length());
            return true;
        }
    }
}
