/*
 * Extension methods that turn view models, toys, cubbies and construction behaviors into
 * script-facing wrappers. Most overloads hand straight to ObjectFactory.Wrap. The Toy and Cubby
 * forms first fetch the object's view model. The ConstructionBehavior form builds a new behavior
 * view model from the model and a facade before wrapping it.
 */
using System;
using IN_UserScripts.Actions;
using IN_UserScripts.Data.Base;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Behaviors;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Data;

namespace IN_UserScripts
{
    internal static class Extensions
    {
        public static IN_Data Wrap(this IToyViewModel vm)
        {
            return ObjectFactory.Wrap(vm);
        }
        public static IN_Data Wrap(this Toy toy)
        {
            // Wraps the toy's view model rather than the toy itself, so the result matches
            // wrapping that view model directly.
            return ObjectFactory.Wrap(toy.GetViewModel());
        }
        public static IN_DataLocation Wrap(this Cubby cubby)
        {
            return ObjectFactory.Wrap(cubby.GetViewModel());
        }
        public static IN_DataLocation Wrap(this UI.BusinessLogic.Facade.CubbyViewModel vm)
        {
            return ObjectFactory.Wrap(vm);
        }

        public static IN_ConstructionBehavior<TConstructionBehaviorSettingsVm> Wrap<TConstructionBehaviorSettingsVm>(
            this IConstructionBehaviorViewModelBase<TConstructionBehaviorSettingsVm> beh)
            where TConstructionBehaviorSettingsVm : IConstructionBehaviorSettingsViewModel
        {
            return ObjectFactory.Wrap(beh);
        }
        /// <summary>
        /// Wraps the specified behavior as a user script exposed object.
        /// </summary>
        /// <typeparam name="TConstructionBehaviorSettingsVm">The type of the construction behavior settings vm.</typeparam>
        /// <param name="beh">The behavior.</param>
        /// <param name="facade">The facade.</param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">Not implemented for type: " + beh.GetType().Name</exception>
        public static IN_ConstructionBehavior<TConstructionBehaviorSettingsVm> Wrap<TConstructionBehaviorSettingsVm>(
            this ConstructionBehavior beh,
            IFacade facade)
            where TConstructionBehaviorSettingsVm : IConstructionBehaviorSettingsViewModel
        {
            // Dispatches on the runtime type of beh. Each supported case creates a new view model
            // around the behavior, with the given facade and a null third argument, then reuses
            // the view-model Wrap overload.
            switch (beh)
            {
                case LineBehavior lineBehavior:
                    // The cast is checked at run time and throws InvalidCastException if the new
                    // view model does not implement the interface for the given
                    // TConstructionBehaviorSettingsVm.
                    return ((IConstructionBehaviorViewModelBase<TConstructionBehaviorSettingsVm>)(object)new LineBehaviorViewModel(lineBehavior, facade, null)).Wrap();
                case SlotBehavior slotBehavior:
                    return ((IConstructionBehaviorViewModelBase<TConstructionBehaviorSettingsVm>)(object)new SlotBehaviorViewModel(slotBehavior, facade, null)).Wrap();
                default:
                    throw new InvalidOperationException("Not implemented for type: " + beh.GetType().Name);
            }
        }
    }
}
