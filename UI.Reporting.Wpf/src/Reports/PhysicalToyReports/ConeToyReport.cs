/*
 * Reports a cone's apex, axis direction, length, included angle and projected angles in a table
 * with XYZ columns. Values are read only when the cone is valid. Otherwise they stay null and are
 * passed to the same row helpers, so the table keeps the same rows whether or not the cone is
 * valid.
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
  public class ConeToyReport: TableReport
  {
    public override void GenerateReportItems()
    {
      var cone = ToyVmToReport.GetToy() as ConeToy;
      // A toy that is not a ConeToy produces no table.
      if(cone is null) { return; }

      var g = SetupNewTable(TableTitle(), ColumnFormats.EmptyXYZ, ToyVmToReport.IconResource);

      NVector origin = null;
      NUnitVector direction = null;
      double? length = null;
      double? includedAngle = null;

      if (cone.Valid)
      {
        origin = cone.GetReduciblePoint();
        direction = cone.GetDirection();
        length = cone.Length;
        // The angle stays null even for a valid cone when its geometry is not a Cone.
        includedAngle = (cone.GetGeometry() as Cone)?.IncludedAngle;
      }

      AddNVector(ref g, SLL.Apex, origin, false);
      AddUnitVector(ref g, SLL.Direction__ijk_, direction);
      // Empty rows split the table into position, size and angle groups.
      AddRow(ref g, new[] { "" });
      AddLength(ref g, SLL.Length, length);
      AddAngle(ref g, SLL.Included_Angle, includedAngle);
      AddRow(ref g, new[] { "" });
      // This header row renames the three value columns for the projected-angle row that follows
      // it.
      AddIntermediateHeaderToTable(ref g, HorizontalAlignment.Right, new List<object> { "", SLL.Rx_from_Y, SLL.Ry_from_Z, SLL.Rz_from_X });
      AddProjectedAngles(ref g, SLL.Projected_Angles, direction);


      AddReportingFrameToTable(ref g);
      FinalizeAndAddTable(g);
    }
  }
}
