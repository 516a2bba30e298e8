/*
 * Shared pane exposing a localized measurement title and the facade's instrument manager,
 * re-raising InstrumentManager when the facade is set.
 */
using System.Composition;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.InstrumentInterfaces;
using UI.Localization;

namespace UI.Navigation.ViewModels.Tree
{
	[Export]
	[Shared]
	public class MeasurementWorkflowViewModel : ViewModelBase
	{
		public string PaneTitle => Strings.Measurement;

		public override IFacade Facade
		{
			get => base.Facade;
			set
			{
				// InstrumentManager is derived from Facade, so it must be re-raised whenever
				// Facade changes.
				base.Facade = value;
				RaisePropertyChanged(nameof(InstrumentManager));
			}
		}

		public IInstrumentManager InstrumentManager => Facade?.InstManager;

		public MeasurementWorkflowViewModel() : base(true, true, true, true)
		{
		}
	}
}
