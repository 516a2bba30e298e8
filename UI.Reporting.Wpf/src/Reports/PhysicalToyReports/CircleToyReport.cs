/*
 * Reports a circle's center, direction, radius, diameter and projected angles in one table. It
 * does so only when the view model is a CircleToyViewModel holding a CircleToy. An invalid circle
 * still gets every row, with every value passed as null.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings.Base;
using Strings = UI.Localization.Strings;

namespace UI.Reporting.Wpf.Reports.PhysicalToyReports
{
  public class CircleToyReport : TableReport
  {
    public override void GenerateReportItems()
    {
      if (ToyVmToReport is CircleToyViewModel reportVm)
      {
        var circleToy = reportVm.GetToy() as CircleToy;
        if (circleToy == null)
        {
          return;
        }

        Grid table = SetupNewTable(TableTitle(), ColumnFormats.EmptyXYZ, reportVm.IconResource);

        NVector cen = null;
        NUnitVector dir = null;
        double? radius = null;
        double? diameter = null;
        // Values stay null unless the circle is valid. The diameter is the radius doubled, so a
        // radius of 12.5 gives 25, and a null radius gives a null diameter.
        if (circleToy.Valid)
        {
          cen = circleToy.GetNVector();
          dir = circleToy.GetDirection();
          radius = circleToy.Radius;
          diameter = radius * 2;
        }
        AddNVector(ref table, Strings.Center, cen);
        AddUnitVector(ref table, Strings.Direction__ijk_, dir);
        AddRow(ref table, "");
        AddLength(ref table, Strings.Radius, radius);
        AddLength(ref table, Strings.Diameter, diameter);
        AddRow(ref table, "");
        // Header row for the projected angle values below; its leading empty entry lines up with
        // the label column.
        AddIntermediateHeaderToTable(ref table, HorizontalAlignment.Right, new List<object>() { "", Strings.Rx_from_Y, Strings.Ry_from_Z, Strings.Rz_from_X });
        AddProjectedAngles(ref table, Strings.Projected_Angles, dir);

        AddReportingFrameToTable(ref table);
        FinalizeAndAddTable(table);
      }
    }
  }
}
