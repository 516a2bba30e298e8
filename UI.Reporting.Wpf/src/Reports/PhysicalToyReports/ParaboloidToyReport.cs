/*
 * Reports a paraboloid's focus, axis direction, focal length and projected angles in a table with
 * XYZ columns. Values are read only for a valid paraboloid. An invalid one passes nulls to the
 * same helpers, so the set of rows stays the same. The reporting frame is added before the table
 * is finalized.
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
   public class ParaboloidToyReport: TableReport
    {
    public override void GenerateReportItems()
    {
      // A toy that is not a ParaboloidToy returns here; the braced block below is plain scoping
      // and runs for every paraboloid.
      if (!(ToyVmToReport.GetToy() is ParaboloidToy prb)) return;
      {
        var g = SetupNewTable(TableTitle(), ColumnFormats.EmptyXYZ, ToyVmToReport.IconResource);

        NVector point = null;
        double? focalLength = null;
        NUnitVector direction = null;

        if (prb.Valid)
        {
          // The toy's position is shown under the Focus label.
          point = prb.GetPosition();
          focalLength = prb.ParaboloidGeom.FocalLength;
          direction = prb.GetDirection();

        }

        AddNVector(ref g, SLL.Focus, point, false);
        AddUnitVector(ref g, SLL.Direction__ijk_, direction);
        AddRow(ref g, new[] { "" });
        AddLength(ref g, SLL.Focal_Length, focalLength);
        AddRow(ref g, new[] { "" });
        // The header relabels the value columns for the projected-angle row below it.
        AddIntermediateHeaderToTable(ref g, HorizontalAlignment.Right, new List<object> { "", SLL.Rx_from_Y, SLL.Ry_from_Z, SLL.Rz_from_X });
        AddProjectedAngles(ref g, SLL.Projected_Angles, direction);

      AddReportingFrameToTable(ref g);
      
      FinalizeAndAddTable(g);
      }
    }
    }
}
