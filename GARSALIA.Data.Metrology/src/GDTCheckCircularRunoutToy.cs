/*
 * Circular runout check that adds an optional cross-section criterion to the basic tolerance.
 * Copying and scaling run through the base chain: Set copies the base fields before the criterion,
 * and Scale multiplies the criterion by the length factor after the base has scaled its tolerance.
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
    /// This check type covers circular runout, which is the collection of circularities around a single datum axis.
    /// </summary>
    [Serializable()]
    public class GDTCheckCircularRunoutToy : GDTCheckBasicTolToy
    {
        public override string DescriptiveName
        {
            get { return Strings.Circular_Runout; }
        }

        public double? CrossSectionCriteria { get; set; }

        public GDTCheckCircularRunoutToy() : base() { }

        public GDTCheckCircularRunoutToy(GDTCheckCircularRunoutToy source)
        { 
            Set(source);
        }

        public override void Set(GDTCheckToy source)
        {  
            base.Set(source);
            GDTCheckCircularRunoutToy pt = source as GDTCheckCircularRunoutToy;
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
            // A null criterion stays null; 0.5 with sLength 25.4 becomes 12.7.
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
    }
}
