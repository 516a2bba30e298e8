/*
 * Builds the report tables for a comparison toy from its view model and the report item options.
 * GenerateReportItems emits up to four sections in a fixed order: summary statistics, high and low
 * point criteria tables, a fit error chart, and a details table filled from the toy's vector group
 * or from its error list. Each section depends on an option. When the options object is null, the
 * summary still appears but the high and low point tables, the chart and the details table do not.
 * TableTitle supplies the shared heading and names the reference and measured inputs when both
 * buckets have children.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UI.BusinessLogic;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.ReportOptions;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using Strings = UI.Localization.Strings;

namespace UI.Reporting.Wpf.Reports
{
  public class ComparisonToyReport : ComparisonBaseReport
  {
    /// <summary>
    /// Evaluated on every access, so it follows whatever toy the view model holds at that moment;
    /// it is null when that toy is not a ComparisonToy, and then GenerateReportItems adds nothing.
    /// </summary>
    private ComparisonToy _comparisonToy => ToyVmToReport.GetToy() as ComparisonToy;

    public override void GenerateReportItems()
    {
      if (_comparisonToy == null)
      {
        return;
      }

      var options = (UI.BusinessLogic.ViewModels.Toys.ReportOptions.ComparsionReportItemOptionsViewModel)ReportItemOptions;
      var tolerance = ((IProvideColorizationSettingsViewModel)ToyVmToReport).GetToleranceDouble;

      // The test is != false, so the summary is shown when options is null or the option is unset;
      // the sections below need an explicit true.
      if (options?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowSummary) != false)
      {
        Grid firstTable = SetupNewTable(TableTitle(), ColumnFormats.StatisticValueTolAmtOut, ToyVmToReport.IconResource);

        var stats = _comparisonToy.Statistics;

        // Only the absolute maximum is given the tolerance, so only this row can be flagged out of
        // tolerance; the signed max, min and RMS rows are plain lengths.
        AddLength(ref firstTable, Strings.Abs_Max, stats.MaxAbsMagnitude, false, tolerance);
        AddLength(ref firstTable, Strings.Max, stats.MaxMagnitude);
        AddLength(ref firstTable, Strings.Min, stats.MinMagnitude);
        AddLength(ref firstTable, Strings.RMS, stats.RMSMagnitude);
        AddLong(ref firstTable, Strings.Count, (ulong)stats.Count);

        AddReportingFrameToTable(ref firstTable);
        FinalizeAndAddTable(firstTable);
      }

      // The high and low points are features wrapped in view models through Facade, then cast to
      // ICriteria so each table gets the nominal, actual, delta and tolerance columns.
      if (options?.ShowHighLowPoints == true)
      {
        var hi = _comparisonToy.GetHighPointFeature().GetViewModel(Facade);
        var lo = _comparisonToy.GetLowPointFeature().GetViewModel(Facade);

        Grid highPointTable = SetupNewTable(TableTitle() + ": " + Strings.High_Point, ColumnFormats.EmptyNomActDeltaTolAmtOut, ToyVmToReport.IconResource);
        AddCriteriaToTable(ref highPointTable, (ICriteria)hi);
        FinalizeAndAddTable(highPointTable);

        Grid lowPointTable = SetupNewTable(TableTitle() + ": " + Strings.Low_Point, ColumnFormats.EmptyNomActDeltaTolAmtOut, ToyVmToReport.IconResource);
        AddCriteriaToTable(ref lowPointTable, (ICriteria)lo);
        FinalizeAndAddTable(lowPointTable);
      }

      var fitDetailsBindable = ((ComparisonToyViewModel)ToyVmToReport).FitDetailsBindable;
      // The fit chart needs both the view model's ShowErrorChart flag and the graph option, while
      // the details table below needs only the graph option.
      if (fitDetailsBindable.ShowErrorChart && options?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowGraph) == true)
      {
        AddFitGraphToReport(fitDetailsBindable);
      }

      if (options?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowGraph) == true)
      {
        bool showOOT = options?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowOutOfToleranceOnly) == true;
        Grid tableGrid = new Grid();
        VectorGroupToy vectorGroup = _comparisonToy.GetVectorGroup();
        // When the toy has a vector group, its table is used and the error list is not read.
        if (vectorGroup != null)
        {
          AddVectorGroupTable(vectorGroup, showOOT);
        }
        else
        {
          var errorList = _comparisonToy.GetErrorSet()?.ErrorList;
          if (errorList == null || errorList.Count == 0)
          {
            tableGrid = SetupNewTable(string.Format(Strings._0__Details, TableTitle()), ColumnFormats.NoData, ToyVmToReport.IconResource);
            AddRow(ref tableGrid, InvalidCell);
          }
          else
          {
            bool hasData = false;

            IList<ErrorItem> listOfData;
            // Up to MaxRowsPerTable errors are listed in full. Above that, the title says the list
            // is subsampled and only the worst numRows items appear; for example, 5000 errors with
            // a limit of 1000 give 1000 rows.
            if (errorList.Count <= OverwriteSettingsProfile<ApplicationSettings>.Instance.MaxRowsPerTable)
            {
              tableGrid = SetupNewTable(string.Format(Strings._0__Details, TableTitle()), ColumnFormats.NameError, ToyVmToReport.IconResource);
              listOfData = errorList.ToList();
            }
            else
            {
              int numRows = OverwriteSettingsProfile<ApplicationSettings>.Instance.MaxRowsPerTable;
              tableGrid = SetupNewTable(string.Format(Strings.Details__subsampled_to__1__items_, TableTitle(), numRows), ColumnFormats.NameError, ToyVmToReport.IconResource);
              listOfData = _comparisonToy.GetErrorSet().ErrorListWorstSubset(numRows);
            }
            foreach (ErrorItem item in listOfData)
            {
              // With showOOT set, AddLength may leave out an in-tolerance item, so a rise in the
              // row count is how the loop learns that a row was written.
              int numRowsInitial = tableGrid.RowDefinitions.Count;
              // Items whose source is not a Toy get an empty name. The tolerance here comes from
              // the toy's Settings, not from the view model tolerance used in the summary.
              AddLength(ref tableGrid, (item.SourceEntity as Toy)?.Name ?? string.Empty, item.Value, false, _comparisonToy.Settings.Tolerance, showOOT);
              if (tableGrid.RowDefinitions.Count > numRowsInitial)
              {
                hasData = true;
              }
            }
            // When every item was filtered out, a single message row stands in for an empty table.
            if (!hasData)
            {
              AddRow(ref tableGrid, new List<object>() { Strings.NoOutOfToleranceValuesToReport }.ToArray());
            }
          }
        }

        AddReportingFrameToTable(ref tableGrid);
        FinalizeAndAddTable(tableGrid);
      }
    }

    protected override string TableTitle()
    {
      // The title is the toy name followed, in brackets, by the first reference child's name and
      // the first measured child's name joined by the localized "to" text. "(...)" is added after
      // either name whose bucket toy has more than one child; with no children on either side,
      // only the toy name is returned.
      InputBucket refBucket = _comparisonToy.GetReferenceBucket();
      InputBucket measBucket = _comparisonToy.GetInputBucket();

      System.Text.StringBuilder str = new System.Text.StringBuilder(_comparisonToy.Name);
      if (refBucket != null && refBucket.GetToy().Children?.Any() == true && measBucket != null && measBucket.GetToy().Children?.Any() == true)
      {
        str.Append(" (");

        str.Append(refBucket.Children.FirstOrDefault().GetToy().Name);
        if (refBucket.GetToy().Children.Count > 1)
        {
          str.Append("(...)");
        }

        str.Append(Strings._to_);
        str.Append(measBucket.Children.FirstOrDefault().GetToy().Name);
        if (measBucket.GetToy().Children.Count > 1)
        {
          str.Append("(...)");
        }

        str.Append(")");
      }
      return str.ToString();
    }
  }
}
