/*
 * Holds a point in spherical coordinates: R is the radius, Phi is the polar angle from +z, and
 * Theta is the azimuth in the xy plane from +x. Json.NET serializes only these three fields. The
 * conversion methods map them to Cartesian types or to PolarVector.
 */
using Newtonsoft.Json;

namespace LanreFen.FennoVan.Core.Math
{
    [System.Serializable, JsonObject(MemberSerialization.OptIn)]
    public class SphericVector
    {
        [JsonProperty]
        private double _r;
        
        [JsonProperty]
        private double _phi;
        
        [JsonProperty]
        private double _theta;

        public SphericVector(double r, double phi, double theta)
        {
            _r = r;
            _phi = phi;
            _theta = theta;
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

        public double Theta
        {
            get { return _theta; }
            set { _theta = value; }
        }

        public Vector ToVector()
        {
            // x = R·sin(Phi)·cos(Theta), y = R·sin(Phi)·sin(Theta), z = R·cos(Phi). For R = 2, Phi
            // = π/2, Theta = 0 this gives (2, 0, 0).
            double x = _r * BfMath.Sin(_phi) * BfMath.Cos(_theta), y = _r * BfMath.Sin(_phi) * BfMath.Sin(_theta), z = _r * BfMath.Cos(_phi);
            return new Vector(x, y, z);
        }

        public Point ToPoint()
        {
            double x = _r * BfMath.Sin(_phi) * BfMath.Cos(_theta), y = _r * BfMath.Sin(_phi) * BfMath.Sin(_theta), z = _r * BfMath.Cos(_phi);
            return new Point(x, y, z);
        }

        public NormalVector ToNormal()
        {
            double x = _r * BfMath.Sin(_phi) * BfMath.Cos(_theta), y = _r * BfMath.Sin(_phi) * BfMath.Sin(_theta), z = _r * BfMath.Cos(_phi);
            return new NormalVector(x, y, z);
        }

        public PolarVector ToPolar()
        {
            // The cylindrical radius is the distance from the z axis, R·sin(Phi). Theta becomes
            // the cylindrical azimuth, and R·cos(Phi) becomes the height.
            return new PolarVector(_r * BfMath.Sin(_phi), _theta, _r * BfMath.Cos(_phi));
        }

        public void Scale(double factor)
        {
            // Only R changes, so the point moves along its ray from the origin and both angles are
            // kept.
            R = R * factor;
        }
    }
}
