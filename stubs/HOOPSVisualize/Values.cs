// Stand-in for HOOPS Visualize (HPS): the value types (points, vectors, colours, rectangles, planes, bounds)
// with the arithmetic the program uses on them.
using System;

namespace HPS
{
	public struct Point
	{
		public float x, y, z;
		public Point(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
		public Point(Point p) { x = p.x; y = p.y; z = p.z; }
		public Point(Vector v) { x = v.x; y = v.y; z = v.z; }
		public Point(WindowPoint p) { x = p.x; y = p.y; z = p.z; }
		public Point(WorldPoint p) { x = p.x; y = p.y; z = p.z; }
		public static Point operator +(Point a, Vector b) => new Point(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Point operator -(Point a, Vector b) => new Point(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector operator -(Point a, Point b) => new Vector(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Point operator +(Point a, Point b) => new Point(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Point operator *(Point a, float s) => new Point(a.x * s, a.y * s, a.z * s);
		public static Point operator /(Point a, float s) => new Point(a.x / s, a.y / s, a.z / s);
		public static bool operator ==(Point a, Point b) => a.x == b.x && a.y == b.y && a.z == b.z;
		public static bool operator !=(Point a, Point b) => !(a == b);
		public static implicit operator Point(WindowPoint p) => new Point(p);
		public static implicit operator Point(WorldPoint p) => new Point(p);
		public override bool Equals(object o) => o is Point p && p == this;
		public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() * 7 ^ z.GetHashCode() * 13;
		public override string ToString() => $"({x}, {y}, {z})";
	}

	public struct WindowPoint
	{
		public float x, y, z;
		public WindowPoint(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
		public WindowPoint(Point p) { x = p.x; y = p.y; z = p.z; }
		public static Vector operator -(WindowPoint a, WindowPoint b) => new Vector(a.x - b.x, a.y - b.y, a.z - b.z);
		public static WindowPoint operator +(WindowPoint a, Vector b) => new WindowPoint(a.x + b.x, a.y + b.y, a.z + b.z);
		public static implicit operator WindowPoint(Point p) => new WindowPoint(p);
		public override string ToString() => $"({x}, {y}, {z})";
	}

	public struct Point2D
	{
		public float x, y;
		public Point2D(float x, float y) { this.x = x; this.y = y; }
	}

	/// <summary>Checks on floats as the program uses them (abnormal = NaN or infinite).</summary>
	public static class Float
	{
		public static bool IsAbnormal(float f) => float.IsNaN(f) || float.IsInfinity(f);
		public static bool Equals(float a, float b, int tolerance = 32) => Math.Abs(a - b) <= Math.Max(Math.Abs(a), Math.Abs(b)) * 1e-6f * tolerance;
	}

	public struct WorldPoint
	{
		public float x, y, z;
		public WorldPoint(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public WorldPoint(Point p) { x = p.x; y = p.y; z = p.z; }
	}

	public struct Vector
	{
		public float x, y, z;
		public Vector(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
		public Vector(Vector v) { x = v.x; y = v.y; z = v.z; }
		public Vector(Point p) { x = p.x; y = p.y; z = p.z; }
		public float Length() => (float)Math.Sqrt(x * x + y * y + z * z);
		public Vector Normalize() { var l = Length(); if (l > 0) { x /= l; y /= l; z /= l; } return this; }
		public Vector Normalize(bool check_range, float epsilon) { var l = Length(); if (l > epsilon) { x /= l; y /= l; z /= l; } return this; }
		public Vector Cross(Vector v) => new Vector(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
		public Vector Scale(float s) { x *= s; y *= s; z *= s; return this; }
		public Vector Scale(Vector s) { x *= s.x; y *= s.y; z *= s.z; return this; }
		public float Dot(Vector v) => x * v.x + y * v.y + z * v.z;
		public static Vector operator +(Vector a, Vector b) => new Vector(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector operator -(Vector a, Vector b) => new Vector(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector operator -(Vector a) => new Vector(-a.x, -a.y, -a.z);
		public static Vector operator *(Vector a, float s) => new Vector(a.x * s, a.y * s, a.z * s);
		public static Vector operator *(float s, Vector a) => a * s;
		public static Vector operator /(Vector a, float s) => new Vector(a.x / s, a.y / s, a.z / s);
		public static readonly Vector Unit_X = new Vector(1, 0, 0);
		public static readonly Vector Unit_Y = new Vector(0, 1, 0);
		public static readonly Vector Unit_Z = new Vector(0, 0, 1);
		public override string ToString() => $"({x}, {y}, {z})";
	}

	public struct Plane
	{
		public float a, b, c, d;
		public Plane(float a, float b, float c, float d) { this.a = a; this.b = b; this.c = c; this.d = d; }
		public Plane(Point p, Vector n) { var u = n; u.Normalize(); a = u.x; b = u.y; c = u.z; d = -(u.x * p.x + u.y * p.y + u.z * p.z); }
	}

	public class RGBColor
	{
		public float red, green, blue;
		public RGBColor() { }
		public RGBColor(float r, float g, float b) { red = r; green = g; blue = b; }
		public RGBColor(float gray) : this(gray, gray, gray) { }
	}

	public class RGBAColor
	{
		public float red, green, blue, alpha = 1f;
		public RGBAColor() { }
		public RGBAColor(float r, float g, float b, float a = 1f) { red = r; green = g; blue = b; alpha = a; }
		public RGBAColor(RGBColor c, float a = 1f) : this(c.red, c.green, c.blue, a) { }
		public RGBAColor(float gray) : this(gray, gray, gray) { }
		public override string ToString() => $"RGBA({red}, {green}, {blue}, {alpha})";
	}

	public struct Rectangle
	{
		public float left, right, bottom, top;
		public Rectangle(float left, float right, float bottom, float top) { this.left = left; this.right = right; this.bottom = bottom; this.top = top; }
		public Rectangle(int count, Point[] points) : this(count, Array.ConvertAll(points, p => new WindowPoint(p))) { }
		public Rectangle(int count, WindowPoint[] points)
		{
			left = bottom = float.MaxValue; right = top = float.MinValue;
			for (int i = 0; i < count && i < points.Length; i++)
			{
				left = Math.Min(left, points[i].x); right = Math.Max(right, points[i].x);
				bottom = Math.Min(bottom, points[i].y); top = Math.Max(top, points[i].y);
			}
		}
		public float Width() => right - left;
		public float Height() => top - bottom;
		public static Rectangle full_scope() => new Rectangle(-1, 1, -1, 1);
		public Rectangle Union(Rectangle r) => new Rectangle(Math.Min(left, r.left), Math.Max(right, r.right), Math.Min(bottom, r.bottom), Math.Max(top, r.top));
		public Rectangle Intersect(Rectangle r) => new Rectangle(Math.Max(left, r.left), Math.Min(right, r.right), Math.Max(bottom, r.bottom), Math.Min(top, r.top));
		public bool Contains(Point p) => p.x >= left && p.x <= right && p.y >= bottom && p.y <= top;
		public override string ToString() => $"[{left}, {right}, {bottom}, {top}]";
	}

	public class SimpleSphere
	{
		public Point center;
		public float radius;
		public SimpleSphere() { }
		public SimpleSphere(Point center, float radius) { this.center = center; this.radius = radius; }
		public bool Equals(SimpleSphere s) => s != null && s.center == center && s.radius == radius;
	}

	public class SimpleCuboid
	{
		public Point min, max;
		public SimpleCuboid() { }
		public SimpleCuboid(Point min, Point max) { this.min = min; this.max = max; }
		public bool IsValid() => min.x <= max.x && min.y <= max.y && min.z <= max.z;
		public Vector Diagonal() => max - min;
		public float DiagonalLength() => Diagonal().Length();
		public SimpleCuboid Merge(SimpleCuboid c)
		{
			if (c == null || !c.IsValid()) return this;
			if (!IsValid()) { min = c.min; max = c.max; return this; }
			min = new Point(Math.Min(min.x, c.min.x), Math.Min(min.y, c.min.y), Math.Min(min.z, c.min.z));
			max = new Point(Math.Max(max.x, c.max.x), Math.Max(max.y, c.max.y), Math.Max(max.z, c.max.z));
			return this;
		}
		public SimpleCuboid Merge(Point p) => Merge(new SimpleCuboid(p, p));
		public SimpleCuboid Merge(SimpleSphere s) => Merge(new SimpleCuboid(s.center - new Vector(s.radius, s.radius, s.radius), s.center + new Vector(s.radius, s.radius, s.radius)));
		/// <summary>Fills the 8 corners: bit 0 picks x, bit 1 y, bit 2 z (min or max).</summary>
		public void Generate_Cuboid_Points(Point[] points)
		{
			for (int i = 0; i < 8 && i < points.Length; i++)
				points[i] = new Point((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
		}
		public bool Contains(Point p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
	}
}
