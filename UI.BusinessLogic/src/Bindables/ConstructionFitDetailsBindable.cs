/*
 * Fit-details view model for constructions, showing the construction's last computed error set and
 * taking validity from ComputationValid.
 */
using UI.BusinessLogic.Bindables.Components;

using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Interfaces.Attributes;

namespace UI.BusinessLogic.Bindables
{
    public class ConstructionFitDetailsBindable : FitDetailsBindable<Construction, ErrorItem>
    {
        public ConstructionFitDetailsBindable(IFacade facade, Construction toyWithErrorSet, IHaveLinearToleranceValue maxToleranceSettings)
            : base(facade, toyWithErrorSet, maxToleranceSettings)
        {
        }

        /// <summary>
        /// Read on every access, so the view follows each new computation without rebinding.
        /// </summary>
        public override ErrorSet ErrorSet => _toy.LastErrorSet;

        public override bool IsToyValid => _toy.ComputationValid;

    }
}
