using System;
using System.Globalization;

namespace GARSALIA.Core
{
    /// <summary>
    /// A cartesian 3D vector (or position) with public fields. Angles are in degrees.
    /// NUnitVector (a direction) and NFreeVector (a displacement) derive from it.
    /// </summary>
    [Serializable]
    public class NVector : INVector
    {
        public enum Component
        {
            None = 0,
            X = 1,
            Y = 2,
            Z = 3,
            XYZ = 4,
            All = XYZ,
            x = X,
            y = Y,
            z = Z,
        }

        public double x;
        public double y;
        public double z;

        public NVector() { }

        public NVector(double x, double y, double z = 0.0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public NVector(NVector v) : this(v.x, v.y, v.z) { }
        public NVector(NPoint p) : this(p.x, p.y, p.z) { }

        public static NVector MakeRandom(double scale = 1.0)
        {
            return MakeRandom(scale, scale, scale);
        }

        public static NVector MakeRandom(double sx, double sy, double sz)
        {
            lock (_rand)
            {
                return new NVector(sx * (2 * _rand.NextDouble() - 1), sy * (2 * _rand.NextDouble() - 1), sz * (2 * _rand.NextDouble() - 1));
            }
        }

        private static readonly Random _rand = new Random();

        public double X { get => x; set => x = value; }
        public double Y { get => y; set => y = value; }
        public double Z { get => z; set => z = value; }

        /// <summary>Sets each component to a random value in [-scale, scale].</summary>
        public void SetRandom(double scale = 1.0) => Set(MakeRandom(scale));

        public NVector GetNVector() => new NVector(x, y, z);

        public double Length() => System.Math.Sqrt(x * x + y * y + z * z);
        public double LengthXY() => System.Math.Sqrt(x * x + y * y);
        public double LengthXZ() => System.Math.Sqrt(x * x + z * z);
        public double LengthYZ() => System.Math.Sqrt(y * y + z * z);
        public double SquaredLength() => x * x + y * y + z * z;
        public double LengthSquared() => x * x + y * y + z * z;

        public NVector Scale(double s)
        {
            x *= s; y *= s; z *= s;
            return this;
        }

        /// <summary>Makes this vector unit length (a zero vector stays zero) and returns it.</summary>
        public NVector Normalize()
        {
            double len = Length();
            if (len > 0)
                Scale(1.0 / len);
            return this;
        }

        public NUnitVector ToUnitVector() => new NUnitVector(x, y, z);
        public NFreeVector ToFreeVector() => new NFreeVector(x, y, z);
        public NPoint ToNPoint() => new NPoint(x, y, z);
        public NVector MakeCopy() => new NVector(x, y, z);
        public double[] ToArray() => new[] { x, y, z };

        public void Set(double x, double y, double z)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public void Set(NVector v) => Set(v.x, v.y, v.z);
        public void SetCartesian(NVector v) => Set(v.x, v.y, v.z);

        public NVector Add(NVector v)
        {
            x += v.x; y += v.y; z += v.z;
            return this;
        }

        public NVector Subtract(NVector v)
        {
            x -= v.x; y -= v.y; z -= v.z;
            return this;
        }

        public double Dot(NVector v) => x * v.x + y * v.y + z * v.z;

        /// <summary>The cross product this x v (a new vector).</summary>
        public NVector Cross(NVector v) => CrossOf(this, v);

        /// <summary>Sets this vector to a x b and returns it.</summary>
        public NVector Cross(NVector a, NVector b)
        {
            Set(CrossOf(a, b));
            return this;
        }

        internal static NVector CrossOf(NVector a, NVector b)
        {
            return new NVector(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public double Distance(NVector v) => System.Math.Sqrt(SquaredDistance(v));

        public double SquaredDistance(NVector v)
        {
            double dx = x - v.x, dy = y - v.y, dz = z - v.z;
            return dx * dx + dy * dy + dz * dz;
        }

        /// <summary>Unsigned angle to v in degrees (0..180); with ignoreSign, between the lines (0..90).</summary>
        public double AngleBetween(NVector v, bool ignoreSign = false)
        {
            double a = System.Math.Atan2(Cross(v).Length(), Dot(v)) * 180.0 / System.Math.PI;
            return ignoreSign && a > 90.0 ? 180.0 - a : a;
        }

        /// <summary>Unsigned angle in degrees; axis receives the (unnormalized) rotation axis this x v.</summary>
        public double AngleBetween(NVector v, out NVector axis)
        {
            axis = Cross(v);
            return AngleBetween(v);
        }

        /// <summary>Angle in degrees between the lines of the two vectors, ignoring direction (0..90).</summary>
        public double AngleBetweenIgnoreSign(NVector v) => AngleBetween(v, true);

        public bool IsEqualWithinTolerance(NVector v, double tol = 1e-12)
        {
            if (v is null)
                return false;
            return System.Math.Abs(x - v.x) <= tol && System.Math.Abs(y - v.y) <= tol && System.Math.Abs(z - v.z) <= tol;
        }

        public NVector Reverse()
        {
            x = -x; y = -y; z = -z;
            return this;
        }

        public NVector GetReverse() => new NVector(-x, -y, -z);

        public bool IsOne() => x == 1.0 && y == 1.0 && z == 1.0;

        /// <summary>Rounds each component to the nearest multiple of step (in place).</summary>
        public NVector Quantize(double step)
        {
            if (step > 0)
                Set(System.Math.Round(x / step) * step, System.Math.Round(y / step) * step, System.Math.Round(z / step) * step);
            return this;
        }

        /// <summary>Reads this vector as spherical (x = r, y = theta, z = phi; see NVectorSpheric) and returns it in cartesian form.</summary>
        public NVector GetCartesian() => new NVectorSpheric(x, y, z).GetCartesian();

        /// <summary>
        /// This direction seen in frame's coordinates, as two angles in degrees off the frame's Z
        /// axis: the tilt toward the frame's Y axis (about X, negated) and toward its X axis (about
        /// Y). With ignoreDirection a direction pointing down -Z is reversed first.
        /// </summary>
        public (double, double) GetAngularDeviationFromZAxisInFrame(NTransform frame, bool ignoreDirection = false)
        {
            NVector v = (!frame).MultiplyRot(this);
            if (ignoreDirection && v.z < 0)
                v.Reverse();
            return (-System.Math.Atan2(v.y, v.z) * NumConst.RtoD, System.Math.Atan2(v.x, v.z) * NumConst.RtoD);
        }

        public bool IsZero(double tol = 0.0) => System.Math.Abs(x) <= tol && System.Math.Abs(y) <= tol && System.Math.Abs(z) <= tol;

        public double GetComponent(Component c)
        {
            switch (c)
            {
                case Component.X: return x;
                case Component.Y: return y;
                case Component.Z: return z;
                default: throw new ArgumentException("Not a single component: " + c);
            }
        }

        public void SetComponent(Component c, double value)
        {
            switch (c)
            {
                case Component.X: x = value; break;
                case Component.Y: y = value; break;
                case Component.Z: z = value; break;
                case Component.XYZ: x = y = z = value; break;
                default: throw new ArgumentException("Not a component: " + c);
            }
        }

        public int GetNumNonZeroComponents(double tol = 0.0)
        {
            int n = 0;
            if (System.Math.Abs(x) > tol) n++;
            if (System.Math.Abs(y) > tol) n++;
            if (System.Math.Abs(z) > tol) n++;
            return n;
        }

        /// <summary>
        /// The component of largest magnitude (X on ties, in X, Y, Z order). With an angle
        /// tolerance (degrees), Component.All when the vector is farther than that from its
        /// dominant axis.
        /// </summary>
        public Component GetDominantComponent(double angleToleranceDeg = double.NaN)
        {
            double ax = System.Math.Abs(x), ay = System.Math.Abs(y), az = System.Math.Abs(z);
            Component c = ax >= ay && ax >= az ? Component.X : ay >= az ? Component.Y : Component.Z;
            if (!double.IsNaN(angleToleranceDeg))
            {
                double len = Length();
                double cos = len > 0 ? System.Math.Max(ax, System.Math.Max(ay, az)) / len : 0;
                if (System.Math.Acos(System.Math.Min(1.0, cos)) * 180.0 / System.Math.PI > angleToleranceDeg)
                    return Component.All;
            }
            return c;
        }

        /// <summary>Signed distance of this point along the axis through pt with direction dir.</summary>
        public double DistanceAlongAxisToPoint(NVector pt, NVector dir)
        {
            NVector d = new NVector(dir).Normalize();
            return (this - pt).Dot(d);
        }

        /// <summary>Distance of this point from the axis through pt with direction dir.</summary>
        public double DistanceFromAxisToPoint(NVector pt, NVector dir)
        {
            NVector d = new NVector(dir).Normalize();
            NVector diff = this - pt;
            return (diff - d * diff.Dot(d)).Length();
        }

        /// <summary>Component-wise product.</summary>
        public NVector MultiplyComponents(NVector v) => new NVector(x * v.x, y * v.y, z * v.z);

        /// <summary>Each component becomes 1 if non-zero, else 0.</summary>
        public NVector GetComponentsZeroOrOne() => new NVector(x != 0 ? 1 : 0, y != 0 ? 1 : 0, z != 0 ? 1 : 0);

        public NVector Convert(UnitsProfile from, UnitsProfile to)
        {
            double f = UnitOfLength.Convert(1.0, from, to);
            return new NVector(x * f, y * f, z * f);
        }

        public const int ByteSize = 3 * sizeof(double);

        public byte[] GetAsBytes()
        {
            var buf = new byte[ByteSize];
            Buffer.BlockCopy(new[] { x, y, z }, 0, buf, 0, ByteSize);
            return buf;
        }

        /// <summary>Reads x, y, z from buf at pos; returns the number of bytes read.</summary>
        public int SetFromBytes(byte[] buf, int pos)
        {
            x = BitConverter.ToDouble(buf, pos);
            y = BitConverter.ToDouble(buf, pos + 8);
            z = BitConverter.ToDouble(buf, pos + 16);
            return ByteSize;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "({0}, {1}, {2})", x, y, z);
        }

        public override bool Equals(object obj)
        {
            return obj is NVector v && v.x == x && v.y == y && v.z == z;
        }

        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() * 397) ^ (z.GetHashCode() * 7919);

        public static NVector operator +(NVector a, NVector b) => new NVector(a.x + b.x, a.y + b.y, a.z + b.z);
        public static NVector operator -(NVector a, NVector b) => new NVector(a.x - b.x, a.y - b.y, a.z - b.z);
        public static NVector operator -(NVector a) => new NVector(-a.x, -a.y, -a.z);
        public static NVector operator *(NVector a, double s) => new NVector(a.x * s, a.y * s, a.z * s);
        public static NVector operator *(double s, NVector a) => new NVector(a.x * s, a.y * s, a.z * s);
        /// <summary>The cross product a x b.</summary>
        public static NVector operator *(NVector a, NVector b) => CrossOf(a, b);
        public static NVector operator /(NVector a, double s) => new NVector(a.x / s, a.y / s, a.z / s);

        public static bool operator ==(NVector a, NVector b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(NVector a, NVector b) => !(a == b);

    }
}
