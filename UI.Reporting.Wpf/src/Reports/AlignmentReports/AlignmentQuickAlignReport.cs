/*
 * Builds the report for a quick-align alignment: a summary table of max, RMS and average error and
 * the count, an optional fit error chart, and an optional table of per-item errors. Nothing is
 * added unless the alignment's behavior is a quick align. Max error and each detail value are
 * shown against the quick align tolerance.
 */
using GARSALIA.Fitting;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.BusinessLogic.ViewModels.Toys.ReportOptions;
using UI.Localization;

namespace UI.Reporting.Wpf.Reports.AlignmentReports
{
    public class AlignmentQuickAlignReport : AlignmentReport
    {
        public override void GenerateReportItems()
        {
            if (!(Alignment.Behavior is GARSALIA.Data.Metrology.AlignmentQuickAlign alignmentQuickAlign))
            {
                return;
            }

            var options = (QuickAlignmentReportItemOptionsViewModel) ReportItemOptions;
            // The summary appears when the options are missing or the option is not false, while
            // the graph and details below need the option to be exactly true.
            if (options?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowSummary) != false)
            {
                var table = SetupNewTable($"{ToyVmToReport.GetToy().Name} ({alignmentQuickAlign.DescriptiveName})", ColumnFormats.StatisticValueTolAmtOut, ToyVmToReport.IconResource);

                var fitResults = Alignment.LastFitResults;
                // With no last fit results, each value passed here is null.
                AddLength(ref table, Strings.Max_Error, fitResults?.Max, false, alignmentQuickAlign.TypedSettings.Tolerance);
                AddLength(ref table, Strings.RMS_Error, fitResults?.Rms);
                AddLength(ref table, Strings.Avg_Error, fitResults?.Avg);
                AddLong(ref table, Strings.Count, (ulong?)fitResults?.Count);

                FinalizeAndAddTable(table);
            }

            var bindable = ((QuickAlignmentViewModel) ToyVmToReport).FitDetailsBindable;
            if (bindable.ShowErrorChart && options?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowGraph) == true)
            {
                AddFitGraphToReport(bindable);
            }

            // Without an error set, only the details table is skipped; the summary and chart may
            // already have been added.
            var errorSet = Alignment.LastErrorSet;
            if (errorSet == null)
            {
                return;
            }

            if (options?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowDetails) == true)
            {
                var table = SetupNewTable(string.Format(Strings._0__Details, ToyVmToReport.GetToy().Name), ColumnFormats.NameError);
                foreach (var errItem in errorSet.ErrorList)
                {
                    AddLength(ref table, errItem.Name, errItem.Value, false, alignmentQuickAlign.TypedSettings.Tolerance);
                }

                FinalizeAndAddTable(table);
            }
        }
    }
}
