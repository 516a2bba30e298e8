/*
 * A 3D position held as a struct, so every assignment copies its three coordinates; NMesh stores
 * its vertices as these, and NTransform maps them by converting to NVector and back. MakeCopy just
 * returns this, which is already a copy.
 */
using System;
using System.Globalization;

namespace GARSALIA.Core
{
    /// <summary>A 3D position held by value (mesh vertex, cloud point). Converts implicitly to NVector.</summary>
    [Serializable]
    public struct NPoint : INVector
    {
        public double x;
        public double y;
        public double z;

        public NPoint(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public NPoint(NVector v) : this(v.x, v.y, v.z) { }

        public NVector GetNVector() => new NVector(x, y, z);
        public NVector ToNVector() => new NVector(x, y, z);
        public NPoint MakeCopy() => this;
        public NVector GetXYNVector() => new NVector(x, y, 0);
        public double SquaredLength() => x * x + y * y + z * z;

        public void Set(double x, double y, double z)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public void Set(NVector v) => Set(v.x, v.y, v.z);

        public double Distance(NVector v) => System.Math.Sqrt(SquaredDistance(v));

        public double SquaredDistance(NVector v)
        {
            double dx = x - v.x, dy = y - v.y, dz = z - v.z;
            return dx * dx + dy * dy + dz * dz;
        }

        public bool IsEqualWithinTolerance(NVector v, double tol) => GetNVector().IsEqualWithinTolerance(v, tol);

        /// <summary>
        /// Changes this value's fields and also returns the result; when called on a copy, such as
        /// a list element, only the returned value carries the change.
        /// </summary>
        public NPoint Scale(double s)
        {
            x *= s; y *= s; z *= s;
            return this;
        }

        /// <summary>
        /// Unlike Scale, leaves this point as it is and returns a new one; a factor of 1000 turns
        /// (1, 2, 3) into (1000, 2000, 3000).
        /// </summary>
        public NPoint Convert(UnitsProfile from, UnitsProfile to)
        {
            double f = UnitOfLength.Convert(1.0, from, to);
            return new NPoint(x * f, y * f, z * f);
        }

        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "({0}, {1}, {2})", x, y, z);

        public static NPoint operator *(NPoint p, double s) => new NPoint(p.x * s, p.y * s, p.z * s);

        public static implicit operator NVector(NPoint p) => new NVector(p.x, p.y, p.z);
        public static explicit operator NPoint(NVector v) => new NPoint(v.x, v.y, v.z);
    }
}
