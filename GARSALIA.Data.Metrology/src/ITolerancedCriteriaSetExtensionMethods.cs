/*
 * Converts between an ITolerancedCriteriaSet and a standalone TolerancedCriteriaSet. Criteria are
 * taken in a chosen frame and paired with the set's current tolerances, and a set's tolerances can
 * be copied back.
 */
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{

    public static class ITolerancedCriteriaSetExtensionMethods
    {
        public static TolerancedCriteriaSet GetTolerancedCriteriaSetInFrame(this ITolerancedCriteriaSet itcs, NTransform frameOfRef)
        {
            // A null frame, or a null criteria set for that frame, yields null rather than an
            // exception.
            if (frameOfRef == null)
                return null;
            var criteriaSet = itcs.GetCriteriaSetInFrame(frameOfRef);
            if (criteriaSet == null)
                return null;
            return TolerancedCriteriaSet.MakeNew(criteriaSet, itcs.CriteriaTolerances);
        }
        public static void SetTolerancesFromTolerancedCriteriaSet(this ITolerancedCriteriaSet itcs, TolerancedCriteriaSet set)
        {
            itcs.CriteriaTolerances = set.ExtractTolerances();
        }
    }
}
