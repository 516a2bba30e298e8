/*
 * PlanningError keyed by the feature, with a null Message.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.PlanningErrors
{
    [Serializable]
    public class FeatureNotPlannedError : PlanningError
    {
        public FeatureNotPlannedError(BfKey feature) : base(feature, null) { }
    }
}
