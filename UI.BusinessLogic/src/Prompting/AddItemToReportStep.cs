/*
 * A repeating selection step that adds picked objects to a report section. It accepts only objects
 * for which AddReportItemCommand.GetReportableToys yields at least one toy. For each selection it
 * runs AddReportItemCommand with the section returned by the stored delegate. Basic prompting
 * assumes the construction, point group or cloud bundle itself, while advanced prompting offers
 * the container and its parts as choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class AddItemToReportStep : SelectionStep
    {
        /// <summary>
        /// Stored as a delegate so the section is looked up when a selection happens, not when the
        /// step is built; copies share this delegate.
        /// </summary>
        private readonly Func<ReportSectionToy> _reportSectionToy;

        public AddItemToReportStep(Func<ReportSectionToy> reportSectionToy)
             :base (()=>Strings.Select_Items_to_Add)
        {
            _reportSectionToy = reportSectionToy;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddItemToReportStep(_reportSectionToy);
        }
        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        /// <summary>
        /// These flags, combined with the bitwise or, tell the selection logic which kind of object
        /// to assume when a pick is ambiguous.
        /// </summary>
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => 
            AmbiguityResolutionBehavior.AssumeConstructions | 
            AmbiguityResolutionBehavior.AssumePointGroup |  
            AmbiguityResolutionBehavior.AssumeCloudBundle;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => 
            AmbiguityResolutionBehavior.ProvideConstructionAndOutputsAsOptions | 
            AmbiguityResolutionBehavior.ProvidePointGroupAndPointsAsOptions | 
            AmbiguityResolutionBehavior.ProvideCloudBundleAndCloudToysAsOptions;

        protected override bool RepeatAfterSelection => true;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            // The candidate is wrapped in a one-element array. The view model must implement
            // IExposeToy, otherwise the cast throws.
            return AddReportItemCommand.GetReportableToys(new[] {((IExposeToy) toyVmCandidate).GetToy()},
                 toyVmCandidate.Facade).Any();
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects,
                                                                      SelectionSource selectionSource)
        {
            // The delegate is called once per selection, so a changed section is picked up on the
            // next selection.
            var section = _reportSectionToy();
            // Only the first selected object is added for each selection.
            Toy toy = ((IExposeToy) selectedObjects[0]).GetToy();

            var cmd = new AddReportItemCommand(Facade, section, new[] { toy }, -1);
            await cmd.Run();

            return null;
        }
    }
}
