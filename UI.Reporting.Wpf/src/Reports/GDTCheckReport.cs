/*
 * Reports a GD&T check as a single row whose measured and result cells start as placeholders. They
 * are then filled from the toy's last evaluation results, when there are any. The text and
 * background colour of the result cell follow the overall status: pass, fail, or unknown for
 * anything else.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using System.Windows;
using System.Windows.Controls;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.Reporting.Wpf.Reports
{
  public class GDTCheckReport : TableReport
  {
    public override void GenerateReportItems()
    {
      var toyGDT = ToyVmToReport.GetToy() as GDTCheckToy;
      if (toyGDT == null)
      {
        return;
      }

      Grid table = SetupNewTable(TableTitle(), ColumnFormats.EmptyMeasuredResult, ToyVmToReport.IconResource);
      // Puts the toy in the first cell with two placeholders; the SetCell calls below overwrite
      // columns 1 and 2 of this row.
      AddRow(ref table, toyGDT, InvalidCell, InvalidCell);

      var results = toyGDT?.LastEvalResults;
      if (results != null)
      {
        // The measured deviation is shown only when the status is known.
        if (results.OverallStatus != GARSALIA.GDT.GDTResults.Status.Unknown)
        {
          SetCell(table, 1, Converter.ToDisplay(results.MeasuredDeviation).DisplayValue);
        }
        else
        {
          SetCell(table, 1, InvalidCell);
        }
        if (results.OverallStatus == GARSALIA.GDT.GDTResults.Status.Pass)
        {
          SetCell(table, 2, Strings.Pass_Status);
          SetCellBkgndColor(table, InToleranceColor, 2);
        }
        else if (results.OverallStatus == GARSALIA.GDT.GDTResults.Status.Fail)
        {
          SetCell(table, 2, GARSALIA.Data.Metrology.Strings.Fail);
          SetCellBkgndColor(table, OutOfToleranceColor, 2);
        }
        else
        {
          SetCell(table, 2, GARSALIA.Data.Metrology.Strings.Unknown);
          SetCellBkgndColor(table, UnknownColor, 2);
        }
        // Any error message replaces the status text with an Unknown prefix, but the colour chosen
        // above stays.
        if ((results.ErrorMessages?.Length ?? 0) > 0)
        {
          SetCell(table, 2, GARSALIA.Data.Metrology.Strings.Unknown + ": " + results.ErrorMessages);
        }
      }
      FinalizeAndAddTable(table);
    }
  }
}
