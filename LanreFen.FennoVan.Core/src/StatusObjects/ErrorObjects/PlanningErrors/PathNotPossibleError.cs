/*
 * PlanningError keyed by the machine, with an optional message that defaults to null.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.PlanningErrors
{
    [Serializable]
    public class PathNotPossibleError : PlanningError
    {
        public PathNotPossibleError(BfKey machine, string message = null) : base(machine, message) { }
    }
}
