/*
 * Reports a torus's center, axis direction, minor and major radii and diameters, and projected
 * angles in a table with XYZ columns. Values come from the toy and its torus geometry only when
 * the torus is valid. Otherwise nulls go to the same helpers, so the rows stay the same. Blank
 * rows separate the position, size and angle groups.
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
  public class TorusToyReport: TableReport
  {
    public override void GenerateReportItems()
    {
      var tor = ToyVmToReport.GetToy() as TorusToy;
      // A toy that is not a TorusToy produces no table.
      if(tor is null) { return; }

      var g = SetupNewTable(TableTitle(), ColumnFormats.EmptyXYZ, ToyVmToReport.IconResource);

      NVector position = null;
      NUnitVector direction = null;
      double? minor_radius = null;
      double? minor_dia = null;
      double? major_radius = null;
      double? major_dia = null;

      if (tor.Valid)
      {
        position = tor.GetNVector();
        direction = tor.GetDirection();
        // Each diameter is twice its radius: a minor radius of 2 and a major radius of 10 give
        // diameters of 4 and 20.
        minor_radius = tor.TorusGeom.MinorRadius;
        minor_dia = 2 * minor_radius;
        major_radius = tor.TorusGeom.MajorRadius;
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
      // The header relabels the value columns for the projected-angle row that follows.
      AddIntermediateHeaderToTable(ref g, HorizontalAlignment.Right, new List<object> { "", SLL.Rx_from_Y, SLL.Ry_from_Z, SLL.Rz_from_X });
      AddProjectedAngles(ref g, SLL.Projected_Angles, direction);

      AddReportingFrameToTable(ref g);
      FinalizeAndAddTable(g);
    }
  }

}
