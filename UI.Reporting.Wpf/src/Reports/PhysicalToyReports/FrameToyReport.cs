/*
 * Reports a coordinate frame in a table: its origin, its fixed-axis XYZ rotations, the i, j and k
 * components of each axis, and the projected angles of each axis. Every value comes from the
 * frame's transform. For an invalid frame the transform and vectors stay null but are still passed
 * to the helpers, so the row layout does not change.
 */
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
  public class FrameToyReport: TableReport
  {
    public override void GenerateReportItems()
    {
      // A toy that is not a FrameToy produces no table.
      if (!(ToyVmToReport.GetToy() is FrameToy frm)) return;
      var g = SetupNewTable(TableTitle(), ColumnFormats.EmptyXYZ, ToyVmToReport.IconResource);
      NVector origin = null;
      NUnitVector ihat = null;
      NUnitVector jhat = null;
      NUnitVector khat = null;

      NTransform xform = null;

      if (frm.Valid)
      {
        // The origin is the transform's translation, and the three unit vectors are its X, Y and Z
        // axes.
        xform = frm.Frame;
        origin = xform.GetTranslation();
        ihat = xform.GetXAxis();
        jhat = xform.GetYAxis();
        khat = xform.GetZAxis();
      }

      AddNVector(ref g, SLL.Origin, origin, false);
      AddFixedXYZRotations(ref g, SLL.Rotation, xform);
      // The header relabels the value columns as i, j and k before the three axis rows.
      AddIntermediateHeaderToTable(ref g, HorizontalAlignment.Right, new List<object> { "", "i", "j", "k" });
      AddUnitVector(ref g, SLL.X_Axis, ihat);
      AddUnitVector(ref g, SLL.Y_Axis, jhat);
      AddUnitVector(ref g, SLL.Z_Axis, khat);
      // A second header switches the labels to the projected-angle columns for the three rows
      // below it.
      AddIntermediateHeaderToTable(ref g, HorizontalAlignment.Right, new List<object> { "", SLL.Rx_from_Y, SLL.Ry_from_Z, SLL.Rz_from_X });
      AddProjectedAngles(ref g, SLL.X_Axis_Proj__Angles, ihat);
      AddProjectedAngles(ref g, SLL.Y_Axis_Proj__Angles, jhat);
      AddProjectedAngles(ref g, SLL.Z_Axis_Proj__Angles, khat);
      AddReportingFrameToTable(ref g);
      FinalizeAndAddTable(g);
    }

  }
}
