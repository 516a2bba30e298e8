/*
 * Builds and runs report commands for report toys. ShowReportForToys shows one report command for
 * all the given toys, taking the facade from the first of them. SaveReportForToys prepares a
 * save-only command for one toy, asking for a file name through a save dialog when needed, and
 * returns null when no name results. GenerateReportFileName sets up the dialog from the
 * ReportFormat application setting and writes the chosen format back into it. The menu action uses
 * the report toys among the context toys and is enabled only when there is at least one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.Injection.Services.Interfaces;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Settings;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using GARSALIA.Core;
using Strings = UI.Localization.Strings;


namespace UI.BusinessLogic.Commands
{
    public class ShowReportUserAction : UserAction
    {
        protected override async Task OnExecute()
        {
            await ShowReportForToys(FilterSelectionToReportToys());
        }
        
        /// <summary>
        /// An empty sequence yields no command, and this returns without doing anything.
        /// </summary>
        public static async Task ShowReportForToys(IEnumerable<ReportToy> reportToys)
        {
            var command = PrepareReportCommand(reportToys);
            if (command == null)
                return;
            await command.Run();
        }

        public static string GenerateReportFileName(string reportFileName = "", bool overwritePrompt = true)
        {
            var saveFileService = Injector.GetInstance<ISaveFileService>();

            // The default extension is the lower-cased format name, e.g. XPS gives "xps".
            saveFileService.DefaultExt = OverwriteSettingsProfile<ApplicationSettings>.Instance.ReportFormat.ToString().ToLower();
            // A blank name becomes the localized report name plus the extension, e.g. with format
            // PDF it ends in ".pdf".
            saveFileService.FileName = string.IsNullOrWhiteSpace(reportFileName) ? GARSALIA.Data.Metrology.Strings.Report + "." + saveFileService.DefaultExt : reportFileName;
            saveFileService.Filter = "XPS (*.xps)|*.xps " + "|PDF (*.pdf)|*.pdf";
            // Index 1 picks the first, XPS, filter entry; any other format picks the second, PDF.
            saveFileService.FilterIndex = OverwriteSettingsProfile<ApplicationSettings>.Instance.ReportFormat.ToString().ToLower() == "xps" ? 1 : 2;
            saveFileService.OverwritePrompt = overwritePrompt;

            // ShowDialog returns a nullable bool, so both false and null count as cancelled and
            // give an empty string.
            if (saveFileService.ShowDialog() != true) return string.Empty;

            // The format is the text after the first dot, e.g. "Report.xps" gives "xps"; anything
            // other than exactly "xps" stores PDF.
            var reportFormat = saveFileService.FileName.Substring(saveFileService.FileName.IndexOf('.') + 1).ToLower();
            OverwriteSettingsProfile<ApplicationSettings>.Instance.ReportFormat = reportFormat == ReportFormats.XPS.ToString().ToLower()
                ? ReportFormats.XPS
                : ReportFormats.PDF;

            return saveFileService.FileName;
        }

        public static ICommandBase SaveReportForToys(ReportToy reportToy, bool overwriteExisting = false, string reportFileName = "")
        {
            var command = PrepareReportCommand(reportToy.Yield());
            if (command == null)
                return null;
            command.SaveOnly = true;

            // Prompts for a name when none is given, or when the file exists and must not be
            // overwritten. The overwrite prompt is always shown.
            if (string.IsNullOrWhiteSpace(reportFileName) || !overwriteExisting && File.Exists(reportFileName))
            {
                reportFileName = GenerateReportFileName(reportFileName, true);
            }

            command.ReportFileName = reportFileName;
            // A cancelled dialog leaves the name blank, so the prepared command is discarded and
            // null is returned.
            return string.IsNullOrWhiteSpace(reportFileName) ? null : command;
        }

        private static ShowReportCommand PrepareReportCommand(IEnumerable<ReportToy> reportToys)
        {
            // Reuses the input when it is already a list, so it is enumerated only once.
            var toys = reportToys as IList<ReportToy> ??
                       reportToys.ToList();
            if (!toys.Any())
                return null;

            return new ShowReportCommand(toys.First().GetFacade(), toys);
        }
        protected override bool OnCanExecute()
        {
            return FilterSelectionToReportToys().Any();
        }
        private IEnumerable<ReportToy> FilterSelectionToReportToys()
        {
            // Materialized so that the Any check and the later run see the same items.
            return ContextToys.OfType<ReportToy>().ToList();
        }
        public override string MenuTitle => Strings.Show_Report;
        public override int Priority => 950;
        public override string IconResource { get; } = "ReportToyIcon";
    }
}
