/*
 * Binds a Construction toy to the shared construction toy view model base and fixes its behavior
 * and behavior-settings type arguments; both constructors only pass their arguments on to the
 * base.
 */
using GARSALIA.Data.Metrology;
using System;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys
{
    /// <summary>
    /// Goes with the protected SerializationInfo constructor so that serialization can rebuild this
    /// view model from saved state.
    /// </summary>
    [Serializable]
    public class ConstructionToyViewModel : ConstructionToyViewModelBase<Construction, IConstructionBehaviorViewModelBase<IConstructionBehaviorSettingsViewModel>, IConstructionBehaviorSettingsViewModel>
    {
        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        protected ConstructionToyViewModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// <see cref="ToyViewModel{TToyType}"/>
        /// </summary>
        public ConstructionToyViewModel(Construction toy, IFacade facade) : base(toy, facade)
        {
        }
    }
}
