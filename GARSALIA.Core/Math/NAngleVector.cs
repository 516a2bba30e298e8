using System;
using System.Globalization;

namespace GARSALIA.Core
{
    /// <summary>
    /// Rotation angles in degrees about the fixed X, Y and Z axes (applied X first, then Y, then Z;
    /// see NTransform.SetRotation).
    /// </summary>
    [Serializable]
    public class NAngleVector
    {
        /// <summary>
        /// The rotation axes. Device code names them by their joint (yaw/theta/azimuth about Z,
        /// pitch/phi/bearing about Y).
        /// </summary>
        public enum Component
        {
            None = 0,
            X = 1,
            Y = 2,
            Z = 3,
            XYZ = 4,
            RX = X, RY = Y, RZ = Z,
            x = X, y = Y, z = Z,
            roll = X, pitch = Y, yaw = Z,
            Phi = Y, Theta = Z,
            Bearing = Y, Azimuth = Z,
            C2D_Y = Y, C3D_Z = Z,
        }

        public double rX;
        public double rY;
        public double rZ;

        public NAngleVector() { }

        public NAngleVector(double rx, double ry, double rz)
        {
            rX = rx;
            rY = ry;
            rZ = rz;
        }

        public NAngleVector(NAngleVector a) : this(a.rX, a.rY, a.rZ) { }

        public NAngleVector MakeCopy() => new NAngleVector(rX, rY, rZ);

        public double GetComponent(Component c)
        {
            switch (c)
            {
                case Component.X: return rX;
                case Component.Y: return rY;
                case Component.Z: return rZ;
                default: throw new ArgumentException("Not a single component: " + c);
            }
        }

        public void SetComponent(Component c, double value)
        {
            switch (c)
            {
                case Component.X: rX = value; break;
                case Component.Y: rY = value; break;
                case Component.Z: rZ = value; break;
                case Component.XYZ: rX = rY = rZ = value; break;
                default: throw new ArgumentException("Not a component: " + c);
            }
        }

        public bool IsEqualWithinTolerance(NAngleVector a, double tol)
        {
            if (a is null)
                return false;
            return System.Math.Abs(rX - a.rX) <= tol && System.Math.Abs(rY - a.rY) <= tol && System.Math.Abs(rZ - a.rZ) <= tol;
        }

        /// <summary>Converts these angles in place (callers convert a copy to keep the original) and returns them.</summary>
        public NAngleVector Convert(UnitsProfile from, UnitsProfile to)
        {
            double f = UnitOfAngle.Convert(1.0, from, to);
            rX *= f; rY *= f; rZ *= f;
            return this;
        }

        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "({0}, {1}, {2})", rX, rY, rZ);
    }
}
