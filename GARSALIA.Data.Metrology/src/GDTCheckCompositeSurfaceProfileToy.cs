/*
 * Composite surface profile check that adds an optional outer tolerance and an optional outer
 * lower-tier tolerance to the composite base's two tiers and datum flags. Set copies the base
 * chain before these two values, and Scale multiplies whichever is present by the length factor
 * after the base has scaled its own tolerances.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.Logging;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Composite tolerance type specific to profile of a surface 
    /// </summary>
    [Serializable()]
    public class GDTCheckCompositeSurfaceProfileToy : GDTCheckCompositeToy
    {
        public override string DescriptiveName
        {
            get { return Strings.Composite_Surface_Profile; }
        }

        public double? OuterTolerance { get; set; }

        public double? OuterToleranceLowerTier { get; set; }

        public GDTCheckCompositeSurfaceProfileToy() : base() { }

        public GDTCheckCompositeSurfaceProfileToy(GDTCheckCompositeSurfaceProfileToy source)
        { 
            Set(source);
        }

        public override void Set(GDTCheckToy source)
        {  
            base.Set(source);
            // A source of another check type sets both optional values to null.
            GDTCheckCompositeSurfaceProfileToy pt = source as GDTCheckCompositeSurfaceProfileToy;
            OuterTolerance = pt?.OuterTolerance;
            OuterToleranceLowerTier = pt?.OuterToleranceLowerTier;
        }

        public override string ToString()
        {
            return base.ToString() +
                ", OuterTolerance: " + ((OuterTolerance != null) ? OuterTolerance.ToString() : "null") +
                ", OuterToleranceLowerTier: " + ((OuterToleranceLowerTier != null) ? OuterToleranceLowerTier.ToString() : "null");
        }

        public override void Scale(Double sLength, Double sAngle)
        { 
            base.Scale(sLength, sAngle);
            // Absent values stay null; 0.2 with sLength 5 becomes 1.0.
            if (OuterTolerance.HasValue)
                OuterTolerance *= sLength;
            if (OuterToleranceLowerTier.HasValue)
                OuterToleranceLowerTier *= sLength;
        }
    }
}
