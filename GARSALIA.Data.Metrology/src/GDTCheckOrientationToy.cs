using System;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.Logging;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Top of the hierarchy for all GDT checks that have orientation-based tolerances.  It is worthnoting that this
    /// toy is the only known toy at this level having zone types and cross section criteria
    /// </summary>
    [Serializable()]
    public abstract class GDTCheckOrientationToy : GDTCheckBasicTolWithMatModToy
    {
        GDTOrientationZoneType zoneType;
        public GDTOrientationZoneType ZoneType
        {
            get { return zoneType; }
            set => zoneType = value;
        }

        public double? CrossSectionCriteria { get; set; }

        public GDTCheckOrientationToy() : base() { }

        public GDTCheckOrientationToy(GDTCheckOrientationToy source)
        { 
            Set(source);
        }

        public override void Set(GDTCheckToy source)
        {  
            base.Set(source);
            GDTCheckOrientationToy pt = source as GDTCheckOrientationToy;
            // A source that is not an orientation check gets Planar and no cross-section
            // criteria.
            ZoneType = pt?.ZoneType ?? GDTOrientationZoneType.Planar;
            CrossSectionCriteria = pt?.CrossSectionCriteria;
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(", ZoneType: {0}", ZoneType);
        }

        /// <summary>
        /// Cross-section criteria are a length, so they scale with sLength; null stays null.
        /// </summary>
        public override void Scale(Double sLength, Double sAngle)
        { 
            base.Scale(sLength, sAngle);
            if (CrossSectionCriteria.HasValue)
                CrossSectionCriteria *= sLength;
        }

        public override bool HasZoneType => true;
        public override bool SupportsDirection => true;
        public override bool HasCrossSectionCriteria => true;

        /// <summary>
        /// Matched by name: any evaluation method whose name contains "ISO" accepts cross-section
        /// criteria.
        /// </summary>
        public override bool IsCrossSectionCriteriaValidForEvaluationMethod(GDTEvaluationMethods method)
        { 
            if (method.ToString().Contains("ISO"))
                return true;
            return false;
        }
    }
}
