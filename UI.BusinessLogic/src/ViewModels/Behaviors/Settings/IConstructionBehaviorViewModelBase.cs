/*
 * Generic construction behavior view model contract, covariant in its settings type, so a geometry
 * view model can stand where the base settings interface is expected.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using static GARSALIA.Data.Metrology.Criteria;
using UI.Interfaces;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Behaviors.Settings
{
	public interface IConstructionBehaviorViewModelBase<out TConstructionBehaviorSettingsVm> : IRefreshable
		where TConstructionBehaviorSettingsVm : IConstructionBehaviorSettingsViewModel
	{
		Construction Toy { get; }
        /// <summary>
        /// Unlike the settings interface's RestoreContext, this one takes no behavior argument.
        /// </summary>
        void RestoreContext(IFacade facade, Construction toy);
		ConstructionBehavior ConstructionBehavior { get; }
		/// <summary>
		/// Returns a thread-safe dictionary keyed by Type with bool values.
		/// </summary>
		GarsaliaThreadSafeDictionary<Type, bool> GetDefaultCriteria();
		TConstructionBehaviorSettingsVm Settings { get; }

		void UpdateShouldAlwaysSkipInActionsPanel();
	}
}
