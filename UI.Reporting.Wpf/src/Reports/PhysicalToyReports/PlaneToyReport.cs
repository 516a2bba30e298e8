/*
 * Reports a plane's centroid, its direction as ijk (ABC) components, the D coefficient and
 * projected angles in a table with XYZ columns. The D coefficient is computed in the report's
 * frame of reference. Values are read only for a valid plane; otherwise the same rows are added
 * with null values.
 */
using N = GARSALIA.Data.Metrology.Construction;
using NS = GARSALIA.Data.Metrology.Construction;
using GARSALIA.Data.Metrology;
using System;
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
  public class PlaneToyReport: TableReport
  {
    public override void GenerateReportItems()
    {
      var pln = ToyVmToReport.GetToy() as PlaneToy;
      // A toy that is not a PlaneToy produces no table.
      if(pln is null) { return; }

      var g = SetupNewTable(TableTitle(), ColumnFormats.EmptyXYZ, ToyVmToReport.IconResource);


      NVector position = null;
      NUnitVector direction = null;
      // This starting value never reaches the table, because the D row receives null whenever the
      // plane is invalid.
      double d = Double.MinValue;
      NUnitVector ijk = default;

      if (pln.Valid)
      {
        position = pln.GetNVector();
        direction = pln.GetDirection();
        // Because the coefficients are computed in FrameOfReference, D depends on the reporting
        // frame rather than on the plane alone.
        pln.BoundedPlaneGeom.GetCoefficientsInFrame(FrameOfReference, out ijk, out d);
      }

      AddNVector(ref g, SLL.Centroid, position, false);
      AddRow(ref g, new[] { "" });
      AddUnitVector(ref g, SLL.Direction__ijk__ABC, direction);
      // The conditional passes null for an invalid plane, so the row is still added.
      AddLength(ref g, "D", pln.Valid ? d : null);
      AddRow(ref g, new[] { "" });
      AddIntermediateHeaderToTable(ref g, HorizontalAlignment.Right, new List<object> { "", SLL.Rx_from_Y, SLL.Ry_from_Z, SLL.Rz_from_X });
      AddProjectedAngles(ref g, SLL.Projected_Angles, direction);

      AddReportingFrameToTable(ref g);
      FinalizeAndAddTable(g);
    }
  }
}
