/*
 * Reports a feature-points alignment as a summary table and, when it can, a per-feature details
 * table. The summary adds the constraint situation and counts the fit results as features. Details
 * pair each error item with the input child at the same index, so they are built only when both
 * lists have the same length. Each details row shows the error vector and the feature's weights.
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
	public class AlignmentFeaturePointsReport : AlignmentReport
	{
		public override void GenerateReportItems()
		{
			var featurePoints = Alignment.Behavior as AlignmentFeaturePoints;
			if (featurePoints == null)
				return;

			var errAlignment = SetupNewTable(ToyVmToReport.GetToy().Name + " (" + featurePoints.DescriptiveName + ")", ColumnFormats.StatisticValueTolAmtOut, ToyVmToReport.IconResource);

			string errLengthUnitString = Facade.Settings.UnitsProfile.LengthUnits.GetLocalizationKey(true).Translate();
			AddLength(ref errAlignment, string.Format(Strings.Max_Error___0__, errLengthUnitString), Alignment.LastFitResults?.Max, false, featurePoints.TypedSettings.Tolerance);
			AddLength(ref errAlignment, string.Format(Strings.RMS_Error___0__, errLengthUnitString), Alignment.LastFitResults?.Rms);
			AddLength(ref errAlignment, string.Format(Strings.Avg_Error___0__, errLengthUnitString), Alignment.LastFitResults?.Avg);
			// The helper turns the constraint situation into display text.
			var constraintStatus = RpsAlignmentViewModel.GetConstraintSituationText(featurePoints.LastConstraintSituation);
			AddString(ref errAlignment, Strings.Constraint_Situation, constraintStatus);
			AddLong(ref errAlignment, Strings.Features, (ulong?)Alignment.LastFitResults?.Count);
			FinalizeAndAddTable(errAlignment);

			var subfeatures = Alignment.GetActualInputBucket(false).GetChildren();
			var errorSet = Alignment.LastErrorSet;
			// Rows join error item i with subfeature i by position. If the counts differ, no
			// details table is produced at all.
			if (errorSet == null || errorSet.ErrorList.Count <= 0 || subfeatures.Count != errorSet.ErrorList.Count)
				return;

			var errorTable = SetupNewTable(string.Format(Strings._0__Details, ToyVmToReport.GetToy().Name), ColumnFormats.FeaturedXdYdZdMagWeight, null);

			var tol = featurePoints.TypedSettings.Tolerance;
			for (int i = 0; i < errorSet.ErrorList.Count; i++)
			{
				var vec = errorSet.ErrorList[i] as ErrorItemVec;
				if (vec == null)
					continue;

				// A child that is not a `Cubby` produces no row, and neither does an error item
				// that is not a vector.
				var cubby = subfeatures[i] as Cubby;
				if (cubby == null)
					continue;

				// `First()` throws `InvalidOperationException` if the cubby has no
				// `WeightToyVector` descendant.
				var weightToy = cubby.GetSpecificDescendentToys<WeightToyVector>().First();

				double overallWeight = weightToy.OverallWeight;
				// Weights within 1e-14 of 0 or 1 print as exactly "0" or "1". For example, 1e-15
				// gives "0", while 0.5 goes through `ToDisplayScale`.
				string overallWeightString = overallWeight.IsEqualWithinTolerance(0, 1e-14) ? "0" : overallWeight.IsEqualWithinTolerance(1, 1e-14) ? "1" : Converter.ToDisplayScale(overallWeight).DisplayValue;

				var weights = weightToy.ComponentWeights;
				string xWeightString = weights.X.IsEqualWithinTolerance(0, 1e-14) ? "0" : weights.X.IsEqualWithinTolerance(1, 1e-14) ? "1" : Converter.ToDisplayScale(weights.X).DisplayValue;
				string yWeightString = weights.Y.IsEqualWithinTolerance(0, 1e-14) ? "0" : weights.Y.IsEqualWithinTolerance(1, 1e-14) ? "1" : Converter.ToDisplayScale(weights.Y).DisplayValue;
				string zWeightString = weights.Z.IsEqualWithinTolerance(0, 1e-14) ? "0" : weights.Z.IsEqualWithinTolerance(1, 1e-14) ? "1" : Converter.ToDisplayScale(weights.Z).DisplayValue;

				// For example, overall weight 1 with X=1, Y=0, Z=1 gives "1 (1, 0, 1)".
				string combinedWeightString = overallWeightString + " (" + xWeightString + ", " + yWeightString + ", " + zWeightString + ")";

				// A feature with zero overall weight gets a row with no delta values and no
				// tolerance highlighting.
				if (overallWeight.IsEqualWithinTolerance(0, 1e-14))
				{
					AddLengthVector(ref errorTable, vec.Name, null, true);
				}
				else
				{
					AddLengthVector(ref errorTable, vec.Name, vec.Delta, true, val => tol.IsOutsideTolerance((double)val));
				}
				// Column 5 receives the combined weight text after the row is added.
				SetCell(errorTable, 5, combinedWeightString);

				// Columns 1, 2 and 3 follow the X, Y and Z weights; each one whose weight is zero
				// is blanked.
				if (weights.X.IsEqualWithinTolerance(0, 1e-14))
					SetCell(errorTable, 1, "");
				if (weights.Y.IsEqualWithinTolerance(0, 1e-14))
					SetCell(errorTable, 2, "");
				if (weights.Z.IsEqualWithinTolerance(0, 1e-14))
					SetCell(errorTable, 3, "");
			}
			AddReportingFrameToTable(ref errorTable);
			FinalizeAndAddTable(errorTable);
		}
	}
}
