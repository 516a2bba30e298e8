/*
 * A view model for a linear-dimension Construction that combines criteria and tolerance handling,
 * callout information and property-grid values. Those values cover its two input toys, its
 * computed output and a thickness setting. The criteria set view model, callout info, inputs
 * bindable and display values are each created on first access and then cached, and the criteria
 * view model is disposed together with this object. Besides the base state, only the active
 * criteria settings are persisted. GraphicItemsIAffect gathers the actual, nominal and
 * computed-nominal view models and then recurses through the input bucket, with a guard against
 * cycles.
 */
namespace UI.BusinessLogic.ViewModels.Toys
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Security.Permissions;
    using Bindables;
    using Commands;
    using Criteria;
    using Interfaces;
    using Interfaces.Commands.Base;
    using Interfaces.Data;
    using Localization;
    using Mapping;
    using Models;
    using DisplayProperties;
    using GARSALIA.Core;
    using GARSALIA.Data.Metrology;
    using Type = GARSALIA.Data.Metrology.Criteria.Type;
    using ViewModels.Toys.PhysicalToys;
    using Strings = UI.Localization.Strings;

    [Serializable]
    public class LinearDimensionConstructionViewModel : MeasurementTargetViewModel<Construction>, ICriteria, ICalloutProvider
     {
        private GarsaliaThreadSafeDictionary<Type, bool> _activeCriteriaSettings;
        private CriteriaSetViewModel _criteria;
        private BoolValue _createCallout;
        private DimensionInputsBindable _dimensionInputsBindable;

        #region Serialization
        /// <summary>
        /// Reads back the single key written in GetObjectData; everything else comes from the base
        /// constructor or is rebuilt lazily.
        /// </summary>
        protected LinearDimensionConstructionViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            info.GetValue("ActiveCriteriaSettings", out _activeCriteriaSettings);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the backing field rather than the property, so settings that were never read
            // are not forced into their defaults just to be saved.
            info.AddValue("ActiveCriteriaSettings", _activeCriteriaSettings);

            base.GetObjectData(info, context);
        }
        #endregion

        #region Constructors
        public LinearDimensionConstructionViewModel(Construction toy, IFacade facade) : base(toy, facade)
        {
        }
        #endregion

        public override string IconResource => "LinearDimensionFeatureIcon";

        /// <summary>
        /// Returns a new empty list on every call, so no criteria type is hidden.
        /// </summary>
        public List<Type> CriteriaTypesToHide()
        {
            return new List<Type>();
        }

        /// <summary>
        /// Determines overall toy status for coloring
        /// </summary>
        protected override bool InTolerance()
        {
            // Reading Criteria builds the criteria set view model here if it does not exist yet.
            return Criteria.InTolerance();
        }

        protected override bool HasTolerance()
        {
            // A null tolerance collection counts as no tolerance, the same as an empty one.
            return Toy.CriteriaTolerances?.Any() ?? false;
        }

        // detail type properties
        #region ICriteria Properties
        /// <summary>
        /// Stores the user preferences for criteria inputs
        /// </summary>
        public GarsaliaThreadSafeDictionary<Type, bool> ActiveCriteriaSettings
        {
            get
            {
                if (_activeCriteriaSettings == null)
                {
                    // Built only once, on first read: the global default criteria plus PlusMinus
                    // switched on.
                    _activeCriteriaSettings = CriteriaSetViewModel.GlobalDefaultCriteria();
                    _activeCriteriaSettings.Add(Type.PlusMinus, true);
                }
                return _activeCriteriaSettings;
            }
        }

        public bool SupportsGdtChecks => false;

        public ITolerancedCriteriaSet CriteriaSource => Toy;
        #endregion

        #region Visible Properties // all visible items should be annotated
        /// <summary>
        /// Created on first access with this object as its criteria provider; OnDispose disposes it
        /// only if it was created.
        /// </summary>
        public ICriteriaSetViewModel Criteria => _criteria ?? (_criteria = new CriteriaSetViewModel(this, Facade));

        [Property(Group.None, true, 15, "BoolEntryLabelLeft", CompositeGroup.None)]
        public BoolValue CreateCallout
        {
            get { return _createCallout ?? (_createCallout = GetCreateCalloutBoolValue(Facade, Toy)); }
        }

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, PreferedTemplate = "ButtonNoLabel", Intersectable = true, Order = 20)]
        public MultiCriteriaButtonValue ShowCriteriaSet
        {
            // Not cached: each read calls GetShowCriteriaSetButtonValue again.
            get { return GetShowCriteriaSetButtonValue(); }
        }

        [Container(Group.DimensionInputs, Group.None, MappingConstants.DefaultPriority, null, false, Order = 50)]
        public ContainerDetail DimensionInputsContainer { get; } = new ContainerDetail { IsExpanded = true };

        [Composite(CompositeGroup.DimensionInputs, "LinearDimensionEndpointsTemplate", 10, true)]
        [Drillable(Group.DimensionInputs)]
        public DimensionInputsBindable DimensionInputsBindable
        {
            get { return _dimensionInputsBindable ?? (_dimensionInputsBindable = new DimensionInputsBindable(Toy, Facade)); }
        }

        private PhysicalToy GetLinearDimensionOutput()
        {
            // Yields null when the actual toy is not a PhysicalToy; LinearDimensionVm goes through
            // this on every read.
            return Toy.GetActual() as PhysicalToy;
        }

        [Property(Group.DimensionInputs, true, 10, "DimensionBeginToyTemplate", CompositeGroup.None)]
        public ITextValue BeginToyVm
        {
            // Shows the first input child's name, or null while the bucket is missing or empty.
            // With a single child, only BeginToyVm has a value, because EndToyVm needs a count
            // above one.
            get { return Toy.GetInputBucket()?.Children?.Count > 0 ? Toy.GetInputBucket().Children.ElementAt(0).GetToy().GetViewModel()?.Name : null; }
        }

        [Property(Group.DimensionInputs, true, 20, "DimensionEndBToyTemplate", CompositeGroup.None)]
        public ITextValue EndToyVm
        {
            get { return Toy.GetInputBucket()?.Children?.Count > 1 ? Toy.GetInputBucket().Children.ElementAt(1).GetToy().GetViewModel()?.Name : null; }
        }

        private PhysicalToy LinearDimensionToy => GetLinearDimensionOutput();

        [Property(Group.Geometry, false, 10, "LinearDimensionToyTemplate", CompositeGroup.None)]
        public LinearDimensionToyViewModel LinearDimensionVm
        {
            get { return LinearDimensionToy.GetViewModel() as LinearDimensionToyViewModel; }
        }

        /// <summary>
        /// Thickness toggle UI element
        /// </summary>
        [Property(Group.Settings, true, 10, "BoolEntryLabelLeft", CompositeGroup.None)]
        public BoolValue DimensionThickness
        {
            get
            {
                if (_dimensionThickness == null)
                {
                    // The thickness flag lives in the settings of the toy's
                    // DimensionBehaviorLength. DataSource yields null when the toy or its settings
                    // are missing.
                    _dimensionThickness = new BoolValue(
                        () => Strings.Thickness,
                        DisplayPropertyTooltip.Thickness)
                    {
                        DataSource = () => ((DimensionBehaviorLength)Toy?.Behavior)?.TypedSettings.ThicknessDimension,
                        OnUserChanged = () =>
                        {
                            var settings = ((DimensionBehaviorLength)Toy?.Behavior)?.TypedSettings;

                            // When the behavior has no settings yet, a new settings object is
                            // attached to it before the command is built. This gives
                            // SetPropertyOrFieldCommand an object to write ThicknessDimension
                            // into.
                            if (settings == null)
                            {
                                settings = new DimensionBehaviorLengthSettings();
                                var lengthBehavior = (DimensionBehaviorLength)Toy?.Behavior;
                                if (lengthBehavior != null) lengthBehavior.Settings = settings;
                            }

                            return new SetPropertyOrFieldCommand(
                                Facade,
                                settings,
                                nameof(DimensionBehaviorLengthSettings
                                    .ThicknessDimension),
                                _dimensionThickness.BuildingValue,
                                Toy);
                        },
                    };
                }

                return _dimensionThickness;
            }
        }

        [Container(Group.Geometry, Group.None, MappingConstants.DefaultPriority, null, false, Order = 100)]
        public ContainerDetail GeometryContainer { get; } = new ContainerDetail { IsExpanded = true };

        [Container(Group.Settings, Group.None, MappingConstants.DefaultPriority, null, false, Order = 150)]
        public ContainerDetail SettingsContainer { get; } = new ContainerDetail { IsExpanded = true };

        #endregion

        #region Public Methods

        /// <summary>
        /// Update VMs required for tolerance state update at end of processing
        /// </summary>
        public override void ProcessorRefresh()
        {
            // Refreshes the inputs bindable first. The base call then raises the ToleranceState
            // change in MeasurementTargetViewModel.
            Facade.RequestRefresh(this.DimensionInputsBindable);
            base.ProcessorRefresh();
        }
        #endregion

        #region ICalloutProvider Implementation

        /// <remarks>
        /// We take some pains to ensure that this always returns the same object.
        /// Once a CalloutInfo instance is bound to the UI, it must not be replaced.
        /// Since callout information is entirely backed by things that notify property changes,
        /// we never need to replace this object.
        /// </remarks>
        public ICalloutInformation CalloutInfo => _calloutInfo ?? (_calloutInfo = new ConstructionCalloutInformation(Toy));

        private ConstructionCalloutInformation _calloutInfo;
        private BoolValue _dimensionThickness;

        #endregion

        public override HashSet<IToyViewModel> GraphicItemsIAffect(RecursionSafety safety = null)
        {
            // A call without a safety object starts a new traversal. A repeat visit within the
            // same traversal returns an empty set, which ends cycles between linked view models.
            if (safety == null)
            {
                safety = new RecursionSafety();
            }
            else if (safety.HaveBeenHereBefore(this))
            {
                return new HashSet<IToyViewModel>();
            }

            var graphicsToys = base.GraphicItemsIAffect(safety);

            // add actual
            if (Facade.ViewModelForToy(Toy.GetActual()) is IToyViewModel actual)
            {
                graphicsToys.Add(actual);
            }

            // add nominal
            if (Facade.ViewModelForToy(Toy.GetNominal()) is IToyViewModel nominal)
            {
                graphicsToys.Add(nominal);
            }

            // add computed nominal
            if (Facade.ViewModelForToy(Toy.GetComputedNominal()) is IToyViewModel computedNominal)
            {
                graphicsToys.Add(computedNominal);
            }

            // add input bucket, and follow to ancestors
            if (!(Facade.ViewModelForToy(Toy.GetInputBucket()) is IToyViewModel inputBucket))
            {
                return graphicsToys;
            }

            // This object stays pushed while the bucket recurses, so any path leading back here
            // stops at HaveBeenHereBefore. Pop then restores the stack for sibling branches.
            safety.Push(this);
            graphicsToys.UnionWith(inputBucket.GraphicItemsIAffect(safety));
            safety.Pop();

            return graphicsToys;
        }

        public NominalOverrideSet CriteriaNominalOverrides => Toy.Behavior.CriteriaNominalOverrides;

        protected override void OnDispose()
        {
            // The criteria view model is null if Criteria was never read, in which case there is
            // nothing to dispose.
            _criteria?.Dispose();
            base.OnDispose();
        }
    }
}
