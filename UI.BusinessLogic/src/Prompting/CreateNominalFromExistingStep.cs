/*
 * Prompt step that lets the user pick an existing physical feature and sets it as the nominal of
 * every construction passed in. IsSelectable narrows candidates to physical toys that are not
 * dimensions, point groups, CAD, clouds or meshes. It also rejects any toy that is already the
 * actual or nominal toy of a target construction. Ambiguous picks offer construction outputs only,
 * in both basic and advanced prompting. A pick runs SetNominalCommand once and returns no
 * follow-up steps.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Prompts an instruction to select a non-ambiguous toy and use it as the nominal of a set of <see cref="Construction"/>.
    /// </summary>
    public class CreateNominalFromExistingStep
        : SelectionStep
    {
        private readonly System.Collections.Generic.IEnumerable<Construction> _constructions;
        public CreateNominalFromExistingStep(System.Collections.Generic.IEnumerable<Construction> parents)
            : base(() => string.Format(Strings.Choose_an_existing_feature_to_set_as_the_nominal__ESC_to_cancel__))
        {
            _constructions = parents;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new CreateNominalFromExistingStep(_constructions);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();

            // Toys that are not PhysicalToy, including a null toy, fail this pattern test and are
            // rejected.
            if (!(toy is PhysicalToy physToy))
                return false;

            if (toy is AngularDimensionToy || 
                toy is LinearDimensionToy ||
                toy is PointGroupToy ||  
                toy is CADToy ||
                toy is CloudToy ||
                toy is MeshToy)
                return false;

            // Rejecting toys already tied to any target construction keeps a construction from
            // being given its own actual toy or its current nominal.
            if (_constructions.Any(vm => vm.GetActualPhysicalToy() == physToy || vm.GetNominal() == physToy))
                return false;

            return true;
        }
        protected override async Task<System.Collections.Generic.IEnumerable<IPromptStep>> OnSelected(System.Collections.Generic.List<object> selectedObjects, SelectionSource selectionSource)
        {
            var selectedVm = selectedObjects.Cast<IToyViewModel>().First();
            // The direct cast relies on IsSelectable having admitted only PhysicalToys; only the
            // first selected view model is used.
            var toy = (PhysicalToy) selectedVm.GetToy();
            var nomCmd = new SetNominalCommand(Facade, _constructions, toy);
            await nomCmd.Run();
            return null;
        }
    }
}
