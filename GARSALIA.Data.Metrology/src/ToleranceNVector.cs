/*
 * Holds four independent tolerances, for X, Y, Z and the vector's magnitude, and applies them to a
 * tested vector. Copies are made by setting values into each instance's own ToleranceDouble
 * objects. Scaling and unit conversion act on all four tolerances alike.
 */
using GARSALIA.Core;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Nominal vector and tolerance to use in comparative analysis and reporting
    /// </summary>
    [Serializable()]
    public class ToleranceNVector
    {
        public ToleranceDouble XTol { get; set; } = new ToleranceDouble();
        public ToleranceDouble YTol { get; set; } = new ToleranceDouble();
        public ToleranceDouble ZTol { get; set; } = new ToleranceDouble();
        public ToleranceDouble MagTol { get; set; } = new ToleranceDouble();

        public ToleranceNVector() { }

        /// <summary>
        /// Applies the same symmetric limit to each axis and to the magnitude.
        /// </summary>
        public ToleranceNVector(double uniformTol)
        {
            XTol.SetSymmetric(uniformTol);
            YTol.SetSymmetric(uniformTol);
            ZTol.SetSymmetric(uniformTol);
            MagTol.SetSymmetric(uniformTol);
        }

        /// <summary>
        /// The property initializers run first, so Set copies values into fresh instances instead
        /// of sharing the source's objects.
        /// </summary>
        public ToleranceNVector(ToleranceNVector source)
        {
            Set(source);
        }

        public void Set(ToleranceNVector source)
        {
            XTol.Set(source.XTol);
            YTol.Set(source.YTol);
            ZTol.Set(source.ZTol);
            MagTol.Set(source.MagTol);
        }

        public bool IsActive()
        {
            if (XTol.IsActive()) return (true);
            if (YTol.IsActive()) return (true);
            if (ZTol.IsActive()) return (true);
            if (MagTol.IsActive()) return (true);
            return (false);
        }

        /// <summary>
        /// Stops at the first component that fails. The magnitude uses testMag when supplied;
        /// otherwise it uses the vector's length.
        /// </summary>
        public bool IsOutsideTolerance(NVector test, double? testMag)
        {
            if (XTol.IsOutsideTolerance(test.x)) return (true);
            if (YTol.IsOutsideTolerance(test.y)) return (true);
            if (ZTol.IsOutsideTolerance(test.z)) return (true);
            var testVal = testMag ?? test.Length();
            if (MagTol.IsOutsideTolerance(testVal)) return (true);
            return (false);
        }
        /// <summary>
        /// Evaluates all four components without stopping early, filling results and amtOut in the
        /// order X, Y, Z, magnitude. It returns true if any result is not WithinTol.
        /// </summary>
        public bool IsOutsideTolerance(NVector test, double? testMag, out ToleranceDouble.TolResult[] results, out double[] amtOut)
        {
            results = new ToleranceDouble.TolResult[4];
            amtOut = new double[4];
            results[0] = XTol.IsOutsideTolerance(test.x, ref amtOut[0]);
            results[1] = YTol.IsOutsideTolerance(test.y, ref amtOut[1]);
            results[2] = ZTol.IsOutsideTolerance(test.z, ref amtOut[2]);
            var testVal = testMag ?? test.Length();
            results[3] = MagTol.IsOutsideTolerance(testVal, ref amtOut[3]);

            return results.Any(tolResult => tolResult != ToleranceDouble.TolResult.WithinTol);
        }
        public void Scale(double s)
        {
            XTol.Scale(s);
            YTol.Scale(s);
            ZTol.Scale(s);
            MagTol.Scale(s);
        }

        /// <summary>
        /// Always returns a new copy, unscaled when the units match, so the original is never
        /// changed. The UnitsProfile overload looks only at length units.
        /// </summary>
        public ToleranceNVector Convert(UnitOfLength.UnitType from, UnitOfLength.UnitType to)
        {
            ToleranceNVector newTol = new ToleranceNVector(this);
            if (from == to) return (newTol);
            double factor = UnitOfLength.GetConversionFactor(from, to);
            newTol.Scale(factor);
            return (newTol);
        }
        public ToleranceNVector Convert(UnitsProfile from, UnitsProfile to)
        {
            return Convert(from.LengthUnits, to.LengthUnits);
        }
    }
}
