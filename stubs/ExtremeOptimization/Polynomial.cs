// Stand-in for Extreme Optimization's Extreme.Mathematics.Curves.Polynomial (commercial library,
// not available here): roots come from MathNet.Numerics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Extreme.Mathematics.Curves
{
    public class Polynomial
    {
        private readonly double[] coefficients;

        /// <summary>Coefficients from the constant term up to the highest power.</summary>
        public Polynomial(IList<double> coefficients)
        {
            this.coefficients = coefficients.ToArray();
        }

        /// <summary>The real roots, in ascending order.</summary>
        public double[] FindRoots()
        {
            int degree = coefficients.Length - 1;
            while (degree > 0 && coefficients[degree] == 0)
            {
                degree--;
            }
            if (degree < 1)
            {
                return new double[0];
            }
            var roots = MathNet.Numerics.FindRoots.Polynomial(coefficients.Take(degree + 1).ToArray());
            return roots.Where(r => Math.Abs(r.Imaginary) <= 1e-9 * Math.Max(1.0, Math.Abs(r.Real)))
                        .Select(r => r.Real).OrderBy(r => r).ToArray();
        }
    }
}
