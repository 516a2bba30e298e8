/*
 * Builds the settings panel model for a circle behaviour. Lazily created bindable values read the
 * behaviour's typed settings live, and when the user edits them they produce commands that write
 * the change back. Two checkbox containers switch vector groups on or off: one from the nominal
 * axis to the actual center, one from the nominal center to the actual center. Their colorizer and
 * vector-group bindables come from the view models of the construction's first and second
 * vector-group results. CommonInit reads Behavior, so it must run after the base has set Behavior,
 * both after normal construction and after deserialization through RestoreContext.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using static GARSALIA.Fitting.Geometry.CircleFit;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Toys;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Constructions;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Behaviors.Settings
{
    [Serializable]
    public class CircleBehaviorSettingsViewModel : GeometryBehaviorSettingsViewModel<CircleBehavior>
    {
        /// <summary>
        /// Backing fields for the lazily built bindables; each stays null until its property getter
        /// first runs.
        /// </summary>
        private BoolValue _makeCenterToAxisVectorGroup;
        private BoolValue _makeCenterToCenterVectorGroup;
        private BoolValue _useNominalForProjectionPlane;

        private RadialSettingsBindable _radialSettings;
        private PlanarSettingsBindable _planarSettings;
        /// <summary>
        /// Filled in the FitType getter at the moment the selectable value is created, and then
        /// captured by its item-list lambda.
        /// </summary>
        private List<FitType> _fitTypes;
        private SelectableValue<FitType> _fitType;

        #region Constructors
        /// <summary>
        /// Deserialization leaves Behavior unset, so the containers are not built here;
        /// RestoreContext builds them once the context is back.
        /// </summary>
        protected CircleBehaviorSettingsViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #region Serialization
        public override void RestoreContext(IFacade facade, Construction toy, ConstructionBehavior beh)
        {
            // The base call must come first because it assigns Behavior and Toy, which CommonInit
            // reads through TypedSettings.
            base.RestoreContext(facade, toy, beh);
            CommonInit();
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // This class writes nothing of its own: its bindables are rebuilt on demand, so only
            // the base's measurement-limit values are stored.
            base.GetObjectData(info, context);
        }

        #endregion


        public CircleBehaviorSettingsViewModel(IFacade facade, Construction toy, CircleBehavior beh) : base(facade, toy, beh)
        {
            // Runs after the base constructor, so Behavior is already assigned when CommonInit
            // reads its settings.
            CommonInit();

        }

        private void CommonInit()
        {
            // The checkbox is bound through a lambda, so MakeCenterToAxisVectorGroup is built only
            // when the container asks for it; IsExpanded starts from the current setting, so the
            // group opens expanded when its vectors are already enabled.
            CenterToAxisVectorGroup = new ContainerDetailWithCheckBox
                (() => MakeCenterToAxisVectorGroup, "NestedYellowLineCheckBoxStyle")
            {
                IsExpanded = Behavior.TypedSettings.MakeVectorGroupForNominalAxisToActualCenter
            };

            CenterToCenterVectorGroup = new ContainerDetailWithCheckBox
                (() => MakeCenterToCenterVectorGroup, "NestedYellowLineCheckBoxStyle")
            {
                IsExpanded = Behavior.TypedSettings.MakeVectorGroupForNominalCenterToActualCenter
            };

            // Plain containers; the Container attributes below nest them under the two vector
            // groups through Parent.
            CenterToAxisColorizationGroup = new ContainerDetail();
            CenterToCenterColorizationGroup = new ContainerDetail();
        }

#endregion

        #region Properties


        /// <summary>
        /// Both checkbox groups sit in the MakeVectors group at orders 40 and 50, and their
        /// colorization children use orders 170 and 180.
        /// </summary>
        [Container(Group.CenterToAxisVectors, Group.MakeVectors, order: 40)]
        public ContainerDetailWithCheckBox CenterToAxisVectorGroup { get; private set; }

        [Container(Group.CenterToCenterVectors, Group.MakeVectors, order: 50)]
        public ContainerDetailWithCheckBox CenterToCenterVectorGroup { get; private set; }

        [Container(Group.CenterToAxisColorization, Group.None, Parent = Group.CenterToAxisVectors, Order = 170)]
        public ContainerDetail CenterToAxisColorizationGroup { get; private set; }

        [Container(Group.CenterToCenterColorization, Group.None, Parent = Group.CenterToCenterVectors, Order = 180)]
        public ContainerDetail CenterToCenterColorizationGroup { get; private set; }

        /// <summary>
        /// Should we make points/vectors indicating the amount of deviation from the nominal axis to the actual center?
        /// </summary>
        [Refreshable]
        public BoolValue MakeCenterToAxisVectorGroup
        {
            get
            {
                // Created once. DataSource is re-read on each refresh, so later changes to the
                // settings show up. The command gets a getter and a setter for the axis-to-center
                // flag, a selector for the first vector-group result and a localized label.
                if (_makeCenterToAxisVectorGroup == null)
                    _makeCenterToAxisVectorGroup = new BoolValue(() => Strings.NomAxisToActualCenter)
                    {
                        DataSource = () => Behavior.TypedSettings.MakeVectorGroupForNominalAxisToActualCenter,
                        CommandWhenChanged = val =>
                           new SetMakeCircleOutputVectorGroupCommand(_facade, 
                               Toy.Yield(), val, 
                               (circleSettings) => circleSettings.MakeVectorGroupForNominalAxisToActualCenter, 
                               ((newVal, circleSettings) => circleSettings.MakeVectorGroupForNominalAxisToActualCenter = newVal),
                               con => con.GetVectorGroupResult1(),
                               () => Strings.ToggleMakeNomAxisToActualCenterVector)
                    };

                return _makeCenterToAxisVectorGroup;
            }
        }

        /// <summary>
        /// Should we make points/vectors indicating the amount of deviation from the nominal center to the actual center?
        /// </summary>
        [Refreshable]
        public BoolValue MakeCenterToCenterVectorGroup
        {
            get
            {
                // Same pattern as the axis-to-center flag, but it targets the center-to-center
                // flag and the second vector-group result.
                if (_makeCenterToCenterVectorGroup == null)
                    _makeCenterToCenterVectorGroup = new BoolValue(() => Strings.CenterToCenter)
                    {
                        DataSource = () => Behavior.TypedSettings.MakeVectorGroupForNominalCenterToActualCenter,
                        CommandWhenChanged = val =>
                           new SetMakeCircleOutputVectorGroupCommand(_facade,
                               Toy.Yield(), val,
                               (circleSettings) => circleSettings.MakeVectorGroupForNominalCenterToActualCenter,
                               ((newVal, circleSettings) => circleSettings.MakeVectorGroupForNominalCenterToActualCenter = newVal),
                               con => con.GetVectorGroupResult2(),
                               () => Strings.ToggleMakeCenterToCenterVector)
                    };

                return _makeCenterToCenterVectorGroup;
            }
        }


        /// <summary>
        /// Should we use the nominal circle for the projection plane of a single point circle?
        /// </summary>
        [Property(Group.Inputs, order: 55,
            PreferedTemplate = "BoolEntryLabelLeft")]
        public BoolValue UseNominalForProjectionPlane
        {
            get
            {
                if (_useNominalForProjectionPlane == null)
                {
                    // The command reads BuildingValue from the captured field at the moment it is
                    // built and names the target by a string, so renaming that setting would break
                    // it quietly. The value shows only for single-point methods and is enabled
                    // only when the construction has a nominal or a computed nominal.
                    _useNominalForProjectionPlane = new BoolValue(() => Strings.UseNominalForCirclePlane)
                    {
                        DataSource = () => Behavior.TypedSettings.UseNominalCircleForSinglePointCircleProjectionPlane,
                        OnUserChanged = () => 
                         new SetPropertyOrFieldCommand(
                             _facade,
                             Behavior.TypedSettings, "UseNominalCircleForSinglePointCircleProjectionPlane", 
                             _useNominalForProjectionPlane.BuildingValue, Toy),

                        VisibilityCheck = () => Behavior.EvaluatesToMethod(GARSALIA.Data.Metrology.ConstructionMethod.SinglePoint),
                        EnabledCheck = () => Toy.GetNominalOrComputedNominal() != null
                    };
                }

                return _useNominalForProjectionPlane;
            }
        }

        /// <summary>
        /// Radial settings determining how points/vectors are constructed to represent deviation.
        /// </summary>
        [Drillable(Group.Geomfit_Settings)]
        public RadialSettingsBindable RadialSettings => _radialSettings 
            ?? (_radialSettings = new RadialSettingsBindable(_facade, Toy, () => Behavior.TypedSettings.Radial));

        /// <summary>
        /// Planar settings determining how points/vectors are constructed to represent deviation.
        /// </summary>
        [Drillable(Group.Geomfit_Settings)]
        public PlanarSettingsBindable PlanarSettings => _planarSettings
            ?? (_planarSettings = new PlanarSettingsBindable(Toy.GetFacade(), Toy, () => Behavior.TypedSettings.Planar));

        /// <summary>
        /// A direct cast rather than as, so a view model of another type throws instead of giving
        /// null; the properties below guard only against a null view model.
        /// </summary>
        private VectorGroupToyViewModel VectorGroupResult1ToyVm => (VectorGroupToyViewModel)Toy.GetVectorGroupResult1().GetViewModel();
        private VectorGroupToyViewModel VectorGroupResult2ToyVm => (VectorGroupToyViewModel)Toy.GetVectorGroupResult2().GetViewModel();

        /// <summary>
        /// Evaluates to null when the first result's view model, or its tolerance settings, is
        /// null.
        /// </summary>
        [Property(Group.None, order: MappingConstants.DefaultPriority, PreferedTemplate = "ColorizerTemplate", Group = Group.CenterToAxisColorization)]
        public IColorizerBindable CenterToAxisColorizerBindable =>
            VectorGroupResult1ToyVm?.ToleranceSettingsBindable?.ColorizerBindable;

        [Property(Group.None, order: MappingConstants.DefaultPriority, PreferedTemplate = "ColorizerTemplate", Group = Group.CenterToCenterColorization)]
        public IColorizerBindable CenterToCenterColorizerBindable =>
            VectorGroupResult2ToyVm?.ToleranceSettingsBindable?.ColorizerBindable;

        /// <summary>
        /// Exposes the first vector-group result's bindable, or null when that result has no view
        /// model.
        /// </summary>
        [Composite(CompositeGroup.CenterToAxisVectorGroup, order: 10)]
        [Drillable(Group.CenterToAxisVectors)]
        public IVectorGroupBindable CenterToAxisVectorGroupBindable => VectorGroupResult1ToyVm?.VectorGroupBindable;

        [Composite(CompositeGroup.CenterToCenterVectorGroup, order: 10)]
        [Drillable(Group.CenterToCenterVectors)]
        public IVectorGroupBindable CenterToCenterVectorGroupBindable => VectorGroupResult2ToyVm?.VectorGroupBindable;

        /// <summary>
        /// The selection is read from DesiredFitAlgorithm, and a user change writes the current
        /// selection back through a command. Names come from each enum value's localization key,
        /// and visibility is left to the behaviour.
        /// </summary>
        [Property(Group.Geomfit_Settings, true, 40, "SelectableValueLabelLeft")]
        public SelectableValue<FitType> FitType
        {
            get
            {
                if (_fitType is null)
                {
                    // Every value of the FitType enum, in declaration order, computed once when
                    // the selectable value is first built.
                    _fitTypes = Enum.GetValues(typeof(FitType)).OfType<FitType>().ToList();

                    _fitType = new SelectableValue<FitType>(
                        false,
                        () => _fitTypes,
                        () => Behavior.TypedSettings.DesiredFitAlgorithm,
                        () => Strings.Fit_Type)
                    {
                        OnUserChanged = () => new SetPropertyOrFieldCommand(_facade,
                            Behavior.TypedSettings, nameof(CircleBehaviorSettings.DesiredFitAlgorithm), _fitType.CurrentSelection, Toy),
                        NamerFunc = type => EnumHelper.GetLocalizationKey(type).Translate(),
                        VisibilityCheck = () => Behavior.IsFitTypeVisible()
                    };
                }

                return _fitType;
            }
        }

        #endregion Properties

        #region Refreshable Implementation
        /// <summary>
        /// The tolerance settings of both vector-group result view models are refreshed before the
        /// base refresh; if a result has no view model, it is skipped.
        /// </summary>
        public override void ProcessorRefresh()
        {
            VectorGroupResult1ToyVm?.ToleranceSettingsBindable.ProcessorRefresh();
            VectorGroupResult2ToyVm?.ToleranceSettingsBindable.ProcessorRefresh();
            base.ProcessorRefresh();
        }
        #endregion Refreshable Implementation
    }
}
