/*
 * Exposes the planar-offset mode and the reverse-direction flag of a geometry planar settings
 * object as editable bindables for one construction. The settings are reached through a delegate
 * on every access, so edits target whatever object it currently returns. Each user change becomes
 * a SetPropertyOrFieldCommand that asks the construction for a dirt sweep. When the delegate
 * yields null, user changes produce no command.
 */
using System;
using System.Linq;

using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;

using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;
using static UI.BusinessLogic.DisplayProperties.DisplayPropertyTooltip;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// This class takes care of all planar settings related to geometry calculation
    /// </summary>
    public class PlanarSettingsBindable : RefreshableVmBase
    {
        /// <summary>
        /// Target of the dirt sweeps and the source of the behavior that decides whether Modes is
        /// visible.
        /// </summary>
        private Construction Toy;
        private Func<GeometryPlanarSettings> _settings;
        protected readonly IFacade _facade;

        /// <summary>
        /// Invokes the delegate on each read, so a replaced settings object is picked up without
        /// rebuilding the bindables.
        /// </summary>
        private GeometryPlanarSettings PlanarSettings => _settings();

        public PlanarSettingsBindable(IFacade facade, Construction toy, Func<GeometryPlanarSettings> settings)
        {
            _facade = facade;
            // A missing delegate is replaced by one returning null, so reading PlanarSettings
            // never fails on a null delegate and callers only need a null check on its result.
            _settings = settings ?? (() => null);
            Toy = toy;
        }

        #region Modes
        private SelectableValue<GeometryPlanarSettings.Mode> _modes;
        [Property(group: Group.Geomfit_Settings,
                  order: 35, PreferedTemplate = "SelectableValueLabelLeft")]
        public SelectableValue<GeometryPlanarSettings.Mode> Modes
        {
            get
            {
                if (_modes == null)
                {
                    // Every enum member is offered, in the order Enum.GetValues returns them, and
                    // the list is computed once when the value is first built.
                    var availableModes = Enum.GetValues(typeof(GeometryPlanarSettings.Mode)).OfType<GeometryPlanarSettings.Mode>().ToList();
                    // Visible only when the construction's actual behavior evaluates to the
                    // FitToPoints method, and option labels come from each enum member's
                    // translated localization key.
                    _modes = new SelectableValue<GeometryPlanarSettings.Mode>(false,
                                                                              () => availableModes,
                                                                              () => {
                                                                                  // With no settings currentMode is null, so no member
                                                                                  // matches and FirstOrDefault yields the enum's
                                                                                  // default (zero) value.
                                                                                  var currentMode = PlanarSettings?.PlanarOffsetMode;
                                                                                  return availableModes.FirstOrDefault(mode => (GeometryPlanarSettings.Mode)mode == currentMode);
                                                                              },
                                                                              () => Strings.Planar_Offset,
                                                                              namer: (GeometryPlanarSettings.Mode v) => EnumHelper.GetLocalizationKey(v).Translate())
                    {
                        // Writes the current selection into PlanarOffsetMode. The lambda reads
                        // _modes only when it is invoked, which is after the field is assigned.
                        OnUserChanged = () => PlanarSettings != null
                                                  ? new SetPropertyOrFieldCommand(_facade,
                                                                                  instance: PlanarSettings,
                                                                                  fieldOrPropName: nameof(PlanarSettings.PlanarOffsetMode),
                                                                                  newValue: _modes.CurrentSelection,
                                                                                  thingToRequestDirtSweep: Toy)
                                                  : null, 
                        VisibilityCheck = () => Toy.GetActualBehavior().EvaluatesToMethod(ConstructionMethod.FitToPoints)
                    };
                }

                return _modes;
            }
        }
        #endregion


        #region ReverseDirection

        private BoolValue _reverseDirection;

        [Property(group: Group.Output, 
                  PreferedTemplate = "BoolEntryLabelLeft",
                  Order = 1)]
        public BoolValue ReverseDirection
        {
            get
            {
                if (_reverseDirection == null)
                {
                    // DataSource passes null through when there are no settings, and a user toggle
                    // writes BuildingValue into ReverseDirection and requests a dirt sweep on the
                    // construction.
                    _reverseDirection = new BoolValue(() => Strings.Reverse_Normal, None)
                    {
                        DataSource = () => PlanarSettings?.ReverseDirection,
                        OnUserChanged = () => PlanarSettings != null
                                                  ? new SetPropertyOrFieldCommand(_facade,
                                                                                  instance: PlanarSettings,
                                                                                  fieldOrPropName: nameof(PlanarSettings.ReverseDirection),
                                                                                  newValue: _reverseDirection.BuildingValue,
                                                                                  thingToRequestDirtSweep: Toy)
                                                  : null
                    };
                }

                return _reverseDirection;
            }
        }
        #endregion

    }
}
