/*
 * Holds summary statistics for a set of fit errors: RMS, average, maximum and count. An instance
 * is filled by copying another instance or by reducing a sequence of errors, and Convert returns a
 * rescaled copy expressed in a different length unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;

namespace GARSALIA.Fitting
{
    /// <summary>
    /// Used to describe how well a function fits an observed collection of error points.
    /// </summary>
    [Serializable]
    public class FitResults
    {
        public double Rms { get; set; }
        public double Avg { get; set; }
        public double Max { get; set; }
        public int Count { get; set; }

        public FitResults()
        {
        }

        public FitResults(FitResults source)
        {
            // Copies every field from source, so later changes to either object do not affect the
            // other.
            Set(source);
        }

        public FitResults(IEnumerable<double> errors)
        {
            Set(errors);
        }

        public void Set(FitResults source)
        {
            Rms = source.Rms;
            Avg = source.Avg;
            Max = source.Max;
            Count = source.Count;
        }

        public void Set(IEnumerable<double> errors)
        {
            // convert for multiple enumerations
            var errs = errors?.ToArray();
            // Null and empty input both reset every statistic to zero, so Count 0 is what tells an
            // empty set apart from a perfect fit.
            if (errs == null || !errs.Any())
            {
                Count = 0;
                Rms = Avg = Max = 0.0;
            }
            else
            {
                Rms = errs.RMS();
                Avg = errs.Avg();
                Max = errs.MaxAbs();
                Count = errs.Count();
            }
        }

        public FitResults Convert(UnitOfLength.UnitType from, UnitOfLength.UnitType to)
        {
            // The work is done on a copy, so this instance is never changed; when the units match,
            // that copy is returned unscaled.
            var res = new FitResults(this);
            if (from == to)
                return res;

            // get the conversion factor
            var factor = UnitOfLength.GetConversionFactor(from, to);

            // scale all the results
            res.ScaleLength(factor);
            return res;
        }

        public FitResults Convert(UnitsProfile from, UnitsProfile to)
        {
            // Only the length units of the two profiles affect the result.
            return Convert(from.LengthUnits, to.LengthUnits);
        }

        /// <summary>
        /// Count is left alone because it is a number of values, not a length; with s = 2, an Rms
        /// of 0.5 becomes 1.0.
        /// </summary>
        public void ScaleLength(double s)
        {
            Rms *= s;
            Avg *= s;
            Max *= s;
        }

        public override string ToString()
        {
            return $"Max: {Max}, Avg: {Avg}, RMS: {Rms}, Count {Count}";
        }
    }
}
