/*
 * Reports a sphere's center, radius and diameter in a table with XYZ columns, followed by the
 * reporting frame. It has no direction or projected-angle rows. An invalid sphere leaves the
 * values null but keeps the same rows.
 */
using N = GARSALIA.Data.Metrology.Construction;
using NS = GARSALIA.Data.Metrology.Construction;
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

namespace UI.Reporting.Wpf.Reports.PhysicalToyReports
{
  public class SphereToyReport: TableReport
  {
    public override void GenerateReportItems()
    {
      var sph = ToyVmToReport.GetToy() as SphereToy;
      // A toy that is not a SphereToy produces no table.
      if(sph is null) { return; }

      var g = SetupNewTable(TableTitle(), ColumnFormats.EmptyXYZ, ToyVmToReport.IconResource);

      NVector position = null;
      double? rad = null;
      double? dia = null;

      if (sph.Valid)
      {
        position = sph.GetNVector();
        rad = sph.Radius;
        // The diameter is derived from the radius: a radius of 4 gives 8.
        dia = 2 * rad;
      }

      AddNVector(ref g, SLL.Center, position, false);
      AddRow(ref g, new[] { "" });
      AddLength(ref g, SLL.Radius, rad);
      AddLength(ref g, SLL.Diameter, dia);

      AddReportingFrameToTable(ref g);
      FinalizeAndAddTable(g);
    }
  }
}
