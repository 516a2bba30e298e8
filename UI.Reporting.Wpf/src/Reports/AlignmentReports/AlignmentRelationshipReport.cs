/*
 * Reports a relationship alignment as a summary table and a per-contributor details table. The
 * summary has a distance section and an angle section, each with Max, RMS and Avg error and a
 * residual count. A robustness factor row closes the summary. The details table gives each
 * contributor up to two rows, one for distance and one for angle, each with its effective weight
 * and residual statistics.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.BusinessLogic.ViewModels.Toys.ReportOptions;
using UI.Interfaces.Data;
using Strings = UI.Localization.Strings;

namespace UI.Reporting.Wpf.Reports.AlignmentReports
{
	public class AlignmentRelationshipReport : AlignmentReport
	{
		public override void GenerateReportItems()
		{
			var alignment = Alignment.Behavior as AlignmentRelationship;
			if (alignment == null)
				return;

			var linearResults = alignment.RelationshipLinearResults;
			// The linear tolerance is wrapped in `ToleranceDouble` for `AddLength`, while the
			// angular tolerance is passed to `AddAngle` as it is.
			var linearTol = new ToleranceDouble(alignment.TypedSettings.Tolerance);
			var angularResults = alignment.RelationshipAngularResults;
			var angularTol = alignment.TypedSettings.AngularTolerance;
			double robustnessFactor = alignment.RelationshipFitRobustnessFactor;

			var errAlignment = SetupNewTable(ToyVmToReport.GetToy().Name + " (" + alignment.DescriptiveName + ")", ColumnFormats.StatisticValueTolAmtOut, ToyVmToReport.IconResource);

			AddIntermediateHeaderToTable(ref errAlignment, HorizontalAlignment.Left,
				Strings.Distance.YieldList<object>());
			AddLength(ref errAlignment, Strings.Max_Error, linearResults?.Max, false, linearTol);
			AddLength(ref errAlignment, Strings.RMS_Error, linearResults?.Rms, false, linearTol);
			AddLength(ref errAlignment, Strings.Avg_Error, linearResults?.Avg, false, linearTol);
			// `?? 0` shows a count of 0 rather than an empty cell when there are no results.
			AddRow(ref errAlignment, new List<object>
			{
				Strings.Residuals, linearResults?.Count ?? 0
			}.ToArray());

			AddIntermediateHeaderToTable(ref errAlignment, HorizontalAlignment.Left,
				Strings.Angle.YieldList<object>());
			AddAngle(ref errAlignment, Strings.Max_Error, angularResults?.Max, angularTol);
			AddAngle(ref errAlignment, Strings.RMS_Error, angularResults?.Rms, angularTol);
			AddAngle(ref errAlignment, Strings.Avg_Error, angularResults?.Avg, angularTol);
			AddRow(ref errAlignment, new List<object>
			{
				Strings.Residuals, angularResults?.Count ?? 0
			}.ToArray());

			// The robustness factor is shown only for a valid computation; otherwise null is
			// passed.
			AddUnitless(ref errAlignment, Strings.Robustness_Factor, Alignment.ComputationValid ? robustnessFactor : null, true);
			FinalizeAndAddTable(errAlignment);

			var relationshipResults = alignment.RelationshipResults;
			// The details table is skipped when there are no relationship results.
			if (relationshipResults != null && relationshipResults.Count > 0)
			{
				var errorTable = SetupNewTable(string.Format(Strings._0__Details, ToyVmToReport.GetToy().Name), ColumnFormats.RelationshipAlignmentDetails);
				foreach (ResidualContributorSummary contributorSummary in relationshipResults)
				{
					// Null contributor entries produce no rows.
					if (contributorSummary == null) continue;

					var contributorWeight = contributorSummary.WeightUsed;

					//Add a row for linear / dist cubby
					var linearResultSet = contributorSummary.SummaryResultsLinear;
					if (linearResultSet != null && linearResultSet.Count > 0)
					{
						// Row layout: name with a distance suffix, effective weight, Max, RMS,
						// Avg, count. The effective weight is the overall weight times the linear
						// weight, so 0.5 × 0.8 gives 0.4.
						List<object> linearErrorObj = new List<object>
						{
							contributorSummary.Name + " (" + GARSALIA.Data.Metrology.Strings.Distance + ")",
							Converter.ToDisplayScale(contributorWeight.OverallWeight *
							contributorWeight.LinearWeight).DisplayValue,
							Converter.ToDisplay(linearResultSet.Max).DisplayValue,
							Converter.ToDisplay(linearResultSet.Rms).DisplayValue,
							Converter.ToDisplay(linearResultSet.Avg).DisplayValue,
							linearResultSet.Count
						};
						AddRow(ref errorTable, linearErrorObj.ToArray());
					}

					//Add a row for angle cubby
					var angularResultSet = contributorSummary.SummaryResultsAngular;
					// The angle row is built the same way, using the angular weight. A contributor
					// with both result sets empty adds no row at all.
					if (angularResultSet != null && angularResultSet.Count > 0)
					{
						List<object> angularErrorObj = new List<object>
						{
							contributorSummary.Name + " (" + GARSALIA.Data.Metrology.Strings.Angle + ")",
							Converter.ToDisplayScale(contributorWeight.OverallWeight *
							contributorWeight.AngularWeight).DisplayValue,
							Converter.ToDisplay(angularResultSet.Max).DisplayValue,
							Converter.ToDisplay(angularResultSet.Rms).DisplayValue,
							Converter.ToDisplay(angularResultSet.Avg).DisplayValue,
							angularResultSet.Count
						};
						AddRow(ref errorTable, angularErrorObj.ToArray());
					}
				}
				// The details table is finalized only after every contributor has been processed.
				FinalizeAndAddTable(errorTable);
			}
		}
	}
}
