/*
 * Reports a vector group toy, or the vector group held by a comparison toy, as a summary
 * statistics table. When the graph option is set, the vector group detail table follows it.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System.Windows;
using System.Windows.Controls;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.ReportOptions;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;

namespace UI.Reporting.Wpf.Reports
{
  public class VectorGroupToyReport : ComparisonBaseReport
  {
    public override void GenerateReportItems()
    {
      VectorGroupToy vecGrp = ToyVmToReport.GetToy() as VectorGroupToy;
      if (vecGrp == null)
      {
        // A comparison toy is reported through its vector group; anything else ends the method
        // below with no output.
        vecGrp = (ToyVmToReport.GetToy() as ComparisonToy)?.GetVectorGroup();
      }

      if (vecGrp == null)
      {
        return;
      }

      Grid firstTable = SetupNewTable(TableTitle(), ColumnFormats.StatisticValueLowTolHighTolAmtOut, ToyVmToReport.IconResource);
      // Summary rows are added only when the view model is a VectorGroupToyViewModel; otherwise
      // the first table holds just the reporting frame.
      if (ToyVmToReport is VectorGroupToyViewModel vecGrpVm)
      {
        ReportSummaryStatistics(ref firstTable, vecGrpVm);
      }
      AddReportingFrameToTable(ref firstTable);
      FinalizeAndAddTable(firstTable);

      ReportItemOptionsDetailsAndReportingFrameToyViewModel options = (ReportItemOptionsDetailsAndReportingFrameToyViewModel)ReportItemOptions;
      // Inside this branch options is known to be non-null, so the out-of-tolerance-only option is
      // read without a null check.
      if (options?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowGraph) == true)
      {
        AddVectorGroupTable(vecGrp, options.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowOutOfToleranceOnly));
      }
    }
  }
}
