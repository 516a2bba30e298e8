using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GARSALIA.Core
{
    /// <summary>A 2D vector or position (screen/view coordinates: y grows downward).</summary>
    [Serializable]
    public class NVector2D
    {
        public double x;
        public double y;

        public NVector2D() { }

        public NVector2D(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public NVector2D(NVector2D v) : this(v.x, v.y) { }

        public double X { get => x; set => x = value; }
        public double Y { get => y; set => y = value; }

        public NVector2D MakeCopy() => new NVector2D(x, y);
        public double Length() => System.Math.Sqrt(x * x + y * y);
        public double Dot(NVector2D v) => x * v.x + y * v.y;

        /// <summary>The z of the 3D cross product (positive when v is counter-clockwise from this in y-up terms).</summary>
        public double Cross(NVector2D v) => x * v.y - y * v.x;

        public NUnitVector2D ToUnitVector() => new NUnitVector2D(x, y);
        public bool IsEqualWithinTolerance(NVector2D v, double tol = 1e-12) => v != null && System.Math.Abs(x - v.x) <= tol && System.Math.Abs(y - v.y) <= tol;

        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "({0}, {1})", x, y);

        public static NVector2D operator +(NVector2D a, NVector2D b) => new NVector2D(a.x + b.x, a.y + b.y);
        public static NVector2D operator -(NVector2D a, NVector2D b) => new NVector2D(a.x - b.x, a.y - b.y);
        public static NVector2D operator -(NVector2D a) => new NVector2D(-a.x, -a.y);
        public static NVector2D operator *(NVector2D a, double s) => new NVector2D(a.x * s, a.y * s);
        public static NVector2D operator *(double s, NVector2D a) => new NVector2D(a.x * s, a.y * s);
        public static NVector2D operator /(NVector2D a, double s) => new NVector2D(a.x / s, a.y / s);
    }

    /// <summary>A 2D displacement.</summary>
    [Serializable]
    public class NFreeVector2D : NVector2D
    {
        public NFreeVector2D() { }
        public NFreeVector2D(double x, double y) : base(x, y) { }
        public NFreeVector2D(NVector2D v) : base(v.x, v.y) { }
    }

    /// <summary>A 2D direction of length one (a zero input gives (1, 0)).</summary>
    [Serializable]
    public class NUnitVector2D : NVector2D
    {
        public NUnitVector2D() : base(1, 0) { }

        public NUnitVector2D(double x, double y)
        {
            double len = System.Math.Sqrt(x * x + y * y);
            if (len > 0)
            {
                this.x = x / len;
                this.y = y / len;
            }
            else
            {
                this.x = 1;
            }
        }
    }

    /// <summary>A 2D segment: start point, direction and (optional) length.</summary>
    [Serializable]
    public class Ray2D
    {
        public NVector2D startPoint = new NVector2D();
        public NUnitVector2D normal = new NUnitVector2D();
        public double? length;

        public Ray2D() { }

        public Ray2D(NVector2D start, NVector2D direction, double? length = null)
        {
            startPoint = new NVector2D(start);
            normal = direction.ToUnitVector();
            this.length = length;
        }

        /// <summary>The segment from p1 to p2.</summary>
        public void Set(NVector2D p1, NVector2D p2)
        {
            startPoint = new NVector2D(p1);
            normal = (p2 - p1).ToUnitVector();
            length = (p2 - p1).Length();
        }

        public Ray2D MakeCopy() => new Ray2D(startPoint, normal, length);

        public void GetEndPoints(out NVector2D start, out NVector2D end)
        {
            start = new NVector2D(startPoint);
            end = startPoint + normal * (length ?? 0.0);
        }

        /// <summary>
        /// Parameters (along this, along other) of the crossing of the two lines, or null when
        /// they are parallel.
        /// </summary>
        internal (double, double)? LineIntersection(Ray2D other)
        {
            double den = normal.Cross(other.normal);
            if (System.Math.Abs(den) < 1e-15)
                return null;
            NVector2D d = other.startPoint - startPoint;
            return (d.Cross(other.normal) / den, d.Cross(normal) / den);
        }

        /// <summary>Where the two segments cross (within both lengths), or null.</summary>
        public NVector2D BoundedIntersection(Ray2D other)
        {
            var t = LineIntersection(other);
            if (t == null)
                return null;
            var (ta, tb) = t.Value;
            if (ta < 0 || tb < 0 || (length.HasValue && ta > length.Value) || (other.length.HasValue && tb > other.length.Value))
                return null;
            return startPoint + normal * ta;
        }
    }

    /// <summary>A closed polygon given by its vertices in order.</summary>
    [Serializable]
    public class NPolygon
    {
        public List<NVector2D> Vertices;

        public NPolygon(List<NVector2D> vertices)
        {
            Vertices = vertices;
        }

    }

    /// <summary>
    /// An axis-aligned rectangle in screen coordinates: Left is the smallest x, Top the smallest
    /// y (y grows downward).
    /// </summary>
    [Serializable]
    public class NRectangle
    {
        public enum Side { None, Top, Left, Bottom, Right }

        public double Left;
        public double Top;
        public double Width;
        public double Height;

        public NRectangle() { }

        public NRectangle(NVector2D topLeft, NVector2D size)
        {
            Left = topLeft.x;
            Top = topLeft.y;
            Width = size.x;
            Height = size.y;
        }


        public NRectangle MakeCopy() => new NRectangle { Left = Left, Top = Top, Width = Width, Height = Height };

        /// <summary>Sets the rectangle from its top-left and bottom-right corners.</summary>
        public void SetCorners(NVector2D topLeft, NVector2D bottomRight)
        {
            Left = topLeft.x;
            Top = topLeft.y;
            Width = bottomRight.x - topLeft.x;
            Height = bottomRight.y - topLeft.y;
        }

        public bool IsEqualWithinTolerance(NRectangle r, double tol = 1e-12)
        {
            return r != null && System.Math.Abs(Left - r.Left) <= tol && System.Math.Abs(Top - r.Top) <= tol &&
                   System.Math.Abs(Width - r.Width) <= tol && System.Math.Abs(Height - r.Height) <= tol;
        }

        public double Area => Width * Height;
        public double LargestDimension => System.Math.Max(Width, Height);
        public double SmallestDimension => System.Math.Min(Width, Height);

        public double Right => Left + Width;
        public double Bottom => Top + Height;

        public NFreeVector2D Size
        {
            get => new NFreeVector2D(Width, Height);
            set { Width = value.x; Height = value.y; }
        }

        /// <summary>The centre; setting it moves the rectangle, keeping its size.</summary>
        public NVector2D Center
        {
            get => new NVector2D(Left + Width / 2, Top + Height / 2);
            set { Left = value.x - Width / 2; Top = value.y - Height / 2; }
        }

        public NVector2D TopLeft => new NVector2D(Left, Top);
        public NVector2D TopRight => new NVector2D(Right, Top);
        public NVector2D BottomLeft => new NVector2D(Left, Bottom);
        public NVector2D BottomRight => new NVector2D(Right, Bottom);


        /// <summary>Grows the rectangle by m on every side.</summary>
        public void AddMargin(double m)
        {
            Left -= m; Top -= m; Width += 2 * m; Height += 2 * m;
        }

        public IEnumerable<NVector2D> GetVertices() => new[] { TopLeft, TopRight, BottomRight, BottomLeft };
        public NPolygon ToPolygon() => new NPolygon(GetVertices().ToList());

        public bool IsPointInside(NVector2D p) => p.x >= Left && p.x <= Right && p.y >= Top && p.y <= Bottom;
        public bool IsPointOutside(NVector2D p) => !IsPointInside(p);

        /// <summary>The corner nearest to p, or null for a null p.</summary>
        public NVector2D FindClosestVertex(NVector2D p)
        {
            if (p == null)
                return null;
            return GetVertices().OrderBy(v => (v - p).Length()).First();
        }

        private IEnumerable<(Side, Ray2D)> Edges()
        {
            yield return (Side.Top, new Ray2D(TopLeft, new NVector2D(1, 0), Width));
            yield return (Side.Right, new Ray2D(TopRight, new NVector2D(0, 1), Height));
            yield return (Side.Bottom, new Ray2D(BottomLeft, new NVector2D(1, 0), Width));
            yield return (Side.Left, new Ray2D(TopLeft, new NVector2D(0, 1), Height));
        }

        /// <summary>
        /// Where a ray starting inside leaves the rectangle: the side and the point, or
        /// (Side.None, null) when the start is outside or nothing is hit.
        /// </summary>
        public (Side, NVector2D) IntersectInternalRayWithPerimeter(Ray2D ray)
        {
            if (!IsPointInside(ray.startPoint))
                return (Side.None, null);
            Side best = Side.None;
            double bestT = double.MaxValue;
            foreach (var (side, edge) in Edges())
            {
                var t = ray.LineIntersection(edge);
                if (t == null)
                    continue;
                var (tr, te) = t.Value;
                if (tr >= 0 && te >= -1e-12 && te <= edge.length.Value + 1e-12 && tr < bestT)
                {
                    bestT = tr;
                    best = side;
                }
            }
            return best == Side.None ? (Side.None, null) : (best, ray.startPoint + ray.normal * bestT);
        }

        /// <summary>The part of a bounded ray that lies within the rectangle, or null when none does.</summary>
        public Ray2D IntersectBoundedRayWithRectangleArea(Ray2D ray)
        {
            // Clip the parameter range [0, length] against the four slabs.
            double t0 = 0, t1 = ray.length ?? double.MaxValue;
            if (!Clip(ray.startPoint.x, ray.normal.x, Left, Right, ref t0, ref t1) ||
                !Clip(ray.startPoint.y, ray.normal.y, Top, Bottom, ref t0, ref t1))
                return null;
            return new Ray2D(ray.startPoint + ray.normal * t0, ray.normal, t1 - t0);
        }

        private static bool Clip(double p, double d, double lo, double hi, ref double t0, ref double t1)
        {
            if (System.Math.Abs(d) < 1e-15)
                return p >= lo && p <= hi;
            double a = (lo - p) / d, b = (hi - p) / d;
            t0 = System.Math.Max(t0, System.Math.Min(a, b));
            t1 = System.Math.Min(t1, System.Math.Max(a, b));
            return t0 <= t1;
        }

        /// <summary>Area shared with r, or null when they do not overlap.</summary>
        public double? GetIntersectingArea(NRectangle r)
        {
            double w = System.Math.Min(Right, r.Right) - System.Math.Max(Left, r.Left);
            double h = System.Math.Min(Bottom, r.Bottom) - System.Math.Max(Top, r.Top);
            return w > 0 && h > 0 ? w * h : (double?)null;
        }

        /// <summary>Area of r lying outside this rectangle, or null when r is wholly inside.</summary>
        public double? GetOutsideArea(NRectangle r)
        {
            double outside = r.Area - (GetIntersectingArea(r) ?? 0);
            return outside > 0 ? outside : (double?)null;
        }

        /// <summary>The side of this rectangle nearest to r's centre.</summary>
        public Side FindClosestSides(NRectangle r)
        {
            NVector2D c = r.Center;
            var d = new[]
            {
                (Side.Top, System.Math.Abs(c.y - Top)),
                (Side.Bottom, System.Math.Abs(c.y - Bottom)),
                (Side.Left, System.Math.Abs(c.x - Left)),
                (Side.Right, System.Math.Abs(c.x - Right)),
            };
            return d.OrderBy(s => s.Item2).First().Item1;
        }
    }
}
