/*
 * Holds a point in cylindrical coordinates: R is the radius in the xy plane, Phi is the azimuth
 * from +x toward +y, and Z is the height. Json.NET serializes only these three fields. The To
 * methods rebuild x = R·cos(Phi) and y = R·sin(Phi).
 */
using Newtonsoft.Json;

namespace LanreFen.FennoVan.Core.Math
{
    [System.Serializable, JsonObject(MemberSerialization.OptIn)]
    public class PolarVector
    {
        [JsonProperty]
        private double _r;
        
        [JsonProperty]
        private double _phi;
        
        [JsonProperty]
        private double _z;

        public PolarVector(double r, double phi, double z)
        {
            _r = r;
            _phi = phi;
            _z = z;
        }

        public double R
        {
            get { return _r; }
            set { _r = value; }
        }

        public double Phi
        {
            get { return _phi; }
            set { _phi = value; }
        }

        public double Z
        {
            get { return _z; }
            set { _z = value; }
        }

        public Vector ToVector()
        {
            double x = _r * BfMath.Cos(_phi), y = _r * BfMath.Sin(_phi);
            return new Vector(x, y, _z);
        }

        public Point ToPoint()
        {
            double x = _r * BfMath.Cos(_phi), y = _r * BfMath.Sin(_phi);
            return new Point(x, y, _z);
        }

        public NormalVector ToNormal()
        {
            double x = _r * BfMath.Cos(_phi), y = _r * BfMath.Sin(_phi);
            return new NormalVector(x, y, _z);
        }

        public SphericVector ToSphericVector()
        {
            // The spherical radius is sqrt(R²+Z²), and Atan2(R, Z) is the polar angle from +z. For
            // R = 3, Z = 4 this gives radius 5 and angle about 0.6435, and Phi is passed through
            // as the azimuth.
            return new SphericVector(BfMath.Sqrt(_r * _r + _z * _z), BfMath.Atan2(_r, _z), _phi);
        }

        public void Scale(double factor)
        {
            // Phi stays fixed, so scaling R and Z moves the point along its ray from the origin.
            R = R * factor;
            Z = Z * factor;
        }
    }
}
