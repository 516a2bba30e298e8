/*
 * Installs the math provider factory once, from the static constructor, and gives the fit tests
 * shared helpers for frames, mapped points, angles and evenly spaced samples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Optimization;
using GARSALIA.Optimization.ExtremeOptimizationMathProvider;

namespace Fitting.Tests
{
    /// <summary>Installs the math provider, as the program's start does, and builds test points.</summary>
    static class TestMath
    {
        static TestMath()
        {
            GarsaliaOptimizationMathProviderFactoryInstance.Instance = new MathProviderFactoryExtremeOptimization();
        }

        /// <summary>
        /// Empty: calling it from a test constructor is what triggers the static constructor above.
        /// </summary>
        public static void Install() { }

        /// <summary>A frame at (x, y, z) rotated by rx, ry, rz degrees.</summary>
        public static NTransform Frame(double x, double y, double z, double rx, double ry, double rz)
        {
            var t = new NTransform();
            t.Set(x, y, z, rx, ry, rz);
            return t;
        }

        public static NVector Local(NTransform frame, double x, double y, double z)
        {
            return frame * new NVector(x, y, z);
        }

        public static double AngleDeg(NVector a, NVector b)
        {
            // The absolute dot product folds opposite directions onto parallel, giving 0 to 90
            // degrees; Min keeps rounding above 1 out of Acos.
            double c = Math.Abs(a.Dot(b)) / (a.Length() * b.Length());
            return Math.Acos(Math.Min(1.0, c)) * 180.0 / Math.PI;
        }

        public static IEnumerable<double> Steps(int count, double from, double to)
        {
            // Both ends are included: Steps(3, -10, 15) gives -10, 2.5, 15.
            return Enumerable.Range(0, count).Select(i => from + (to - from) * i / (count - 1));
        }
    }
}
