/*
 * Extends a length criterion with a GDT check definition and its evaluated results. It exposes
 * pass state, error text, tolerance limits and amount out as read-only views over them, which
 * answer null when Results or the needed part of Check is missing.
 */
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class CriteriaGDT : CriteriaLength
    {
        public GDTResults Results = null;
        public GDTCheckToy Check = null;

        public CriteriaGDT() : base()
        {

        }

        /// <summary>
        /// Results is copied through MakeCopy while Check is assigned, so the copy and the source
        /// share one check object.
        /// </summary>
        public CriteriaGDT(CriteriaGDT rhs) : base(rhs)
        {
            Results = rhs?.Results?.MakeCopy(); //this needs to be null safe because the GUI sometimes calls this when thr critria isn't "evaluated"
            Check = rhs.Check;
        }

        /// <summary>
        /// Pass gives true and Fail gives false; any other status, or no Results at all, gives
        /// null.
        /// </summary>
        public bool? DidPass
        {
            get
            {
                switch (Results?.OverallStatus)
                {
                    case GDTResults.Status.Pass:
                        return true;
                    case GDTResults.Status.Fail:
                        return false;
                }
                return null;
            }
        }

        public string ErrorMessages
        {
            get
            {
                return Results?.ErrorMessages;
            }
        }

        /// <summary>
        /// For checks other than a dimension check, the results' allowed tolerance is used. For a
        /// limit tolerance the Low bound is returned, and for a plus/minus tolerance the Minus
        /// value; limits 9.95 and 10.05 give 9.95.
        /// </summary>
        public double? LowTolerance
        {
            get
            {
                if (!(Check is GDTCheckDimensionToy dimToy))
                {
                    return Results?.AllowedTolerance;
                }
                switch (dimToy.Tolerance)
                {
                    case GDTDimensionTolLimit tolLimit:
                        return tolLimit.Low;
                    case GDTDimensionTolPlusMinusNoNominal tolPlusMinus:
                        return tolPlusMinus.Minus;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Mirrors LowTolerance but has no fallback to Results, so non-dimension checks give null.
        /// </summary>
        public double? HighTolerance
        {
            get
            {
                if (!(Check is GDTCheckDimensionToy dimToy))
                {
                    return null;
                }
                switch (dimToy.Tolerance)
                {
                    case GDTDimensionTolLimit tolLimit:
                        return tolLimit.High;
                    case GDTDimensionTolPlusMinusNoNominal tolPlusMinus:
                        return tolPlusMinus.Plus;
                    default:
                        return null;
                }
            }
        }

        //the non-acceptable amount out of tolerance.
        public double? AmountOut
        {
            get
            {
                return Results?.AmountOut;
            }
        }

        /// <summary>
        /// After the CriteriaDouble comparison only Check is compared, using ==; Results take no
        /// part.
        /// </summary>
        protected override bool IsEqual(Criteria obj)
        {
            if (!(obj is CriteriaGDT gdtEntry))
            {
                return false;
            }
            if (!base.IsEqual(obj))
            {
                return false;
            }

            return Check == gdtEntry.Check;
        }
    }
}
