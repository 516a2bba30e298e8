/*
 * Adds no members to TolerancedCriteriaDouble; MakeNewOfRightType returns this type for
 * CriteriaAngle inputs.
 */
using System;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class TolerancedCriteriaAngle : TolerancedCriteriaDouble
    {
        public TolerancedCriteriaAngle() { }
        public TolerancedCriteriaAngle(TolerancedCriteriaAngle source) : base(source) { }
    }
}
