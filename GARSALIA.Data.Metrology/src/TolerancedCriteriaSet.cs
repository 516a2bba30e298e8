/*
 * Pairs double-valued criteria with their tolerances. MakeNew builds a set from a criteria set and
 * a tolerance set, matching them by tag. Find, SetOrAdd and SetToleranceOnly look entries up by
 * criteria tag. ExtractTolerances goes the other way, collecting the non-null tolerances back into
 * a ToleranceSet.
 */
using GARSALIA.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Length-specific subtype that adds only pass-through constructors.
    /// </summary>
    [Serializable]
    public class TolerancedCriteriaLength : TolerancedCriteriaDouble
    {
        public TolerancedCriteriaLength() : base() { }
        public TolerancedCriteriaLength(TolerancedCriteriaLength source) : base(source) { }

    }

    [Serializable]
    public class TolerancedCriteriaSet
    {
        /// <summary>
        /// Find tolerance if it exists
        /// </summary>
        /// <param name="tag"></param>
        /// <returns>null if not found</returns>
        public TolerancedCriteriaDouble Find(Criteria.Type tag)
        {
            List<TolerancedCriteriaDouble> criteriaList = CriteriaList;
            if (criteriaList == null) return null;
            return criteriaList.FirstOrDefault(criteria => criteria.Criteria.Tag == tag);
        }
        /// <summary>
        /// Stores a copy for a new tag; for an existing tag, it sets the values on the stored
        /// entry.
        /// </summary>
        public void SetOrAdd(TolerancedCriteriaDouble tol)
        {
            var current = Find(tol.Criteria.Tag);
            if ((current == null))
            {
                //add new
                CriteriaList.Add(tol.MakeCopy());
            }
            else
            {
                current.Set(tol);
                //update current
            }
        }

        /// <summary>
        /// Unlike SetOrAdd, this never adds an entry: it returns false when the tag is absent.
        /// </summary>
        public bool SetToleranceOnly(TolerancedCriteriaDouble tol)
        {
            var current = Find(tol.Criteria.Tag);
            if ((current == null))
            {
                return false;
            }
            else
            {
                current.SetToleranceOnly(tol);
                return true;
            }
        }

        public List<TolerancedCriteriaDouble> CriteriaList { get; set; } = new List<TolerancedCriteriaDouble>();
        public static TolerancedCriteriaSet MakeNew(CriteriaSet criteriaSetInFrame, ToleranceSet toleranceSetInFrame)
        {
            TolerancedCriteriaSet tolCriteriaSet = new TolerancedCriteriaSet();
            tolCriteriaSet.AddTolerancedCriteria(criteriaSetInFrame, toleranceSetInFrame);

            return tolCriteriaSet;
        }


        /// <summary>
        /// Extract currently specified tolerances into a new set
        /// </summary>
        public ToleranceSet ExtractTolerances()
        {
            // Entries without a tolerance are skipped. When two entries share a tag, SetOrAdd
            // leaves the later entry's values.
            ToleranceSet newTolerances = new ToleranceSet();
            foreach (var itm in CriteriaList)
            {
                if (null != itm.Tolerance)
                {
                    ToleranceItem newItm = new ToleranceItem(itm.Criteria.Tag, itm.Tolerance);
                    newTolerances.SetOrAdd(newItm);
                }
            }
            return newTolerances;
        }


        private void AddTolerancedCriteria(CriteriaSet criteriaSetInFrame, ToleranceSet toleranceSetInFrame)
        {
            foreach (Criteria baseCriteria in criteriaSetInFrame.Items)
            {
                TolerancedCriteriaDouble newTolCriteria = TolerancedCriteriaDouble.MakeNewOfRightType(baseCriteria);

                // Criteria that MakeNewOfRightType maps to null are left out of the set.
                if (null != newTolCriteria)
                {
                    newTolCriteria.Criteria = baseCriteria.MakeCopy() as CriteriaDouble;


                    //if we don't find a tolerance for this criteria, we'll trim the tol out
                    var specifiedTolerance = toleranceSetInFrame?.Find(baseCriteria.Tag);
                    // A missing tolerance set, a missing tag or a null tolerance all leave the new
                    // entry without a tolerance.
                    if (specifiedTolerance?.Tolerance != null)
                    {
                        newTolCriteria.Tolerance = specifiedTolerance.Tolerance.MakeCopy();

                    }
                    // EvaluateTolerance runs whether or not a tolerance was found.
                    newTolCriteria.EvaluateTolerance();
                    CriteriaList.Add(newTolCriteria);
                }
            }
        }
    }
}
