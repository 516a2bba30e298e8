/*
 * Exposes a circular pattern dimension toy to property panels, prompts and criteria checks. Most
 * bindable values are built on first read and cached in fields; each reads the toy through a
 * DataSource delegate and writes back through a SetPropertyOrFieldCommand on the named toy member.
 * Pattern inputs come from prompt workflows over the toy's features and origin buckets. The active
 * criteria map is the only state this class adds to serialization, and the criteria set view model
 * is built with this instance as its source. GraphicItemsIAffect merges the graphics affected by
 * the toy with those of its buckets and dimension node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.ViewModels.Criteria;
using UI.BusinessLogic.Prompting;
using UI.Data.Data;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;
using Type = GARSALIA.Data.Metrology.Criteria.Type;

namespace UI.BusinessLogic.ViewModels.Toys
{
    /// <summary>
    /// View model for a circular hole-pattern dimension: pattern inputs, dimension settings,
    /// reported checks and callout information.
    /// </summary>
    [Serializable]
    public class CircularPatternDimensionToyViewModel : ToyViewModel<CircularPatternDimensionToy>, ICriteria, ICalloutProvider
    {
        /// <summary>
        /// Created on the first read of Criteria, so it stays null if Criteria was never read;
        /// OnDispose relies on the null-conditional call for that case.
        /// </summary>
        private CriteriaSetViewModel _criteria;
        /// <summary>
        /// Maps each criteria type to whether that check is active; null until first read or until
        /// a stream holding the key is loaded.
        /// </summary>
        private GarsaliaThreadSafeDictionary<Type, bool> _activeCriteriaSettings;
        /// <summary>
        /// These caches are not serialized, so after deserialization each is null and is rebuilt
        /// from the toy on its next read.
        /// </summary>
        private BoolValue _createCallout;
        private BoolValue _shouldClosePattern;
        private BoolValue _dimensionFromPrevious;
        private UnitlessIterator _radiusFactor;
        private PromptInputsWrapper _featuresInputWrapper;
        private PromptToggleButtonValue _originInputSelected;

        /// <summary>
        /// Built from the toy on the first read of CalloutInfo and reused afterwards.
        /// </summary>
        private CircularPatternDimensionCalloutInformation _calloutInfo;

        /// <summary>
        /// Only the active criteria choice is stored; the lazily built wrappers are rebuilt on
        /// first use.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ActiveCriteriaSettings", _activeCriteriaSettings);
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// If the key is missing the field stays null, and ActiveCriteriaSettings then builds the
        /// defaults on first access.
        /// </summary>
        protected CircularPatternDimensionToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            info.GetValue("ActiveCriteriaSettings", out _activeCriteriaSettings);
        }

        /// <summary>
        /// Nothing is built here; every bindable is deferred until its property is first read.
        /// </summary>
        public CircularPatternDimensionToyViewModel(CircularPatternDimensionToy toy, IFacade facade) : base(toy, facade)
        {
        }

        public override string IconResource =>  "PatternDimensionIcon";

        /// <summary>
        /// The recursion guard returns an empty set on re-entry, so cycles between this toy and its
        /// buckets or dimension node end without looping.
        /// </summary>
        public override HashSet<IToyViewModel> GraphicItemsIAffect(RecursionSafety safety = null)
        {
            // Only the outermost call makes a guard; nested calls pass theirs along, so the
            // visited set covers the whole traversal.
            if (safety is null)
            {
                safety = new RecursionSafety();
            }
            else if (safety.HaveBeenHereBefore(this))
            {
                return new HashSet<IToyViewModel>();
            }

            // Push and Pop must stay paired around the bucket and node traversals so that later
            // visits by siblings are not blocked.
            safety.Push(this);

            // The bucket and node results are merged into this same set, so a view model reached
            // by more than one path appears once.
            var ret = base.GraphicItemsIAffect(safety);

            // When a bucket or the node has no view model, that branch is skipped and contributes
            // nothing.
            var featuresBucket = Facade.ViewModelForToy(Toy.GetFeaturesBucket());
            if (featuresBucket is object)
            {
                ret.UnionWith(featuresBucket.GraphicItemsIAffect(safety));
            }

            var originBucket = Facade.ViewModelForToy(Toy.GetOriginBucket());
            if (originBucket is object)
            {
                ret.UnionWith(originBucket.GraphicItemsIAffect(safety));
            }

            var dimensionsNode = Facade.ViewModelForToy(Toy.GetDimensionNode());
            if (dimensionsNode is object)
            {
                ret.UnionWith(dimensionsNode.GraphicItemsIAffect(safety));
            }

            safety.Pop();

            return ret;
        }

        #region Properties
        /// <summary>
        /// Order 50 places this container ahead of the settings container, whose Order is 100.
        /// </summary>
        [Mapping.Container(Group.PatternInputs, Group.None, Mapping.MappingConstants.DefaultPriority, null, false, Order = 50)]
        public ContainerDetail Patternnputs { get; } = new ContainerDetail { IsExpanded = true };

        [Mapping.Container(Group.Settings, Group.None, Mapping.MappingConstants.DefaultPriority, null, false, Order = 100)]
        public ContainerDetail DimensionSettingsContainer { get; } = new ContainerDetail { IsExpanded = true };

        [Property(Group.None, true, 15, "BoolEntryLabelLeft", CompositeGroup.None, false)]
        public BoolValue CreateCallout => _createCallout ?? (_createCallout = GetCreateCalloutBoolValue(Facade, Toy));

        /// <summary>
        /// EnabledCheck ties this toggle to RelativeAngleDimensions, so closing the pattern can be
        /// changed only while each hole is dimensioned from the previous one. The OnUserChanged
        /// lambda reads BuildingValue through the field, which is already assigned by the time a
        /// user edit fires.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, Group = Group.Settings, PreferedTemplate = "BoolEntryLabelLeft", Intersectable = true, Order = 10)]
        public BoolValue ShouldClosePattern => _shouldClosePattern ?? (_shouldClosePattern = new BoolValue(() => Strings.Close_Pattern, DisplayPropertyTooltip.None)
        {
            DataSource = () => Toy.CloseCircle,
            OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy, "CloseCircle", _shouldClosePattern.BuildingValue, Toy),
            EnabledCheck = () => Toy.RelativeAngleDimensions
        });

        /// <summary>
        /// Writes RelativeAngleDimensions, the same member that enables or disables
        /// ShouldClosePattern.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, Group = Group.Settings, PreferedTemplate = "BoolEntryLabelLeft", Intersectable = true, Order = 15)]
        public BoolValue DimensionFromPrevious => _dimensionFromPrevious ?? (_dimensionFromPrevious = new BoolValue(() => Strings.Dimension_Each_Hole_from_Previous, DisplayPropertyTooltip.None)
        {
            DataSource = () => Toy.RelativeAngleDimensions,
            OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy, "RelativeAngleDimensions", _dimensionFromPrevious.BuildingValue, Toy)
        });

        /// <summary>
        /// The radius factor is limited to the range 0.1 to 10 and steps by 0.005, so going from 1
        /// to 1.01 takes two steps.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, Group = Group.Settings, PreferedTemplate = "UpDownLabelLeft", Intersectable = true, Order = 18)]
        public UnitlessIterator DimensionRadiusFactor => _radiusFactor ?? (_radiusFactor = new UnitlessIterator(Facade, new UnitlessValue(() => Facade, () => Strings.Dimension_Radius_Factor, DisplayPropertyTooltip.None, false, -1)
        {
            DataSource = () => Toy.RadiusFactorForDimensions,
            CommandWhenChanged = value => new SetPropertyOrFieldCommand(Facade, Toy, "RadiusFactorForDimensions", value, Toy),
            MinValue = 0.1,
            MaxValue = 10,
        }, value => new SetPropertyOrFieldCommand(Facade, Toy, "RadiusFactorForDimensions", value, Toy).Do())
        {
            // The step is the same whatever the current value. The delegate passed to the iterator
            // runs its command at once with Do, while CommandWhenChanged on the inner value only
            // returns one.
            StepSizeFunction = value => 0.005,
        });

        /// <summary>
        /// Not cached: each read calls GetShowCriteriaSetButtonValue again.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, Group = Group.Settings, PreferedTemplate = "ButtonNoLabel", Intersectable = true, Order = 20)]
        public MultiCriteriaButtonValue ShowCriteriaSet => GetShowCriteriaSetButtonValue();

        /// <summary>
        /// The features bucket is fetched when the wrapper is first built, so the wrapper keeps the
        /// bucket that existed at that moment, paired with a single features prompt step.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, Group = Group.PatternInputs, Intersectable = true, Order = 10, PreferedTemplate = "WrappedPhysicalToyInputsDataTemplateWithoutXYZ")]
        public PromptInputsWrapper FeaturesInputWrapper =>
            _featuresInputWrapper ?? (_featuresInputWrapper =
                new PromptInputsWrapper(Facade, Toy.GetFeaturesBucket().YieldList(),
                    new CircularPatternDimensionFeaturesStep(() => Toy).YieldList<IPromptStep>(), () => Strings.Features, () => Strings.Pick_the_pattern_features));

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, Group = Group.PatternInputs, Intersectable = true, Order = 20, PreferedTemplate = "CapsuleToggleLabelLeft")]
        public PromptToggleButtonValue OriginInputSelector
        {
            get
            {
                if (_originInputSelected is null)
                {
                    _originInputSelected = new PromptToggleButtonValue(() => Facade.PromptingManager, () => Strings.Origin, () =>
                    {
                        // The label shows the first toy found in the origin bucket, or the pick
                        // prompt when the bucket is empty or missing.
                        var originInputBucket = Toy.GetOriginBucket();
                        // The null-conditional covers a toy with no origin bucket; only
                        // descendants of type Toy are considered.
                        var originObject = originInputBucket?.GetSpecificDescendentToys<Toy>().FirstOrDefault();
                        if (originObject is object)
                            return originObject.GetViewModel(Facade).Name.BindableText;
                        
                        return Strings.Pick;
                    }, DisplayPropertyTooltip.None, HorizontalAlignment.Stretch)
                    {
                        // The workflow empties the origin bucket first, so the picked origin
                        // replaces any earlier one instead of adding to it.
                        Workflow = () =>
                        {
                            // Order matters: the clearing step must run before the origin step for
                            // the new pick to replace the old one.
                            var steps = new List<IPromptStep>();
                            steps.Add(new ClearInputBucketStep(() => Toy.GetOriginBucket().Yield()));
                            var originStep = new CircularPatternDimensionOriginStep(() => Toy);
                            steps.Add(originStep);
                            return new PromptWorkflow(Facade, steps, () => Strings.SelectPatternDimensionOrigin);
                        },
                    };
                }

                return _originInputSelected;
            }
        }
        #endregion

        public ICalloutInformation CalloutInfo => _calloutInfo ?? ( _calloutInfo = new CircularPatternDimensionCalloutInformation(Toy));

        /// <summary>
        /// Built with this instance as its criteria source and kept until disposal.
        /// </summary>
        [RefreshableAttribute]
        public ICriteriaSetViewModel Criteria => _criteria ?? (_criteria = new CriteriaSetViewModel(this, Facade));

        /// <summary>
        /// A new view model, or one loaded from a stream without the key, builds the defaults once
        /// and keeps them, so GetObjectData stores them on the next save.
        /// </summary>
        public GarsaliaThreadSafeDictionary<Type, bool> ActiveCriteriaSettings => _activeCriteriaSettings ?? ( _activeCriteriaSettings = GetDefaultCriteria() );

        /// <summary>
        /// The toy itself supplies the toleranced criteria that are checked.
        /// </summary>
        public ITolerancedCriteriaSet CriteriaSource => Toy;

        public bool InFeaturesPrompt { get; set; } = false;
        public bool InOriginPrompt { get; set; } = false;
        public NominalOverrideSet CriteriaNominalOverrides => Toy.CriteriaNominalOverrides;
        /// <summary>
        /// GD&amp;T checks are fixed off for this toy type; there is no setter.
        /// </summary>
        public bool SupportsGdtChecks { get; } = false;

        /// <summary>
        /// A new empty list on each call, so no criteria type is hidden.
        /// </summary>
        public List<Type> CriteriaTypesToHide() => new List<Type>();


        /// <summary>
        /// Starts from the global defaults and turns on the pattern-related checks; Add would fail
        /// on a duplicate if the global set already held one of these types.
        /// </summary>
        private GarsaliaThreadSafeDictionary<Type, bool> GetDefaultCriteria()
        {
            var ret = CriteriaSetViewModel.GlobalDefaultCriteria();

            // All seven pattern-related types are switched on; types taken from the global set
            // keep their default settings.
            ret.Add(Type.Position, true);
            ret.Add(Type.PatternAngles, true);
            ret.Add(Type.Diameter, true);
            ret.Add(Type.Radius, true);
            ret.Add(Type.CylV2, true);
            ret.Add(Type.RmmCyl, true);
            ret.Add(Type.RotationalSymmetry, true);

            return ret;
        }

        /// <summary>
        /// The criteria set view model is created here, so it is disposed here before the base view
        /// model is torn down.
        /// </summary>
        protected override void OnDispose()
        {
            _criteria?.Dispose();
            base.OnDispose();
        }
    }
}
