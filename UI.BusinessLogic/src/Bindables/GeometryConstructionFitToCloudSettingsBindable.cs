/*
 * Binds the maximum number of points used by a fit-to-cloud construction to an integer entry.
 * Reads go straight to the construction's behavior settings, and writes become a generic
 * property-setting command, so the field holds no copy of the value.
 */
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Mapping;

namespace UI.BusinessLogic.Bindables
{
    public class GeometryConstructionFitToCloudSettingsBindable : RefreshableVmBase
    {
        private readonly IFacade _facade;
        private readonly GeometryConstruction _construction;
        /// <summary>
        /// Created on first access to MaxPointsToFit and reused on later reads.
        /// </summary>
        IntValue _maxPointsToFit;

        public GeometryConstructionFitToCloudSettingsBindable(IFacade facade, GeometryConstruction toy)
        {
            _facade = facade;
            _construction = toy;
        }

        [Property(Group.Geomfit_Settings, true, PreferedTemplate = "TextEntryLabelLeft")]
        public IntValue MaxPointsToFit
        {
            get
            {
                // If the behavior settings are not GeometryConstructionBehaviorSettings, the `as`
                // cast plus `?.` makes DataSource yield null. The command names the target member
                // through nameof, so a rename keeps it in step. Entries are bounded to 1..10000.
                // The field is visible only while the construction's actual behavior evaluates to
                // FitToCloud.
                return _maxPointsToFit ?? (_maxPointsToFit = new IntValue(() => _facade, () => Localization.Strings.Max_Points)
                {
                    DataSource = () => ((_construction.Behavior.Settings as GeometryConstructionBehaviorSettings))?.FitToCloudSettings.MaxPointsToFit,
                    OnUserChanged = () => new SetPropertyOrFieldCommand(_facade, ((_construction.Behavior.Settings as GeometryConstructionBehaviorSettings).FitToCloudSettings).Yield<object>(), nameof(GeometryConstructionFitToCloudSettings.MaxPointsToFit), _maxPointsToFit.BuildingValue, _construction.Yield()),
                    MinValue = 1,
                    MaxValue = 10000,
                    VisibilityCheck = () => _construction.GetActualBehavior().EvaluatesToMethod(ConstructionMethod.FitToCloud)
                });
            }
        }
    }
}
