/*
 * Builds one table for a cross-section analysis with a row per input cut, under a title that holds
 * the toy's descriptive name and the display form of its tolerance. Invalid cuts get placeholder
 * cells. Valid cuts show point count, minimum and maximum signed deviation, RMS and the results'
 * max, and the min and max cells are shaded when outside tolerance.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.Reporting.Wpf.Reports
{
  public class CrossSectionAnalysisReport : TableReport
  {
    /// <summary>
    /// Expects a CrossSectionAnalysisToyViewModel; the direct cast throws InvalidCastException for
    /// any other type.
    /// </summary>
    protected override string TableTitle()
    {
      ToleranceDouble tol = ((CrossSectionAnalysisToyViewModel)ToyVmToReport).GetToleranceDouble;
      string tolStr = Converter.ToDisplayToleranceDoubleLength(tol).DisplayValue;
      return ToyVmToReport.GetToy().Name + " (" + ToyVmToReport.GetToy().DescriptiveName + ", " + Strings.Tolerance + ": " + tolStr + ")";
    }

    public override void GenerateReportItems()
    {
      var viewModel = ToyVmToReport as CrossSectionAnalysisToyViewModel;
      if (viewModel == null)
      {
        return;
      }

      ToleranceDouble tol = viewModel.GetToleranceDouble;

      Grid table = SetupNewTable(TableTitle(), ColumnFormats.SectionNamePointsAbsError, ToyVmToReport.IconResource);
      foreach (var item in viewModel.AnalysisSettings.InputList)
      {
        // An invalid cut shows its name followed by five placeholders, filling the six columns of
        // SectionNamePointsAbsError.
        if (!item.CutIsValid)
        {
          AddRow(ref table, item.CutName, InvalidCell, InvalidCell, InvalidCell, InvalidCell, InvalidCell);
        }
        else
        {
          (VectorGroupItem MinItem, VectorGroupItem MaxItem)? whiskers = item.SectionCut?.GetMinMaxWhiskers();
          // Min and max are signed magnitudes of the cut's whisker items, so min can be negative;
          // a missing cut or missing whiskers leave both null, and the null is passed on to
          // Converter.ToDisplay.
          double? min = whiskers?.MinItem.GetSignedMagnitude();
          double? max = whiskers?.MaxItem.GetSignedMagnitude();

          DisplayLength minStr = Converter.ToDisplay(min);
          DisplayLength maxStr = Converter.ToDisplay(max);

          DisplayLength rms = Converter.ToDisplay(item.SectionCut?.Results?.Rms);
          DisplayLength tmp = Converter.ToDisplay(item.SectionCut?.Results?.Max);
          AddRow(ref table, item.SectionCut?.Name, item.SectionCut?.Results?.Count, minStr.DisplayValue, maxStr.DisplayValue, rms.DisplayValue, tmp.DisplayValue);
          // Columns 2 and 3 are the min and max cells of the row just added; the RMS and max cells
          // in columns 4 and 5 are never shaded.
          if (min.HasValue && tol.IsOutsideTolerance(min.Value))
          {
            SetCellBkgndColor(table, OutOfToleranceColor, 2);
          }
          if (max.HasValue && tol.IsOutsideTolerance(max.Value))
          {
            SetCellBkgndColor(table, OutOfToleranceColor, 3);
          }
        }
      }
      FinalizeAndAddTable(table);
    }
  }
}
