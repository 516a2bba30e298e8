/*
 * Extends the construction behavior settings contract with an editable maximum tolerance and cloud
 * extraction settings, offered both as a plain object and as a bindable.
 */
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.Interfaces;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Behaviors.Settings
{
    public interface IGeometryBehaviorSettingsViewModel : IConstructionBehaviorSettingsViewModel, IRefreshable
    {
        EditLinearToleranceBindable EditMaxTolerance { get; }
        GeometryConstructionCloudExtractionSettings CloudExtractionSettings { get; }
        IGeometryConstructionCloudExtractionSettingsBindable CloudExtractionSettingsBindable { get; }
    }
}
