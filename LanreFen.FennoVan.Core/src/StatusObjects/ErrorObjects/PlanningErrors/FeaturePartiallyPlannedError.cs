/*
 * PlanningError keyed by the feature with a null Message, carrying the coverage value exactly as
 * the caller passed it.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.PlanningErrors
{
    [Serializable]
    public class FeaturePartiallyPlannedError : PlanningError
    {
        public readonly double Coverage;

        public FeaturePartiallyPlannedError(BfKey feature, double coverage) : base(feature, null)
        {
            Coverage = coverage;
        }
    }
}
