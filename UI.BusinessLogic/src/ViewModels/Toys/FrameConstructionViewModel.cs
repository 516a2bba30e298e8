/*
 * Backs the property panel for a frame construction: it exposes the construction method, the axis
 * choices, the projection flags and the translation and rotation offsets as bindable values, and
 * each value turns a user edit into a command against the toy. Two settings objects are in play.
 * FrameSettings reads the live behavior settings. SettingsCopy is a copy made on first use that
 * the method selector edits and the axis wrappers are given, and ProcessorRefresh replaces it.
 * Each bindable is created once on first read and cached in a backing field, while its lambdas
 * read the settings again each time they run. GraphicItemsIAffect gathers the view models tied to
 * this construction.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class FrameConstructionViewModel : ToyViewModel<Construction>
    {
        /// <summary>
        /// Runs CommonInit as the public constructor does, so the header delegate is set after
        /// deserialization too. The lazily built fields start null here and are built again on
        /// first read.
        /// </summary>
        protected FrameConstructionViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
            {
                CommonInit();
            }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes only what the base class writes; this class adds no entries of its own.
            base.GetObjectData(info, context);
        }

        public FrameConstructionViewModel(Construction toy, IFacade facade)
            : base(toy, facade, VisibilityState.Hidden)
        {
            CommonInit();
        }

        /// <summary>
        /// Sets the frame-features header as a delegate, so the title follows the current method.
        /// FromAxes shows the primary/secondary/tertiary heading, and every other method shows the
        /// object-and-origin heading.
        /// </summary>
        private void CommonInit()
        {
            FrameFeaturesContainer.HeaderString = () => SettingsCopy.DesiredMethod == FrameWizardBehaviorSettings.FrameWizardMethod.FromAxes ? Strings.Primary_Secondary_Tertiary_Features : Strings.Object_and_Origin;
        }

        public override string IconResource
        {
            get { return "FrameFeatureIcon"; }
        }

        /// <summary>
        /// Null when the toy is null or its behavior is not a FrameWizardBehavior. The editors
        /// below dereference it without a check, so they need the toy to carry that behavior.
        /// </summary>
        FrameWizardBehaviorSettings FrameSettings
        {
            get
            {
                var frameBehavior = Toy?.Behavior as FrameWizardBehavior;
                return frameBehavior?.TypedSettings;
            }
        }

        /// <summary>
        /// A cached copy of FrameSettings, made on first read and replaced by ProcessorRefresh. The
        /// method selector's edits go into this copy and reach the toy through the
        /// SetFrameSettingsCommand it builds. The wrappers get it through a lambda, so they see the
        /// new instance after a refresh.
        /// </summary>
        FrameWizardBehaviorSettings _settingsCopy;
        FrameWizardBehaviorSettings SettingsCopy => _settingsCopy ?? (_settingsCopy = CloningExtensions.MakeCopy(FrameSettings));

        /// <summary>
        /// Each bucket property walks from the toy to its input bucket, then to the prescribed
        /// child in that FrameWizardContainerIndex slot, then to that child's toy. It returns null
        /// as soon as any link is missing.
        /// </summary>
        public Toy OriginBucket => Toy?.GetInputBucket()?.GetPrescribedChild((int)FrameWizardContainerIndex.Origin)?.GetToy();
        public Toy PrimaryBucket => Toy?.GetInputBucket()?.GetPrescribedChild((int)FrameWizardContainerIndex.PrimaryAxis)?.GetToy();
        public Toy SecondaryBucket => Toy?.GetInputBucket()?.GetPrescribedChild((int)FrameWizardContainerIndex.SecondaryAxis)?.GetToy();
        

        public override HashSet<IToyViewModel> GraphicItemsIAffect(RecursionSafety safety = null)
        {
            // A top-level call starts a new guard. A nested call that reaches this view model
            // again returns an empty set, which stops the walk from cycling between the
            // construction and its bucket.
            if (safety == null)
                safety = new RecursionSafety();
            else if (safety.HaveBeenHereBefore(this))
                return new HashSet<IToyViewModel>();

            safety.Push(this);
            var affected = base.GraphicItemsIAffect(safety);

            // Each of the three lookups may return null when no view model exists for that toy, so
            // each add is guarded.
            var internalConstruction = Facade.ViewModelForToy(Toy.GetActual());
            if (internalConstruction != null)
                affected.Add(internalConstruction);

            internalConstruction = Facade.ViewModelForToy(Toy.GetNominal());
            if (internalConstruction != null)
                affected.Add(internalConstruction);

            internalConstruction = Facade.ViewModelForToy(Toy.GetComputedNominal());
            if (internalConstruction != null)
                affected.Add(internalConstruction);

            // The bucket is asked with the same guard, so its walk sees this construction on
            // the path.
            var bucket = Facade.ViewModelForToy(Toy.GetInputBucket());
            if (bucket != null)
                affected.UnionWith(bucket.GraphicItemsIAffect(safety));

            // Removed again before returning, so the guard holds only the current call path. The
            // early-return branch never pushed, so it does not pop.
            safety.Pop();

            return affected;
        }
        
        /// <summary>
        /// While any of the three prompt flags is true, the construction method selector is
        /// disabled.
        /// </summary>
        public bool InPrimaryPrompt { get; set; }
        public bool InSecondaryPrompt { get; set; }
        public bool InTertiaryPrompt { get; set; }
        [Property(Order = 5, PreferedTemplate = "SelectableValueLabelLeft")]
        public SelectableValue<FrameWizardBehaviorSettings.FrameWizardMethod> ConstructionMethod
        {
            get
            {
                // Built once. The choices are every FrameWizardMethod value, shown by their
                // localized enum names, and the current value is read from SettingsCopy.
                if (_constructionMethod == null)
                    _constructionMethod = new SelectableValue<FrameWizardBehaviorSettings.FrameWizardMethod>(
                        true,
                        () => Enum.GetValues(typeof(FrameWizardBehaviorSettings.FrameWizardMethod)).Cast<FrameWizardBehaviorSettings.FrameWizardMethod>(),
                        () => SettingsCopy.DesiredMethod,
                        () => Strings.Construction_Method,
                        DisplayPropertyTooltip.None,
                        null,
                        method => StringsExtensions.Translate(EnumHelper.GetLocalizationKey(method), null),
                        null)
                    {
                        OnUserChanged = () =>
                        {
                            // Writes the chosen method into the copy first, so the command is
                            // built from settings that already carry it. The copy object itself is
                            // handed to the command.
                            SettingsCopy.DesiredMethod = _constructionMethod.BuildingValue;
                            return new SetFrameSettingsCommand(Facade, Toy, SettingsCopy);
                        },
                        EnabledCheck = () => !InPrimaryPrompt && !InSecondaryPrompt && !InTertiaryPrompt
                    };
                return _constructionMethod;
            }
        }
        SelectableValue<FrameWizardBehaviorSettings.FrameWizardMethod> _constructionMethod;

        /// <summary>
        /// Drops the cached inputs bindable so that the next read builds the one for the current
        /// method, for example a FromObject bindable after the method changed from FromAxes.
        /// </summary>
        public void ResetInputBindable()
        {
            _inputsBindable = null;
        }

        private RefreshableVmBase _inputsBindable;
        [Drillable]
        public RefreshableVmBase InputsBindable
        {
            get
            {
                // Once built, the bindable is kept until ResetInputBindable clears it, even if the
                // method in SettingsCopy changes.
                if (_inputsBindable != null) return _inputsBindable;

                // Only FromAxes and FromObject are handled. For any other method the property stays null and
                // is built again on every read.
                switch (SettingsCopy.DesiredMethod)
                {
                    case FrameWizardBehaviorSettings.FrameWizardMethod.FromAxes:
                    {
                        _inputsBindable = new FrameConstructionFromAxesBindable(Facade, this);
                        break;
                    }
                    case FrameWizardBehaviorSettings.FrameWizardMethod.FromObject:
                    {
                        _inputsBindable = new FrameConstructionFromObjectBindable(Facade, this);
                        break;
                    }
                }
                return _inputsBindable;
            }
        }

        /// <summary>
        /// True when no Alignment lies on the toy's paths to the root; otherwise the Alignment's
        /// Active flag decides. The settings editors below use this as their enabled check.
        /// </summary>
        public bool IsAlignmentActive
        {
            get
            {
                var alignment = Toy.GetFirstTypeInPathsToRoot<Alignment>();
                if (alignment == null) return true;

                return alignment.Active;
            }
        }

        [UI.BusinessLogic.Mapping.Container(UI.BusinessLogic.Mapping.Group.FrameFeature, Order = 10)]
        public ContainerDetail FrameFeaturesContainer { get; } = new ContainerDetail { IsExpanded = true, ClipContent = false };

        [UI.BusinessLogic.Mapping.Container(UI.BusinessLogic.Mapping.Group.Details, Order = 30)]
        public ContainerDetail DetailsContainer { get; } = new ContainerDetail { IsExpanded = true };

        [UI.BusinessLogic.Mapping.Container(UI.BusinessLogic.Mapping.Group.TranslationRotation, UI.BusinessLogic.Mapping.Group.Details, Order = 50)]
        public ContainerDetail TranslateRotateContainer { get; } = new ContainerDetail { IsExpanded = true };
        
        /// <summary>
        /// Each axis wrapper gets a delegate for the other wrapper's selected axis. Because it is a
        /// lambda, building one wrapper does not build the other, so the mutual reference causes no
        /// recursion at construction.
        /// </summary>
        public AxisWrapper PrimaryAxisWrapper => _primaryAxisWrapper ?? (_primaryAxisWrapper = new AxisWrapper(FrameAxis.Primary, () => SettingsCopy, Toy, () => IsAlignmentActive, () => SecondaryAxisWrapper.SelectedAxis));
        AxisWrapper _primaryAxisWrapper;

        [Property(Group.Details, order: 0, template: "FramePrimaryAxisTemplate")]
        public SelectableValue<AxisComponentAndDirectionWrapper> PrimaryAxisSelection => PrimaryAxisWrapper.AxisSelection;

        /// <summary>
        /// Unlike the method selector, this editor and the ones below read and write FrameSettings
        /// directly rather than SettingsCopy. Each edit becomes a SetPropertyOrFieldCommand on the
        /// named member. Both projection flags are shown only for FromAxes.
        /// </summary>
        [Property(Group.Details, order: 20, template: "FrameProjectToPrimaryTemplate")]
        public BoolValue ProjectToPrimaryDisplay
        {
            get
            {
                if (_projectToPrimaryDisplay == null)
                    _projectToPrimaryDisplay = new BoolValue(() => Strings.Primary, DisplayPropertyTooltip.None)
                    {
                        DataSource = () => FrameSettings.ProjectOriginToPrimaryPlane,
                        OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, FrameSettings, nameof(FrameSettings.ProjectOriginToPrimaryPlane), _projectToPrimaryDisplay.BuildingValue, Toy),
                        EnabledCheck = () => IsAlignmentActive,
                        VisibilityCheck = () => FrameSettings.DesiredMethod == FrameWizardBehaviorSettings.FrameWizardMethod.FromAxes
                    };
                return _projectToPrimaryDisplay;
            }
        }
        BoolValue _projectToPrimaryDisplay;

        public AxisWrapper SecondaryAxisWrapper => _secondaryAxisWrapper ?? (_secondaryAxisWrapper = new AxisWrapper(FrameAxis.Secondary, () => SettingsCopy, Toy, () => IsAlignmentActive, () => PrimaryAxisWrapper.SelectedAxis));
        AxisWrapper _secondaryAxisWrapper;

        [Property(Group.Details, order: 0, template: "FrameSecondaryAxisTemplate")]
        public SelectableValue<AxisComponentAndDirectionWrapper> SecondaryAxisSelection => SecondaryAxisWrapper.AxisSelection;

        [Property(Group.Details, order: 30, template: "FrameProjectToCornerTemplate")]
        public BoolValue ProjectToCornerDisplay
        {
            get
            {
                if (_projectToCornerDisplay == null)
                    _projectToCornerDisplay = new BoolValue(() => Strings.Corner, DisplayPropertyTooltip.None)
                    {
                        DataSource = () => FrameSettings.OffsetOriginInSecondaryAndTertiaryDirectionForPlaneLinePoint,
                        OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, FrameSettings, nameof(FrameSettings.OffsetOriginInSecondaryAndTertiaryDirectionForPlaneLinePoint), _projectToCornerDisplay.BuildingValue, Toy),
                        EnabledCheck = () => IsAlignmentActive,
                        VisibilityCheck = () => FrameSettings.DesiredMethod == FrameWizardBehaviorSettings.FrameWizardMethod.FromAxes
                    };
                return _projectToCornerDisplay;
            }
        }
        BoolValue _projectToCornerDisplay;

        /// <summary>
        /// This value and RotateBeforeTranslate act as radio buttons over one flag. Each writes a
        /// fixed value rather than its BuildingValue, and the second one shows the negation, so
        /// with TranslateBeforeRotating true the first reads true and the second false.
        /// </summary>
        [Property(Group.TranslationRotation, order: 0, template: "BoolRadioButton")]
        public BoolValue TranslateBeforeRotate
        {
            get
            {
                if (_translateBeforeRotate == null)
                    _translateBeforeRotate = new BoolValue(() => Strings.Translate__then_rotate, DisplayPropertyTooltip.None)
                    {
                        DataSource = () => FrameSettings.TranslateBeforeRotating,
                        OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, FrameSettings, nameof(FrameSettings.TranslateBeforeRotating), true, Toy),
                        EnabledCheck = () => IsAlignmentActive,
                    };
                return _translateBeforeRotate;
            }
        }
        BoolValue _translateBeforeRotate;

        [Property(Group.TranslationRotation, order: 10, template: "BoolRadioButton")]
        public BoolValue RotateBeforeTranslate
        {
            get
            {
                if (_rotateBeforeTranslate == null)
                    _rotateBeforeTranslate = new BoolValue(() => Strings.Rotate__then_translate, DisplayPropertyTooltip.None)
                    {
                        DataSource = () => !FrameSettings.TranslateBeforeRotating,
                        OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, FrameSettings, nameof(FrameSettings.TranslateBeforeRotating), false, Toy),
                        EnabledCheck = () => IsAlignmentActive,
                    };
                return _rotateBeforeTranslate;
            }
        }
        BoolValue _rotateBeforeTranslate;
        
        [Property(Group.TranslationRotation, order: 20, template: "ToyTranslateRotateLengthVectorValueTemplate")]
        public LengthVectorValue DesiredOriginValues
        {
            get
            {
                // The offset and the rotation editors follow the same pattern: they bind the
                // vector member and write the edited BuildingValue back through a command.
                if (_desiredOriginValues == null)
                    _desiredOriginValues = new LengthVectorValue(() => Facade, () => Strings.Offset, DisplayPropertyTooltip.None, false)
                    {
                        DataSource = () => FrameSettings.DesiredOriginValues,
                        OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, FrameSettings, nameof(FrameSettings.DesiredOriginValues), _desiredOriginValues.BuildingValue, Toy),
                        EnabledCheck = () => IsAlignmentActive,
                    };
                return _desiredOriginValues;
            }
        }
        LengthVectorValue _desiredOriginValues;

        [Property(Group.TranslationRotation, order: 30, template: "ToyTranslateRotateAngleVectorTemplate")]
        public AngleVectorValue RotationValues
        {
            get
            {
                if (_rotationValues == null)
                    _rotationValues = new AngleVectorValue(() => Facade, () => Strings.Rotation, DisplayPropertyTooltip.None, false)
                    {
                        DataSource = () => FrameSettings.FrameRotationAngles,
                        OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, FrameSettings, nameof(FrameSettings.FrameRotationAngles), _rotationValues.BuildingValue, Toy),
                        EnabledCheck = () => IsAlignmentActive,
                    };
                return _rotationValues;
            }
        }
        AngleVectorValue _rotationValues;

        /// <summary>
        /// Refreshes the copy from the live settings before the base refresh, so anything the base
        /// refresh reads through SettingsCopy sees the current values rather than earlier local
        /// edits.
        /// </summary>
        public override void ProcessorRefresh()
        {
            _settingsCopy = FrameSettings.MakeCopy();
            base.ProcessorRefresh();
        }
    }
}
