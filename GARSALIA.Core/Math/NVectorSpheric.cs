using System;
using System.Globalization;

namespace GARSALIA.Core
{
    /// <summary>
    /// Spherical coordinates as trackers report them: r distance, theta azimuth in degrees (about
    /// +Z from +X toward +Y), phi zenith angle in degrees (from +Z; 90 is horizontal).
    /// </summary>
    [Serializable]
    public class NVectorSpheric
    {
        public double r;
        public double theta;
        public double phi;

        public NVectorSpheric() { }

        public NVectorSpheric(double r, double theta, double phi)
        {
            this.r = r;
            this.theta = theta;
            this.phi = phi;
        }

        public NVectorSpheric(NVector v)
        {
            SetCartesian(v);
        }

        public NVector GetCartesian()
        {
            double t = theta * System.Math.PI / 180.0, p = phi * System.Math.PI / 180.0;
            return new NVector(r * System.Math.Sin(p) * System.Math.Cos(t), r * System.Math.Sin(p) * System.Math.Sin(t), r * System.Math.Cos(p));
        }

        /// <summary>theta in (-180, 180], phi in [0, 180]; a zero vector gives all zeros.</summary>
        public void SetCartesian(NVector v)
        {
            r = v.Length();
            theta = System.Math.Atan2(v.y, v.x) * 180.0 / System.Math.PI;
            phi = r > 0 ? System.Math.Acos(System.Math.Max(-1.0, System.Math.Min(1.0, v.z / r))) * 180.0 / System.Math.PI : 0;
        }

        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "(r {0}, theta {1}, phi {2})", r, theta, phi);
    }
}
