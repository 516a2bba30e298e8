/*
 * Settings view model contract for a construction behavior: a measurement limit held as an enabled
 * flag plus a count, each paired with a display value.
 */
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Behaviors.Settings
{
    public interface IConstructionBehaviorSettingsViewModel : IRefreshable
    {
        /// <summary>
        /// The flag and the count are set separately, so a limit value can be kept while it is
        /// switched off.
        /// </summary>
        bool IsMeasurementLimitEnabled { get; set; }
        int MeasurementLimit { get; set; }
        IntValue MeasurementLimitDisplay { get; }
        BoolValue MeasurementLimitEnabledDisplay { get; }

        Construction Toy { get; }
        void RestoreContext(IFacade facade, Construction toy, ConstructionBehavior beh);
    }
}
