/*
 * Circularity check that adds an optional cross-section criterion to the basic tolerance. Set
 * copies the base fields before the criterion, and Scale multiplies the criterion by the length
 * factor after the base has scaled its tolerance; the check also reports that a data transform
 * does not affect its results.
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
    /// This check type covers Circularity, which describes an object having any cross section that is circular. 
    /// </summary>
    [Serializable()]
    public class GDTCheckCircularityToy : GDTCheckBasicTolToy
    {
        public override string DescriptiveName
        {
            get { return Strings.Circularity; }
        }

        public double? CrossSectionCriteria { get; set; }

        public GDTCheckCircularityToy() : base() { }

        public GDTCheckCircularityToy(GDTCheckCircularityToy source)
        { 
            Set(source);
        }

        public override void Set(GDTCheckToy source)
        {  
            base.Set(source);
            GDTCheckCircularityToy pt = source as GDTCheckCircularityToy;
            // A source of any other check type clears the criterion to null.
            CrossSectionCriteria = pt?.CrossSectionCriteria;
        }

        public override string ToString()
        {
            return base.ToString() + ", CrossSectionCriteria: " + ((CrossSectionCriteria != null) ? CrossSectionCriteria.ToString() : "null");
        }

        public override void Scale(Double sLength, Double sAngle)
        { 
            base.Scale(sLength, sAngle);
            // A null criterion stays null; 2 with sLength 0.5 becomes 1.
            if (CrossSectionCriteria.HasValue)
                CrossSectionCriteria *= sLength;
        }

        public override bool HasCrossSectionCriteria => true;

        /// <summary>
        /// The criterion is accepted under every evaluation method.
        /// </summary>
        public override bool IsCrossSectionCriteriaValidForEvaluationMethod(GDTEvaluationMethods method)
        {
            return true;
        }
        public override bool DataTransformAffectsResults => false;
    }
}
