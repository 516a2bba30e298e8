/*
 * Composite line profile check that adds three optional length values, an outer tolerance, an
 * outer lower-tier tolerance and a cross-section criterion, on top of the composite base's two
 * tiers and datum flags. Set copies the base chain before these, and Scale multiplies each one
 * that is present by the length factor after the base has scaled the tiered tolerances. The check
 * supports a direction and accepts its criterion under any evaluation method.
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
    /// Composite tolerance type specific to profile of a line
    /// </summary>
    [Serializable()]
    public class GDTCheckCompositeLineProfileToy : GDTCheckCompositeToy
    {
        public override string DescriptiveName
        {
            get { return Strings.Composite_Line_Profile; }
        }

        public double? OuterTolerance { get; set; }

        public double? OuterToleranceLowerTier { get; set; }

        public double? CrossSectionCriteria { get; set; }

        public GDTCheckCompositeLineProfileToy() : base() { }

        public GDTCheckCompositeLineProfileToy(GDTCheckCompositeLineProfileToy source)
        { 
            Set(source);
        }

        public override void Set(GDTCheckToy source)
        {  
            base.Set(source);
            // When source is another check type every optional value below becomes null, while the
            // base fields still copy.
            GDTCheckCompositeLineProfileToy pt = source as GDTCheckCompositeLineProfileToy;
            OuterTolerance = pt?.OuterTolerance;
            OuterToleranceLowerTier = pt?.OuterToleranceLowerTier;
            CrossSectionCriteria = pt?.CrossSectionCriteria;
        }

        public override string ToString()
        {
            // Absent values print as "null" so the text keeps the same fields either way.
            return base.ToString() +
                ", OuterTolerance: " + ((OuterTolerance != null) ? OuterTolerance.ToString() : "null") +
                ", OuterToleranceLowerTier: " + ((OuterToleranceLowerTier != null) ? OuterToleranceLowerTier.ToString() : "null") +
                ", CrossSectionCriteria: " + ((CrossSectionCriteria != null) ? CrossSectionCriteria.ToString() : "null");
        }

        public override void Scale(Double sLength, Double sAngle)
        { 
            base.Scale(sLength, sAngle);
            // Each value is scaled only when present; 0.1 with sLength 10 becomes 1.0, and null
            // stays null.
            if (OuterTolerance.HasValue)
                OuterTolerance *= sLength;
            if (OuterToleranceLowerTier.HasValue)
                OuterToleranceLowerTier *= sLength;
            if (CrossSectionCriteria.HasValue)
                CrossSectionCriteria *= sLength;
        }

        public override bool SupportsDirection => true;
        public override bool HasCrossSectionCriteria => true;
        /// <summary>
        /// The criterion is accepted under every evaluation method.
        /// </summary>
        public override bool IsCrossSectionCriteriaValidForEvaluationMethod(GDTEvaluationMethods method)
        {
            return true;
        }
    }
}
