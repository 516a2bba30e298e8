/*
 * Prompts for an alignment's frame of reference and sets it with SetRPSFrameOfReferenceCommand,
 * passing the picked frame, or null when confirmed with nothing picked. The alignment comes from a
 * delegate invoked at each check and each command, so the step follows whichever alignment it
 * returns at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class SelectRpsAlignmentReferenceFrameStep : SelectionStep
    {
        private readonly Func<Alignment> _alignment;

        public SelectRpsAlignmentReferenceFrameStep(Func<Alignment> alignment) : base(() => Strings.SelectRpsAlignmentFramePrompt)
        {
            _alignment = alignment;
        }
        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors =>
            AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors =>
            AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectRpsAlignmentReferenceFrameStep(_alignment);
        }

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();
            if(!(toy is FrameToy))
                return false;

            // The alignment's current frame is excluded, so the choice already made is not offered
            // again.
            var alignment = _alignment.Invoke();
            if (alignment.GetFrameOfReference() == toy)
                return false;

            // When no frame is set, the first WorldFrameToy under the building root is excluded
            // too, so it is treated like the current frame in that state.
            if(alignment.GetFrameOfReference()==null && this.Facade.Building.Root.GetSpecificDescendentToys<WorldFrameToy>().First().Equals(toy))
                return false;
            return true;
        }

        public override async Task<IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            // The current alignment is passed through Yield, with null as the frame, for Enter
            // with nothing picked.
            var command = new SetRPSFrameOfReferenceCommand(Facade, _alignment.Invoke().Yield(), null);
           await command.Run();
            return null;
        }
        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // The selected item is cast to the concrete FrameToyViewModel, not through the
            // IToyViewModel interface the other steps use.
            var frame = (FrameToy)((FrameToyViewModel) selectedObjects.First()).GetToy();
            var command = new SetRPSFrameOfReferenceCommand(Facade, _alignment.Invoke().Yield(), frame);
          await  command.Run();
            return null;
        }
    }
}
