/*
 * Geometry behavior view model contract that fixes the settings type to the geometry interface and
 * adds fit bindables, visibility flags and a switchable minimum coverage value.
 */
using UI.BusinessLogic.Bindables;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Behaviors.Settings
{
	public interface IGeometryConstructionBehaviorViewModel : IConstructionBehaviorViewModelBase<IGeometryBehaviorSettingsViewModel>, IRefreshable
	{
		FitSummaryBindable FitSummaryBindable { get; }
		ConstructionFitDetailsBindable FitDetailsBindable { get; }
		bool ShowCloudExtractionSettings { get; }
		bool ShowFitResultsOutputProperties { get; }
		bool ShowFitDetails { get; }
		double MinCoverageValue { get; set; }
		bool UseMinCoverageValue { get; set; }
	}
}
