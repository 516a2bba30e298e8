/*
 * Builds the report tables for a points-to-points best-fit alignment. The summary table always
 * uses the alignment's Max, RMS and Avg error and its point count. The error chart and the
 * per-point details table are added only when their options are set. Each `Add*` helper takes the
 * current table by `ref`, and each table ends in `FinalizeAndAddTable`, so rows have to be added
 * between `SetupNewTable` and that call.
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
	public class AlignmentBestFitReport : AlignmentReport
	{
		#region Overrides of TableReport

		public override void GenerateReportItems()
		{
			var errAlignment = SetupNewTable(Alignment.Name + " (" + Alignment.Behavior.DescriptiveName + ")", ColumnFormats.StatisticValueTolAmtOut, ToyVmToReport.IconResource);

			// A hard cast, so options of any other non-null type throw `InvalidCastException`.
			// Null options stay null and fall through to the `?.` checks below.
			var options = (PointsToPointsAlignmentReportItemOptionsViewModel)ReportItemOptions;

			// `!= false` turns the summary on by default: with null options, or an option that
			// returns null or true, it is shown. The graph and details checks use `== true`, so
			// null options turn those off.
			if (options?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowSummary) != false)
			{
				string errLengthUnitString = Facade.Settings.UnitsProfile.LengthUnits.GetLocalizationKey(true).Translate();

				// Only the Max row is given the tolerance.
				AddLength(ref errAlignment, string.Format(Strings.Max_Error___0__, errLengthUnitString),
					Alignment.LastFitResults?.Max, false, Settings.Tolerance);
				AddLength(ref errAlignment, string.Format(Strings.RMS_Error___0__, errLengthUnitString),
					Alignment.LastFitResults?.Rms);
				AddLength(ref errAlignment, string.Format(Strings.Avg_Error___0__, errLengthUnitString),
					Alignment.LastFitResults?.Avg);
				// The cast to `ulong?` keeps a null count when no fit results exist, instead of
				// failing.
				AddLong(ref errAlignment, Strings.Count, (ulong?)Alignment.LastFitResults?.Count);
				FinalizeAndAddTable(errAlignment);
			}

			var fitModel = ((PointsToPointsAlignmentViewModel)ToyVmToReport).FitDetailsBindable;
			if (fitModel.ShowErrorChart && options?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowGraph) == true)
				AddFitGraphToReport(fitModel);

			if (Alignment.LastErrorSet != null && Alignment.LastErrorSet.ErrorList.Count > 0)
			{
				if (options?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowDetails) == true)
				{
					var errDetails = SetupNewTable(string.Format(Strings._0__Details, ToyVmToReport.GetToy().Name), ColumnFormats.NamedXdYdZdMag, null);

					var tol = Settings.Tolerance;
					foreach (var error in Alignment.LastErrorSet.ErrorList)
					{
						// Only vector error items become rows. Any other `ErrorItem` kind is
						// skipped without a row.
						var vec = error as ErrorItemVec;
						if (vec != null)
						{
							// The predicate flags each component value that falls outside the
							// tolerance captured once before the loop.
							AddNFreeVector(ref errDetails, vec.Name, vec.Delta, true, val => tol.IsOutsideTolerance((double)val));
						}
					}

					// The reporting frame goes into the table before it is finalized.
					AddReportingFrameToTable(ref errDetails);
					FinalizeAndAddTable(errDetails);
				}
			}
		}
		#endregion
	}
}
