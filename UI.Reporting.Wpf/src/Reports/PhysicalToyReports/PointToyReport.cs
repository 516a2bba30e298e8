/*
 * Reports a single point's coordinate in a table with XYZ columns, followed by the reporting
 * frame. An invalid point leaves the coordinate null, but the row is still added.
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
  public class PointToyReport: TableReport
  {
    public override void GenerateReportItems()
    {
      var pnt = ToyVmToReport.GetToy() as PointToy;
      // A toy that is not a PointToy produces no table.
      if(pnt is null) { return; }

      var g = SetupNewTable(TableTitle(), ColumnFormats.EmptyXYZ, ToyVmToReport.IconResource);


      NVector location = null;

      if (pnt.Valid)
      {
        // The coordinate is read only when the point is valid.
        location = pnt.Point;
      }

      AddNVector(ref g, SLL.Coordinate, location, false);

      AddReportingFrameToTable(ref g);
      FinalizeAndAddTable(g);
    }
  }

}
