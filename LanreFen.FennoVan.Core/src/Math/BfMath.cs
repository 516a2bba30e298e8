/*
 * Gathers the math helpers in one class. Most members forward straight to System.Math. Acos clamps
 * its input, and the IsZero and Equals overloads compare against an absolute tolerance, 1e-9
 * unless one is given.
 */
using System;

namespace LanreFen.FennoVan.Core.Math
{
    /// <summary>
    /// Math helpers used throughout FennoVan: thin wrappers over System.Math plus
    /// tolerance-based comparisons (default tolerance 1e-9).
    /// </summary>
    public static class BfMath
    {
        public const double Pi = System.Math.PI;
        /// <summary>
        /// Absolute, not relative: differences below 1e-9 count as zero whatever the size of the
        /// values compared.
        /// </summary>
        public const double Tolerance = 1e-9;

        public static double Min(double a, double b) => System.Math.Min(a, b);
        public static double Min(double a, double b, double c) => System.Math.Min(a, System.Math.Min(b, c));
        public static double Min(double a, double b, double c, double d) => System.Math.Min(System.Math.Min(a, b), System.Math.Min(c, d));
        public static int Min(int a, int b) => System.Math.Min(a, b);
        public static double Max(double a, double b) => System.Math.Max(a, b);
        public static double Max(double a, double b, double c) => System.Math.Max(a, System.Math.Max(b, c));
        public static double Max(double a, double b, double c, double d) => System.Math.Max(System.Math.Max(a, b), System.Math.Max(c, d));
        public static int Max(int a, int b) => System.Math.Max(a, b);

        public static double Sin(double a) => System.Math.Sin(a);
        public static double Cos(double a) => System.Math.Cos(a);
        public static double Atan(double a) => System.Math.Atan(a);
        public static double Atan2(double y, double x) => System.Math.Atan2(y, x);
        // Clamped so that rounding just beyond +-1 gives 0 or pi instead of NaN.
        public static double Acos(double a) => System.Math.Acos(System.Math.Max(-1d, System.Math.Min(1d, a)));
        public static double Abs(double a) => System.Math.Abs(a);
        public static int Abs(int a) => System.Math.Abs(a);
        public static double Sqrt(double a) => System.Math.Sqrt(a);
        public static double Pow(double a, double b) => System.Math.Pow(a, b);
        public static double Log(double a, double newBase) => System.Math.Log(a, newBase);
        /// <summary>
        /// System.Math.Round rounds midpoints to even by default, so Round(0.125, 2) gives 0.12.
        /// </summary>
        public static double Round(double a, int digits) => System.Math.Round(a, digits);
        /// <summary>
        /// System.Math.Sign throws ArithmeticException for NaN.
        /// </summary>
        public static int Sign(double a) => System.Math.Sign(a);

        /// <summary>Degrees to radians.</summary>
        public static double D2R(double degrees) => degrees * Pi / 180d;
        /// <summary>Radians to degrees.</summary>
        public static double R2D(double radians) => radians * 180d / Pi;

        /// <summary>
        /// The comparison is strict: IsZero(1e-9) is false, IsZero(9e-10) is true.
        /// </summary>
        public static bool IsZero(double a) => System.Math.Abs(a) < Tolerance;
        public static bool IsZero(double a, double tolerance) => System.Math.Abs(a) < tolerance;
        /// <summary>
        /// Equals(1.0, 1.0 + 1e-10) is true. Because the tolerance is absolute, 1e6 and 1e6 + 1e-8
        /// also count as equal, and any two values below 1e-9 in size equal each other.
        /// </summary>
        public static bool Equals(double a, double b) => System.Math.Abs(a - b) < Tolerance;
        public static bool Equals(double a, double b, double tolerance) => System.Math.Abs(a - b) < tolerance;
    }
}
