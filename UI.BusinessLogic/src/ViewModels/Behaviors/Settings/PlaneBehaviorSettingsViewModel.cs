/*
 * Exposes a plane behavior's settings to the UI: a planar-settings drill-down, a plane offset, an
 * opposite-bisector flag and a fit-algorithm selector. Every getter builds its bindable on first
 * access and caches it. The offset and bisector values are read and written through the toy's
 * actual behavior, taken from Toy.GetActualBehavior(), while the fit type and planar group use
 * this view model's Behavior. Each value is shown only when its VisibilityCheck passes, and user
 * edits become SetPropertyOrFieldCommand instances that name the settings member with nameof.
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
using static GARSALIA.Fitting.Geometry.PlaneFit;

#endregion

namespace UI.BusinessLogic.ViewModels.Behaviors.Settings
{
    [Serializable]
    public class PlaneBehaviorSettingsViewModel :
        GeometryBehaviorSettingsViewModel<PlaneBehavior>
    {
        #region Constructor/Cleanup

        /// <summary>
        /// Deserialization constructor; the cached bindables stay null and are rebuilt on first
        /// read.
        /// </summary>
        protected PlaneBehaviorSettingsViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        /// <summary>
        /// Adds nothing to the data the base class serializes.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public PlaneBehaviorSettingsViewModel(IFacade facade, Construction toy, PlaneBehavior beh) : base(facade, toy, beh)
        {
        }

        #endregion

        #region Properties

        private PlanarSettingsBindable _planarSettings;

        [Drillable(Group.Geomfit_Settings)]
        public PlanarSettingsBindable PlanarSettings
        {
            get
            {
                return _planarSettings ?? (_planarSettings = new PlanarSettingsBindable(Toy.GetFacade(), Toy, () => Behavior.TypedSettings.Planar));
            }
        }

        private LengthValue _constructedPlaneOffset;

        [Property(Mapping.Group.Output, true, 35, PreferedTemplate = "TextEntryLabelLeft")]
        public LengthValue ConstructedPlaneOffset
        {
            get
            {
                if (_constructedPlaneOffset == null)
                {
                    // Shown only when the behavior evaluates to the named construction method. The
                    // value is read through GetPlaneOffset and written to the actual behavior's
                    // PlaneOffset, so both reading and writing go to the toy's current behavior
                    // rather than to the Behavior field.
                    _constructedPlaneOffset = new LengthValue(() => _facade, () => Strings.Plane_Offset, DisplayPropertyTooltip.None, false)
                    {
                        DataSource = GetPlaneOffset,
                        OnUserChanged = () => new SetPropertyOrFieldCommand(_facade, (Toy.GetActualBehavior() as PlaneBehavior).TypedSettings, nameof(PlaneBehaviorSettings.PlaneOffset), _constructedPlaneOffset.BuildingValue, Toy),
                        VisibilityCheck = () => Behavior.EvaluatesToMethod(ConstructionMethod.Geometric_BestFitPlaneFromPoints_Box_Cylinder_Ellipse__ExtractedPlaneOffsetFromCone)
                    };
                }

                return _constructedPlaneOffset;
            }
        }

        private BoolValue _oppositeBisectorPlane;

        [Property(Mapping.Group.Output, true, 3, PreferedTemplate = "BoolEntryLabelLeft")]
        public BoolValue OppositeBisectorPlane
        {
            get
            {
                if (_oppositeBisectorPlane == null)
                {
                    // Same pattern as the offset: visible only for the bisector-plane construction
                    // method, read through GetOppositeBisectorPlane, and written to the actual
                    // behavior's OppositeBisectorPlane.
                    _oppositeBisectorPlane = new BoolValue(() => Strings.Opposite_Bisector_Plane, DisplayPropertyTooltip.None)
                    {
                        DataSource = GetOppositeBisectorPlane,
                        OnUserChanged = () => new SetPropertyOrFieldCommand(_facade, (Toy.GetActualBehavior() as PlaneBehavior).TypedSettings, nameof(PlaneBehaviorSettings.OppositeBisectorPlane), _oppositeBisectorPlane.BuildingValue, Toy),
                        VisibilityCheck = () => Behavior.EvaluatesToMethod(ConstructionMethod.Geometric_BestFitPlaneBetweenIntersectingPlanes)
                    };
                }

                return _oppositeBisectorPlane;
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
                    // Builds the option list of every FitType member once; the options lambda then
                    // returns this same list each time.
                    _fitTypes = Enum.GetValues(typeof(FitType)).OfType<FitType>().ToList();

                    // Names the member with nameof rather than a string literal, so renaming
                    // DesiredFitAlgorithm is caught at compile time.
                    _fitType = new SelectableValue<FitType>(false, () => _fitTypes,
                        () => Behavior.TypedSettings.DesiredFitAlgorithm, () => Strings.Fit_Type, DisplayPropertyTooltip.None, null, null, null)
                    {
                        OnUserChanged = () => new SetPropertyOrFieldCommand(_facade, Behavior.TypedSettings, nameof(PlaneBehaviorSettings.DesiredFitAlgorithm), _fitType.CurrentSelection, Toy),
                        NamerFunc = type => EnumHelper.GetLocalizationKey(type).Translate(),
                        VisibilityCheck = () => ConstructionHelper.IsFitTypeVisible(Behavior)
                    };
                }

                return _fitType;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns null when the toy's actual behavior is not a PlaneBehavior, because the as cast
        /// yields null and ?. stops there; otherwise it returns the stored offset.
        /// </summary>
        private double? GetPlaneOffset()
        {
            var behaviorOfToy = Toy.GetActualBehavior() as PlaneBehavior;
            return behaviorOfToy?.TypedSettings.PlaneOffset;
        }

        /// <summary>
        /// Same lookup as GetPlaneOffset: null when the actual behavior is not a PlaneBehavior,
        /// otherwise the stored flag.
        /// </summary>
        private bool? GetOppositeBisectorPlane()
        {
            var behaviorOfToy = Toy.GetActualBehavior() as PlaneBehavior;
            return behaviorOfToy?.TypedSettings.OppositeBisectorPlane;
        }

        #endregion
    }
}
