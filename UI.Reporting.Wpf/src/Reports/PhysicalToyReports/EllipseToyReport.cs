/*
 * Reports an ellipse's center, normal direction, minor and major radii and diameters, and
 * projected angles in a table with XYZ columns. Values are set only when the ellipse is valid. In
 * every other case nulls go to the same helpers, so the rows are always the same. Blank rows
 * separate the position, size and angle groups.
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
  public class EllipseToyReport: TableReport
  {
    public override void GenerateReportItems()
    {
      var ell = ToyVmToReport.GetToy() as EllipseToy;
      // A toy that is not an EllipseToy produces no table.
      if(ell is null) { return; }

      var g = SetupNewTable(TableTitle(), ColumnFormats.EmptyXYZ, ToyVmToReport.IconResource);


      NVector position = null;
      NUnitVector direction = null;
      double? minor_radius = null;
      double? minor_dia = null;
      double? major_radius = null;
      double? major_dia = null;

      if (ell.Valid)
      {
        position = ell.GetNVector();
        direction = ell.GetDirection();
        // The geometry's MinorAxis and MajorAxis values go under the radius labels, and each
        // diameter is twice that value: axes of 3 and 5 give diameters of 6 and 10.
        minor_radius = ell.EllipseGeom.MinorAxis;
        minor_dia = 2 * minor_radius;
        major_radius = ell.EllipseGeom.MajorAxis;
        major_dia = 2 * major_radius;
      }

      AddNVector(ref g, SLL.Center, position, false);
      AddUnitVector(ref g, SLL.Direction__ijk_, direction);
      AddRow(ref g, new[] { "" });
      AddLength(ref g, SLL.Minor_Radius, minor_radius);
      AddLength(ref g, SLL.Minor_Diameter, minor_dia);
      AddLength(ref g, SLL.Major_Radius, major_radius);
      AddLength(ref g, SLL.Major_Diameter, major_dia);
      AddRow(ref g, new[] { "" });
      // The header relabels the columns before the projected-angle row, which uses the same
      // direction as the row above.
      AddIntermediateHeaderToTable(ref g, HorizontalAlignment.Right, new List<object> { "", SLL.Rx_from_Y, SLL.Ry_from_Z, SLL.Rz_from_X });
      AddProjectedAngles(ref g, SLL.Projected_Angles, direction);

      AddReportingFrameToTable(ref g);
      FinalizeAndAddTable(g);
    }
  }
}
