using System;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.Logging;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// This is an abstract-only type.  This type covers checks that have two tiers of tolerance plus dagums. For example,
    /// CompositeProfile of a surface calls for a lower tier of tolerance and dagums, but then stops at that point.  Other
    /// stipulations shown on the drawing are automatically understood by whoever the drawing comes from.
    /// </summary>
    [Serializable()]
    public abstract class GDTCheckCompositeToy : GDTCheckBasicTolToy
    {
        /// <summary>
        /// Lower-tier tolerance, scaled with length like the upper tier.
        /// </summary>
        public double ToleranceLowerTier { get; set; }

        /// <summary>
        /// These flags mark which datum tiers apply to the lower tier; they are copied from the
        /// source, defaulting to false.
        /// </summary>
        public bool PrimaryDatums { get; set; }

        public bool SecondaryDatums { get; set; }

        public bool TertiaryDatums { get; set; }

        public GDTCheckCompositeToy() : base() { }

        public GDTCheckCompositeToy(GDTCheckCompositeToy source)
        { 
            Set(source);
        }

        /// <summary>
        /// A source of another check type resets the lower tier to 0 and clears all datum flags.
        /// </summary>
        public override void Set(GDTCheckToy source)
        {  
            base.Set(source);
            GDTCheckCompositeToy pt = source as GDTCheckCompositeToy;
            ToleranceLowerTier = pt?.ToleranceLowerTier ?? 0.0;
            PrimaryDatums = pt?.PrimaryDatums ?? false;
            SecondaryDatums = pt?.SecondaryDatums ?? false;
            TertiaryDatums = pt?.TertiaryDatums ?? false;
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(", ToleranceLowerTier: {0}, PrimaryDatums: {1}, SecondaryDatums: {2}, TertiaryDatums: {3}", ToleranceLowerTier, PrimaryDatums, SecondaryDatums, TertiaryDatums);
        }

        /// <summary>
        /// Only the lower-tier tolerance is added here; the base scales the upper one.
        /// </summary>
        public override void Scale(Double sLength, Double sAngle)
        { 
            base.Scale(sLength, sAngle);
            ToleranceLowerTier *= sLength;
        }
    }
}
