/*
 * Reports a cylinder's end points, axis direction, length, radius, diameter and projected angles
 * in a table with XYZ columns. Values are filled only for a valid cylinder. An invalid one passes
 * nulls to the same helpers, so the rows stay the same. The rows are grouped by blank lines, and a
 * relabelled header comes before the projected-angle row.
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

namespace UI.Reporting.Wpf.Reports.PhysicalToyReports
{
  public class CylinderToyReport: TableReport
  {
    public override void GenerateReportItems()
    {
      var cyl = ToyVmToReport.GetToy() as CylinderToy;
      if(cyl is null) { return; }

      var g = SetupNewTable(TableTitle(), ColumnFormats.EmptyXYZ, ToyVmToReport.IconResource);


      NVector begin = null;
      NVector end = null;
      double? length = null;
      NUnitVector direction = null;
      double? radius = null;
      double? dia = null;

      if (cyl.Valid)
      {
        // Both end points come from the cylinder geometry through out parameters; they stay null
        // when the cylinder is invalid.
        cyl.CylinderGeom.GetEndPoints(out begin, out end);
        length = cyl.CylinderGeom.Length;
        direction = cyl.GetDirection();
        radius = cyl.Radius;
        // The diameter is derived from the radius: a radius of 12.5 gives a diameter of 25.
        dia = radius * 2;
      }


      AddNVector(ref g, SLL.Begin, begin, false);
      AddNVector(ref g, SLL.End, end, false);
      AddUnitVector(ref g, SLL.Direction__ijk_, direction);
      AddRow(ref g, new[] { "" });
      AddLength(ref g, SLL.Length, length);
      AddLength(ref g, SLL.Radius, radius);
      AddLength(ref g, SLL.Diameter, dia);
      AddRow(ref g, new[] { "" });
      // This header renames the value columns for the projected-angle row below it.
      AddIntermediateHeaderToTable(ref g, HorizontalAlignment.Right, new List<object> { "", SLL.Rx_from_Y, SLL.Ry_from_Z, SLL.Rz_from_X });
      AddProjectedAngles(ref g, SLL.Projected_Angles, direction);

      AddReportingFrameToTable(ref g);
      FinalizeAndAddTable(g);
    }
    }
}
