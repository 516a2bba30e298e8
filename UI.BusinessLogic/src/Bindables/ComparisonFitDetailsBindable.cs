/*
 * Fit-details view model for comparison toys, whose error set is fetched through GetErrorSet each
 * time it is read.
 */
using UI.BusinessLogic.Bindables.Components;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables
{
    public class ComparisonFitDetailsBindable : FitDetailsBindable<ComparisonToy, ErrorItem>
    {
        public ComparisonFitDetailsBindable(IFacade facade, ComparisonToy toyWithErrorSet, IHaveLinearToleranceValue maxToleranceSettings)
            : base(facade, toyWithErrorSet, maxToleranceSettings)
        {
        }

        /// <summary>
        /// GetErrorSet is called on every read, so each refresh sees the comparison's current
        /// result.
        /// </summary>
        public override ErrorSet ErrorSet => _toy.GetErrorSet();

        public override bool IsToyValid => _toy.ComputationValid;
    }
}
