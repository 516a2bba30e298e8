/*
 * Prompts for a page-template drawing for a report section and runs
 * SetReportSectionTemplateCommand. A picked drawing becomes the new template. Confirming with
 * nothing picked builds the command with the section alone. The section comes from a delegate
 * called when the command is built, not when the step is created.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.Reports;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class SelectTemplateForReportSection : SelectionStep
    {
        private readonly System.Func<ReportSectionToy> _reportSectionToy;

        public SelectTemplateForReportSection(System.Func<ReportSectionToy> reportSectionToy) : base(() => Strings.Select_Template)
        {
            _reportSectionToy = reportSectionToy;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectTemplateForReportSection(_reportSectionToy);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        /// <summary>
        /// Basic and advanced prompting use different combined flag sets here, unlike the other
        /// selection steps in this folder, which use ProvideConstructionOutputsOnlyAsOptions for
        /// both.
        /// </summary>
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions | AmbiguityResolutionBehavior.AssumePointGroup | AmbiguityResolutionBehavior.AssumeCloudBundle;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionAndOutputsAsOptions | AmbiguityResolutionBehavior.ProvidePointGroupAndPointsAsOptions | AmbiguityResolutionBehavior.ProvideCloudBundleAndCloudToysAsOptions; 

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            // The check uses the view model type, not the toy, and only page templates pass.
            if (toyVmCandidate is DrawingToyViewModel dvm)
                return dvm.DrawingType == DrawingType.PageTemplate;

            return false;
        }

        public override async Task<IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            ReportSectionToy reportSection = _reportSectionToy();

            // With nothing picked, the command gets no drawing argument. The overload, not a null,
            // expresses that case.
            SetReportSectionTemplateCommand command = new SetReportSectionTemplateCommand(this.Facade, reportSection);

            await command.Run();

            return null;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Invoked here so the section current at confirmation is used.
            ReportSectionToy reportSection = _reportSectionToy();
            // IsSelectable requires DrawingToyViewModel, so this cast holds. Its Toy property is
            // read directly rather than through GetToy.
            DrawingToy newTemplateDrawing = ((DrawingToyViewModel)selectedObjects[0]).Toy;

            SetReportSectionTemplateCommand command = new SetReportSectionTemplateCommand(this.Facade, reportSection, newTemplateDrawing);

            await command.Run();

            return null;
        }
    }
}
