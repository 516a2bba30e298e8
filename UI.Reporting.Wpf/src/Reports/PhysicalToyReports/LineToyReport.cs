/*
 * Reports a line's begin and end points, direction, length and projected angles in a table with
 * XYZ columns. Values are read from the line geometry only when the line is valid. Otherwise the
 * same rows are added with null values. Blank rows and a relabelled header divide the table into
 * groups.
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
using System.Windows.Documents;
using System.Windows;
using UI.Interfaces.Data;
using System.Windows.Controls;
using System.Collections.Generic;
using GARSALIA.Geometry;

namespace UI.Reporting.Wpf.Reports.PhysicalToyReports
{
  public class LineToyReport: TableReport
  {
    public override void GenerateReportItems()
    {
      var lin = ToyVmToReport.GetToy() as LineToy;
      // A toy that is not a LineToy produces no table.
      if(lin is null) { return; }

      var g = SetupNewTable(TableTitle(), ColumnFormats.EmptyXYZ, ToyVmToReport.IconResource);


      NVector begin = null;
      NVector end = null;
      NUnitVector direction = null;
      double? length = null;

      if (lin.Valid)
      {
        // The end points, direction and length all come from the same LineGeom object, so they
        // describe one consistent segment.
        lin.LineGeom.GetEndPoints(out begin, out end);
        direction = lin.LineGeom.GetDirection();
        length = lin.LineGeom.Length;
      }

      AddNVector(ref g, SLL.Begin, begin, false);
      AddNVector(ref g, SLL.End, end, false);
      AddUnitVector(ref g, SLL.Direction__ijk_, direction);
      AddRow(ref g, new[] { "" });
      AddLength(ref g, SLL.Length, length);
      AddRow(ref g, new[] { "" });
      // This header renames the columns for the projected-angle row that follows.
      AddIntermediateHeaderToTable(ref g, HorizontalAlignment.Right, new List<object> { "", SLL.Rx_from_Y, SLL.Ry_from_Z, SLL.Rz_from_X });
      AddProjectedAngles(ref g, SLL.Projected_Angles, direction);

      AddReportingFrameToTable(ref g);
      FinalizeAndAddTable(g);
    }
  }
}
