/*
 * Adds a new report under the building root with one section. Outside unit tests, it runs nested
 * commands to get or create the default page template and title page, then attaches both to that
 * section. It then adds report items for any cubbies given at construction. Each cubby created
 * here is registered with undo. The command ends by flagging a cosmetic change on the report and
 * requesting a dirt sweep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    #region Command
    /// <summary>
    /// Creates a new report.
    /// </summary>
    public class CreateReportCommand : CommandWithToyResult<ReportToy>
    {
        /// <summary>
        /// Passing null leaves CubbiesToReport null. Otherwise ToList copies the sequence, so later
        /// changes to the caller's collection do not reach this command.
        /// </summary>
        public CreateReportCommand(IFacade facade, IEnumerable<Cubby> cubbiesToAdd = null) : base(facade)
        {
            CubbiesToReport = cubbiesToAdd?.ToList();
        }

        public List<Cubby> CubbiesToReport { get; private set; }

        public override string Description
        {
            get { return Strings.Create_Report; }
            // The setter discards any value, so Description always returns the localized
            // create-report text.
            set { }
        }

        public override async Task Do()
        {
            SignalAnalytics("Report");

            //Section 1: Insert title page and page template
            var reportCubby = Building.AddReport(Building.Root, Strings.My_Report);
            // Registering the report cubby with undo lets undoing this command remove the report.
            AddToUndo(reportCubby);
            var reportToy = (ReportToy)reportCubby.GetToy();
            ReportSectionToy sectionToy = new ReportSectionToy();
            // Every later page and item in Do is attached to this section toy, not directly to the
            // report.
            Building.AddToy(reportToy, Strings.Section_1, sectionToy);

            GetOrAddDefaultDrawingCommand defaultPageTemplateCmd;

            // Under unit tests both template blocks are skipped, leaving the section with no
            // template and no title page.
            if (!Globals.InUnitTest)
            {
                defaultPageTemplateCmd = new GetOrAddDefaultDrawingCommand(Facade, DrawingType.PageTemplate);
                await DoNestedCommand(defaultPageTemplateCmd);
                var newPageTemplate = defaultPageTemplateCmd.ResultDrawingToy;

                sectionToy.SetSectionTemplateToy(newPageTemplate);
            }

            if (!Globals.InUnitTest)
            {
                defaultPageTemplateCmd = new GetOrAddDefaultDrawingCommand(Facade, DrawingType.TitlePage);
                await DoNestedCommand(defaultPageTemplateCmd);
                var titlePage = defaultPageTemplateCmd.ResultDrawingToy;

                //add title page to report
                await DoNestedCommand(defaultPageTemplateCmd);
                // The item name joins the title page's name with the number of cubbies holding it.
                // If titlePage is null, both arguments are null.
                var titlePageCubby = Building.AddReportItem(sectionToy, string.Format(Strings.NameWithInstanceCount, titlePage?.Name, titlePage?.GetCubbiesWhoHoldMe().Count), titlePage);
                AddToUndo(titlePageCubby);
            }

            if (CubbiesToReport != null && CubbiesToReport.Any())
            {
                // Only toys that GetReportableToys accepts are added, so the nested command runs
                // only when at least one remains.
                var toysToReport = AddReportItemCommand.GetReportableToys(CubbiesToReport.Select(c => c.GetToy()), Facade);

                if (toysToReport.Any())
                {
                    await DoNestedCommand(new AddReportItemCommand(Facade, sectionToy, toysToReport));
                }
            }

            // This runs after every item is added, so a single change notice covers the finished
            // report.
            Facade.Building.OnToyCosmeticChange(reportToy);
            RequestDirtSweep();
        }
    }
    #endregion
}
