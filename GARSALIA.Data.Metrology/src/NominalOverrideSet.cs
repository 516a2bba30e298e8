/*
 * Keeps a list of nominal overrides keyed by criteria type tag. Find returns the first item with a
 * given tag, and SetItem uses it to add, update or remove that tag's entry, so repeated SetItem
 * calls update one item rather than adding more. Set replaces the whole list with copies of
 * another set's items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{

    [Serializable]
    public class NominalOverrideSet
    {
        private List<NominalOverrideItem> nominalOverrideList = new List<NominalOverrideItem>();

        public List<NominalOverrideItem> NominalOverrideList
        {
            get { return nominalOverrideList; }
            set { nominalOverrideList = value; }
        }

        public NominalOverrideItem Find(Criteria.Type tag)
        {
            // The list property has a public setter and may be assigned null, so a null list is
            // treated as having no overrides.
            if (NominalOverrideList == null)
                return null;
            // If duplicate tags exist, only the first match is returned; no match gives null.
            return NominalOverrideList.FirstOrDefault(tol => tol.Tag == tag);
        }

        #region Constructors
        public NominalOverrideSet() { }

        public NominalOverrideSet(NominalOverrideSet source)
        {
            Set(source);
        }
        #endregion

        //~~~~~~~~~~ Set ~~~~~~~~~~~~~~
        public void Set(NominalOverrideSet source)
        {
            // Because Clear runs before the loop, passing this same set as source leaves it empty,
            // and a null list on either side throws.
            NominalOverrideList.Clear();
            foreach (NominalOverrideItem item in source.NominalOverrideList)
                NominalOverrideList.Add(item.MakeCopy());
        }

        /// <summary>
        /// SetItem<c>T</c>to null in order to remove the item from the list.
        /// SetItem<c>T</c> to some value to set the nominal override
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="nominal"></param>
        public void SetItem(Criteria.Type tag, double? nominal)
        {
            NominalOverrideItem nomOverrideItem = Find(tag);

            if (null == nomOverrideItem)
            {
                if (nominal.HasValue)
                {
                    // The list is recreated only when an item actually has to be added.
                    if (null == NominalOverrideList)
                        NominalOverrideList = new List<NominalOverrideItem>();

                    NominalOverrideList.Add(new NominalOverrideItem
                    {
                        Tag = tag,
                        Nominal = nominal.Value
                    });
                }
            }
            else
            {
                // A null nominal removes the existing entry; a null nominal for a tag that is not
                // present does nothing at all.
                if (!nominal.HasValue) //Remove it
                {
                    NominalOverrideList.Remove(nomOverrideItem);
                }
                else
                {
                    nomOverrideItem.Nominal = nominal.Value;
                }
            }
        }
    }
}
