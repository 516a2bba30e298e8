using System;
using System.Globalization;

namespace GARSALIA.Core
{
    /// <summary>Cylindrical coordinates: radius r in the XY plane, theta in degrees about +Z from +X, height z.</summary>
    [Serializable]
    public class NVectorCylindric
    {
        public double r;
        public double theta;
        public double z;

        public NVectorCylindric() { }

        public NVectorCylindric(double r, double theta, double z)
        {
            this.r = r;
            this.theta = theta;
            this.z = z;
        }

        public NVectorCylindric(NVector v)
        {
            SetCartesian(v);
        }

        public NVector GetCartesian()
        {
            double t = theta * System.Math.PI / 180.0;
            return new NVector(r * System.Math.Cos(t), r * System.Math.Sin(t), z);
        }

        /// <summary>theta in (-180, 180].</summary>
        public void SetCartesian(NVector v)
        {
            r = v.LengthXY();
            theta = System.Math.Atan2(v.y, v.x) * 180.0 / System.Math.PI;
            z = v.z;
        }

        /// <summary>Component-wise difference (theta not wrapped).</summary>
        public static NVectorCylindric operator -(NVectorCylindric a, NVectorCylindric b) => new NVectorCylindric(a.r - b.r, a.theta - b.theta, a.z - b.z);

        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "(r {0}, theta {1}, z {2})", r, theta, z);
    }

    /// <summary>
    /// A direction's angles in the three coordinate planes, in degrees: rX in the YZ plane from
    /// +Y (about X), rY in the ZX plane from +Z (about Y), rZ in the XY plane from +X (about Z).
    /// Built from two directions, each angle is the one from the first projection to the second.
    /// </summary>
    [Serializable]
    public class NProjectedAngles : NAngleVector
    {
        public NProjectedAngles() { }

        public NProjectedAngles(NVector direction, bool angleRepresentation360)
        {
            rX = Deg(System.Math.Atan2(direction.z, direction.y));
            rY = Deg(System.Math.Atan2(direction.x, direction.z));
            rZ = Deg(System.Math.Atan2(direction.y, direction.x));
            UnwrapAngles(angleRepresentation360);
        }

        public NProjectedAngles(NVector from, NVector to)
        {
            var a = new NProjectedAngles(from, false);
            var b = new NProjectedAngles(to, false);
            rX = b.rX - a.rX;
            rY = b.rY - a.rY;
            rZ = b.rZ - a.rZ;
            UnwrapAngles(false);
        }

        private static double Deg(double rad) => rad * 180.0 / System.Math.PI;

        /// <summary>Brings each angle into [0, 360) when representation360, else into (-180, 180].</summary>
        public void UnwrapAngles(bool representation360)
        {
            rX = Unwrap(rX, representation360);
            rY = Unwrap(rY, representation360);
            rZ = Unwrap(rZ, representation360);
        }

        private static double Unwrap(double a, bool to360)
        {
            a %= 360.0;
            if (a < 0)
                a += 360.0;
            if (!to360 && a > 180.0)
                a -= 360.0;
            return a;
        }
    }
}
