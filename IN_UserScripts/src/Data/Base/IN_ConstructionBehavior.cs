/*
 * Wraps a construction behavior view model together with the model-side ConstructionBehavior it
 * describes, held in the settable Behavior property; IN_BehaviorTyped lets subclasses narrow the
 * view model to a concrete type for the same settings view model.
 */
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;

namespace IN_UserScripts.Data.Base
{
	public class IN_ConstructionBehavior<TConstructionBehaviorSettingsVm> :
		IN_Object<IConstructionBehaviorViewModelBase<TConstructionBehaviorSettingsVm>>
		where TConstructionBehaviorSettingsVm : IConstructionBehaviorSettingsViewModel
	{
		public IN_ConstructionBehavior(IConstructionBehaviorViewModelBase<TConstructionBehaviorSettingsVm> item,
			GARSALIA.Data.Metrology.ConstructionBehavior beh) : base(item)
		{
			Behavior = beh;
		}

		public GARSALIA.Data.Metrology.ConstructionBehavior Behavior { get; set; }
	}

	public abstract class IN_BehaviorTyped<TViewModel, TConstructionBehaviorSettingsVm> :
		IN_ConstructionBehavior<TConstructionBehaviorSettingsVm>
		where TViewModel : IConstructionBehaviorViewModelBase<TConstructionBehaviorSettingsVm>
		where TConstructionBehaviorSettingsVm : IConstructionBehaviorSettingsViewModel
	{
		/// <summary>
		/// The narrowed view model is passed up unchanged, so Object still holds it under the base
		/// interface.
		/// </summary>
		protected IN_BehaviorTyped(TViewModel item, GARSALIA.Data.Metrology.ConstructionBehavior beh) : base(item, beh) { }
	}
}
