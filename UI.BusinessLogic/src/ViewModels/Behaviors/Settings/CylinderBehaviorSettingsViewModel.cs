/*
 * Exposes a cylinder behavior's fit settings to the UI as lazily created bindable values: a
 * radial-settings drill-down, a reverse-direction flag and a fit-algorithm selector. Each getter
 * builds its bindable on first access and caches it in a private field. The bindable's lambdas
 * read the behavior's TypedSettings every time they run, so the one cached object follows later
 * changes to those settings. User edits are not written directly; they become
 * SetPropertyOrFieldCommand instances that name the settings member to set.
 */
#region Remarks

#endregion
#region Using


using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;
using static GARSALIA.Fitting.Geometry.CylinderFit;

#endregion

namespace UI.BusinessLogic.ViewModels.Behaviors.Settings
{
    [Serializable]
    public class CylinderBehaviorSettingsViewModel :
        GeometryBehaviorSettingsViewModel<CylinderBehavior>
    {
        #region Constructor/Cleanup

        /// <summary>
        /// Deserialization constructor that leaves all restoring to the base class, so the cached
        /// bindables stay null until they are first read.
        /// </summary>
        protected CylinderBehaviorSettingsViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        /// <summary>
        /// Writes nothing beyond what the base class writes, so the lazily built fields below are
        /// recreated on demand after a round trip.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public CylinderBehaviorSettingsViewModel(IFacade facade, Construction toy, CylinderBehavior beh) : base(facade, toy, beh)
        {
        }

        #endregion

        #region Properties

        private RadialSettingsBindable _radialSettings;

        [Drillable(Group.Geomfit_Settings)]
        public RadialSettingsBindable RadialSettings
        {
            get
            {
                // The lambda defers reading Radial until the bindable asks for it, so a replaced
                // Radial object is still seen through this single cached instance.
                return _radialSettings ?? (_radialSettings = new RadialSettingsBindable(_facade, Toy, () => Behavior.TypedSettings.Radial));
            }
        }

        private BoolValue _reverseDirection;

        [Property(Mapping.Group.Output, true, MappingConstants.DefaultPriority, PreferedTemplate = "BoolEntryLabelLeft", Order = 1)]
        public BoolValue ReverseDirection
        {
            get
            {
                if (_reverseDirection == null)
                {
                    // The command takes BuildingValue, the value being entered, and names the
                    // member by the literal "ReverseDirection", so renaming that settings member
                    // means changing this string too.
                    _reverseDirection = new BoolValue(() => Strings.Reverse_Direction, DisplayPropertyTooltip.None)
                    {
                        DataSource = () => Behavior.TypedSettings.ReverseDirection,
                        OnUserChanged = () => new SetPropertyOrFieldCommand(Toy.GetFacade(), Behavior.TypedSettings, "ReverseDirection", _reverseDirection.BuildingValue, Toy)
                    };
                }

                return _reverseDirection;
            }
        }

        private SelectableValue<FitType> _fitType;
        private List<FitType> _fitTypes;

        [Property(Mapping.Group.Geomfit_Settings, true, 40, template: "SelectableValueLabelLeft")]
        public SelectableValue<FitType> FitType
        {
            get
            {
                if (_fitType == null)
                {
                    // Enum.GetValues lists every FitType member, so the selector offers all of
                    // them. The list is built once together with the selector, and the options
                    // lambda returns that same list on every call.
                    _fitTypes = Enum.GetValues(typeof(FitType)).OfType<FitType>().ToList();

                    // The current choice is read from DesiredFitAlgorithm, each option's label
                    // comes from its enum localization key, and IsFitTypeVisible decides whether
                    // the selector is shown at all.
                    _fitType = new SelectableValue<FitType>(false, () => _fitTypes,
                        () => Behavior.TypedSettings.DesiredFitAlgorithm, () => Strings.Fit_Type, DisplayPropertyTooltip.None, null, null, null)
                    {
                        OnUserChanged = () => new SetPropertyOrFieldCommand(_facade, Behavior.TypedSettings, "DesiredFitAlgorithm", _fitType.CurrentSelection, Toy),
                        NamerFunc = type => EnumHelper.GetLocalizationKey(type).Translate(),
                        VisibilityCheck = () => ConstructionHelper.IsFitTypeVisible(Behavior)
                    };
                }

                return _fitType;
            }
        }

        #endregion
    }
}
