/*
 * Reports a network alignment in up to five tables. An inputs table lists the instruments, then
 * the point groups, then any nominal points. A summary table follows, gated by ShowSummary. The
 * details tables, gated by ShowDetails, show the measured error set, the nominal best-fit
 * statistics and the nominal error set. The error chart sits between summary and details when
 * ShowGraph is set.
 */
using System.Collections.Generic;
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
	public class AlignmentNetworkReport : AlignmentReport
	{
		public override void GenerateReportItems()
		{
			// Both `as` casts must succeed; otherwise the method returns before any table is
			// created.
			var alignment = Alignment as AlignmentNetwork;
			var behavior = alignment?.Behavior as AlignmentNetworkBehavior;
			if (behavior == null)
				return;

			// A hard cast: a non-null options object of another type throws, while null keeps
			// ShowSummary on and turns ShowGraph and ShowDetails off.
			var options = (NetworkAlignmentReportItemOptionsViewModel)ReportItemOptions;

			//8.4, instead just do inputs here
			var errAlignment = SetupNewTable(string.Format(Strings._0__Inputs, ToyVmToReport.GetToy().Name), ColumnFormats.None, ToyVmToReport.IconResource);

			AddIntermediateHeaderToTable(ref errAlignment, HorizontalAlignment.Left,
										new List<object> { Strings.Instruments });
			var instruments = Alignment.GetAffectedInstruments();
			foreach (var instrument in instruments)
			{
				// The empty value leaves only the name in each input row.
				AddString(ref errAlignment, instrument.Name, "");
			}

			AddIntermediateHeaderToTable(ref errAlignment, HorizontalAlignment.Left,
										new List<object> { Strings.Point_Groups });
			var pointGroups = alignment.GetPointGroups();
			foreach (var pointGroup in pointGroups)
			{
				AddString(ref errAlignment, pointGroup.Name, "");
			}

			//Need to add nominal points after point groups
			var theInputBucket = alignment.GetNominalPointsBucket()
										?.GetChildToysAndDrillContainers();
			// Only `PointGroupToy` children count. When the bucket is missing or has none, the
			// Nominal Points header is omitted entirely.
			var nominalPoints = theInputBucket?.OfType<PointGroupToy>().ToList();
			if (nominalPoints != null && nominalPoints.Any())
			{
				AddIntermediateHeaderToTable(ref errAlignment, HorizontalAlignment.Left,
											new List<object> { Strings.Nominal_Points });
				foreach (var nominalPoint in nominalPoints)
				{
					AddString(ref errAlignment, nominalPoint.Name, "");
				}
			}
			FinalizeAndAddTable(errAlignment);

			if (options?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowSummary) != false)
			{
				var fit = alignment.LastFitResults;
				// `errAlignment` is reassigned to a new table; the inputs table was already
				// finalized above.
				errAlignment = SetupNewTable(string.Format(Strings._0__Summary, ToyVmToReport.GetToy().Name), ColumnFormats.StatisticValueTolAmtOut);
				// Here all three statistics are given the behavior's tolerance.
				AddLength(ref errAlignment, Strings.Max_Error, fit?.Max, false, behavior.Settings.Tolerance);
				AddLength(ref errAlignment, Strings.RMS_Error, fit?.Rms, false, behavior.Settings.Tolerance);
				AddLength(ref errAlignment, Strings.Avg_Error, fit?.Avg, false, behavior.Settings.Tolerance);
				AddLong(ref errAlignment, Strings.Count, (ulong?)fit?.Count);
				FinalizeAndAddTable(errAlignment);
			}

			var fitModel = ((NetworkAlignmentViewModel)ToyVmToReport).FitDetailsBindable;
			if (fitModel.ShowErrorChart && options?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowGraph) == true)
				AddFitGraphToReport(fitModel);

			if (options?.GetReportOption(ReportItemOptionsToyViewModel.Options.ShowDetails) == true)
			{
				var errorSet = alignment.LastErrorSet;
				// This table is created and finalized even when `errorSet` is null, so an empty
				// details table can appear.
				var errDet = SetupNewTable(string.Format(Strings._0__Details, ToyVmToReport.GetToy().Name), ColumnFormats.NameError);
				if (errorSet != null)
				{
					foreach (ErrorItem item in errorSet.ErrorList)
					{
						AddLength(ref errDet, item.Name, item.Value);

						// Only `ErrorItemWithItems` entries have children. Each child row is
						// indented by three spaces and checked against the tolerance; the parent
						// row is not.
						var items = item as ErrorItemWithItems;
						if (items == null) continue;

						foreach (ErrorItem childItem in items.ErrorList)
						{
							AddLength(ref errDet, "   " + childItem.Name, childItem.Value,
										false, behavior.Settings.Tolerance);
						}
					}
				}
				FinalizeAndAddTable(errDet);

				// This nominal summary is always added under details, with null values when
				// `NominalFitResults` is null.
				var nominalBestFitDetails = alignment.NominalFitResults;
				errAlignment = SetupNewTable(string.Format(Strings._0__Nominal_Best_Fit_Details, ToyVmToReport.GetToy().Name), ColumnFormats.StatisticValueTolAmtOut);
				AddLength(ref errAlignment, Strings.Max_Error, nominalBestFitDetails?.Max, false, behavior.Settings.Tolerance);
				AddLength(ref errAlignment, Strings.RMS_Error, nominalBestFitDetails?.Rms, false, behavior.Settings.Tolerance);
				AddLength(ref errAlignment, Strings.Avg_Error, nominalBestFitDetails?.Avg, false, behavior.Settings.Tolerance);
				AddLong(ref errAlignment, Strings.Count, (ulong?)nominalBestFitDetails?.Count);
				FinalizeAndAddTable(errAlignment);

				var nominalSetDetails = alignment.NominalErrorSet;
				if (nominalSetDetails != null)
				{
					errDet = SetupNewTable(string.Format(Strings._0__Details, ToyVmToReport.GetToy().Name), ColumnFormats.NameError);
					// Only top-level nominal items are listed; children are not expanded here.
					foreach (ErrorItem item in nominalSetDetails.ErrorList)
					{
						AddLength(ref errDet, item.Name, item.Value);
					}
					FinalizeAndAddTable(errDet);
				}
			}
		}
	}
}
