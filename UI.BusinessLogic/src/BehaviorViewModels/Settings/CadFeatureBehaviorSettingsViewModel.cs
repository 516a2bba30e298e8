/*
 * Specializes the geometry behavior settings view model for CADFeatureBehavior without adding
 * logic; both constructors pass their arguments unchanged to the base class.
 */
using System.Runtime.Serialization;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;
using UI.Interfaces.Data;
namespace UI.BusinessLogic.BehaviorViewModels.Settings
{
    [System.Serializable]
    public class CadFeatureBehaviorSettingsViewModel : GeometryBehaviorSettingsViewModel<CADFeatureBehavior>
    {
        /// <summary>
        /// Rebuilds the object from serialized data; the base class reads the state back from info.
        /// </summary>
        protected CadFeatureBehaviorSettingsViewModel(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public CadFeatureBehaviorSettingsViewModel(IFacade facade, Construction toy, CADFeatureBehavior beh) : base(facade, toy,beh)
        {
        }
    }
}
