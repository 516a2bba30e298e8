/*
 * Reports the fit statistics of a cloud-to-CAD-or-mesh alignment as one summary table: Max, RMS
 * and Avg error in the user's length unit, plus the point count. No option checks or details table
 * are involved.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.BusinessLogic.ViewModels.Toys.ReportOptions;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.Reporting.Wpf.Reports.AlignmentReports
{
	public class AlignmentCloudToCadOrMeshReport : AlignmentReport
	{
		public override void GenerateReportItems()
		{
			// If the behavior is any other type, the method returns before creating a table, so
			// the report gets nothing for this alignment.
			var alignment = Alignment.Behavior as AlignmentCloudToCADOrMesh;
			if (alignment == null)
				return;

			// `fit` may be null; every row below then gets a null value through `?.`, and the
			// table is still added.
			var fit = Alignment.LastFitResults;
			var settings = alignment.TypedSettings;

			var errAlignment = SetupNewTable(ToyVmToReport.GetToy().Name + " (" + alignment.DescriptiveName + ")", ColumnFormats.StatisticValueTolAmtOut, ToyVmToReport.IconResource);

			string errLengthUnitString = Facade.Settings.UnitsProfile.LengthUnits.GetLocalizationKey(true).Translate();

			// Only Max carries the settings' tolerance.
			AddLength(ref errAlignment, string.Format(Strings.Max_Error___0__, errLengthUnitString), fit?.Max, false, settings.Tolerance);
			AddLength(ref errAlignment, string.Format(Strings.RMS_Error___0__, errLengthUnitString), fit?.Rms);
			AddLength(ref errAlignment, string.Format(Strings.Avg_Error___0__, errLengthUnitString), fit?.Avg);
			AddLong(ref errAlignment, Strings.Count, (ulong?)fit?.Count);
			FinalizeAndAddTable(errAlignment);
		}
	}
}
