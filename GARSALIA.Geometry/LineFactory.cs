using System;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>Lines constructed from other shapes (intersections, perpendiculars, projections).</summary>
    public static class LineFactory
    {
        private const double ParallelTol = 1e-12;

        /// <summary>
        /// The intersection line of two planes, centred where it passes nearest the planes' origins,
        /// as long as the larger plane (or 1 without a size). Fails for parallel planes.
        /// </summary>
        public static bool MakeLine(Plane plane1, Plane plane2, out Line line, out string reason)
        {
            line = null;
            reason = null;
            var n1 = plane1.GetNormal();
            var n2 = plane2.GetNormal();
            var dir = n1.Cross(n2);
            double s = dir.Length();
            if (s < ParallelTol)
            {
                reason = "planes are parallel";
                return false;
            }
            var a = new NUnitVector(dir);
            // a point on both planes: solve n1.x = d1, n2.x = d2 with x in span(n1, n2)
            double d1 = n1.Dot(plane1.GetOrigin()), d2 = n2.Dot(plane2.GetOrigin()), c = n1.Dot(n2);
            double det = 1 - c * c;
            var p0 = n1 * ((d1 - c * d2) / det) + n2 * ((d2 - c * d1) / det);
            var mid = (plane1.GetOrigin() + plane2.GetOrigin()) * 0.5;
            var centre = p0 + a * a.Dot(mid - p0);
            double len = Math.Max(plane1.GetSize() ?? 0.0, plane2.GetSize() ?? 0.0);
            if (!(len > 0)) len = 1.0;
            line = new Line(centre - a * (len / 2), centre + a * (len / 2));
            return true;
        }

        /// <summary>The line projected onto the plane (both ends dropped onto it). Fails when the line is normal to the plane.</summary>
        public static bool MakeLine(Line lineIn, Plane plane, out Line line, out string reason)
        {
            line = null;
            reason = null;
            if (lineIn.GetAxis().AngleBetweenIgnoreSign(plane.GetNormal()) < 1e-9)
            {
                reason = "line is perpendicular to the plane";
                return false;
            }
            lineIn.GetEndPoints(out var p1, out var p2);
            var q1 = plane.ProjectPointToPlane(p1);
            var q2 = plane.ProjectPointToPlane(p2);
            if (q1.Distance(q2) < ParallelTol)
                q2 = plane.ProjectPointToPlane(p1 + lineIn.GetAxis());
            line = new Line(q1, q2);
            return true;
        }

        /// <summary>The common perpendicular: from the nearest point on line1 to the nearest point on line2. Fails for parallel lines.</summary>
        public static bool MakeLine(Line line1, Line line2, out Line line, out string reason)
        {
            line = null;
            if (!ClosestPoints(line1, line2, out var p1, out var p2, out reason))
                return false;
            line = new Line(p1, p2);
            if (line.Length < ParallelTol)
                line.Frame.SetOriginAndZAxis(p1, new NUnitVector(line1.GetAxis().Cross(line2.GetAxis())));
            return true;
        }

        /// <summary>From the foot of point on the (unbounded) line to the point. Fails when the point is on the line.</summary>
        public static bool MakeLine(NVector point, Line lineIn, out Line line, out string reason)
        {
            line = null;
            reason = null;
            var foot = lineIn.ProjectPointToLine(point);
            if (foot.Distance(point) < ParallelTol)
            {
                reason = "point is on the line";
                return false;
            }
            line = new Line(foot, point);
            return true;
        }

        /// <summary>From the foot of point on the plane to the point. Fails when the point is on the plane.</summary>
        public static bool MakeLine(NVector point, Plane plane, ref Line line, ref string reason)
        {
            var foot = plane.ProjectPointToPlane(point);
            if (foot.Distance(point) < ParallelTol)
            {
                reason = "point is on the plane";
                return false;
            }
            line = new Line(foot, point);
            return true;
        }

        /// <summary>The line moved sideways (no turn, same extent along its axis) to pass through point.</summary>
        public static bool MakeLineParallelThroughPoint(Line lineIn, NVector point, out Line line, out string reason)
        {
            reason = null;
            line = lineIn.MakeCopy();
            line.Frame.SetTranslation(lineIn.GetOrigin() + (point - lineIn.ProjectPointToLine(point)));
            return true;
        }

        /// <summary>
        /// The bisector of two lines: through their crossing (the middle of the common
        /// perpendicular for skew lines), along the mean of their directions, with their mean
        /// length. Parallel lines give the middle line.
        /// </summary>
        public static bool MakeLineBetweenLines(Line line1, Line line2, out Line line, out string reason)
        {
            reason = null;
            var a1 = line1.GetAxis();
            var a2 = line2.GetAxis();
            if (a1.Dot(a2) < 0) a2 = a2.GetReverse();
            var dir = new NUnitVector(a1 + a2);
            double len = (line1.Length + line2.Length) / 2;
            NVector centre;
            if (ClosestPoints(line1, line2, out var p1, out var p2, out _))
                centre = (p1 + p2) * 0.5;
            else
                centre = (line1.GetMidPoint() + line2.ProjectPointToLine(line1.GetMidPoint())) * 0.5;
            line = new Line(centre - dir * (len / 2), centre + dir * (len / 2));
            return true;
        }

        /// <summary>
        /// The shortest connection for a length dimension between two lines: the common
        /// perpendicular, or for parallel lines the perpendicular from line1's midpoint.
        /// </summary>
        public static bool MakeLineForDimension(Line line1, Line line2, ref Line line, ref string reason)
        {
            if (ClosestPoints(line1, line2, out var p1, out var p2, out _))
            {
                line = new Line(p1, p2);
                return true;
            }
            var mid = line1.GetMidPoint();
            var foot = line2.ProjectPointToLine(mid);
            if (foot.Distance(mid) < ParallelTol)
            {
                reason = "lines coincide";
                return false;
            }
            line = new Line(mid, foot);
            return true;
        }

        /// <summary>Nearest points of two unbounded lines; false when parallel.</summary>
        internal static bool ClosestPoints(Line line1, Line line2, out NVector p1, out NVector p2, out string reason)
        {
            p1 = p2 = null;
            reason = null;
            var a = line1.GetAxis();
            var b = line2.GetAxis();
            var w = line1.GetOrigin() - line2.GetOrigin();
            double ab = a.Dot(b), aw = a.Dot(w), bw = b.Dot(w);
            double den = 1 - ab * ab;
            if (den < ParallelTol)
            {
                reason = "lines are parallel";
                return false;
            }
            double s = (ab * bw - aw) / den;
            double t = (bw - ab * aw) / den;
            p1 = line1.GetOrigin() + a * s;
            p2 = line2.GetOrigin() + b * t;
            return true;
        }
    }

    /// <summary>Points constructed from other shapes.</summary>
    public static class PointFactory
    {
        /// <summary>Where the (unbounded) line pierces the plane; fails when parallel.</summary>
        public static bool MakePoint(Line line, Plane plane, out NVector point, out string reason)
        {
            reason = null;
            point = plane.IntersectLine(line.GetOrigin(), line.GetAxis());
            if (point == null) reason = "line is parallel to the plane";
            return point != null;
        }

        /// <summary>The common point of three planes; fails when two are parallel or all share a line.</summary>
        public static bool MakePoint(Plane p1, Plane p2, Plane p3, out NVector point, out string reason)
        {
            point = null;
            reason = null;
            var n1 = p1.GetNormal();
            var n2 = p2.GetNormal();
            var n3 = p3.GetNormal();
            double det = n1.Dot(n2.Cross(n3));
            if (Math.Abs(det) < 1e-12)
            {
                reason = "planes do not meet in one point";
                return false;
            }
            double d1 = n1.Dot(p1.GetOrigin()), d2 = n2.Dot(p2.GetOrigin()), d3 = n3.Dot(p3.GetOrigin());
            point = (n2.Cross(n3) * d1 + n3.Cross(n1) * d2 + n1.Cross(n2) * d3) * (1.0 / det);
            return true;
        }

        /// <summary>The foot of pt on the (unbounded) line.</summary>
        public static bool MakePoint(NVector pt, Line line, out NVector point, out string reason)
        {
            reason = null;
            point = line.ProjectPointToLine(pt);
            return true;
        }

        /// <summary>Where two lines cross (the middle of their common perpendicular); fails when parallel.</summary>
        public static bool MakePoint(Line line1, Line line2, out NVector point, out string reason)
        {
            point = null;
            if (!LineFactory.ClosestPoints(line1, line2, out var a, out var b, out reason))
                return false;
            point = (a + b) * 0.5;
            return true;
        }
    }

    /// <summary>Planes constructed from other shapes.</summary>
    public static class PlaneFactory
    {
        /// <summary>
        /// The plane halfway between two planes: for crossing planes one of the two bisecting planes
        /// through their line (opposite picks the other one), for parallel planes the middle plane.
        /// The outline covers both planes' outlines.
        /// </summary>
        public static bool MakePlane(BoundedPlane plane1, BoundedPlane plane2, bool opposite, out BoundedPlane plane, out string reason)
        {
            plane = null;
            reason = null;
            var n1 = plane1.GetNormal();
            var n2 = plane2.GetNormal();
            double d1 = n1.Dot(plane1.GetOrigin()), d2 = n2.Dot(plane2.GetOrigin());
            // points equidistant from both: n1.x - d1 = +-(n2.x - d2)
            var sum = n1 + n2;
            var diff = n1 - n2;
            bool useSum = sum.Length() >= diff.Length();
            if (opposite) useSum = !useSum;
            var nv = useSum ? sum : diff;
            double dv = useSum ? d1 + d2 : d1 - d2;
            double len = nv.Length();
            if (len < 1e-12)
            {
                reason = "planes coincide";
                return false;
            }
            var n = new NUnitVector(nv);
            double d = dv / len;
            var mid = (plane1.GetOrigin() + plane2.GetOrigin()) * 0.5;
            var origin = mid - n * (n.Dot(mid) - d);
            plane = new BoundedPlane();
            plane.Frame.SetOriginAndZAxis(origin, n);
            var outline = plane1.GetBoundingPointsInWorld();
            outline.AddRange(plane2.GetBoundingPointsInWorld());
            plane.SetBoundingPoints(outline);
            return true;
        }

        /// <summary>The plane through point with the line's direction as its normal.</summary>
        public static bool MakePlane(Line line, NVector point, out BoundedPlane plane, out string reason)
        {
            reason = null;
            plane = new BoundedPlane();
            plane.Frame.SetOriginAndZAxis(point, line.GetAxis());
            double size = line.Length > 0 ? line.Length : 1.0;
            plane.SetBoundingPoints(size, size);
            return true;
        }
    }
}
