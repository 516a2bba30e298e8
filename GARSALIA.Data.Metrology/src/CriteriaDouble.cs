/*
 * Holds a scalar criterion as optional nominal, actual and delta values, plus a flag recording
 * that the nominal came from an override. ComputeDelta derives delta as actual minus nominal, and
 * OverrideNominal replaces the nominal and recomputes delta. Scale, SetDataOnly and IsEqual extend
 * the base-class chains with these values.
 */
using GARSALIA.Core;
using System;
using System.Diagnostics;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    [DebuggerDisplay("Tag: {Tag}, Name: {Name}, Actual: {Actual}, Nominal: {Nominal}, Delta: {Delta}")]
    public abstract class CriteriaDouble : Criteria
    {
        public double? Nominal = null;
        public double? Actual = null;
        public double? Delta = null;
        /// <summary>
        /// Set to true only by OverrideNominal here; it is copied by Set and SetDataOnly and takes
        /// part in equality.
        /// </summary>
        public bool NominalOverridden = false;

        #region constructor

        public CriteriaDouble()
        {
        }

        public CriteriaDouble(CriteriaDouble source)
        {
            Set(source);
        }

        #endregion constructor

        public void Set(CriteriaDouble source)
        {
            base.Set(source);
            Nominal = source.Nominal;
            Actual = source.Actual;
            Delta = source.Delta;
            NominalOverridden = source.NominalOverridden;
        }

        public override void SetDataOnly(Criteria source)
        {
            base.SetDataOnly(source);

            if (!(source is CriteriaDouble src)) return;
            Nominal = src.Nominal;
            Actual = src.Actual;
            Delta = src.Delta;
            NominalOverridden = src.NominalOverridden;
        }

        /// <summary>
        /// Delta is scaled along with the others, which keeps it equal to Actual minus Nominal.
        /// With Nominal 2, Actual 2.1 and s 10, Delta 0.1 becomes 1, and 21 minus 20 is also 1.
        /// </summary>
        public override void Scale(double s)
        {
            base.Scale(s);
            if (Nominal != null) Nominal *= s;
            if (Actual != null) Actual *= s;
            if (Delta != null) Delta *= s;
        }

        /// <summary>
        /// A missing nominal or actual clears Delta rather than leaving a stale value.
        /// </summary>
        public override bool ComputeDelta()
        {
            if ((Nominal == null) || (Actual == null))
            {
                Delta = null;
                return false;
            }
            Delta = Actual - Nominal;
            return true;
        }

        /// <summary>
        /// Items for another tag are ignored without error. Otherwise the nominal is taken, the
        /// flag is set and Delta is recomputed against the current Actual.
        /// </summary>
        public void OverrideNominal(NominalOverrideItem itm)
        {
            if (itm.Tag != Tag)
            {
                return;
            }
            Nominal = itm.Nominal;
            NominalOverridden = true;
            ComputeDelta();
        }

        protected override bool IsEqual(Criteria obj)
        {
            if (!(obj is CriteriaDouble dblEntry))
            {
                return false;
            }
            if (!base.IsEqual(obj))
            {
                return false;
            }

            return ((dblEntry.Actual.IsEqualWithinTolerance(Actual)) &&
                    (dblEntry.Nominal.IsEqualWithinTolerance(Nominal)) &&
                    (dblEntry.Delta.IsEqualWithinTolerance(Delta)) &&
                    (dblEntry.NominalOverridden == NominalOverridden));
        }
    }
}
