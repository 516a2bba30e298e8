/*
 * Pairs a double criteria with a tolerance and the last result of checking the criteria's delta
 * against that tolerance. ToleranceResult is not refreshed on its own, so EvaluateTolerance must
 * run again after Criteria or Tolerance change. Set copies all three parts, SetToleranceOnly
 * copies just the tolerance, and Scale applies a factor to each part that is present.
 */
using System;
using System.Diagnostics;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    [DebuggerDisplay("Tag={Tag}")]
    public class TolerancedCriteriaDouble
    {
        public CriteriaDouble Criteria { get; set; }
        public ToleranceDouble Tolerance { get; set; }
        public ToleranceDoubleResult ToleranceResult { get; set; }

        /// <summary>
        /// The tag comes from the criteria, and is Type.None when Criteria is null.
        /// </summary>
        public Criteria.Type Tag { get { return Criteria?.Tag ?? Metrology.Criteria.Type.None; } }


        public TolerancedCriteriaDouble() { }
        public TolerancedCriteriaDouble(TolerancedCriteriaDouble source)
        {
            Set(source);
        }

        public void Set(TolerancedCriteriaDouble source)
        {
            Criteria = source.Criteria?.MakeCopy();
            Tolerance = source.Tolerance?.MakeCopy();
            ToleranceResult = source.ToleranceResult?.MakeCopy();
        }

        public void SetToleranceOnly(TolerancedCriteriaDouble tolSource)
        {
            // A null source, or a source with a null tolerance, clears this tolerance.
            Tolerance = tolSource?.Tolerance?.MakeCopy();
        }

        public void Scale(double s)
        {
            Criteria?.Scale(s);
            Tolerance?.Scale(s);
            ToleranceResult?.Scale(s);
        }

        /// <summary>
        /// Evalutes and returns false iff 
        /// this.Criteria.Delta is null or this.Tolerance is null
        /// </summary>
        public bool EvaluateTolerance()
        {
            // When any piece is missing, the stored result is cleared so an earlier result is not
            // left behind.
            if (Criteria == null || Criteria.Delta == null || Tolerance == null)
            {
                ToleranceResult = null;
                return false;
            }
            ToleranceResult = Tolerance.EvaluateTolerance(Criteria.Delta.Value);
            return true;
        }

        public static TolerancedCriteriaDouble MakeNewOfRightType(Criteria criteriaType)
        {
            // The more specific checks come first, so subclasses of CriteriaDouble get their own
            // toleranced type rather than the general one. Any other input, including null,
            // returns null.
            if (criteriaType is CriteriaLength)
                return new TolerancedCriteriaLength();
            if (criteriaType is CriteriaAngle)
                return new TolerancedCriteriaAngle();
            if (criteriaType is CriteriaDouble)
                return new TolerancedCriteriaDouble();
            return null;
        }

        public override bool Equals(object obj)
        {
            TolerancedCriteriaDouble that = obj as TolerancedCriteriaDouble;
            // A null argument or one of another type returns false. Subclasses such as
            // TolerancedCriteriaAngle pass the cast, so objects of different subclasses with equal
            // parts and tags compare equal.
            if (that != null)
            {
                // Two null criteria count as equal.
                if (this.Criteria?.Equals(that.Criteria) ?? that.Criteria == null)
                {
                    if (this.Tolerance?.Equals(that.Tolerance) ?? that.Tolerance == null)
                    {
                        if (this.ToleranceResult?.Equals(that.ToleranceResult) ?? that.ToleranceResult == null)
                        {
                            return this.Tag == that.Tag;
                        }
                    }

                }

            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
