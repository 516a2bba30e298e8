/*
 * Prompts for a frame of reference for a group of report items and applies it with
 * SetReportItemFrameCommand. Picking a frame passes that frame for all of them, and confirming
 * with nothing picked passes null as the frame. The list is held by reference, and copies share
 * it.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class SelectReportingFrameStep : SelectionStep
    {
        private readonly List<ReportItemToy> _parentReportItems;

        public SelectReportingFrameStep(List<ReportItemToy> parentReportItems) : base(() => Strings.SelectReportingFramePrompt)
        {
            _parentReportItems = parentReportItems;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectReportingFrameStep(_parentReportItems);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors =>
            AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors =>
            AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();
            if(!(toy is FrameToy))
                return false;

            // A frame is selectable if at least one report item does not already use it. With
            // items on F1 and F2, both frames stay selectable, but if every item uses F1, F1 is
            // rejected. An empty list makes every frame unselectable.
            return _parentReportItems.Any(r => r.GetFrameOfReference() != toy);
        }

        public override async Task<IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            // Null stands in for the frame when Enter is pressed with nothing picked.
            var command = new SetReportItemFrameCommand(Facade, _parentReportItems,null);
            await command.Run();
            return null;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Only FrameToy objects pass IsSelectable, so the cast holds for the first item.
            var frame = (FrameToy) ((IToyViewModel) selectedObjects[0]).GetToy();
            var command = new SetReportItemFrameCommand(Facade, _parentReportItems, frame);
          await  command.Run();
            return null;
        }
    }
}
