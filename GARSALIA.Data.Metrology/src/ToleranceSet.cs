/*
 * Keeps at most one tolerance per criteria tag in a thread-safe list. SetOrAdd adds, updates or
 * removes entries by tag, and Set deep-copies another set's items. After deserialization, the list
 * is rebuilt from ToleranceList if the main field came back null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class ToleranceSet
    {
        private GarsaliaThreadSafeList<ToleranceItem> tolerances = new GarsaliaThreadSafeList<ToleranceItem>();
        /// <summary>
        /// Read only by OnDeserialized, to fill the list when the tolerances field is missing after
        /// deserialization.
        /// </summary>
        private List<ToleranceItem> ToleranceList { get; }

        public IList<ToleranceItem> Tolerances => tolerances;

        public ToleranceSet() { }

        public ToleranceSet(ToleranceSet source)
        {
            Set(source);
        }
        /// <summary>
        /// The copies are built first and then swapped in with one ReplaceWith call.
        /// </summary>
        public void Set(ToleranceSet source)
        {
            var newTolerances = new List<ToleranceItem>();
            foreach (ToleranceItem item in source.Tolerances)
            {
                newTolerances.Add(item.MakeCopy());
            }
            tolerances.ReplaceWith(newTolerances);
        }

        /// <summary>
        /// Find tolerance if it exists
        /// </summary>
        /// <param name="tag"></param>
        /// <returns>null if not found</returns>
        public ToleranceItem Find(Criteria.Type tag)
        {
            var toleranceList = Tolerances;
            if (toleranceList == null) return null;
            return toleranceList.FirstOrDefault(tol => tol.Tag == tag);
        }

        /// <summary>
        /// Adds a copy when the tag is new. For an existing tag, a null tolerance removes the entry
        /// and any other tolerance updates the existing one in place. A null tolerance for a new
        /// tag does nothing.
        /// </summary>
        public void SetOrAdd(ToleranceItem itm)
        {
            var found = Find(itm.Tag);
            if (found == null)
            {
                if(itm.Tolerance == null)
                    return;
                
                Tolerances.Add(new ToleranceItem(itm));
            }
            else
            {
                if (itm.Tolerance == null)
                {
                    Tolerances.Remove(found);
                }
                else
                {
                    found.Tolerance.Set(itm.Tolerance);
                }
            }
        }

        public void SetOrAdd(TolerancedCriteriaDouble tolCrit)
        {
            SetOrAdd(new ToleranceItem(tolCrit.Tag, tolCrit.Tolerance));
        }

        public bool Any()
        {
            return Tolerances.Any();
        }

        /// <summary>
        /// Runs after deserialization to make sure the tolerances field is never left null.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            if (null == tolerances)
            {
                tolerances = new GarsaliaThreadSafeList<ToleranceItem>();
                if (ToleranceList != null)
                {
                    tolerances.ReplaceWith(ToleranceList);
                }
            }
        }
    }
}
