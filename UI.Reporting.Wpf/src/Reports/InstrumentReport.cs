/*
 * Reports an instrument's placement as one table. The title holds the name, descriptive name and
 * serial number. The rows give position, fixed-axis rotations and scale factor from its scaling
 * transform, followed by the reporting frame. An empty or "0" serial number is shown as the
 * placeholder cell.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using System.Windows;
using System.Windows.Controls;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.Reporting.Wpf.Reports
{
  public class InstrumentReport : TableReport
  {
    public override void GenerateReportItems()
    {
      var instrument = ToyVmToReport.GetToy() as Instrument;
      if (instrument == null)
      {
        return;
      }

      string serialNumber = instrument.PhysicalInstrumentSerialNumber;
      if (string.IsNullOrEmpty(serialNumber) || serialNumber.CompareTo("0") == 0)
      {
        // A value of "0" means the serial number is not defined.
        serialNumber = null;
      }
      Grid table = SetupNewTable(instrument.Name + " (" + instrument.DescriptiveName + " S/N: " + (serialNumber ?? InvalidCell) + ")", ColumnFormats.EmptyXYZ, ToyVmToReport.IconResource);
      // Position, rotation and scale all come from this one transform, so the three rows describe
      // the same placement.
      NScalingTransform theTransform = instrument.InstTrans;

      AddNVector(ref table, Strings.Position, theTransform.GetTranslation());
      AddFixedXYZRotations(ref table, Strings.Rotation, theTransform);
      AddScale(ref table, Strings.Scale_Factor, theTransform.GetScale());
      AddReportingFrameToTable(ref table);

      FinalizeAndAddTable(table);
    }
  }
}
