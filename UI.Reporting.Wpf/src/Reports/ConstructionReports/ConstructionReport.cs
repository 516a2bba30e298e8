/*
 * Builds the report for a geometry construction. It sets up one table with nominal, actual, delta,
 * tolerance, amount and out-of-tolerance columns, then adds criteria from the construction's view
 * model, an optional fit summary and the reporting frame, and finalizes the table. An error chart
 * and a fit-details section may follow the table, each gated by a report option. When the options
 * object is missing or has another type, every optional part is left out.
 */
using GARSALIA.Data.Metrology;
using FtR = GARSALIA.Fitting.FitResults;
using GARSALIA.GDT;
using GARSALIA.Fitting;
using GARSALIA.Core;
using SLL = UI.Localization.Strings;
using UI.BusinessLogic.ViewModels.Toys;
using System.Windows;
using UI.Interfaces.Data;
using System.Windows.Controls;
using UI.BusinessLogic.ViewModels.Toys.ReportOptions;
using UI.BusinessLogic.Bindables;

namespace UI.Reporting.Wpf.Reports.ConstructionReports
{
  public class ConstructionReport: TableReport
  {
   /// <summary>
   /// Precondition: the reported toy must be a GeometryConstruction, because this is a direct cast
   /// rather than an `as` test.
   /// </summary>
   protected GARSALIA.Data.Metrology.GeometryConstruction GeometryConstruction => (GARSALIA.Data.Metrology.GeometryConstruction)ToyVmToReport.GetToy();

    public override void GenerateReportItems()
    {
      var g = SetupNewTable(TableTitle(), ColumnFormats.EmptyNomActDeltaTolAmtOut, ToyVmToReport.IconResource);

      var vm = (GeometryConstructionToyViewModel)Facade.ViewModelForToy(GeometryConstruction);

      AddCriteriaToTable(ref g, vm);

      var opts = ReportItemOptions as GeometryConstructionReportItemOptionsViewModel;

      var fitresults = GeometryConstruction.LastFitResults;

      // The summary needs both a stored fit result and the ShowSummary option; comparing with `==
      // true` makes a null options object count as off.
      if (!(fitresults is null) && opts?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowSummary) == true )
      {
        AddFitSummary(ref g, fitresults);
      }

      AddReportingFrameToTable(ref g);

      // The table is finalized here, so the chart and details added afterwards come after it in
      // the report.
      FinalizeAndAddTable(g);

      // The chart is added only when the view model flag and the ShowGraph option are both set.
      if(vm.FitDetailsBindable.ShowErrorChart && opts?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowGraph)== true)
      {
        AddFitGraphToReport(vm.FitDetailsBindable);       
      }

      if (opts?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowDetails) == true)
      {
        // `opts` cannot be null here, because the enclosing test passes only when the
        // null-conditional call returned true.
        AddFitDetails(vm.FitDetailsWorstErrors,opts.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowOutOfToleranceOnly));        
      }

    }
    protected override string TableTitle()
    {
      // Any toy that is not a Construction gets an empty title. For example, a toy named "C1"
      // whose actual behavior is described as "Circle" gets the title "C1 (Circle)".
      if (!(ToyVmToReport.GetToy() is Construction toy)) return "";
      return toy.Name + " (" + toy.GetActualBehavior().DescriptiveName + ")";
    }
  }
}
