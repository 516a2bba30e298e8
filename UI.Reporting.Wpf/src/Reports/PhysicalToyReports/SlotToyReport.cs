/*
 * Reports a slot's center, direction, width, length, slot type and projected angles in a table
 * with XYZ columns. Values are read only for a valid slot. An invalid slot passes nulls to the
 * same helpers, so the rows stay the same, and its type cell gets the InvalidCell text.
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
  public class SlotToyReport: TableReport
  {
    public override void GenerateReportItems()
    {
      var slot = ToyVmToReport.GetToy() as SlotToy;
      // A toy that is not a SlotToy produces no table.
      if(slot is null) { return; }

      var g = SetupNewTable(TableTitle(), ColumnFormats.EmptyXYZ, ToyVmToReport.IconResource);

      NVector origin = null;
      NUnitVector direction = null;
      double? length = null;
      double? width = null;
      string slotType = null;

      if (slot.Valid)
      {
        // The slot's reducible point is shown under the Center label.
        origin = slot.GetReduciblePoint();
        direction = slot.GetDirection();
        length = slot.SlotGeom.Length;
        width = slot.SlotGeom.Width;
        // The slot type is reported as the name of its enum value.
        slotType = slot.SlotGeom.SlotType.ToString();
      }

      AddNVector(ref g, SLL.Center, origin, false);
      AddUnitVector(ref g, SLL.Direction__ijk_, direction);
      AddRow(ref g, new[] { "" });
      AddLength(ref g, SLL.Width, width);
      AddLength(ref g, SLL.Length, length);
      // `slotType` is null only when the slot is invalid; in that case InvalidCell fills the cell
      // in place of a type name.
      AddString(ref g, SLL.Slot_Type, slotType ?? InvalidCell);
      AddRow(ref g, new[] { "" });
      AddIntermediateHeaderToTable(ref g, HorizontalAlignment.Right, new List<object> { "", SLL.Rx_from_Y, SLL.Ry_from_Z, SLL.Rz_from_X });
      // The projected angles come from the same direction shown in the direction row above.
      AddProjectedAngles(ref g, SLL.Projected_Angles, direction);

      AddReportingFrameToTable(ref g);
      FinalizeAndAddTable(g);
    }
    }
}
