/*
 * Lets the user click a measurement target and stores it in a holder that the caller also holds,
 * typed as a MetrologyBuildingToy. Selection is by object only, IsSelectable filters candidates,
 * and OnSelected writes the holder and returns null, so no further steps are chained.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class SelectMeasurementTargetForPlayToyStep : SelectionStep
    {
        private readonly ToyHolder<MetrologyBuildingToy> _holder;

        public SelectMeasurementTargetForPlayToyStep(ToyHolder<MetrologyBuildingToy> holder) : base(() => Strings.Select_the_measurement_target_for_this_action)
        {
            _holder = holder;
        }

        /// <summary>
        /// The copy gets the same holder instance, so a repeated prompt writes to the same place
        /// the caller reads.
        /// </summary>
        protected override IPromptStep OnMakeCopy()
        {
            return new SelectMeasurementTargetForPlayToyStep(_holder);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            // Any IMeasurementTarget can be clicked, but only a MetrologyBuildingToy is kept.
            return toyVmCandidate.GetToy() is IMeasurementTarget;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects,
            SelectionSource selectionSource)
        {
            // Only the first selected object is used, and it is cast directly to a toy view model.
            var toyVm = (IToyViewModel) selectedObjects[0];
            // A target that is not a MetrologyBuildingToy leaves null in the holder.
            _holder.Toy = toyVm.GetToy() as MetrologyBuildingToy;
            return null;
        }
    }
}
