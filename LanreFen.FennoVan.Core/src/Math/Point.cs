using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using LanreFen.FennoVan.Core.Interfaces;
using LanreFen.FennoVan.Core.Math.Solver;
using LanreFen.FennoVan.Core.Math.Voxelization;

namespace LanreFen.FennoVan.Core.Math
{
    /// <summary>
    /// This Point class contains a position in 3D space. This point is also 
    /// treated as being a 3D vector and many of the same vector-based 
    /// operations can be performed on a Point instance.
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class Point : IConvexVertex, IVoxelObject
    {
        [JsonProperty]
        private double _x = 0d;

        [JsonProperty]
        private double _y = 0d;

        [JsonProperty]
        private double _z = 0d;

        public Point()
        {

        }

        public Point(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        public Point(Point vector)
        {
            _x = vector._x;
            _y = vector._y;
            _z = vector._z;
        }

        public Point(GenericVector vector)
        {
            _x = vector[0];
            _y = vector[1];
            _z = vector[2];
        }

        #region IConvexVertex Members

        double[] IConvexVertex.Position
        {
            get
            {
                return new[] { _x, _y, _z };
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a zero length point.
        /// </summary>
        public static Point Zero { get { return new Point(0d, 0d, 0d); } }

        /// <summary>
        /// Gets a point with values (1,1,1).
        /// </summary>
        public static Point One { get { return new Point(1d, 1d, 1d); } }

        /// <summary>
        /// Gets a point with double.MinValue for x, y and z.
        /// </summary>
        public static Point PointMin { get { return new Point(double.MinValue, double.MinValue, double.MinValue); } }

        /// <summary>
        /// Gets a point with double.MaxValue for x, y and z.
        /// </summary>
        public static Point PointMax { get { return new Point(double.MaxValue, double.MaxValue, double.MaxValue); } }

        /// <summary>
        /// Gets a unit vector in the X direction.
        /// </summary>
        public static Point UnitX { get { return new Point(1d, 0d, 0d); } }

        /// <summary>
        /// Gets a unit vector in the Y direction.
        /// </summary>
        public static Point UnitY { get { return new Point(0d, 1d, 0d); } }

        /// <summary>
        /// Gets a unit vector in the Z direction.
        /// </summary>
        public static Point UnitZ { get { return new Point(0d, 0d, 1d); } }

        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }

        public double Z
        {
            get { return _z; }
            set { _z = value; }
        }

        /// <summary>
        /// Gets the sum of the components.
        /// </summary>
        public double Sum { get { return _x + _y + _z; } }

        /// <summary>
        /// Gets the largest numerical component.
        /// </summary>
        public double Max { get { return BfMath.Max(_x, BfMath.Max(_y, _z)); } }

        /// <summary>
        /// Gets the component index of the largest numerical value.
        /// </summary>
        public int MaxIndex
        {
            get
            {
                if (_x >= _y && _x >= _z) return 0;
                if (_y >= _z) return 1;
                return 2;
            }
        }

        /// <summary>
        /// Gets the smallest numerical component.
        /// </summary>
        public double Min { get { return BfMath.Min(_x, BfMath.Min(_y, _z)); } }

        /// <summary>
        /// Gets the index of the smallest numerical component.
        /// </summary>
        public int MinIndex
        {
            get
            {
                if (_x <= _y && _x <= _z) return 0;
                if (_y <= _z) return 1;
                return 2;
            }
        }

        /// <summary>
        /// Gets the length of the point as a vector.
        /// </summary>
        public double Length { get { return BfMath.Sqrt(LengthSquare); } }

        /// <summary>
        /// Gets the length squared of the point as a vector.
        /// </summary>
        public double LengthSquare { get { return _x * _x + _y * _y + _z * _z; } }

        /// <summary>
        /// Gets a bool indicating whether or not any of its components are not numbers (NaN).
        /// </summary>
        public bool HasNaN { get { return double.IsNaN(_x) || double.IsNaN(_y) || double.IsNaN(_z); } }

        /// <summary>
        /// Gets the number of components in this instance which is 3.
        /// </summary>
        public int Count { get { return 3; } }

        /// <summary>
        /// Gets a bool indicating whether or not this point is zero, i.e. whether or not its components are nearly zero.
        /// </summary>
        public bool IsZero
        {
            get
            {
                if (!BfMath.IsZero(_x)) return false;
                if (!BfMath.IsZero(_y)) return false;
                if (!BfMath.IsZero(_z)) return false;
                return true;
            }
        }

        #endregion

        #region Statics

        /// <summary>
        /// Gets the calculated centroid of a list of Points.
        /// </summary>
        /// <param name="points">List of Points to get the centroid of.</param>
        /// <returns>Returns a Point representing the position of the centroid of the specified points.</returns>
        public static Point GetCentroid(List<Point> points)
        {
            Vector pt = new Vector(0, 0, 0);
            double factor = 1.0 / points.Count;
            foreach (Point pti in points)
            {
                pt = pt + factor * new Vector(pti.X, pti.Y, pti.Z);
            }
            return (new Point(pt.X, pt.Y, pt.Z));
        }

        /// <summary>
        /// Gets the square of the distance between two Point objects.
        /// </summary>
        /// <param name="a">The first Point object.</param>
        /// <param name="b">The second Point object.</param>
        /// <returns>Returns a double representing the square of the distance between a and b.</returns>
        public static double SquaredLengthBetween(Point a, Point b)
        {
            double dx = b._x - a._x;
            double dy = b._y - a._y;
            double dz = b._z - a._z;
            return dx * dx + dy * dy + dz * dz;
        }

        /// <summary>
        /// Gets the square of the distance between a Point object and a point given by (x, y, z).
        /// </summary>
        /// <param name="a">The base Point object.</param>
        /// <param name="ptx">The x component of the Point to get the distance to.</param>
        /// <param name="pty">The y component of the Point to get the distance to.</param>
        /// <param name="ptz">The z component of the Point to get the distance to.</param>
        /// <returns>Returns a double representing the square of the distance between a and the specified point.</returns>
        public static double SquaredLengthBetween(Point a, double ptx, double pty, double ptz)
        {
            double dx = ptx - a._x;
            double dy = pty - a._y;
            double dz = ptz - a._z;
            return dx * dx + dy * dy + dz * dz;
        }

        #endregion

        #region Operations on and with points

        /// <summary>
        /// Gets the length (non squared) between two Point instances.  This method just returns
        /// Length of subtraction of points.
        /// </summary>
        /// <param name="b">Input Point.</param>
        /// <returns>Returns a double representing the length between this Point instance and specified Point b.</returns>
        public double DistanceToPoint(Point b)
        {
            return (b - this).Length;
        }

        /// <summary>
        /// Gets the squared distance between this Point instance and a specified Point.
        /// </summary>
        /// <param name="b">The specified Point to get the squared distance to.</param>
        /// <returns>Returns a double representing the squared distance between this Point instance and the specified Point b.</returns>
        public double DistanceToPointSquared(Point b)
        {
            return (b - this).LengthSquare;
        }

        /// <summary>
        /// Gets the squared distance between this Point instance and a specified Point.
        /// </summary>
        /// <param name="b">The specified Point to get the squared distance to.</param>
        /// <returns>Returns a double representing the squared distance between this Point instance and the specified Point b.</returns>
        public double SqDistanceToPoint(Point b)
        {
            return (b - this).LengthSquare;
        }

        /// <summary>
        /// Gets the smallest distance between a line and a point.  Perpendicularly to line.
        /// </summary>
        /// <param name="origin">Starting point of line.</param>
        /// <param name="direction">Direction of line.</param>
        /// <returns>Returns the distance between a line and point perpendicularly to the line.</returns>
        public double DistanceToLine(Point origin, NormalVector direction)
        {
            // Taking the length of the cross product gives |direction| * |this - origin| *
            // sin(angle). That is the perpendicular distance only because direction is a unit
            // NormalVector. A non-unit direction would scale the result.
            return direction.CrossP((this - origin)).Length;
        }

        /// <summary>
        /// Gets the distance between this point and a line segment defined by two Point instances.
        /// </summary>
        /// <param name="start">Starting point of the line segment.</param>
        /// <param name="end">Ending point of the line segment.</param>
        /// <returns>Returns a double representing the distance between this point and the line segment.</returns>
        public double DistanceToLine(Point start, Point end)
        {
            Point pfrompt = ProjectOnLine(start, (end - start).ToNormal());
            // The projection lies inside the segment exactly when its distances to both ends add
            // up to the segment length. Anywhere outside, that sum is larger by twice the
            // overshoot. Example: with the segment from 0 to 10 on X, a projection at 12 gives 12
            // + 2 - 10 = 4, which fails the test.
            if (pfrompt.DistanceToPoint(start) + pfrompt.DistanceToPoint(end) - start.DistanceToPoint(end) < 1.0e-6)
            {
                // Element is onto the line
                return DistanceToLine(start, (end - start).ToNormal());
            }
            else
            {
                // Element is not onto the line
                return BfMath.Min(DistanceToPoint(start), DistanceToPoint(end));
            }
        }

        /// <summary>
        /// Gets the distance along a line defined by a point and a direction between that origin and this point instance.
        /// </summary>
        /// <param name="origin">Point defining the origin of the line.</param>
        /// <param name="direction">Direction vector defining the direction of the line.</param>
        /// <returns>Returns the distance along the line defined by from the origin defined by <paramref name="origin">origin</paramref> to this point instance.</returns>
        public double DistanceAlongLine(Point origin, NormalVector direction)
        {
            // The result is an unsigned distance. A point projecting behind origin gives the same
            // value as one the same distance ahead.
            return ProjectOnLine(origin, direction).DistanceToPoint(origin);
        }

        /// <summary>
        /// Gets the distance from this point instance to the plane through a starting point whose normal points from the starting point to an ending point.
        /// </summary>
        /// <param name="start">Starting point, which lies on the plane.</param>
        /// <param name="end">Ending point defining the normal direction of the plane.</param>
        /// <returns>Returns the distance from this Point to the plane defined by the two points.</returns>
        public double DistanceToPlane(Point start, Point end)
        {
            return DistanceToPlane((end - start).ToNormal(), start);
        }

        /// <summary>
        /// Gets the distance to a plane.
        /// </summary>
        /// <param name="planeNormal">A normal vector describing a plane in 3D space.</param>
        /// <param name="pointOnPlane">A point on the plane which has a normal vector.</param>
        /// <returns>Returns the distance to a plane.</returns>
        public double DistanceToPlane(NormalVector planeNormal, Point pointOnPlane)
        {
            return BfMath.Abs(this.SignedDistanceToPlane(planeNormal, pointOnPlane));
        }

        /// <summary>
        /// Gets a bool indicating whether or not this Point instance is on a plane defined by a normal vector and a single point.
        /// </summary>
        /// <param name="planeNormal">A normal vector describing a plane in 3D space.</param>
        /// <param name="pointOnPlane">A point on the plane which has a normal vector.</param>
        /// <returns>Returns true if the distance to the plane is approximately zero, otherwise false.</returns>
        public bool IsOnPlane(NormalVector planeNormal, Point pointOnPlane)
        {
            return BfMath.IsZero(DistanceToPlane(planeNormal, pointOnPlane));
        }

        /// <summary>
        /// Gets a bool indicating whether or not this point instance lies within a triangle.
        /// </summary>
        /// <param name="a">Vertex 1 on the triangle.</param>
        /// <param name="b">Vertex 2 on the triangle.</param>
        /// <param name="c">Vertex 3 on the triangle.</param>
        /// <param name="triangleNormal">Normal vector for the plane which the triangle defined by points a, b and c lies on.</param>
        /// <returns>Returns a bool indicating whether or not this Point is in a triangle.</returns>
        public bool IsInTriangle(Point a, Point b, Point c, NormalVector triangleNormal = null)
        {
            // When no normal is passed in, it is built from the vertex order. Any supplied normal
            // only feeds the on-plane test below. The inside test uses the cross products, not
            // this normal.
            triangleNormal = triangleNormal ?? (a - b).CrossP(a - c).ToNormal();
            if (!IsOnPlane(triangleNormal, a)) return false;

            // Calculate cross products
            Vector crossAB = (b - a).CrossP(this - a);
            Vector crossBC = (c - b).CrossP(this - b);
            Vector crossCA = (a - c).CrossP(this - c);

            // Check consistency of cross products
            return ((crossAB * crossBC) > 0) && ((crossBC * crossCA) > 0);
        }

        /// <summary>
        /// Calculates the minimum distance between two defined lines.
        /// </summary>
        /// <param name="p1">Point describing the first line.</param>
        /// <param name="axis1">NormalVector describing the first line.</param>
        /// <param name="p2">Point describing the second line.</param>
        /// <param name="axis2">NormalVector describing the second line.</param>
        /// <returns>The minimum distance between the first line and second line</returns>
        public static double DistanceBetweenLines(Point p1, NormalVector axis1, Point p2, NormalVector axis2)
        {
            // For parallel lines the cross product below would be near zero. The distance is then
            // taken from p1 to the second line instead.
            if (axis1.IsParallelTo(axis2, 1.0e-6)) return p1.DistanceToLine(p2, axis2);

            NormalVector nv = axis1.CrossP(axis2);
            // This is a signed value: depending on the order of the lines it can come out
            // negative. It equals the gap only if CrossP of two unit axes is renormalised by
            // NormalVector. Callers wanting a plain distance should take its absolute value.
            return (double)((p1 - p2) * nv);
        }

        /// <summary>
        /// Gets a bool indicating whether or not this point instance is in front of a plane defined by a normal vector <paramref name="normal"/> and
        /// a point on the plane, <paramref name="ptOnPlane"/>.
        /// </summary>
        /// <param name="normal">Vector normal to the plane.</param>
        /// <param name="ptOnPlane">Point which lies on the plane.</param>
        /// <returns>Returns true if the dot product of <paramref name="normal"/> and this minus <paramref name="ptOnPlane"/> is positive.</returns>
        public bool IsInFrontOfPlane(NormalVector normal, Point ptOnPlane)
        {
            return (double)(normal * (this - ptOnPlane)) > 0;
        }

        /// <summary>
        /// Gets a double indicating the signed distance to a plane.
        /// </summary>
        /// <param name="planeNormal">A normal vector which is perpendicular to the specified plane.</param>
        /// <param name="pointOnPlane">A point on the plane which has the normal vector <paramref name="planeNormal"/>.</param>
        /// <returns>Returns a double representing the signed distance between the plane a normal vector and a specified point describes and this Point instance.</returns>
        public double SignedDistanceToPlane(NormalVector planeNormal, Point pointOnPlane)
        {
            return (double)(planeNormal * (this - pointOnPlane));
        }

        /// <summary>
        /// Gets a double indicating the signed distance to a plane.  
        /// The signed distance returned will be negative if this point is behind the plane and positive if this point is in front of the plane.
        /// The plane passes through <paramref name="p1"/> and its normal points from <paramref name="p1"/> to <paramref name="p2"/>.
        /// </summary>
        /// <param name="p1">Vertex 1 describing a plane.</param>
        /// <param name="p2">Vertex 2 describing a plane.</param>
        /// <returns>Returns a double representing the signed distance between the plane and this point.  
        /// The signed distance returned will be negative if this point is behind the plane and positive if this point is in front of the plane.</returns>
        public double SignedDistanceToPlane(Point p1, Point p2)
        {
            return SignedDistanceToPlane((p2 - p1).ToNormal(), p1);
        }

        /// <summary>
        /// Gets the deviation vector between this point instance and the point specified.
        /// </summary>
        /// <param name="b">The point to get the deviation from.</param>
        /// <returns>Returns a vector which when added to point <paramref name="b">b</paramref> will give this point instance.</returns>
        public Vector DeviationFromPoint(Point b)
        {
            return this - b;
        }

        /// <summary>
        /// Gets the deviation vector between this point instance and a plane specified.
        /// </summary>
        /// <param name="normal">A normal vector describing a plane.</param>
        /// <param name="pointOnPlane">A point on the plane which has the normal vector <paramref name="normal"/>.</param>
        /// <returns>Returns a vector which when added to the point which is the projection of this point onto the specified plane will give this point.</returns>
        public Vector DeviationFromPlane(NormalVector normal, Point pointOnPlane)
        {
            Point pl = ProjectOnPlane(pointOnPlane, normal);
            return this - pl;
        }

        /// <summary>
        /// Gets the deviation vector from a circle defined by a point which is the center of the circle and a value which is the radius.
        /// </summary>
        /// <param name="center">Point which is the center of a circle and which has the same normal as this point vector.</param>
        /// <param name="radius">Double which is the radius of the circle.</param>
        /// <returns>Returns a vector which defines the radial deviation of this point from a circle.</returns>
        public Vector DeviationFromCircle(Point center, double radius)
        {
            Vector normalCenterToThis = DeviationFromPoint(center);
            // If this point equals center, the radial direction is undefined. What ToNormal does
            // with a zero vector then decides the result.
            return normalCenterToThis.ToNormal() * (normalCenterToThis.Length - radius);
        }

        /// <summary>
        /// Gets the normal distance from this point instance to a defined line which may be a finite-length line segment.
        /// </summary>
        /// <param name="start">Point which is the start of the line or line segment.</param>
        /// <param name="end">Point which is the end of the line or line segment.</param>
        /// <returns>Returns the vector deviation, i.e. the vector between this point and its closest point on the described line segment.</returns>
        public Vector DeviationFromLine(Point start, Point end)
        {
            Point pfrompt = ProjectOnLine(start, (end - start).ToNormal());
            // This is the same inside-segment test as DistanceToLine(start, end). Within a 1e-6
            // tolerance, the deviation is taken to the projection; otherwise it is taken to the
            // nearer end.
            if (pfrompt.DistanceToPoint(start) + pfrompt.DistanceToPoint(end) - start.DistanceToPoint(end) < 1.0e-6)
            {
                // Element is onto the line
                return this - pfrompt;
            }
            else
            {
                // Element is not onto the line
                double d1 = DistanceToPoint(start);
                double d2 = DistanceToPoint(end);
                // On a tie the end point is chosen.
                return d1 < d2 ? this - start : this - end;
            }
        }

        /// <summary>
        /// Gets the absolute normal distance between this point and the closest point on a finite or infinite 
        /// line described by a points a unit vector.
        /// </summary>
        /// <param name="origin">Point origin of the line or line segment.</param>
        /// <param name="direction">Direction vector of ths line.</param>
        /// <returns>Returns a vector describing the normal vector between this point and the closest point on the defined line.</returns>
        public Vector DeviationFromLine(Point origin, NormalVector direction)
        {
            return this - ProjectOnLine(origin, direction);
        }

        /// <summary>
        /// Gets a bool indicating whether or not this point instance is on the line specified.
        /// </summary>
        /// <param name="start">A Point which is the starting point of the specified line.</param>
        /// <param name="end">A Point which is the ending point of the specified line.</param>
        /// <returns>Returns true if this Point is less than 1.0e-6 from the specified line.</returns>
        public bool IsPointOnLine(Point start, Point end)
        {
            return DistanceToLine(start, end) < 1.0e-6;
        }

        /// <summary>
        /// Gets the closest point on a plane defined by a point and a normal vector.
        /// </summary>
        /// <param name="pointOnPlane">Point on a plane.</param>
        /// <param name="planeNormal">Normal vector to a plane.</param>
        /// <returns>Returns the point on the plane defined by <paramref name="pointOnPlane">pointOnPlane</paramref> and <paramref name="planeNormal">planeNormal</paramref> which is closest to this Point instance.</returns>
        public Point ProjectOnPlane(Point pointOnPlane, NormalVector planeNormal)
        {
            Vector diff = this - pointOnPlane;
            // (diff * planeNormal) is the signed height above the plane. Subtracting that many
            // unit normals drops the point onto the plane. This needs planeNormal to be of unit
            // length.
            return this - diff * planeNormal * planeNormal;
        }

        /// <summary>
        /// Gets the closest point on the line defined by the given origin and direction.
        /// </summary>
        /// <param name="origin">Point describing the origin of the line.</param>
        /// <param name="direction">Normal vector describing the direction of the line.</param>
        /// <returns>Returns the point on the line defined by <paramref name="origin">origin</paramref> and <paramref name="direction">direction</paramref> which is closest to this point.</returns>
        public Point ProjectOnLine(Point origin, NormalVector direction)
        {
            // This keeps the component of (this - origin) along the unit direction. Example: with
            // origin (0,0,0), direction UnitX and this (3,4,0), the result is (3,0,0).
            return origin + (this - origin) * direction * direction;
        }

        /// <summary>
        /// Gets the closest point on the line defined by the given origin and direction.
        /// </summary>
        /// <param name="origin">Point describing the origin of the line.</param>
        /// <param name="end">Point on the line which is not the origin.</param>
        /// <returns>Returns the point on the line defined by <paramref name="origin">origin</paramref> and a vector from origin to <paramref name="end">end</paramref> which is closest to this point.</returns>
        public Point ProjectOnLine(Point origin, Point end)
        {
            return ProjectOnLine(origin, (end - origin).ToNormal());
        }

        /// <summary>
        /// Gets the midpoint of two points.
        /// </summary>
        /// <param name="p1">First Point instance.</param>
        /// <param name="p2">Second Point instance.</param>
        /// <returns>Returns a point which is midway between the two input points.</returns>
        public static Point CalculateMidPoint(Point p1, Point p2)
        {
            return (p1 + p2).ToPoint() * 0.5;
        }

        /// <summary>
        /// Calculates the plane which is the perpendicular bisector of the line defined by the two points specified.
        /// </summary>
        /// <param name="p1">First Point defining one end of the line.</param>
        /// <param name="p2">Second Point defining the other end of the line.</param>
        /// <param name="planeNormal">The normal of the perpendicular bisecting plane.</param>
        /// <param name="d">-planeNormal * CalculateMidPoint(<paramref name="p1"/>, <paramref name="p2"/>)</param>
        public static void CalculateMidPlane(Point p1, Point p2, out NormalVector planeNormal, out double d)
        {
            planeNormal = (p2 - p1).ToNormal();
            // The plane is written as planeNormal·p + d = 0 and passes through the midpoint.
            // Example: with p1 (0,0,0) and p2 (2,0,0), the normal is UnitX and d = -1.
            d = (double)(-planeNormal * CalculateMidPoint(p1, p2));
        }

        /// <summary>
        /// Calculates the intersection of a line and a plane.
        /// </summary>
        /// <param name="ptOnLine">Point which is on a line.</param>
        /// <param name="lineDirection">Vector which is the direction of the line.</param>
        /// <param name="ptOnPlane">Point which is on a plane.</param>
        /// <param name="planeNormal">Vector which is normal to a plane.</param>
        /// <returns>Returns the point which is on a line defined by specified point and direction and on a plane defined by the specified point and plane normal.</returns>
        public static Point CalculateLinePlaneIntersection(Point ptOnLine, NormalVector lineDirection, Point ptOnPlane, NormalVector planeNormal)
        {
            // Parallel line and plane make the denominator zero. No guard is applied, so the
            // result then follows from dividing by zero.
            double d = (double)(((ptOnPlane - ptOnLine) * planeNormal) / ((double)(lineDirection * planeNormal)));
            return ptOnLine + d * lineDirection;
        }

        /// <summary>
        /// Used to determine the intersection of three planes in Hessian normal form.
        /// </summary>
        /// <param name="pt1">Point on first plane.</param>
        /// <param name="dir1">Direction of first plane.</param>
        /// <param name="pt2">Point on second plane.</param>
        /// <param name="dir2">Direction of second plane.</param>
        /// <param name="pt3">Point on third plane.</param>
        /// <param name="dir3">Direction of third plane.</param>
        /// <param name="point">Point to receive the intersection of the three planes.</param>
        /// <returns>Returns true if the three planes intersect at a single point, otherwise false.</returns>
        public static bool TryCalculatePlaneIntersection(
            Point pt1,
            NormalVector dir1,
            Point pt2,
            NormalVector dir2,
            Point pt3,
            NormalVector dir3,
            out Point point)
        {
            point = null;

            EquationSolver3x4 system = new EquationSolver3x4();
            system.SystemMatrix[0, 0] = dir1.X;
            system.SystemMatrix[0, 1] = dir1.Y;
            system.SystemMatrix[0, 2] = dir1.Z;
            // Each row encodes the plane n·p = n·ptOnPlane. The signed distance of the origin is
            // -n·pt, so negating it gives the right-hand side.
            system.b[0] = -Zero.SignedDistanceToPlane(dir1, pt1);
            system.SystemMatrix[1, 0] = dir2.X;
            system.SystemMatrix[1, 1] = dir2.Y;
            system.SystemMatrix[1, 2] = dir2.Z;
            system.b[1] = -Zero.SignedDistanceToPlane(dir2, pt2);
            system.SystemMatrix[2, 0] = dir3.X;
            system.SystemMatrix[2, 1] = dir3.Y;
            system.SystemMatrix[2, 2] = dir3.Z;
            system.b[2] = -Zero.SignedDistanceToPlane(dir3, pt3);

            GenericVector solution;
            bool determinant = system.Cramer(out solution);

            // When Cramer reports failure, for example for parallel or coincident planes, point
            // stays null.
            if (!determinant) return false;

            point = new Point(solution);
            return true;
        }

        /// <summary>
        /// Calculates the closest points on two independent lines defined by points and direction vectors.
        /// </summary>
        /// <param name="p1">First Point.</param>
        /// <param name="axis1">Line of first Point.</param>
        /// <param name="p2">Second Point.</param>
        /// <param name="axis2">Line of second Point.</param>
        /// <returns>Returns an array of two Points representing the points on the defined lines which are closest to the respective points specified.</returns>
        public static Point[] ClosestPointsBetweenLines(Point p1, NormalVector axis1, Point p2, NormalVector axis2)
        {
            // n is perpendicular to both lines. n1 spans a plane containing line 1 and n, and n2 a
            // plane containing line 2 and n. Each closest point is where one line crosses the
            // other line's plane.
            NormalVector n = axis1.CrossP(axis2);
            NormalVector n1 = axis1.CrossP(n);

            double da1 = -n1 * p1;

            NormalVector n2 = axis2.CrossP(n);
            double da2 = -n2 * (p2);

            double t2;
            Point pnt1;
            
            if (axis1.IsParallelTo(axis2, 1.0e-6))
            {
                // The lines are parallel
                pnt1 = p1;
                // For parallel lines the pair is anchored at p1. t2 is the signed position of
                // p1's projection along axis2, measured from p2.
                t2 = (double)((pnt1 - p2) * axis2);
            } 
            else
            {
                // They are not parallel, continue with normal closest points algorithm

                double valuepl2pt1 = n2 * p1 + da2;
                Point pt = p1 + axis1;
                double valuepl2pt2 = n2 * pt + da2;

                // This fallback parameter applies only when the line hardly changes its signed
                // value against the other plane (den ~ 0). In that case the result is not a true
                // closest point.
                double t1 = p1.DistanceToPoint(p2)/2.0;
                double den = valuepl2pt1 - valuepl2pt2;
                if (BfMath.Abs(den) > 1.0e-6)
                {
                    // The signed value changes linearly with t, so its zero falls at value(t=0) /
                    // (value(0) - value(1)).
                    t1 = valuepl2pt1 / den;
                }
                Vector vt1 = t1 * axis1;
                pnt1 = p1 + vt1;

                double valuepl1pt1 = n1 * p2 + da1;
                pt = p2 + axis2;
                double valuepl1pt2 = n1 * pt + da1;

                t2 = p1.DistanceToPoint(p2) / 2.0;
                den = valuepl1pt1 - valuepl1pt2;
                if (BfMath.Abs(den) > 1.0e-6)
                {
                    t2 = valuepl1pt1 / den;
                }
            }
            
            Vector vt2 = t2 * axis2;
            Point pnt2 = p2 + vt2;

            return new[] { pnt1, pnt2 };
        }

        /// <summary>
        /// Calculates a Point representing lines defined by the specified points and vectors if they intersect.
        /// </summary>
        /// <param name="p1">A Point representing a position in 3D space.</param>
        /// <param name="axis1">A unit vector describing a line with origin point1.</param>
        /// <param name="p2">A second Point representing a position in 3D space.</param>
        /// <param name="axis2">A unit vector describing a line with origin point2.</param>
        /// <returns>Returns a Point representing the intersection of the define lines if they intersect.</returns>
        public static Point CalculateLineIntersection(Point p1, NormalVector axis1, Point p2, NormalVector axis2)
        {
            Point[] vect = ClosestPointsBetweenLines(p1, axis1, p2, axis2);
            // The midpoint of the closest pair is returned even when the lines are skew and do not
            // meet. No check is made that they actually intersect.
            return ((vect[0] + vect[1]) * 0.5).ToPoint();
        }

        /// <summary>
        /// Converts a Point object to a Vector object.
        /// </summary>
        /// <returns>Returns a new Vector instance from this Point.</returns>
        public Vector ToVector()
        {
            return new Vector(_x, _y, _z);
        }

        /// <summary>
        /// Converts a Point object to a unit NormalVector object.
        /// </summary>
        /// <returns>Returns a new unit vector instance from this Point.</returns>
        public NormalVector ToNormal()
        {
            return new NormalVector(_x, _y, _z);
        }

        /// <summary>
        /// Converts the current Point object to a PolarVector object.
        /// </summary>
        /// <returns>Returns a new PolarVector instance from this Point.</returns>
        public PolarVector ToPolar()
        {
            // Phi lies in (-pi, pi] from Atan2. The origin gives r = 0 and phi = 0.
            return new PolarVector(BfMath.Sqrt(X * X + Y * Y), BfMath.Atan2(Y, X), Z);
        }

        /// <summary>
        /// Converts the current Point object to a SphericVector object.
        /// </summary>
        /// <returns>Returns a new SphericVector instance from this Point.</returns>
        public SphericVector ToSpheric()
        {
            double r = Length;
            double p; 
            double t; 
            // A length below 1e-6 counts as the origin, and all angles are set to zero.
            if (r < 1.0e-6)
            {
                r = p = t = 0;
            }
            else
            {
                if (BfMath.IsZero(X) && BfMath.IsZero(Y))
                {
                    // On the Z axis the azimuth is undefined, so theta is fixed at 0. Phi is pi
                    // below the origin and 0 above it.
                    p = _z < 0 ? System.Math.PI : 0;
                    t = 0;
                }
                else
                {
                    t = BfMath.Atan2(_y, _x);
                    // Phi is the polar angle measured from +Z, in [0, pi], and theta is the
                    // azimuth. SphericVector.ToVector uses the same convention.
                    p = BfMath.Acos(_z / r);
                }
            }
            return new SphericVector(r, p, t);
        }

        /// <summary>
        /// Gets the cross product between this point instances and a specified point.
        /// </summary>
        /// <param name="b">Point instance to calculate the cross product of.</param>
        /// <returns>Returns a point describing the cross product between this point instance and the specified point.</returns>
        public Point CrossP(Point b)
        {
            return new Point(_y * b._z - b._y * _z, _z * b._x - b._z * _x, _x * b._y - b._x * _y);
        }

        /// <summary>
        /// Multiplies this point by a double.
        /// </summary>
        /// <param name="a">Value to multiply by.</param>
        /// <returns>Returns this point multiplied by a.</returns>
        public Point Scale(double a)
        {
            // This changes the point in place and returns the same instance, not a copy.
            _x *= a;
            _y *= a;
            _z *= a;
            return (this);
        }

        /// <summary>
        /// Replaces the x, y and z values of this point instance with those of the specified Point instance.
        /// </summary>
        /// <param name="p">Point to replace this point with.</param>
        public void ReplaceWith(Point p)
        {
            _x = p._x;
            _y = p._y;
            _z = p._z;
        }

        /// <summary>
        /// Replaces the x, y and z values of this point instance with those of the specified  values.
        /// </summary>
        /// <param name="x">New X component value.</param>
        /// <param name="y">New Y component value.</param>
        /// <param name="z">New Z component value.</param>
        public void ReplaceWith(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        /// <summary>
        /// Replaces each component of this point with the minimum between it and the corresponding component of vec.
        /// </summary>
        /// <param name="vec">Vector whose values will determine this points new values.</param>
        public void ReplaceWithMinOf(Vector vec)
        {
            _x = BfMath.Min(_x, vec.X);
            _y = BfMath.Min(_y, vec.Y);
            _z = BfMath.Min(_z, vec.Z);
        }

        /// <summary>
        /// Replaces each component of this point with the maximum between it and the corresponding component of vec.
        /// </summary>
        /// <param name="vec">Vector whose values will determine this points new values.</param>
        public void ReplaceWithMaxOf(Vector vec)
        {
            _x = BfMath.Max(_x, vec.X);
            _y = BfMath.Max(_y, vec.Y);
            _z = BfMath.Max(_z, vec.Z);
        }

        /// <summary>
        /// Replaces each component of this point with the minimum between it and the corresponding component of vec.
        /// </summary>
        /// <param name="vec">Vector whose values will determine this points new values.</param>
        public Point ReplaceWithMinOfThisAnd(Point vec)
        {
            _x = BfMath.Min(_x, vec._x);
            _y = BfMath.Min(_y, vec._y);
            _z = BfMath.Min(_z, vec._z);
            return this;
        }

        /// <summary>
        /// Replaces each component of this point with the maximum between it and the corresponding component of vec.
        /// </summary>
        /// <param name="vec">Vector whose values will determine this points new values.</param>
        public Point ReplaceWithMaxOfThisAnd(Point vec)
        {
            _x = BfMath.Max(_x, vec._x);
            _y = BfMath.Max(_y, vec._y);
            _z = BfMath.Max(_z, vec._z);
            return this;
        }

        /// <summary>
        /// Replaces each component of this point with the minimum between it and the corresponding component of passed x, y and z.
        /// </summary>
        /// <param name="x">X component of point used to update this point.</param>
        /// <param name="y">Y component of point used to update this point.</param>
        /// <param name="z">Z component of point used to update this point.</param>
        public Point ReplaceWithMinOfThisAnd(double x, double y, double z)
        {
            _x = BfMath.Min(_x, x);
            _y = BfMath.Min(_y, y);
            _z = BfMath.Min(_z, z);
            return this;
        }

        /// <summary>
        /// Replaces each component of this point with the maximum between it and the corresponding component of passed x, y and z.
        /// </summary>
        /// <param name="x">X component of point used to update this point.</param>
        /// <param name="y">Y component of point used to update this point.</param>
        /// <param name="z">Z component of point used to update this point.</param>
        public Point ReplaceWithMaxOfThisAnd(double x, double y, double z)
        {
            _x = BfMath.Max(_x, x);
            _y = BfMath.Max(_y, y);
            _z = BfMath.Max(_z, z);
            return this;
        }

        /// <summary>
        /// Replaces this Point instance with the minimum of each of the corresponding components of
        /// the two specified points.
        /// </summary>
        /// <param name="a">First Point instance.</param>
        /// <param name="b">Second Point instance.</param>
        public Point ReplaceWithMinOf(Point a, Point b)
        {
            _x = BfMath.Min(a._x, b._x);
            _y = BfMath.Min(a._y, b._y);
            _z = BfMath.Min(a._z, b._z);
            return this;
        }

        /// <summary>
        /// Replaces this Point instance each component with the maximum of each of the corresponding components of
        /// the two specified points.
        /// </summary>
        /// <param name="a">First Point instance.</param>
        /// <param name="b">Second Point instance.</param>
        public Point ReplaceWithMaxOf(Point a, Point b)
        {
            _x = BfMath.Max(a._x, b._x);
            _y = BfMath.Max(a._y, b._y);
            _z = BfMath.Max(a._z, b._z);
            return this;
        }

        /// <summary>
        /// Replaces this Point instance with the minimum of each of the corresponding components of
        /// the three specified points.
        /// </summary>
        /// <param name="a">First Point instance.</param>
        /// <param name="b">Second Point instance.</param>
        /// <param name="c">Third Point instance.</param>
        public Point ReplaceWithMinOf(Point a, Point b, Point c)
        {
            // This relies on BfMath.Min/Max overloads with three arguments.
            _x = BfMath.Min(a._x, b._x, c._x);
            _y = BfMath.Min(a._y, b._y, c._y);
            _z = BfMath.Min(a._z, b._z, c._z);
            return this;
        }
        
        /// <summary>
        /// Replaces this Point instance each component with the maximum of each of the corresponding components of
        /// the three specified points.
        /// </summary>
        /// <param name="a">First Point instance.</param>
        /// <param name="b">Second Point instance.</param>
        /// <param name="c">Third Point instance.</param>
        public Point ReplaceWithMaxOf(Point a, Point b, Point c)
        {
            _x = BfMath.Max(a._x, b._x, c._x);
            _y = BfMath.Max(a._y, b._y, c._y);
            _z = BfMath.Max(a._z, b._z, c._z);
            return this;
        }

        /// <summary>
        /// Gets a string representation of this point.
        /// </summary>
        /// <returns>Returns a human readable string form of this Point.</returns>
        public new string ToString()
        {
            // The "new" modifier hides object.ToString, so it is not an override. Calls made
            // through an object reference or string interpolation do not use this format.
            return string.Format("[{0}, {1}, {2}]", _x, _y, _z);
        }

        /// <summary>
        /// Reverses the orientation of this Point or initaily place vector.
        /// </summary>
        /// <returns>Returns a Point instance which has reverse orientation to this Point instance.</returns>
        public Point Reverse()
        {
            // This negates in place and returns the same instance. The unary minus operator
            // returns a new point instead.
            _x = -_x;
            _y = -_y;
            _z = -_z;
            return this;
        }

        /// <summary>
        /// Sets all components of this point to zero length.
        /// </summary>
        public void Clear()
        {
            _x = 0;
            _y = 0;
            _z = 0;
        }

        /// <summary>
        /// Gets a copy of this point.
        /// </summary>
        /// <returns>Returns a new Point instance which is the same as this one.</returns>
        public Point Clone()
        {
            return new Point(this);
        }

        /// <summary>
        /// Performs linear interpolation between two values.
        /// </summary>
        /// <param name="start">Starting Point instance.</param>
        /// <param name="end">Ending Point instance.</param>
        /// <param name="amount">Value between zero and one indicating the weight of end.</param>
        /// <returns>Returns the result of start + amount * (end - start).</returns>
        public static Point Lerp(Point start, Point end, double amount)
        {
            return start + amount * (end - start);
        }

        /// <summary>
        /// Multiplies the components of this point with the corresponding components of <paramref name="b">b</paramref>.
        /// </summary>
        /// <param name="b">The Point to multiply with.</param>
        /// <returns>Returns a new Point holding the componentwise products.</returns>
        public Point PointwiseMultiply(Point b)
        {
            return new Point(_x * b._x, _y * b._y, _z * b._z);
        }
        
        /// <summary>
        /// Overrides minus to subtract the components of one point from those of another.
        /// </summary>
        /// <param name="a">The left hand side Point.</param>
        /// <param name="b">The right hand side Point.</param>
        /// <returns>Returns a Vector such that when added to b gives a.</returns>
        public static Vector operator -(Point a, Point b)
        {
            return new Vector(a._x - b._x, a._y - b._y, a._z - b._z);
        }

        /// <summary>
        /// Overrides minus to subtract a vector's components from a point's.
        /// </summary>
        /// <param name="a">The left hand side Point.</param>
        /// <param name="b">The right hand side Vector.</param>
        /// <returns>Returns a Point representing the difference between a and b.</returns>
        public static Point operator -(Point a, Vector b)
        {
            return new Point(a._x - b.X, a._y - b.Y, a._z - b.Z);
        }

        /// <summary>
        /// Overrides minus to subtract a vector's components from a point's.
        /// </summary>
        /// <param name="a">The left hand side Point.</param>
        /// <param name="b">The right hand side Vector.</param>
        /// <returns>Returns a Point representing the difference between a and b.</returns>
        public static Point operator -(Point a, NormalVector b)
        {
            return new Point(a._x - b.X, a._y - b.Y, a._z - b.Z);
        }

        /// <summary>
        /// Overrides minus to subract a double from the components of a Point.
        /// </summary>
        /// <param name="a">The left hand side of the subtraction operator, a Point.</param>
        /// <param name="b">The right hand side of the subtraction operator, a double.</param>
        /// <returns>Returns a new point instance.</returns>
        public static Point operator -(Point a, double b)
        {
            return new Point(a._x - b, a._y - b, a._z - b);
        }

        /// <summary>
        /// Overrides minus to subract a double from the components of a Point.
        /// </summary>
        /// <param name="a">The left hand side of the subtraction operator, a double.</param>
        /// <param name="b">The right hand side of the subtraction operator, a Point.</param>
        /// <returns>Returns a new point instance.</returns>
        public static Point operator -(double a, Point b)
        {
            // The result is a minus b, taken per component.
            return new Point(a - b._x, a - b._y, a - b._z);
        }

        /// <summary>
        /// Overrides the unary minus.
        /// </summary>
        /// <param name="p">The point to negate.</param>
        /// <returns>Returns a point where all the elements are the negative of the original p.</returns>
        public static Point operator -(Point p)
        {
            return new Point(-p._x, -p._y, -p._z);
        }

        /// <summary> 
        /// Overrides plus to add each corresponding component of a to those of b.
        /// </summary> 
        /// <param name="a">The first Point instance in the plus operator.</param>
        /// <param name="b">The second Point instance in the plus operator.</param>
        /// <returns>Returns a Vector representing the sum of two Point instances a and b.</returns>
        public static Vector operator +(Point a, Point b)
        {
            return new Vector(a._x + b._x, a._y + b._y, a._z + b._z);
        }

        /// <summary>
        /// Overrides plus to sum a Point and a Vector.
        /// </summary>
        /// <param name="a">The first Point instance in the plus operator.</param>
        /// <param name="b">The Vector instance in the plus operator.</param>
        /// <returns>Returns a Point instance representing the sum of a and b.</returns>
        public static Point operator +(Point a, Vector b)
        {
            return new Point(a._x + b.X, a._y + b.Y, a._z + b.Z);
        }

        /// <summary>
        /// Overrides plus to sum a Point and a NormalVector.
        /// </summary>
        /// <param name="a">The first Point instance in the plus operator.</param>
        /// <param name="b">The NormalVector instance in the plus operator.</param>
        /// <returns>Returns a Point instance representing the sum of a and b.</returns>
        public static Point operator +(Point a, NormalVector b)
        {
            return new Point(a._x + b.X, a._y + b.Y, a._z + b.Z);
        }

        /// <summary>
        /// Overrides the plus operator to add a double to each component of a point.
        /// </summary>
        /// <param name="a">The left hand side Point instance.</param>
        /// <param name="b">The right hand side double.</param>
        public static Point operator +(Point a, double b)
        {
            return new Point(a._x + b, a._y + b, a._z + b);
        }

        /// <summary>
        /// Overrides the plus operator to add a double to each component of a point.
        /// </summary>
        /// <param name="b">The left hand side double.</param>
        /// <param name="a">The right hand side Point instance.</param>
        public static Point operator +(double b, Point a)
        {
            return new Point(a._x + b, a._y + b, a._z + b);
        }

        /// <summary> 
        /// Overrides the multiplication operator to calculate the dot product.
        /// </summary> 
        /// <param name="a">The left hand side of the equation - an instance of Point.</param>
        /// <param name="b">The right hand side of the equation, an instance of Point.</param>
        /// <returns>Returns a new double equal to the dot product of a and b.</returns>
        public static double operator *(Point a, Point b)
        {
            return a._x * b._x + a._y * b._y + a._z * b._z;
        }

        /// <summary> 
        /// Overrides the multiplication operator to caculate the dot product.
        /// </summary> 
        /// <param name="a">The left of the dot, a Point object.</param>
        /// <param name="b">The right of the dot, a NormalVector object.</param>
        /// <returns>Returns a double equal to the dot product of a and b.</returns>
        public static double operator *(Point a, NormalVector b)
        {
            return a._x * b.X + a._y * b.Y + a._z * b.Z;
        }

        /// <summary> 
        /// Overrides the multiplication operator to caculate the dot product.
        /// </summary> 
        /// <param name="a">The left of the dot, a Point object.</param>
        /// <param name="b">The right of the dot, a Vector instance.</param>
        /// <returns>Returns a double equal to the dot product of a and b.</returns>
        public static double operator *(Point a, Vector b)
        {
            return (double)(a._x * b.X + a._y * b.Y + a._z * b.Z);
        }

        /// <summary>
        /// Overrides the multiplication operator to multiply a Point instance by a double.
        /// </summary>
        /// <param name="a">Input double.</param>
        /// <param name="b">Input Point.</param>
        /// <returns>Returns a Point instance equal to b multiplied by a.</returns>
        public static Point operator *(double a, Point b)
        {
            return new Point(b._x * a, b._y * a, b._z * a);
        }

        /// <summary>
        /// Overrides the multiplication operator to multiply a Point instance by a double.
        /// </summary>
        /// <param name="a">Input Point.</param>
        /// <param name="b">Input double.</param>
        /// <returns>Returns a Point instance equal to a multiplied by b.</returns>
        public static Point operator *(Point a, double b)
        {
            return new Point(a._x * b, a._y * b, a._z * b);
        }

        /// <summary>
        /// Overrides the divide operator to divide a Point by a double.
        /// </summary>
        /// <param name="a">A Point instance, the numerator.</param>
        /// <param name="b">A double, the denominator.</param>
        /// <returns>Returns a new Point instance that is the result a divided by b.</returns>
        public static Point operator /(Point a, double b)
        {
            return new Point(a._x / b, a._y / b, a._z / b);
        }

        /// <summary> 
        /// Overrides the default indexer. 
        /// </summary> 
        /// <param name="index">0 - x, 1 - y, 2 - z.</param> 
        /// <returns>Returns a double.</returns> 
        public double this[int index]
        {
            get
            {
                // Only 0, 1 and 2 are valid. Any other index throws ArgumentException, not
                // IndexOutOfRangeException.
                return index == 0 ? _x : index == 1 ? _y : index == 2 ? _z : throw new System.ArgumentException("Index out of range");
            }
            set
            {
                if (index == 0) _x = value;
                else
                    if (index == 1) _y = value;
                else
                        if (index == 2) _z = value;
                else throw new System.ArgumentException("Index out of range");
            }
        }

        /// <summary> 
        /// Overrides the Equals method. 
        /// </summary>
        /// <remarks>
        /// Two points are equal if their corresponding components are within 1e-06 of each other.
        /// </remarks>
        public override bool Equals(object obj)
        {
            Point point = obj as Point;
            // Equality uses a 1e-6 tolerance and so is not transitive. GetHashCode below hashes
            // exact values, so points that are Equal can have different hashes. This makes Points
            // unreliable as dictionary or hash set keys.
            return point != null
                && System.Math.Abs(_x - point._x) < 1.0e-6
                && System.Math.Abs(_y - point._y) < 1.0e-06
                && System.Math.Abs(_z - point._z) < 1.0e-6;
        }

        /// <summary>
        /// Overrides the GetHashCode method.
        /// </summary>
        /// <returns>Returns an integer hash code for instances of this class.</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = 1753160635;
                result = (result * -1521134295) + _x.GetHashCode();
                result = (result * -1521134295) + _y.GetHashCode();
                result = (result * -1521134295) + _z.GetHashCode();
                return result;
            }
        }

        /// <summary>
        /// Overrides == operator.
        /// </summary>
        /// <returns>Returns true if leftParam and rightParam are equal, using Equals to compare.</returns>
        public static bool operator ==(Point leftParam, Point rightParam)
        {
            // The null checks cast to object so that they do not recurse into this operator.
            if ((object)leftParam == null)
            {
                if ((object)rightParam == null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // A null right-hand side reaches Equals, where the "as" cast gives null and returns
            // false.
            return leftParam.Equals(rightParam);
        }

        /// <summary>
        /// Overrides != operator.
        /// </summary>
        /// <returns>Returns false if leftParam and rightParam are equal, using Equals to compare.</returns>
        public static bool operator !=(Point leftParam, Point rightParam)
        {
            return !(leftParam == rightParam);
        }

        #endregion
    }
}
