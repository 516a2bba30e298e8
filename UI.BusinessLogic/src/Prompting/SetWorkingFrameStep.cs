/*
 * Prompts for a frame and makes it the building's working frame through SetWorkingFrameCommand.
 * Only valid frames other than the current working frame can be picked, and copies carry no state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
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
    public class SetWorkingFrameStep : SelectionStep
    {
        public SetWorkingFrameStep() : base(() => Strings.Select_working_frame_)
        {
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SetWorkingFrameStep();
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors =>
            AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors =>
            AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            if (toyVmCandidate.GetToy() is FrameToy frame)
            {
                // A frame must be valid and differ from the converter's current working frame. An
                // invalid frame, or the frame already in use, returns false.
                if (frame.Valid && Facade.Building.Converter.WorkingFrameToy != frame)
                    return true;
            }
            return false;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // The cast holds because IsSelectable admits only FrameToy.
            var frame = (FrameToy)((IToyViewModel)selectedObjects[0]).GetToy();
            var command = new SetWorkingFrameCommand(Facade, frame);
            await command.Run();
            return null;
        }
    }
}
