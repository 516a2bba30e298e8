/*
 * Gets and sets criteria tolerances and nominal overrides, yields a criteria set in a given frame,
 * and builds a default tolerance set from length, angle and fit tolerances.
 */
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    public interface ITolerancedCriteriaSet
    {
        ToleranceSet CriteriaTolerances { get; set; }
        NominalOverrideSet CriteriaNominalOverrides { get; set; }
        CriteriaSet GetCriteriaSetInFrame(NTransform frameOfRef);
        ToleranceSet GenerateDefaultToleranceSet(double lengthTolerance, double angleTolerance, double featureFitTolerance);
    }
}
