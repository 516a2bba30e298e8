/*
 * Holds an ordered list of criteria, looks them up by tag and applies nominal overrides to the
 * scalar ones.
 */
using GARSALIA.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Data.Metrology
{   
    [Serializable]
    public class CriteriaSet
    {
        private List<Criteria> items = new List<Criteria>();
        public List<Criteria> Items
        {
            get { return items; }
            set { items = value; }
        }

        #region constructor

        public CriteriaSet()
        {

        }

        /// <summary>
        /// Copies the list but not the criteria, so both sets hold the same Criteria objects.
        /// </summary>
        public CriteriaSet(CriteriaSet source)
        {
            items.AddRange(source.Items);
        }

        #endregion constructor

        public Criteria Find(Criteria.Type tag)
        {
            return Items.FirstOrDefault(criteria => criteria.Tag == tag);
        }

        /// <summary>
        /// Returns null when no tag matches or when the first match is not a TCriteria; later
        /// matches of the right type are not considered.
        /// </summary>
        public TCriteria Find<TCriteria>(Criteria.Type tag) where TCriteria : Criteria
        {
            return Items.FirstOrDefault(criteria => criteria.Tag == tag) as TCriteria;
        }

        public void ApplyNominalOverrides(NominalOverrideSet overrides)
        {
            if (overrides == null) return;
            foreach (var itm in overrides.NominalOverrideList)
            {
                // Every scalar criterion with the override's tag is updated, duplicates included;
                // vector criteria with that tag are skipped.
                foreach (var crit in Items.Where(criteria => criteria.Tag == itm.Tag).OfType<CriteriaDouble>())
                {
                    crit.OverrideNominal(itm);
                }
            }
        }

    }
}
