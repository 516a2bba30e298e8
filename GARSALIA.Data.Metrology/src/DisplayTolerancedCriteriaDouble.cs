/*
 * Turns a TolerancedCriteriaDouble into display strings for its nominal, actual, delta, tolerances
 * and amount out, and ToString joins them into one line. Each string is rounded and fixed to the
 * decimal count that DecimalsDisplayed returns. That count is the unitless one in the base class
 * and the length or angle one in the two subclasses. Every property returns an empty string when
 * Value, its Criteria or its Tolerance is missing, instead of throwing.
 */
using GARSALIA.Core;
using System;

namespace GARSALIA.Data.Metrology
{
	public abstract class DisplayTolerancedCriteriaDouble : DisplayTypeBase
	{
		public TolerancedCriteriaDouble Value;
		
		protected DisplayTolerancedCriteriaDouble(IDisplayFormatter displayFormatter) : base(displayFormatter)
		{
		}

		//TolerancedCriteriaDoubleHelpers - Begin
		public Criteria.Type Tag => Value?.Criteria?.Tag ?? default;
		public string Name => Value?.Criteria?.Name;

		public string DisplayNominal
		{
			get
			{
				if (Value?.Criteria?.Nominal != null)
				{
					return GetFormattedString(Value.Criteria.Nominal.Value, DecimalsDisplayed, DisplayFormatter.RoundingMode);
				}
				return string.Empty;
			}
		}

		public string DisplayActual
		{
			get
			{
				if (Value?.Criteria?.Actual != null)
				{
					return GetFormattedString(Value.Criteria.Actual.Value, DecimalsDisplayed, DisplayFormatter.RoundingMode);
				}
				return string.Empty;
			}
		}

		public string DisplayDelta
		{
			get
			{
				if (Value?.Criteria?.Delta != null)
				{
					return GetFormattedString(Value.Criteria.Delta.Value, DecimalsDisplayed, DisplayFormatter.RoundingMode);
				}
				return string.Empty;
			}
		}

		public string DisplayHighTol
		{
			get
			{
				// The high tolerance is shown only when UseHigh is true; otherwise the result is
				// empty even if HighTol holds a number. The low tolerance below follows the same
				// rule with UseLow.
				if (Value?.Tolerance?.UseHigh == true)
				{
					return GetFormattedString(Value.Tolerance.HighTol, DecimalsDisplayed, DisplayFormatter.RoundingMode);
				}
				return string.Empty;
			}
		}

		public string DisplayLowTol
		{
			get
			{
				if (Value?.Tolerance?.UseLow == true)
				{
					return GetFormattedString(Value.Tolerance.LowTol, DecimalsDisplayed, DisplayFormatter.RoundingMode);
				}
				return string.Empty;
			}
		}

		public string DisplayAmountOut
		{
			get
			{
				// Both a missing result and a WithinTol result give an empty string. So only an
				// out-of-tolerance result shows its AmountOut, and it uses the same decimals as
				// the other fields.
				if (this.Value?.ToleranceResult?.Result == null)
				{
					return "";
				}
				else if (Value.ToleranceResult.Result == ToleranceDouble.TolResult.WithinTol) //no out amount
				{
					return string.Empty;
				}
				return GetFormattedString(Value.ToleranceResult.AmountOut, DecimalsDisplayed, DisplayFormatter.RoundingMode);
			}
		}

		//TolerancedCriteriaDoubleHelpers - End

		public override string ToString()
		{
			return $"Tag: {Tag}:  Nominal {DisplayNominal}, Actual {DisplayActual}, Delta {DisplayDelta}, HighTol {DisplayHighTol}, LowTol {DisplayLowTol}, AmtOut {DisplayAmountOut}";
		}

		/// <summary>
		/// Overriding this one property changes the precision of every Display property at once;
		/// for example, with 3 decimals a nominal of 12.0 shows as "12.000".
		/// </summary>
		public virtual int DecimalsDisplayed => DisplayFormatter.UnitlessDecimalsDisplayed;
	}

	public class DisplayTolerancedCriteriaLength : DisplayTolerancedCriteriaDouble
	{
		public DisplayTolerancedCriteriaLength(IDisplayFormatter displayFormatter) : base(displayFormatter)
		{
		}

		public override int DecimalsDisplayed => DisplayFormatter.LengthDecimalsDisplayed;
	}

	public class DisplayTolerancedCriteriaAngle : DisplayTolerancedCriteriaDouble
	{
		public DisplayTolerancedCriteriaAngle(IDisplayFormatter displayFormatter) : base(displayFormatter)
		{
		}

		public override int DecimalsDisplayed => DisplayFormatter.AngleDecimalsDisplayed;
	}
}
