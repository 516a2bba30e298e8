/*
 * Reports every point toy that descends from a point group, one coordinate row each. A group with
 * no descendant points gets a No Data table with no rows and no reporting frame.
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

namespace UI.Reporting.Wpf.Reports.PhysicalToyReports
{
  public class PointGroupToyReport: TableReport
  {
    public override void GenerateReportItems()
    {
      var pg = ToyVmToReport.GetToy() as PointGroupToy;

      // A toy that is not a PointGroupToy produces no table.
      if (pg is null) { return; }
      
      // Only descendants of type PointToy are collected; other descendant toys are not listed.
      var pt_toys = pg.GetSpecificDescendentToys<PointToy>();

      // In the empty case the table is finalized right away, with no rows and no reporting frame.
      if (pt_toys.Count == 0)
      {
        var g = SetupNewTable(TableTitle(), ColumnFormats.NoData, ToyVmToReport.IconResource);
        FinalizeAndAddTable(g);
        return;
      }
      else
      {
        var grd_point = SetupNewTable(TableTitle(), ColumnFormats.EmptyXYZ, ToyVmToReport.IconResource);

        foreach(var item in pt_toys)
        {
          // Each row is labelled with the point's name and follows the order of the collection;
          // the Valid flag is not checked here.
          AddNVector(ref grd_point, item.Name, item.Point, false);
        }
        AddReportingFrameToTable(ref grd_point);
      
        FinalizeAndAddTable(grd_point);
      }
    }
  }
}
