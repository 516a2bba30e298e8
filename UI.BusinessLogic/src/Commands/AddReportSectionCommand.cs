/*
 * Adds a new report section under a report toy as an undoable command, giving it the section
 * template of the last existing section, then selecting it in the report's view model and forcing
 * a re-render. Undo relies on the base undo to remove what was added, then moves the selection to
 * the first cubby child still under the report.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Core;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddReportSectionCommand : CommandWithToyResult<ReportSectionToy>
    {
        /// <summary>
        /// Holds the cubby returned by AddToy in Do; the same cubby is registered for undo and
        /// later selected in the report view model.
        /// </summary>
        private Cubby _newSectionCubby;

        public ReportToy ReportToy { get; set; }

        public override string Description
        {
            get { return Strings.Add_Report_Section; }
            set { }
        }

        public AddReportSectionCommand(IFacade facade, ReportToy reportToy) : base(facade)
        {
            ReportToy = reportToy;
        }

        public override async Task Do()
        {
            var existingSections = ReportToy.GetSpecificDescendentToys<ReportSectionToy>();
            // Null-conditional chain: a report with no sections, or a last section without a
            // template, leaves template null, so the new section gets no template.
            var template = existingSections?.LastOrDefault()?.GetSectionTemplateToy();

            var reportSection = new ReportSectionToy();
            _newSectionCubby = Facade.Building.AddToy(ReportToy, Strings.Section_1, reportSection);
            AddToUndo(_newSectionCubby);
            if (template != null)
            {
                // The template is set only after the section has been added to the report.
                reportSection.SetSectionTemplateToy(template);
            }

            // Wait for view models for the new stuff to finish wrapping
            var cubbyVm = Facade.WaitForCubbyToBeWrapped(_newSectionCubby);
            var reportVm = (ReportToyViewModel)Facade.WaitForToyToBeWrapped(ReportToy);

            // Set the Active section to the new one
            if (reportVm != null && cubbyVm != null)
                reportVm.ReportSectionsBindable.UpdateSelection(cubbyVm.YieldList());

            // Trigger a re-render so we can see the new section template
            Facade.Building.OnToyCosmeticChange(ReportToy);

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            await base.Undo();
            
            // Picks the first cubby child of the report after the base undo; if none is left, the
            // method returns and the selection is left as it was.
            var section = ReportToy.Children.OfType<Cubby>().FirstOrDefault();
            if (section == null)
                return;

            var reportVm = (ReportToyViewModel)Facade.WaitForToyToBeWrapped(ReportToy);
            var cubbyVm = Facade.WaitForCubbyToBeWrapped(section);
            
            reportVm.ReportSectionsBindable.UpdateSelection(cubbyVm.YieldList());
        }
    }
}
