/*
 * Reports a scale bar as a single row with its nominal length, measured length and their ratio
 * shown as a scale factor. When the computation is not valid, it shows a NoData table instead.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Windows;
using System.Windows.Controls;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.Reporting.Wpf.Reports
{
  public class ScaleBarReport : TableReport
  {
    public override void GenerateReportItems()
    {
      var scaleBar = ToyVmToReport.GetToy() as ScaleBarToy;
      if (scaleBar == null)
      {
        return;
      }

      // An invalid computation ends here with a NoData table, so no lengths and no reporting frame
      // are written.
      if (!scaleBar.ComputationValid)
      {
        Grid noDataTable = SetupNewTable(TableTitle(), ColumnFormats.NoData, ToyVmToReport.IconResource);
        FinalizeAndAddTable(noDataTable);
        return;
      }

      Grid table = SetupNewTable(TableTitle(), ColumnFormats.NominalLengthActualLengthScaleFactor, ToyVmToReport.IconResource);
      string nomStr = Converter.ToDisplay(scaleBar.NominalLength).DisplayValue;
      string measStr = Converter.ToDisplay(scaleBar.MeasuredLength).DisplayValue;
      string ratioStr = Converter.ToDisplayScale(scaleBar.RatioMeasuredToNominal).DisplayValue;
      // The leading empty string fills the first column, so the three values sit under their own
      // headers.
      AddRow(ref table, "", nomStr, measStr, ratioStr);
      AddReportingFrameToTable(ref table);

      FinalizeAndAddTable(table);
    }
  }
}
