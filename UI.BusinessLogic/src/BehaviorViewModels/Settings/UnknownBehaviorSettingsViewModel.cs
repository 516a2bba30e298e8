/*
 * Specializes the geometry behavior settings view model for UnknownBehavior without adding logic;
 * both constructors pass their arguments unchanged to the base class.
 */
using System.Runtime.Serialization;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;
using UI.Interfaces.Data;
namespace UI.BusinessLogic.BehaviorViewModels.Settings
{
    [System.Serializable]
    public class UnknownBehaviorSettingsViewModel : GeometryBehaviorSettingsViewModel<UnknownBehavior>
    {
        /// <summary>
        /// Rebuilds the object from serialized data; the base class reads the state back from info.
        /// </summary>
        protected UnknownBehaviorSettingsViewModel(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public UnknownBehaviorSettingsViewModel(IFacade facade, Construction toy, UnknownBehavior beh) : base(facade, toy, beh)
        {
        }
    }
}
