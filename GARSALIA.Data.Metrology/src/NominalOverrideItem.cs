/*
 * Holds one nominal override, a criteria type tag paired with a double value, and can copy both
 * fields from another item through its copy constructor or Set.
 */
using System;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{

    [Serializable]
    public class NominalOverrideItem
    {
        private Criteria.Type tag;
        private double nominal;

        public Criteria.Type Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        public double Nominal
        {
            get { return nominal; }
            set { nominal = value; }
        }

        public NominalOverrideItem() { }

        public NominalOverrideItem(NominalOverrideItem source)
        {
            // Set reads the source's fields directly, so a null source throws
            // NullReferenceException.
            Set(source);
        }

        public void Set(NominalOverrideItem source)
        {
            Tag = source.Tag;
            Nominal = source.Nominal;
        }
    }
}
