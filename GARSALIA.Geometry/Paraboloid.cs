/*
 * Models a paraboloid of revolution that is placed by the inherited frame and sized by a signed
 * focal length, plus a separate axial Length used by the ray, copying, scaling, quantizing and
 * random data. ProjectPoint reduces a measured point, in the frame's coordinates, to a radius and
 * height on one meridian. It then picks the nearest meridian point among the real roots of a cubic
 * from SolveCubic. The normal comes from the surface gradient there, flipped for negative focal
 * lengths and then by the inherited inward-normal setting.
 */
using System;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>
    /// A paraboloid of revolution with its focus at the frame origin (as the fits set it), opening
    /// along +Z: the vertex is at (0, 0, -FocalLength) and z + FocalLength = r^2 / (4 FocalLength).
    /// The normal points away from the focus side.
    /// </summary>
    [Serializable]
    public class Paraboloid : GeometryBase, IDirection, IRay, ILength, IPointReducible
    {
        public double FocalLength { get; set; }

        /// <summary>Height of the dish (extent along the axis), used for display and extraction.</summary>
        public double Length { get; set; }

        public Paraboloid()
        {
        }

        /// <summary>
        /// Length stays 0 here; only the frame and focal length are set.
        /// </summary>
        public Paraboloid(NTransform frame, double focalLength) : base(frame)
        {
            FocalLength = focalLength;
        }

        public Paraboloid(Paraboloid source) : base(source)
        {
            FocalLength = source?.FocalLength ?? 0.0;
            Length = source?.Length ?? 0.0;
        }

        /// <summary>
        /// The cast holds because the inherited clone keeps the runtime type, and MemberwiseClone
        /// copies the double fields with it.
        /// </summary>
        public new Paraboloid MakeCopy()
        {
            return (Paraboloid)MakeCopyOfThis();
        }

        public override void Set(GeometryBase source)
        {
            base.Set(source);
            if (source is Paraboloid p)
            {
                FocalLength = p.FocalLength;
                Length = p.Length;
            }
        }

        /// <summary>Sets the focus, the opening direction and the focal length.</summary>
        public void Set(NVector focalPoint, NUnitVector direction, double focalLength)
        {
            // Length is left unchanged.
            Frame.SetOriginAndZAxis(focalPoint, direction);
            FocalLength = focalLength;
        }

        public Ray GetRay()
        {
            // The ray starts at the focus, not at the vertex, which sits at local z =
            // -FocalLength.
            return new Ray(GetOrigin(), GetAxis(), Length);
        }

        public NVector GetReduciblePoint()
        {
            return GetOrigin();
        }

        public override PointAndNormal ProjectPoint(NVector measuredPt)
        {
            // Guards the divisions by f below; a zero focal length leaves no surface to project
            // onto.
            if (Math.Abs(FocalLength) < 1e-300) return null;
            var local = !Frame * measuredPt;
            double r = Math.Sqrt(local.x * local.x + local.y * local.y);
            // On the axis every radial direction is equally near, so the frame's +X is used.
            double ux = 1.0, uy = 0.0;
            if (r > 1e-15)
            {
                ux = local.x / r;
                uy = local.y / r;
            }
            // z is measured from the vertex, so the meridian reads z = s^2/(4f).
            double f = FocalLength, z = local.z + f;
            // stationary points of the distance along the meridian z = s^2/(4f) (s signed radius):
            // s^3 / (8 f^2) + s (1 - z / (2 f)) - r = 0
            double best = double.NaN, bestD = double.MaxValue;
            // Negative roots give points on the opposite side of the axis. Example with f = 1 and
            // the point at local (0, 0, 3): r = 0 and z = 4, so the roots are 0 and ±2.83. Their
            // squared distances are 16 and 12, so a root ±2.83 wins; ties keep the earlier root.
            foreach (var s in SolveCubic(1.0 / (8 * f * f), 0.0, 1.0 - z / (2 * f), -r))
            {
                double zs = s * s / (4 * f);
                double d = (s - r) * (s - r) + (zs - z) * (zs - z);
                if (d < bestD)
                {
                    bestD = d;
                    best = s;
                }
            }
            // NaN remains when the cubic yields no real root or every distance is NaN.
            if (double.IsNaN(best)) return null;
            // Converts the vertex-based height back to frame z.
            double pz = best * best / (4 * f) - f;
            var pt = Frame * new NVector(ux * best, uy * best, pz);
            // gradient of r^2/(4f) - z: (s / (2f), -1) in (radial, axial)
            double gr = best / (2 * f), gz = -1.0;
            // For negative f the surface opens along -Z, and reversing the gradient keeps the
            // normal off the focus side. Example with f = 1 at the vertex: s = 0 gives (0, 0, -1).
            if (f < 0) { gr = -gr; gz = -gz; }
            var n = Frame * new NUnitVector(ux * gr, uy * gr, gz);
            return new PointAndNormal(pt, Oriented(n));
        }

        /// <summary>Real roots of a x^3 + b x^2 + c x + d.</summary>
        internal static double[] SolveCubic(double a, double b, double c, double d)
        {
            // A negligible leading term falls back to the quadratic, then to the linear case. All
            // terms negligible, or a negative quadratic discriminant, gives no roots.
            if (Math.Abs(a) < 1e-300)
            {
                if (Math.Abs(b) < 1e-300)
                    return Math.Abs(c) < 1e-300 ? new double[0] : new[] { -d / c };
                double disc2 = c * c - 4 * b * d;
                if (disc2 < 0) return new double[0];
                double sq = Math.Sqrt(disc2);
                return new[] { (-c + sq) / (2 * b), (-c - sq) / (2 * b) };
            }
            // Substituting x = t + shift gives the depressed cubic t^3 + p t + q = 0.
            double p = (3 * a * c - b * b) / (3 * a * a);
            double q = (2 * b * b * b - 9 * a * b * c + 27 * a * a * d) / (27 * a * a * a);
            double shift = -b / (3 * a);
            double disc = q * q / 4 + p * p * p / 27;
            // A positive discriminant means one real root, found by Cardano's formula.
            if (disc > 0)
            {
                double sq = Math.Sqrt(disc);
                return new[] { Cbrt(-q / 2 + sq) + Cbrt(-q / 2 - sq) + shift };
            }
            // With p near zero and a non-positive discriminant, q is near zero as well, so there
            // is a triple root.
            if (Math.Abs(p) < 1e-300)
                return new[] { Cbrt(-q) + shift };
            double m = 2 * Math.Sqrt(-p / 3);
            // Otherwise the trigonometric form gives three real roots. The argument is clamped to
            // [-1, 1] so rounding cannot make Acos return NaN.
            double arg = Math.Max(-1.0, Math.Min(1.0, 3 * q / (p * m)));
            double theta = Math.Acos(arg) / 3;
            return new[]
            {
                m * Math.Cos(theta) + shift,
                m * Math.Cos(theta - 2 * Math.PI / 3) + shift,
                m * Math.Cos(theta - 4 * Math.PI / 3) + shift,
            };
        }

        private static double Cbrt(double x)
        {
            // Math.Pow returns NaN for a negative base, so the sign is taken off and put back.
            return x < 0 ? -Math.Pow(-x, 1.0 / 3.0) : Math.Pow(x, 1.0 / 3.0);
        }

        public override double? GetSize()
        {
            // The focal length is returned with its sign, so GetDifferenceScore compares signed
            // values.
            return FocalLength;
        }

        public override bool ValidateGeometry()
        {
            // Length is not checked.
            return base.ValidateGeometry() && Math.Abs(FocalLength) > 0 && !double.IsNaN(FocalLength);
        }

        protected override void QuantizeSizes(double step)
        {
            FocalLength = Q(FocalLength, step);
            Length = Q(Length, step);
        }

        public override void ScaleLength(double s)
        {
            base.ScaleLength(s);
            FocalLength *= s;
            Length *= s;
        }

        public override bool IsEqualWithinTolerance(GeometryBase geom, double linearTolerance = 1E-14, double angleToleranceDeg = 1E-14,
                                                    bool treatOppositeDirectionAsEqual = false)
        {
            // Direction is compared strictly, because a reversed paraboloid opens the other way
            // and is a different surface.
            return geom is Paraboloid p && Near(FocalLength, p.FocalLength, linearTolerance) &&
                   base.IsEqualWithinTolerance(geom, linearTolerance, angleToleranceDeg, false);
        }

        public override void SetWithRandomData()
        {
            base.SetWithRandomData();
            FocalLength = RandomSize();
            Length = RandomSize();
        }
    }
}
