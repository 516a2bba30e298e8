namespace GARSALIA.Core
{
    /// <summary>Numeric helpers on double (this part: comparisons, roots, rounding, angle wrapping).</summary>
    public static partial class DoubleExtensionMethods
    {
        /// <summary>True when the two values differ by at most tol.</summary>
        public static bool IsEqualWithinTolerance(this double a, double b, double tol = 1e-12) => System.Math.Abs(a - b) <= tol;

        /// <summary>Both null, or both set and within tol.</summary>
        public static bool IsEqualWithinTolerance(this double? a, double? b, double tol = 1e-12) =>
            a.HasValue ? b.HasValue && a.Value.IsEqualWithinTolerance(b.Value, tol) : !b.HasValue;

        public static bool IsZeroWithinTolerance(this double v, double tol = 1e-12) => System.Math.Abs(v) <= tol;

        public static double Square(this double v) => v * v;

        public static double Abs(this double v) => System.Math.Abs(v);

        /// <summary>Square root, with negative inputs (rounding noise) giving 0.</summary>
        public static double SafeSqrt(this double v) => v > 0 ? System.Math.Sqrt(v) : 0;

        /// <summary>The value rounded to the nearest multiple of step (0.0001 by default).</summary>
        public static double Quantize(this double v, double step = 1e-4) => step > 0 ? System.Math.Round(v / step) * step : v;

        /// <summary>The angle (degrees) brought into [0, 360).</summary>
        public static double UnwrapAngle360(this double degrees)
        {
            double a = degrees % 360.0;
            return a < 0 ? a + 360.0 : a;
        }

        /// <summary>The angle (degrees) brought into (-180, 180].</summary>
        public static double UnwrapAngle180(this double degrees)
        {
            double a = degrees.UnwrapAngle360();
            return a > 180.0 ? a - 360.0 : a;
        }
    }
}
