// Stand-in for PrizMetrik.Geometry (the PrizMetrik GD&T library's geometry types), which is not served.
// Only the members GARSALIA calls; projections are computed here (lengths in mm, angles in radians).
using System;

namespace PrizMetrik.Geometry
{
	public class GeoPoint
	{
		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }
		public GeoPoint() { }
		public GeoPoint(double x, double y, double z) { X = x; Y = y; Z = z; }
		internal V3 V => new V3(X, Y, Z);
		internal static GeoPoint Of(V3 v) => new GeoPoint(v.X, v.Y, v.Z);
	}

	public class GeoVector
	{
		public double I { get; set; }
		public double J { get; set; }
		public double K { get; set; }
		public GeoVector() { }
		public GeoVector(double i, double j, double k) { I = i; J = j; K = k; }
		internal V3 V => new V3(I, J, K);
	}

	/// <summary>Unit vector; the default one is (0,0,0), meaning unset. Filled in place by Project.</summary>
	public class GeoUnitVector
	{
		public double I { get; private set; }
		public double J { get; private set; }
		public double K { get; private set; }
		public GeoUnitVector() { }
		public GeoUnitVector(double i, double j, double k) { Set(new V3(i, j, k).Unit()); }
		internal V3 V => new V3(I, J, K);
		internal void Set(V3 v) { I = v.X; J = v.Y; K = v.Z; }
	}

	/// <summary>Rotation rows R1..R3 and translation X, Y, Z.</summary>
	public class GeoTransform
	{
		public double R1C1 { get; set; } = 1;
		public double R1C2 { get; set; }
		public double R1C3 { get; set; }
		public double R2C1 { get; set; }
		public double R2C2 { get; set; } = 1;
		public double R2C3 { get; set; }
		public double R3C1 { get; set; }
		public double R3C2 { get; set; }
		public double R3C3 { get; set; } = 1;
		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }
	}

	/// <summary>Position X, Y, Z and direction I, J, K shared by the shapes.</summary>
	public abstract class GeoShape
	{
		public double X { get; protected set; }
		public double Y { get; protected set; }
		public double Z { get; protected set; }
		public double I { get; protected set; }
		public double J { get; protected set; }
		public double K { get; protected set; }
		protected void SetPos(double x, double y, double z, double i, double j, double k)
		{
			X = x; Y = y; Z = z;
			var d = new V3(i, j, k);
			if (d.Len > 0) d = d.Unit();
			I = d.X; J = d.Y; K = d.Z;
		}
		internal V3 Origin => new V3(X, Y, Z);
		internal V3 Axis => new V3(I, J, K);
		internal bool HasAxis => Axis.Len > 0.5;

		/// <summary>Nearest point of the shape to pt; vOut gets the outward normal there. Null when the shape is unset.</summary>
		public GeoPoint Project(GeoPoint pt, GeoUnitVector vOut)
		{
			if (pt == null || !HasAxis) return null;
			if (!ProjectLocal(pt.V, out V3 p, out V3 n)) return null;
			vOut?.Set(n.Unit());
			return GeoPoint.Of(p);
		}

		internal virtual bool ProjectLocal(V3 p, out V3 q, out V3 n) { q = n = default(V3); return false; }

		/// <summary>Frame around the axis: x follows hint when given.</summary>
		internal void Frame(V3 hint, out V3 ex, out V3 ey)
		{
			var z = Axis;
			ex = hint - z * hint.Dot(z);
			if (ex.Len < 1e-9) ex = z.AnyPerp();
			ex = ex.Unit();
			ey = z.Cross(ex);
		}
	}

	public class GeoPlane : GeoShape
	{
		public void XYZIJK(double x, double y, double z, double i, double j, double k) { SetPos(x, y, z, i, j, k); }
		internal override bool ProjectLocal(V3 p, out V3 q, out V3 n) { n = Axis; q = p - n * (p - Origin).Dot(n); return true; }
	}

	public class GeoLine : GeoShape
	{
		public void XYZIJK(double x, double y, double z, double i, double j, double k) { SetPos(x, y, z, i, j, k); }
	}

	public class GeoCircle : GeoShape
	{
		public double R { get; private set; }
		public void XYZIJKR(double x, double y, double z, double i, double j, double k, double r) { SetPos(x, y, z, i, j, k); R = r; }
	}

	public class GeoCylinder : GeoShape
	{
		public double R { get; private set; }
		public void XYZIJKR(double x, double y, double z, double i, double j, double k, double r) { SetPos(x, y, z, i, j, k); R = r; }
	}

	public class GeoSphere : GeoShape
	{
		public double R { get; private set; }
		public void XYZR(double x, double y, double z, double r) { SetPos(x, y, z, 0, 0, 1); R = r; }
	}

	/// <summary>Cone by apex X, Y, Z, axis I, J, K (opening along it) and full apex angle in radians.</summary>
	public class GeoCone : GeoShape
	{
		public double FullAngle { get; private set; }
		public void XYZIJKA(double x, double y, double z, double i, double j, double k, double fullAngle) { SetPos(x, y, z, i, j, k); FullAngle = fullAngle; }

		internal override bool ProjectLocal(V3 p, out V3 q, out V3 n)
		{
			q = n = default(V3);
			if (FullAngle <= 0 || FullAngle >= Math.PI) return false;
			var w = p - Origin;
			double h = w.Dot(Axis);
			var radial = w - Axis * h;
			double r = radial.Len;
			var u = r > 1e-15 ? radial * (1 / r) : Axis.AnyPerp();
			double s = Math.Sin(FullAngle / 2), c = Math.Cos(FullAngle / 2);
			double t = Math.Max(0.0, r * s + h * c);
			q = Origin + u * (t * s) + Axis * (t * c);
			n = u * c - Axis * s;
			return true;
		}
	}

	/// <summary>Torus by centre, axis, major (ring) radius and minor (tube) radius.</summary>
	public class GeoTorus : GeoShape
	{
		public double MajorRadius { get; private set; }
		public double MinorRadius { get; private set; }
		public void XYZIJK(double x, double y, double z, double i, double j, double k, double majorRadius, double minorRadius)
		{
			SetPos(x, y, z, i, j, k); MajorRadius = majorRadius; MinorRadius = minorRadius;
		}

		internal override bool ProjectLocal(V3 p, out V3 q, out V3 n)
		{
			q = n = default(V3);
			if (MajorRadius <= 0 || MinorRadius <= 0) return false;
			var w = p - Origin;
			double h = w.Dot(Axis);
			var radial = w - Axis * h;
			var u = radial.Len > 1e-15 ? radial.Unit() : Axis.AnyPerp();
			var ring = Origin + u * MajorRadius;
			var d = p - ring;
			n = d.Len > 1e-15 ? d.Unit() : u;
			q = ring + n * MinorRadius;
			return true;
		}
	}

	/// <summary>Ellipse by centre, normal, longitude (major axis direction), full Length and full Width.</summary>
	public class GeoEllipse : GeoShape
	{
		public double LongitudeI { get; private set; }
		public double LongitudeJ { get; private set; }
		public double LongitudeK { get; private set; }
		public double Length { get; private set; }
		public double Width { get; private set; }

		public void XYZIJK(double x, double y, double z, double i, double j, double k, double li, double lj, double lk, double length, double width)
		{
			SetPos(x, y, z, i, j, k);
			Frame(new V3(li, lj, lk), out V3 ex, out V3 ey);
			LongitudeI = ex.X; LongitudeJ = ex.Y; LongitudeK = ex.Z;
			Length = length; Width = width;
		}

		internal override bool ProjectLocal(V3 p, out V3 q, out V3 n)
		{
			q = n = default(V3);
			if (Length <= 0 || Width <= 0) return false;
			Frame(new V3(LongitudeI, LongitudeJ, LongitudeK), out V3 ex, out V3 ey);
			var w = p - Origin;
			Planar.ClosestOnEllipse(Length / 2, Width / 2, w.Dot(ex), w.Dot(ey), out double x, out double y, out double nx, out double ny);
			q = Origin + ex * x + ey * y;
			n = ex * nx + ey * ny;
			return true;
		}
	}

	/// <summary>Slot by centre, normal, longitude, overall length and width. Closed: round ends; Open: the two long sides.</summary>
	public class GeoClosedSlot : GeoShape
	{
		public enum GdtClosedSlotType { Open, Closed }

		public GdtClosedSlotType SlotType { get; private set; }
		public double LongitudeI { get; private set; }
		public double LongitudeJ { get; private set; }
		public double LongitudeK { get; private set; }
		public double Length { get; private set; }
		public double Width { get; private set; }

		public void XYZIJK(GdtClosedSlotType type, double x, double y, double z, double i, double j, double k, double li, double lj, double lk, double length, double width)
		{
			SlotType = type;
			SetPos(x, y, z, i, j, k);
			Frame(new V3(li, lj, lk), out V3 ex, out V3 ey);
			LongitudeI = ex.X; LongitudeJ = ex.Y; LongitudeK = ex.Z;
			Length = length; Width = width;
		}

		internal override bool ProjectLocal(V3 p, out V3 q, out V3 n)
		{
			q = n = default(V3);
			if (Length <= 0 || Width <= 0) return false;
			Frame(new V3(LongitudeI, LongitudeJ, LongitudeK), out V3 ex, out V3 ey);
			var w = p - Origin;
			Planar.ClosestOnSlot(SlotType == GdtClosedSlotType.Open, Length, Width, w.Dot(ex), w.Dot(ey), out double x, out double y, out double nx, out double ny);
			q = Origin + ex * x + ey * y;
			n = ex * nx + ey * ny;
			return true;
		}
	}

	internal struct V3
	{
		public readonly double X, Y, Z;
		public V3(double x, double y, double z) { X = x; Y = y; Z = z; }
		public static V3 operator +(V3 a, V3 b) => new V3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		public static V3 operator -(V3 a, V3 b) => new V3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		public static V3 operator -(V3 a) => new V3(-a.X, -a.Y, -a.Z);
		public static V3 operator *(V3 a, double s) => new V3(a.X * s, a.Y * s, a.Z * s);
		public double Dot(V3 b) => X * b.X + Y * b.Y + Z * b.Z;
		public V3 Cross(V3 b) => new V3(Y * b.Z - Z * b.Y, Z * b.X - X * b.Z, X * b.Y - Y * b.X);
		public double Len => Math.Sqrt(Dot(this));
		public V3 Unit() { double l = Len; return l > 0 ? this * (1 / l) : this; }
		public V3 AnyPerp() => (Math.Abs(X) < 0.9 ? Cross(new V3(1, 0, 0)) : Cross(new V3(0, 1, 0))).Unit();
	}

	/// <summary>Closest points on planar outlines, in the outline's own 2D frame.</summary>
	internal static class Planar
	{
		public static void ClosestOnEllipse(double a, double b, double px, double py, out double x, out double y, out double nx, out double ny)
		{
			// parameter t of (a cos t, b sin t): Newton on f(t) = (a^2 - b^2) sin t cos t - a px sin t + b py cos t,
			// started from four quadrant points, keeping the nearest result
			double best = double.MaxValue, t = 0;
			for (int q = 0; q < 4; q++)
			{
				double tq = Newton(a, b, px, py, Math.Atan2(a * py, b * px) + q * Math.PI / 2);
				double ex = a * Math.Cos(tq) - px, ey = b * Math.Sin(tq) - py, d2 = ex * ex + ey * ey;
				if (d2 < best) { best = d2; t = tq; }
			}
			x = a * Math.Cos(t);
			y = b * Math.Sin(t);
			// outward normal of x^2/a^2 + y^2/b^2 = 1
			double gx = x / (a * a), gy = y / (b * b), gl = Math.Sqrt(gx * gx + gy * gy);
			nx = gx / gl; ny = gy / gl;
		}

		static double Newton(double a, double b, double px, double py, double t)
		{
			for (int i = 0; i < 50; i++)
			{
				double s = Math.Sin(t), c = Math.Cos(t);
				double f = (a * a - b * b) * s * c - a * px * s + b * py * c;
				double df = (a * a - b * b) * (c * c - s * s) - a * px * c - b * py * s;
				if (Math.Abs(df) < 1e-300) break;
				double step = f / df;
				t -= step;
				if (Math.Abs(step) < 1e-14) break;
			}
			return t;
		}

		public static void ClosestOnSlot(bool open, double length, double width, double px, double py, out double x, out double y, out double nx, out double ny)
		{
			double hw = width / 2;
			if (open)
			{
				ny = py < 0 ? -1 : 1; nx = 0;
				x = px; y = ny * hw;
				return;
			}
			double a = Math.Max(0.0, length / 2 - hw);
			double qx = Math.Max(-a, Math.Min(a, px));
			double dx = px - qx, dy = py, d = Math.Sqrt(dx * dx + dy * dy);
			if (d > 1e-15) { nx = dx / d; ny = dy / d; }
			else { nx = 0; ny = 1; }
			x = qx + hw * nx;
			y = hw * ny;
		}
	}
}
