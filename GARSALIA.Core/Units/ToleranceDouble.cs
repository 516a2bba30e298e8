/*
 * Tests values against a tolerance band whose upper and lower bounds are switched on separately.
 * Every test goes through the private Evaluate, which checks the high bound before the low one and
 * gives the signed distance past the bound that failed. The public test methods only repackage
 * that pair as a bool, a ref value, a bare amount or a ToleranceDoubleResult.
 * ToleranceDoubleHighOnly's one-argument constructor switches on only the upper bound, and the
 * virtual MakeCopy lets a copy keep the subclass type.
 */
using System;

namespace GARSALIA.Core
{
    /// <summary>
    /// A tolerance band on a double: a value passes when it is not above HighTol (if UseHigh)
    /// and not below LowTol (if UseLow). LowTol is a signed bound (e.g. -0.1), not a magnitude.
    /// </summary>
    [Serializable]
    public class ToleranceDouble
    {
        public enum TolResult
        {
            WithinTol,
            AboveHighTol,
            BelowLowTol,
        }

        public double HighTol { get; set; }
        public double LowTol { get; set; }
        public bool UseHigh { get; set; }
        public bool UseLow { get; set; }

        public ToleranceDouble()
        {
        }

        /// <summary>Symmetric band of +/- |tol|.</summary>
        public ToleranceDouble(double tol)
        {
            SetSymmetric(tol);
        }

        public ToleranceDouble(ToleranceDouble source)
        {
            Set(source);
        }

        public void Set(ToleranceDouble source)
        {
            HighTol = source.HighTol;
            LowTol = source.LowTol;
            UseHigh = source.UseHigh;
            UseLow = source.UseLow;
        }

        public void SetSymmetric(double tol)
        {
            // The magnitude is taken first, so a negative argument still gives a bound above zero
            // and one below it: -0.2 becomes +0.2 / -0.2.
            tol = Math.Abs(tol);
            HighTol = tol;
            LowTol = -tol;
            UseHigh = true;
            UseLow = true;
        }

        public void SetHigh(double high)
        {
            HighTol = high;
            UseHigh = true;
        }

        public void SetLow(double low)
        {
            LowTol = low;
            UseLow = true;
        }

        public bool IsActive()
        {
            return UseHigh || UseLow;
        }

        /// <summary>
        /// Bounds that are switched off are scaled too. A negative factor swaps their sides: 0.1 /
        /// -0.1 times -2 gives HighTol -0.2 and LowTol 0.2.
        /// </summary>
        public void Scale(double s)
        {
            HighTol *= s;
            LowTol *= s;
        }

        public virtual ToleranceDouble MakeCopy()
        {
            return new ToleranceDouble(this);
        }

        public bool IsOutsideTolerance(double value)
        {
            // The signed amount is discarded here; only pass or fail is returned.
            return Evaluate(value, out _) != TolResult.WithinTol;
        }

        /// <summary>Result of the test; amountOut gets the signed distance past the broken bound (0 when within).</summary>
        public TolResult IsOutsideTolerance(double value, ref double amountOut)
        {
            return Evaluate(value, out amountOut);
        }

        /// <summary>Signed amount past the bound: positive above HighTol, negative below LowTol, 0 within.</summary>
        public double EvaluateAmountOut(double value)
        {
            Evaluate(value, out double amountOut);
            return amountOut;
        }

        public ToleranceDoubleResult EvaluateTolerance(double value)
        {
            var result = Evaluate(value, out double amountOut);
            return new ToleranceDoubleResult(result, amountOut);
        }

        private TolResult Evaluate(double value, out double amountOut)
        {
            amountOut = 0.0;
            // The high bound is tested first, so a value that breaks both bounds is reported as
            // AboveHighTol. For example, HighTol 0.1 and value 0.25 give 0.15. LowTol -0.1 and
            // value -0.3 give -0.2.
            if (UseHigh && value > HighTol)
            {
                amountOut = value - HighTol;
                return TolResult.AboveHighTol;
            }
            if (UseLow && value < LowTol)
            {
                amountOut = value - LowTol;
                return TolResult.BelowLowTol;
            }
            return TolResult.WithinTol;
        }

        public override string ToString()
        {
            // A bound that is off prints as infinite, so a high-only band of 0.5 shows "-inf /
            // 0.5". The numbers are formatted in the current culture.
            string high = UseHigh ? HighTol.ToString() : "+inf";
            string low = UseLow ? LowTol.ToString() : "-inf";
            return $"{low} / {high}";
        }
    }

    /// <summary>
    /// A tolerance with only an upper bound (e.g. an RMS or error limit).
    /// </summary>
    [Serializable]
    public class ToleranceDoubleHighOnly : ToleranceDouble
    {
        public ToleranceDoubleHighOnly()
        {
        }

        public ToleranceDoubleHighOnly(double high)
        {
            // UseLow is cleared explicitly, and LowTol stays at its default of 0.
            HighTol = high;
            UseHigh = true;
            UseLow = false;
        }

        /// <summary>
        /// The base constructor copies all four fields from source, UseLow included, as they are.
        /// </summary>
        public ToleranceDoubleHighOnly(ToleranceDouble source) : base(source)
        {
        }

        public override ToleranceDouble MakeCopy()
        {
            // The override makes a copy stay a ToleranceDoubleHighOnly rather than a plain
            // ToleranceDouble.
            return new ToleranceDoubleHighOnly(this);
        }
    }

    /// <summary>
    /// The outcome of evaluating a value against a ToleranceDouble.
    /// </summary>
    [Serializable]
    public class ToleranceDoubleResult
    {
        public ToleranceDouble.TolResult Result { get; set; }
        public double AmountOut { get; set; }

        public ToleranceDoubleResult()
        {
        }

        public ToleranceDoubleResult(ToleranceDouble.TolResult result, double amountOut)
        {
            Result = result;
            AmountOut = amountOut;
        }

        public ToleranceDoubleResult MakeCopy()
        {
            return new ToleranceDoubleResult(Result, AmountOut);
        }

        public void Scale(double s)
        {
            AmountOut *= s;
        }

        public override bool Equals(object obj)
        {
            // AmountOut is compared with double.Equals, so two NaN amounts count as equal, unlike
            // with ==.
            return obj is ToleranceDoubleResult other && other.Result == Result && other.AmountOut.Equals(AmountOut);
        }

        public override int GetHashCode()
        {
            // The hash combines the same two fields that Equals compares, so results that are
            // equal hash alike.
            return ((int)Result * 397) ^ AmountOut.GetHashCode();
        }
    }
}
