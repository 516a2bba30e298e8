/*
 * Prompt step that sets the CAD nominal of a cross-section analysis. Whether the user chooses the
 * toy or it is picked automatically, its first holder is copied into the analysis's nominal input
 * bucket through CopyCommand. The analysis is fetched through a delegate on each use, so the step
 * always works on the caller's current analysis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class SelectCrossSectionNominalStep : SelectionStep
    {
        private readonly Func<CrossSectionAnalysis> _crossSectionFunc;
        private readonly bool _automaticallyPickIfOneCadToy;

        public SelectCrossSectionNominalStep(Func<CrossSectionAnalysis> crossSection, bool automaticallyPickIfOneCadToy) : base(() => Strings.Select_Cross_Section_Nominal_)
        {
            _crossSectionFunc = crossSection;
            _automaticallyPickIfOneCadToy = automaticallyPickIfOneCadToy;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectCrossSectionNominalStep(_crossSectionFunc, _automaticallyPickIfOneCadToy);
        }

        #region Overrides of PromptStep

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override async Task OnBegin()
        {
            // Auto-pick applies only when it is enabled and the model has exactly one CAD toy and
            // no mesh toys. For example, one CAD toy plus one mesh toy still prompts the user.
            // After filling the bucket, the step marks itself as needing no input and completes.
            if (_automaticallyPickIfOneCadToy && Facade.FacadeContentInfo.CadToyCount == 1 && Facade.FacadeContentInfo.MeshToyCount == 0)
            {
                var nominal = Facade.Building.Root.GetSpecificDescendentToys<CADToy>().First();
                await ReplaceInputs(nominal);
                RequiresInput = false;
                await StepComplete(null);
            }
            
        }

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();
            if (!(toy is CADToy)) return false;
            // Rejects a CAD toy already in the nominal bucket, whether as counterpart or as
            // candidate, so the same nominal is not copied in again.
            if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(_crossSectionFunc().GetNominalInputBucket().Yield(), toy)) return false;
            return true;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Only the first selected object is used.
            var selectedToy = ((IToyViewModel)selectedObjects[0]).GetToy();
            await ReplaceInputs(selectedToy);
            return null;
        }

        private async Task ReplaceInputs(Toy toy)
        {
            //clear nominal inputs with this grr
            var copy = new CopyCommand(Facade, toy.GetFirstHolderOfMe().Yield(), _crossSectionFunc().GetNominalInputBucket(), true);
            await copy.Run();
        }

        #endregion
    }
}
