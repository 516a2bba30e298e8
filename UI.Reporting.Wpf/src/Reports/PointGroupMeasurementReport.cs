/*
 * Reports a point group measurement as two tables built from the same cycle list. The first is a
 * summary with coverage, count and error statistics for each cycle; the second lists each cycle's
 * error vectors. The cycles are read once under a lock on the measurement and then used without
 * it. Drift checks add best-fit and scale-free best-fit rows to each cycle's summary. Max error
 * rows and detail vectors are checked against the tolerance from the view model that Facade
 * returns for the measurement.
 */
using GARSALIA.Core;
using GARSALIA.Fitting;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Data.Framework;
using Strings = UI.Localization.Strings;

namespace UI.Reporting.Wpf.Reports
{
  public class PointGroupMeasurementReport : TableReport
  {
    public override void GenerateReportItems()
    {
      Toy toy = ToyVmToReport.GetToy();
      PointGroupMeasurement PG = toy as PointGroupMeasurement;
      if (PG == null)
      {
        return;
      }

      List<PointGroupMeasurementCycle> cycles;
      // Locks on the measurement instance itself; a null result becomes an empty list, so the
      // count check below needs no null test.
      lock (PG)
      {
        cycles = PG.GetMeasurementCycles() ?? new List<PointGroupMeasurementCycle>();
      }

      // With no cycles, the output is one NoData table titled with the name and descriptive name,
      // and there is no details table.
      if (cycles.Count == 0)
      {
        Grid emptyTable = SetupNewTable(PG.Name + " (" + PG.DescriptiveName + ")", ColumnFormats.NoData, ToyVmToReport.IconResource);
        FinalizeAndAddTable(emptyTable);
        return;
      }

      Grid table = SetupNewTable(PG.Name + " (" + PG.DescriptiveName + ")", ColumnFormats.StatisticValueTolAmtOut, ToyVmToReport.IconResource);

      // Direct cast, so a view model from Facade that does not implement
      // IPointGroupMeasurementViewModel throws here.
      var pgrvm = ((UI.BusinessLogic.ViewModels.Toys.IPointGroupMeasurementViewModel)Facade.ViewModelForToy(PG));
      ToleranceDouble tol = pgrvm.GetToleranceDouble;

      foreach (var cycle in cycles)
      {
        FitResults results = cycle.CycleResults;
        FitResults bestFit = cycle.BestFittedCycleResults;
        FitResults bestFitScaleFree = cycle.BestFittedScaleFreeCycleResults;
        AddRow(ref table, cycle.Name);
        // CoveragePercent is divided by 100 to give a fraction, so 87.5 becomes 0.875 for
        // AddPercentage.
        AddPercentage(ref table, Strings.__Coverage, cycle.CoveragePercent / 100);
        // Each SetCellAlignment right-aligns the row just added, so it has to come after its Add
        // call.
        SetCellAlignment(table, HorizontalAlignment.Right, VerticalAlignment.Center);
        AddLong(ref table, Strings.Count, (ulong?)results?.Count);
        SetCellAlignment(table, HorizontalAlignment.Right, VerticalAlignment.Center);
        AddLength(ref table, Strings.RMS_Error, results?.Rms);
        SetCellAlignment(table, HorizontalAlignment.Right, VerticalAlignment.Center);
        AddLength(ref table, Strings.Max_Error, results?.Max, false, tol);
        SetCellAlignment(table, HorizontalAlignment.Right, VerticalAlignment.Center);
        AddLength(ref table, Strings.Avg_Error, results?.Avg);
        SetCellAlignment(table, HorizontalAlignment.Right, VerticalAlignment.Center);
        // toy and PG are the same object, so this adds the best-fit rows only for a DriftCheck
        // measurement.
        if (toy is DriftCheck)
        {
          AddLength(ref table, Strings.RMS_Error__Best_Fit_, bestFit?.Rms);
          SetCellAlignment(table, HorizontalAlignment.Right, VerticalAlignment.Center);
          AddLength(ref table, Strings.Max_Error__Best_Fit_, bestFit?.Max, false, tol);
          SetCellAlignment(table, HorizontalAlignment.Right, VerticalAlignment.Center);
          AddLength(ref table, Strings.Avg_Error__Best_Fit_, bestFit?.Avg);
          SetCellAlignment(table, HorizontalAlignment.Right, VerticalAlignment.Center);
          // The scale-free rows put the best-fitted scale factor, in display form, into their
          // labels.
          AddLength(ref table, string.Format(Strings.RMS_Error__Best_Fit_Scale_Free___0__, Converter.ToDisplayScale(cycle.BestFittedScaleFreeScaleFactor).DisplayValue), bestFitScaleFree?.Rms);
          SetCellAlignment(table, HorizontalAlignment.Right, VerticalAlignment.Center);
          AddLength(ref table, string.Format(Strings.Max_Error__Best_Fit_Scale_Free____0__, Converter.ToDisplayScale(cycle.BestFittedScaleFreeScaleFactor).DisplayValue), bestFitScaleFree?.Max, false, tol);
          SetCellAlignment(table, HorizontalAlignment.Right, VerticalAlignment.Center);
          AddLength(ref table, string.Format(Strings.Avg_Error__Best_Fit_Scale_Free____0__, Converter.ToDisplayScale(cycle.BestFittedScaleFreeScaleFactor).DisplayValue), bestFitScaleFree?.Avg);
          SetCellAlignment(table, HorizontalAlignment.Right, VerticalAlignment.Center);
        }
        // A blank separator goes only between cycles. The comparison with the last list element is
        // by reference, so no separator follows the final cycle.
        if (cycle != cycles[cycles.Count - 1])
        {
          AddRow(ref table, "");
        }
      }

      AddReportingFrameToTable(ref table);
      FinalizeAndAddTable(table);

      // The details table gets no icon.
      Grid tableDetails = SetupNewTable(string.Format(Strings._0__Details, PG.Name), ColumnFormats.NamedXdYdZdMag, null);
      foreach (var cycle in cycles)
      {
        AddRow(ref tableDetails, cycle.Name);
        IEnumerable<ErrorItem> data = cycle.CycleErrorSet?.ErrorList;
        if (data == null)
        {
          // A cycle with no error set gets a No Data row, but an empty error list adds no rows at
          // all.
          AddString(ref tableDetails, "", Strings.No_Data);
        }
        else
        {
          foreach (ErrorItem item in data)
          {
            // Only vector errors are listed and other ErrorItem kinds are skipped; the lambda lets
            // AddNFreeVector test values against the same tolerance as the summary.
            if (item is ErrorItemVec errorVec)
            {
              AddNFreeVector(ref tableDetails, errorVec.Name, errorVec.Delta, true, (val) => tol.IsOutsideTolerance(val));
            }
          }
        }
        if (cycle != cycles[cycles.Count - 1])
        {
          AddRow(ref tableDetails,"");
        }
      }

      AddReportingFrameToTable(ref tableDetails);
      FinalizeAndAddTable(tableDetails);
    }
  }
}
