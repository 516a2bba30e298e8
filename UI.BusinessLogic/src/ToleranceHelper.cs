using System;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;

namespace UI.BusinessLogic
{
    /// <summary>
    /// Helper for working with tolerances and tolerance strings
    /// </summary>
    public static class ToleranceHelper
    {
        /// <summary>
        /// Gets an (existing) tolerance item, create one if none exist. 
        /// /// </summary>
        /// <param name="criteriaProvider"></param>
        /// <param name="tag"></param>
        /// <param name="tolValue">Needed if a new tolerance is to be created, leave null if tolerance definition is undefined.</param>
        /// <returns></returns>
        public static ToleranceDouble GetOrCreateTolerance(ITolerancedCriteriaSet criteriaProvider, Criteria.Type tag, double? tolValue = null)
        {
            // A tolerance that already exists is returned unchanged and tolValue is ignored.
            ToleranceDouble tolerance = criteriaProvider.CriteriaTolerances.Find(tag)?.Tolerance;

            if (tolerance != null) return tolerance;
            
            // using null is what allows headers to have default values of -inf/+inf
            tolerance = tolValue.HasValue ? new ToleranceDouble(tolValue.Value) : new ToleranceDouble() { UseHigh = false, UseLow = false };
            
            criteriaProvider.CriteriaTolerances.SetOrAdd(new ToleranceItem(tag, tolerance));

            // The tolerance is fetched again after SetOrAdd, so the caller gets the instance that
            // is actually held in the collection.
            return criteriaProvider.CriteriaTolerances.Find(tag).Tolerance;
        }

        /// <summary>
        /// Helper method to check if a value is greater then (+/-) the given tolerance.
        /// e.g. value - 0.0001 > tolerance, tolerance = 0 value = -0.001, return true
        /// Simple convinent method that creates a ToleranceDouble object. bools always set to true
        /// (or should be used to get the "IsOutsideTolerance" property off datapoint diffs etc.)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static bool IsOutsideTolerance(double value, double tolerance)
        {
            ToleranceDouble temp = new ToleranceDouble();
            // The sign of the tolerance is dropped, so -0.1 and 0.1 both give the band -0.1 to
            // +0.1.
            tolerance = Math.Abs(tolerance);
            temp.HighTol = tolerance;
            temp.UseHigh = true;
            temp.LowTol = -tolerance;
            temp.UseLow = true;
            return temp.IsOutsideTolerance(value);
        }

        /// <summary>
        /// Creates a tolerance string (e.g. for TolVal column header).
        ///
        /// The underlying tolerance has a string version.
        /// </summary>
        /// <param name="useHigh"></param>
        /// <param name="useLow"></param>
        /// <param name="highTolString">Tolerance string of High tolerance as displayed, NOT the tolerance value.</param>
        /// <param name="lowTolString">Tolerance string of Low tolerance as displayed, NOT the tolerance value.</param>
        /// <param name="highTol">High tolerance value</param>
        /// <param name="lowTol">Low tolerance value</param>
        /// <param name="allowLowTolerance"></param>
        /// <param name="representsMultipleValues"></param>
        /// <returns></returns>
        public static string GetToleranceString(bool useHigh, bool useLow,
            string highTolString, string lowTolString,
            double? highTol, double? lowTol,
            bool allowLowTolerance, bool representsMultipleValues = false)
        {
            if (representsMultipleValues)
            {
                // The multiple-values check comes first, so it overrides every other input.
                return DisplayProperties.DisplayProperty.MultipleWatermark;
            }

            if (highTol == null || lowTol == null)
            {
                // A missing value wins over the use flags, so this appears even when both flags
                // are false.
                return "-∞ / +∞";
            }

            // If neither high nor low tolerance is used, return no tolerance text.
            if (!useHigh && !useLow)
            {
                return DisplayTypeBase.NullText;
            }

            // Only positive values get a "+" prefix, because a negative display string already
            // carries its own sign.
            string highTolStr = highTol > 0 ? ("+" + highTolString) : highTolString ?? String.Empty;
            string lowTolStr = lowTol > 0 ? ("+" + lowTolString) : lowTolString ?? String.Empty;

            // Display different tolerance text depending on if low tolerance is allowed at all.
            if (useHigh && !useLow)
            {
                // When low tolerance isn't allowed, only the raw high string is shown, without a
                // "+" prefix.
                return allowLowTolerance ? String.Format("-∞ / {0}", highTolStr) : highTolString ?? String.Empty;
            }
            else
            {
                if (useHigh)
                {
                    // Symmetrical
                    if ((highTol).IsEqualWithinTolerance(-1 * lowTol))
                    {
                        return String.Format("± {0}", highTolString);
                    }
                    // High/Low equal to low tolerance
                    else if ((highTol).IsEqualWithinTolerance((lowTol)))
                    {
                        return String.Format("{0} / {0}", lowTolStr);
                    }
                    // High always equal to plus unit, low adapts
                    else
                    {
                        // The low value is shown first, for example "-0.02 / +0.05".
                        return String.Format("{0} / {1}", lowTolStr, highTolStr);
                    }
                }
                else
                {
                    // Only the low limit is in use, so the upper side is shown as unbounded.
                    return String.Format("{0} / +∞", lowTolStr);
                }
            }
        }

        /// <summary>
        /// Creates a tolerance string out of the display tolerance (via the header used and an arbitrary measurement).
        /// Used for TolVal column header.
        /// </summary>
        /// <param name="useHigh"></param>
        /// <param name="useLow"></param>
        /// <param name="dispTol"></param>
        /// <param name="representsMultipleValues"></param>
        /// <returns></returns>
        public static string GetToleranceString(bool useHigh, bool useLow, DisplayTolerancedCriteriaDouble dispTol, bool representsMultipleValues)
        {
            return GetToleranceString(useHigh, useLow, dispTol.DisplayHighTol, dispTol.DisplayLowTol,
                dispTol.Value.Tolerance?.HighTol, dispTol.Value.Tolerance?.LowTol, Criteria.AllowLowTolerance(dispTol.Tag), representsMultipleValues);
        }
    }
}
