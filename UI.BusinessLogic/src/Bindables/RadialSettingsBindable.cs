/*
 * Presents the radial offset mode and the surface direction of a construction's radial fitting
 * settings as two selectors, each created on first read and cached. Both read their current value
 * through the settings supplier and fall back to Inside and Auto when the settings are null. When
 * the user picks a value, each returns a SetPropertyOrFieldCommand that writes that enum member
 * onto the settings object and names the construction; with no settings it returns null and the
 * choice is not applied. Both use IsVisible, so they are shown only while the construction's
 * actual behaviour evaluates to FitToPoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

using GARSALIA.Data.Metrology;
using static UI.BusinessLogic.DisplayProperties.DisplayPropertyTooltip;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// Radial fitting settings: inside or outside offset and surface direction, shown only for
    /// fitted constructions.
    /// </summary>
    public class RadialSettingsBindable : RefreshableVmBase
    {
        /// <summary>
        /// Read for visibility and passed as the dirt-sweep target of every command, so a null toy
        /// throws as soon as visibility is checked.
        /// </summary>
        private Construction Toy;
        /// <summary>
        /// Called on every read rather than cached, so a replaced settings object shows up without
        /// rebuilding the selectors.
        /// </summary>
        private Func<GeometryRadialSettings> _settings;
        protected readonly IFacade _facade;

        /// <summary>
        /// Evaluated on every visibility check, so it follows behaviour changes without rebuilding
        /// the selectors.
        /// </summary>
        public bool IsVisible => Toy.GetActualBehavior().EvaluatesToMethod(ConstructionMethod.FitToPoints);
        /// <summary>
        /// Unlike the planar version, the supplier is not null-guarded here; a null supplier throws
        /// on first read.
        /// </summary>
        private GeometryRadialSettings RadialSettings => _settings();

        /// <summary>
        /// Only stores its arguments; the selectors are built later, when the panel first reads
        /// OffsetModes and SurfaceDirections.
        /// </summary>
        public RadialSettingsBindable(IFacade facade, Construction toy, Func<GeometryRadialSettings> settings)
        {
            _facade = facade;
            _settings = settings;
            Toy = toy;
        }

        #region OffsetModes
        private SelectableValue<GeometryRadialSettings.OffsetMode> _offsetModes;
        /// <summary>
        /// Shares order 30 and the RadialSettings composite with SurfaceDirections, so their
        /// relative placement depends on how equal entries are ordered.
        /// </summary>
        [Property(group: Group.None,
                  order: 30,
                  compositeGroup: CompositeGroup.RadialSettings)]
        public SelectableValue<GeometryRadialSettings.OffsetMode> OffsetModes
        {
            get
            {
                if (_offsetModes == null)
                {
                    // The lambda enumerates the enum again each time the list is read, whereas
                    // SurfaceDirections uses a cached static list.
                    Func<IEnumerable<GeometryRadialSettings.OffsetMode>> availableModes = () => Enum.GetValues(typeof(GeometryRadialSettings.OffsetMode)).OfType<GeometryRadialSettings.OffsetMode>();

                    // With null settings the selector shows Inside even though nothing is stored.
                    // For example, when RadialOffsetMode is Outside the selector shows Outside;
                    // picking Inside yields a command that sets Inside on that settings instance.
                    _offsetModes = new SelectableValue<GeometryRadialSettings.OffsetMode>(false,
                                                                                          availableModes,
                                                                                          () => RadialSettings?.RadialOffsetMode ?? GeometryRadialSettings.OffsetMode.Inside,
                                                                                          () => Strings.Radial_Offset,
                                                                                          namer: (GeometryRadialSettings.OffsetMode v) => EnumHelper.GetLocalizationKey(v).Translate());
                    // The command names the toy so the change is tied to that construction.
                    _offsetModes.OnUserChanged = () => RadialSettings != null
                                                           ? new SetPropertyOrFieldCommand(_facade,
                                                                                           instance: RadialSettings,
                                                                                           fieldOrPropName: nameof(RadialSettings.RadialOffsetMode),
                                                                                           newValue: _offsetModes.CurrentSelection,
                                                                                           thingToRequestDirtSweep: Toy)
                                                           : null;
                    // Evaluated on every check instead of once, so switching the construction to
                    // or from point fitting shows or hides the selector.
                    _offsetModes.VisibilityCheck = () => IsVisible;
                }

                return _offsetModes;
            }
        }
        #endregion

        #region SurfaceDirections
        private SelectableValue<GeometryRadialSettings.SurfaceDirection> _surfaceDirections;
        /// <summary>
        /// Same order and composite as OffsetModes.
        /// </summary>
        [Property(group: Group.None,
                  order: 30,
                  compositeGroup: CompositeGroup.RadialSettings)]
        public SelectableValue<GeometryRadialSettings.SurfaceDirection> SurfaceDirections
        {
            get
            {
                if (_surfaceDirections == null)
                {
                    // The list supplier returns the shared static list, which is initialised
                    // before any instance exists and therefore always holds every member.
                    _surfaceDirections = new SelectableValue<GeometryRadialSettings.SurfaceDirection>(false,
                                                                                          () => ListDataSource,
                                                                                          () => RadialSettings?.RadialSurfaceDirection ?? GeometryRadialSettings.SurfaceDirection.Auto,
                                                                                          () => Strings.RadialDirectionText,
                                                                                          namer: (GeometryRadialSettings.SurfaceDirection v) => EnumHelper.GetLocalizationKey(v).Translate());
                    // CurrentSelection is read when the lambda runs, at change time, so the
                    // command carries the newly chosen direction, not the one shown when the
                    // selector was built.
                    _surfaceDirections.OnUserChanged = () => RadialSettings != null
                                                                 ? new SetPropertyOrFieldCommand(_facade,
                                                                                                 instance: RadialSettings, 
                                                                                                 fieldOrPropName: nameof(RadialSettings.RadialSurfaceDirection),
                                                                                                 newValue: _surfaceDirections.CurrentSelection,
                                                                                                 thingToRequestDirtSweep: Toy)
                                                                 : null;
                    // Uses the same IsVisible check as OffsetModes, so the two selectors are
                    // always shown or hidden together.
                    _surfaceDirections.VisibilityCheck = () => IsVisible;
                }

                // Later reads return this same instance, so the handlers set above stay attached.
                return _surfaceDirections;
            }
        }
        /// <summary>
        /// Static and built once, with all enum members in declaration order, shared by every
        /// instance.
        /// </summary>
        private static readonly List<GeometryRadialSettings.SurfaceDirection> ListDataSource = Enum.GetValues(typeof(GeometryRadialSettings.SurfaceDirection)).OfType<GeometryRadialSettings.SurfaceDirection>().ToList();
        #endregion
    }
}
