/*
 * Reports how many points a cloud bundle holds. An empty bundle gets a table with only a No Data
 * cell and no reporting frame. Otherwise the table lists the total point count and, when a
 * voxel-reduced cloud exists, its point count, followed by the reporting frame.
 */
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using FtR = GARSALIA.Fitting.FitResults;
using GARSALIA.GDT;
using GARSALIA.Fitting;
using GARSALIA.Core;
using SLL = UI.Localization.Strings;
using UI.BusinessLogic.ViewModels.Toys;
using System.Windows;
using UI.Localization;
using System.Windows.Controls;
using UI.WpfCore.Converters;
using Strings = UI.Localization.Strings;

namespace UI.Reporting.Wpf.Reports.PhysicalToyReports
{
  public class CloudBundleReport: TableReport
  {
    public override void GenerateReportItems()
    {
      var cb = ToyVmToReport.GetToy() as CloudBundle;
      // A toy that is not a cloud bundle produces no report items at all.
      if (cb is null) return;

      ulong pt_cnt = cb.PointCount;
      // With zero points the method returns early, so the count rows and the reporting frame are
      // never added.
      if (pt_cnt == 0)
      {
        var g = SetupNewTable(cb.Name + " (" + cb.DescriptiveName + ")", ColumnFormats.NoData, ToyVmToReport.IconResource);
      
        AddRow(ref g, new[] { Strings.No_Data});
        FinalizeAndAddTable(g);
        return;
      }

      var grdcb = SetupNewTable(cb.Name + " (" + cb. DescriptiveName + ")", ColumnFormats.EmptyCount, ToyVmToReport.IconResource);
      
      // The leading tab indents the row label under the table title.
      AddLong(ref grdcb, "\t" + Strings.Points, pt_cnt, 0);     
      // The voxel row appears only when a reduced cloud is present, so a bundle without one gets a
      // single count row.
      if (!(cb.GetVoxelReducedCloud() is null))
      {
        AddLong(ref grdcb, "\t" + Strings.Voxel_Cloud, cb.PointCountVoxelixed, 0);
      }

      AddReportingFrameToTable(ref grdcb);
      FinalizeAndAddTable(grdcb);
    }
  }
}
