/*
 * Pairs a criteria tag with a tolerance. The constructors always copy the given tolerance, and
 * keep only its high limit when the tag's criteria does not allow a low tolerance.
 */
using GARSALIA.Core;
using System;
using System.Xml.Serialization;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class ToleranceItem
    {
        public Criteria.Type Tag { get; set; }
        public ToleranceDouble Tolerance { get; set; }

        public ToleranceItem(Criteria.Type tag, double tolerance) : this(tag, new ToleranceDouble(tolerance))
        {
         }

        public ToleranceItem(ToleranceItem source) : this(source.Tag, source.Tolerance)
        {
        }

        public ToleranceItem(Criteria.Type tag, ToleranceDouble tol)
        {
            Tag = tag;

            // override defaults
            if (null == tol)
                return;
                
            // A null tolerance leaves Tolerance null. Otherwise the tolerance is copied, so the
            // item never shares the caller's instance.
            if ((Criteria.AllowLowTolerance(Tag)))
            {
                Tolerance = new ToleranceDouble(tol);
            }
            else
            {
                Tolerance = new ToleranceDoubleHighOnly();
                Tolerance.Set(tol);
            }
        }

    }
}
