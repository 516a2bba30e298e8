/*
 * Presents an angular dimension construction to a property grid: the names of its begin, end and
 * apex inputs, a quadrant, an opposite-angle flag, the measured angle, and criteria and callout
 * state. Most bindable values are built lazily on first access and read from the Toy's input
 * bucket, behavior settings or actual output. User edits come back as commands built with the
 * Facade rather than being written directly. Serialization stores the criteria settings and
 * quadrant in GetObjectData and reads them back in the protected constructor. ProcessorRefresh
 * re-raises the input names because their bindings do not follow changes to the bucket's children.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.ViewModels.Criteria;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class AngularDimensionConstructionViewModel :
        MeasurementTargetViewModel<Construction>, ICriteria, ICalloutProvider
    {
        #region Member Variables
        /// <summary>
        /// Serialized; on a newly constructed instance it stays null until the
        /// ActiveCriteriaSettings getter fills it with defaults.
        /// </summary>
        private GarsaliaThreadSafeDictionary<GARSALIA.Data.Metrology.Criteria.Type, bool> _activeCriteriaSettings;
        private CriteriaSetViewModel _criteria;
        private UI.BusinessLogic.DisplayProperties.BoolValue _createCallout;
        private ConstructionCalloutInformation _calloutInfo;
        #endregion

        #region Groups

        /// <summary>
        /// Order 50 against the summary's 100 places the inputs container ahead of the summary
        /// container.
        /// </summary>
        [Container(UI.BusinessLogic.Mapping.Group.DimensionInputs, UI.BusinessLogic.Mapping.Group.None, Order = 50)]
        public ContainerDetail DimensionInputsContainer { get; } = new ContainerDetail()
        {
            IsExpanded = true,
        };

        [Container(UI.BusinessLogic.Mapping.Group.Summary, UI.BusinessLogic.Mapping.Group.None, Order = 100)]
        public ContainerDetail SummaryContainer { get; } = new ContainerDetail()
        {
            IsExpanded = true,
        };

        #endregion

        #region Member Properties

        /// <summary>
        /// Deserialization constructor; the keys it reads must match those written in
        /// GetObjectData.
        /// </summary>
        protected AngularDimensionConstructionViewModel(
            SerializationInfo info,
            StreamingContext context
        )
            : base(info, context)
        {

            // When the stored data lacks this key, an empty dictionary is used, so the getter's
            // default criteria plus SquareError are not applied to this instance.
            if (!info.GetValue("ActiveCriteriaSettings", out _activeCriteriaSettings))
            {
                _activeCriteriaSettings = new GarsaliaThreadSafeDictionary<GARSALIA.Data.Metrology.Criteria.Type, bool>();
            }

            info.GetValue("Quadrant", out _quadrant);
        }


        [SecurityPermission(
            SecurityAction.Demand,
            SerializationFormatter = true
        )]
        public override void GetObjectData(
            SerializationInfo info,
            StreamingContext context
        )
        {
            // These key names must stay in step with the ones read by the deserialization
            // constructor.
            info.AddValue("ActiveCriteriaSettings", _activeCriteriaSettings);
            info.AddValue("Quadrant", _quadrant);

            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Leaves every cached bindable null; each one is created on its first getter call.
        /// </summary>
        public AngularDimensionConstructionViewModel(
            Construction toy,
            IFacade facade
        )
            : base(toy, facade)
        {
        }


        public override string IconResource
        {
            get { return "AngularDimensionFeatureIcon"; }
        }

        protected override bool InTolerance()
        {
            // Touching Criteria creates the CriteriaSetViewModel if it does not exist yet.
            return Criteria.InTolerance();
        }

        protected override bool HasTolerance()
        {
            // True only when the tolerance collection exists and holds at least one entry.
            return Toy.CriteriaTolerances !=  null && Toy.CriteriaTolerances.Any();
        }

        public GarsaliaThreadSafeDictionary<GARSALIA.Data.Metrology.Criteria.Type, bool> ActiveCriteriaSettings
        {
            get
            {
                if (_activeCriteriaSettings == null)
                {
                    // Starts from the global default criteria and then turns SquareError on as
                    // well.
                    _activeCriteriaSettings = CriteriaSetViewModel.GlobalDefaultCriteria();
                    _activeCriteriaSettings.Add(GARSALIA.Data.Metrology.Criteria.Type.SquareError, true);
                }
                return _activeCriteriaSettings;
            }
        }

        public bool SupportsGdtChecks
        {
            get { return false; }
        }


        public List<GARSALIA.Data.Metrology.Criteria.Type> CriteriaTypesToHide()
        {
            // An empty list means no criteria type is hidden for this construction.
            return new List<GARSALIA.Data.Metrology.Criteria.Type>();
        }

        public ITolerancedCriteriaSet CriteriaSource => Toy;

        public ICriteriaSetViewModel Criteria
        {
            // Created once and reused; OnDispose releases it.
            get { return _criteria ?? (_criteria = new CriteriaSetViewModel(this, Facade)); }
        }

        /// <summary>
        /// Gathers the view models whose graphics depend on this construction: the base set, the
        /// actual, nominal and computed nominal outputs, and whatever the input bucket affects. The
        /// shared RecursionSafety stops cycles, so revisiting this object returns an empty set.
        /// </summary>
        public override HashSet<IToyViewModel> GraphicItemsIAffect(
            RecursionSafety safety = null
        )
        {
            if (safety == null)
            {
                safety = new RecursionSafety();
            }
            else if (safety.HaveBeenHereBefore(this))
            {
                // This return comes before Push, so no matching Pop is owed.
                return new HashSet<IToyViewModel>();
            }
            // Every Push here is balanced by the Pop before the final return.
            safety.Push(this); // probably not necessary, but added for safety - the object counter will correctly work now

            var retVal = base.GraphicItemsIAffect(safety);

            var actualMeasurementViewModel = Facade.ViewModelForToy(Toy.GetActual());

            if (actualMeasurementViewModel != null)
            {
                retVal.Add(actualMeasurementViewModel);
            }

            var nominalMeasurementViewModel = Facade.ViewModelForToy(Toy.GetNominal());
            if (nominalMeasurementViewModel != null)
            {
                retVal.Add(nominalMeasurementViewModel);
            }

            var computedNominalMeasurementViewModel = Facade.ViewModelForToy(Toy.GetComputedNominal());
            if (computedNominalMeasurementViewModel != null)
            {
                retVal.Add(computedNominalMeasurementViewModel);
            }

            var childInputBucketVM = Facade.ViewModelForToy(Toy.GetInputBucket());
            if (childInputBucketVM != null)
            {
                // The same safety object is passed down, so a path that leads back to this
                // construction contributes nothing.
                retVal.UnionWith(childInputBucketVM.GraphicItemsIAffect(safety));
            }

            safety.Pop();
            return retVal;
        }

        private PhysicalToy AngleDimensionToy
        {
            get { return GetAngleDimensionOutput(); }
        }

        private PhysicalToy GetAngleDimensionOutput()
        {
            // Null when the actual output is missing or is not a PhysicalToy.
            return Toy.GetActual() as PhysicalToy;
        }

        private AngularDimensionToyViewModel AngleDimensionVm
        {
            // Null when the resolved view model is not an AngularDimensionToyViewModel.
            get { return BuildingExtensionMethods.GetViewModel(AngleDimensionToy) as AngularDimensionToyViewModel; }
        }

        [Property(UI.BusinessLogic.Mapping.Group.DimensionInputs, true, 10, "DimensionBeginToyTemplate")]
        public ITextValue BeginToyVm
        {
            get
            {
                // A missing bucket or child list makes Count null, the comparison false, and the
                // getter returns null.
                if (!(Toy.GetInputBucket()?.Children?.Count > 0))
                {
                    return null;
                }

                // The first child of the input bucket is the begin input.
                return Toy.GetInputBucket()?.Children?.ElementAt(0).GetToy().GetViewModel().Name;
            }
        }

        [Property(UI.BusinessLogic.Mapping.Group.DimensionInputs, true, 20, "DimensionEndBToyTemplate")]
        public ITextValue EndToyVm
        {
            get
            {
                if (!(Toy.GetInputBucket()?.Children?.Count > 1))
                {
                    return null;
                }

                // The second child is the end input, shown only when at least two children exist.
                return Toy.GetInputBucket()?.Children?.ElementAt(1).GetToy().GetViewModel().Name;
            }
        }

        [Property(UI.BusinessLogic.Mapping.Group.DimensionInputs, true, 30, "AngleDimensionApexToyTemplate")]
        public ITextValue ApexToyVm
        {
            get
            {
                // With three children Last is the child at index 2; with more children it is
                // whichever child comes last.
                if (Toy.GetInputBucket()?.Children?.Count > 2)
                {
                    return Toy.GetInputBucket()?.Children?.Last().GetToy()?.GetViewModel()?.Name;
                }
                return null;
            }
        }

        /// <summary>
        /// Holds 0 to 3, stepped by the quadrant button and serialized with the object.
        /// </summary>
        private uint _quadrant;
        private ButtonValue _quadrantValue;
        private BoolValue _oppositeAngle;
        private DimensionInputsBindable _dimensionInputsBindable;
        private AngleValue _angleValue;

        [Property(UI.BusinessLogic.Mapping.Group.None, true, 15, "BoolEntryLabelLeft")]
        public BoolValue CreateCallout => _createCallout ?? (_createCallout = GetCreateCalloutBoolValue(Facade, Toy));

        [Composite(UI.BusinessLogic.Mapping.CompositeGroup.DimensionInputs)]
        [Drillable(UI.BusinessLogic.Mapping.Group.DimensionInputs)]
        public DimensionInputsBindable DimensionInputsBindable
        {
            // Created on first use; ProcessorRefresh also forces its creation through the refresh
            // request.
            get { return _dimensionInputsBindable ?? (_dimensionInputsBindable = new DimensionInputsBindable(Toy, Facade)); }
        }

        /// <summary>
        /// Read-only; the value changes only through the command the quadrant button produces.
        /// </summary>
        public uint Quadrant => _quadrant;

        [Property(UI.BusinessLogic.Mapping.Group.DimensionInputs, true, 45, "ButtonNoLabel")]
        public ButtonValue QuadrantValue
        {
            get
            {
                if (_quadrantValue == null)
                {
                    // The label is empty and the text reads the current quadrant each time it is
                    // evaluated, for example "Quadrant (2)".
                    _quadrantValue = new ButtonValue(
                        () => string.Empty,
                        () => String.Format("{0} ({1})", Strings.Quadrant, Quadrant),
                        DisplayPropertyTooltip.None,
                        horizontalAlignment: HorizontalAlignment.Center
                    )
                    {
                        OnUserClicked = () =>
                        {
                            // Writes the private field by reflection. The next value wraps around:
                            // 2 gives 3 and 3 gives 0, computed when the click builds the command.
                            return new SetViewModelPropertyCommand(Facade,
                                this.GetPropOrField("_quadrant"),
                                Toy,
                                vm => vm,
                                Quadrant == 3 ? (uint)0 : Quadrant + 1,
                                () => Strings.ToggleDimensionQuadrant
                                );
                        },
                        VisibilityCheck = () => false
                    };
                }

                return _quadrantValue;
            }
        }

        [Property(UI.BusinessLogic.Mapping.Group.DimensionInputs, true, 40, "BoolEntryLabelLeft")]
        public BoolValue OppositeAngle
        {
            get
            {
                if (_oppositeAngle == null)
                {
                    // The data source is null when the behavior is not a DimensionBehaviorAngle or
                    // has no typed settings.
                    _oppositeAngle = new BoolValue(() => Strings.Opposite_Angle, DisplayPropertyTooltip.None)
                    {
                        DataSource = () => (Toy.Behavior as DimensionBehaviorAngle)?.TypedSettings.UseOppositeAngle,
                        OnUserChanged = () =>
                        {
                            // When settings are missing, fresh ones are attached to the angle
                            // behavior so the command below has an object to set.
                            var typedSettings = (Toy.Behavior as DimensionBehaviorAngle)?.TypedSettings;
                            if (typedSettings == null)
                            {
                                typedSettings = new DimensionBehaviorAngleSettings();
                                var angleBehavior = Toy.Behavior as DimensionBehaviorAngle;
                                if (angleBehavior != null) angleBehavior.Settings = typedSettings;
                            }

                            // Applies the user's pending BuildingValue to UseOppositeAngle on the
                            // behavior's current typed settings.
                            return new SetPropertyOrFieldCommand(
                                Facade,
                                (Toy.Behavior as DimensionBehaviorAngle)?.TypedSettings,
                                "UseOppositeAngle",
                                _oppositeAngle.BuildingValue,
                                Toy
                            );
                        },
                    };
                }
                return _oppositeAngle;
            }
        }

        [Property(UI.BusinessLogic.Mapping.Group.Summary, true, 0, "TextEntryLabelLeft")]
        public AngleValue AngleValue
        {
            get
            {
                if (_angleValue == null)
                {
                    // Shows the degree span of the actual output's arc, or null when that output
                    // is not an ArcToy.
                    _angleValue = new AngleValue(
                        () => Facade,
                        () => Strings.Angle,
                        DisplayPropertyTooltip.None
                    )
                    {
                        DataSource = () => (AngleDimensionToy as ArcToy)?.ArcGeom.SpanDeg
                    };
                }

                return _angleValue;
            }
        }

        #endregion MemberProperties

        #region Methods

        public override void ProcessorRefresh()
        {
            // This must be raised manually since the BeginToyVM binding does not factor the ToyVM in Thing's Children.
            RaisePropertyChanged(nameof(BeginToyVm));
            // End and apex bindings have the same limitation as the begin binding, so they are
            // raised too.
            RaisePropertyChanged(nameof(EndToyVm));
            RaisePropertyChanged(nameof(ApexToyVm));

            // Asks the Facade to refresh the inputs bindable before the base refresh runs.
            Facade.RequestRefresh(this.DimensionInputsBindable);

            base.ProcessorRefresh();
        }

        /// <summary>
        /// Passes through the overrides held on the Toy's behavior.
        /// </summary>
        public NominalOverrideSet CriteriaNominalOverrides => Toy.Behavior.CriteriaNominalOverrides;

        /// <summary>
        /// Created once per instance from the Toy.
        /// </summary>
        public ICalloutInformation CalloutInfo => _calloutInfo ?? ( _calloutInfo = new ConstructionCalloutInformation(Toy) );

        [Property(UI.BusinessLogic.Mapping.Group.None, true, Order = 20, Intersectable = true, PreferedTemplate = "ButtonNoLabel")]
        public MultiCriteriaButtonValue ShowCriteriaSet => GetShowCriteriaSetButtonValue();

        protected override void OnDispose()
        {
            // Disposes the criteria view model only if it was created, then lets the base class
            // clean up.
            _criteria?.Dispose();
            base.OnDispose();
        }

        #endregion
    }
}
