/*
 * Generic view model for a construction toy that exposes its geometry type, construction method,
 * inputs, nominal, actual and settings to the property UI, mostly through members built lazily on
 * first access. The settings view model wraps the toy's behavior through
 * ConstructionBehaviorViewModelFactory, and ProcessorRefresh rewraps it whenever the toy's actual
 * behavior object changes, then raises change notifications so bound views read again.
 * Serialization stores the behavior view model. Restore reattaches it to the facade and toy before
 * CommonInitialization rebuilds the group containers, which the normal constructor also builds.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Behaviors;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.InstrumentInterfaces;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
	[Serializable]
	public class ConstructionToyViewModelBase<TConstruction, TConstructionBehaviorVm, TConstructionBehaviorSettingsVm> : MeasurementTargetViewModel<TConstruction>, 
				IConstructionToyVmBase, IHaveInputBucketControl, ICalloutProvider
        where TConstruction : Construction
		where TConstructionBehaviorVm : class, IConstructionBehaviorViewModelBase<TConstructionBehaviorSettingsVm>
		where TConstructionBehaviorSettingsVm : IConstructionBehaviorSettingsViewModel
	{
        #region Fields

        /// <summary>
        /// Filled from the ActiveCriteriaSettingsKey entry by the serialization constructor.
        /// </summary>
        protected GarsaliaThreadSafeDictionary<GARSALIA.Data.Metrology.Criteria.Type, bool> _activeCriteriaSettings;
        const string ActiveCriteriaSettingsKey = "ActiveCriteriaSettings";

        const string ConstructionBehaviorKey = "ConstructionBehavior";

        protected ConstructionCalloutInformation _calloutInfo;

        private SelectableValue<SwappableBehavior> _geometryType;

        private ConstructionMethodsBindable _constructionMethodsBindable;

        protected PromptInputsCloudEnabledWrapper _inputBucketsWrapper;

        private ProjectionPlaneBindable _projectionPlaneBindable;

        BoolValue _createCallout;

        ButtonValue _deleteNominalButton;

        CreateNominalBindable _createNominalBindable;

        /// <summary>
        /// Built lazily by the ConstructionBehaviorViewModel getter, replaced by ProcessorRefresh
        /// and written under ConstructionBehaviorKey during serialization.
        /// </summary>
        protected TConstructionBehaviorVm _constructionBehavior;
        #endregion //Fields

        #region UI


        /// <summary>Container for the inputs groups.</summary>
        /// <value>The inputs group.</value>
        [Container(Group.Inputs, Group.None, MappingConstants.DefaultPriority, Order = 50)]
        public ContainerDetail InputsGroup { get; } = new ContainerDetail()
        {
            IsExpanded = true
        };

        #endregion //UI


        #region Serialization

        protected ConstructionToyViewModelBase(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            info.GetValue(ActiveCriteriaSettingsKey, out _activeCriteriaSettings);

            info.GetValue(ConstructionBehaviorKey, out _constructionBehavior);
        }
        #endregion //Serialization

        #region IExposeToy / Lifetime management / Serialization

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Stores the field and not the property, so a behavior view model that was never
			// requested is stored as null.
			info.AddValue(ConstructionBehaviorKey, _constructionBehavior);

			base.GetObjectData(info, context);
		}

        public override void Restore()
        {
            base.Restore();
			// Runs after base.Restore so the facade and toy are available; the null check covers a
			// behavior view model that was never created before serialization.
			_constructionBehavior?.RestoreContext(Facade, Toy);
            CommonInitialization();
        }

        protected virtual void CommonInitialization()
        {
            // Containers are rebuilt here on both the live and the restore path, so whatever is
            // set on them must be set in this method.
            ActualGroup = new ContainerDetail()
            {
                IsExpanded = true
            };

            // Reading DeleteNominalButton here creates that button. This group shows only while a
            // nominal exists, and NominalCreateGroup shows only while none exists, so exactly one
            // of the two is visible at a time.
            NominalGroup = new ContainerDetailWithDelete()
            {
                IsExpanded = true,
                OnDelete = DeleteNominalButton,
                DeleteDescription = Strings.Delete_the_nominal_,
				IsVisible = () => Toy.GetNominal() != null,
			};

            NominalCreateGroup = new ContainerDetail()
            {
                IsExpanded = true,
				IsVisible = () => Toy.GetNominal() == null,
			};
        }

        public ConstructionToyViewModelBase(TConstruction toy, IFacade facade) : base(toy, facade)
        {
            CommonInitialization();
        }

        #endregion //IExposeToy / Serialization / Lifetime Mamagement

		#region Properties

		public override string IconResource
		{
			get
			{
				var behavior = Toy?.GetActualBehavior();
				// Falls back to the Computing icon while the toy or its actual behavior is null.
				return behavior != null ? ConstructionHelper.IconResourceForBehavior(behavior) : "Computing";
			}
		}

		public override int MeasurementLimit
		{
			get
			{
				// Checks the set behavior, not the actual one, so an automatic feature reports no
				// limit even after it resolves to a concrete shape.
				if (Toy.Behavior is AutoFeatureBehavior)
				{
					return 0;
				}
				// Reading the settings here creates the behavior view model if it does not exist
				// yet; a disabled limit is reported as 0, the same as no limit.
				if (!ConstructionBehaviorViewModel.Settings.IsMeasurementLimitEnabled) { return 0; }
				return ConstructionBehaviorViewModel.Settings.MeasurementLimit;
			}
		}

		/// <summary>Gets the projection plane vm.</summary>
		/// <value>The projection plane vm if there is a single input plane, else null.</value>
		public override IToyViewModel ProjectionPlaneVm => Toy.GetSingleInputPlaneToy()?.GetViewModel();

		#endregion

		public virtual ICalloutInformation CalloutInfo
		{
			get { return _calloutInfo ?? (_calloutInfo = new ConstructionCalloutInformation(Toy)); }
		}

        #region UI

        /// <summary>Gets the actual group.</summary>
        /// <value>The actual group.</value>
        [Container(Group.Actual, Group.None, MappingConstants.DefaultPriority, Order = 110)]
        public ContainerDetail ActualGroup { get; private set; }

        /// <summary>Gets the nominal group.</summary>
        /// <value>The nominal group.</value>
        [Container(Group.Nominal, Group.None, MappingConstants.DefaultPriority, Order = 200)]
        public ContainerDetail NominalGroup { get; private set; }
        /// <summary>Gets the nominalCreate group.</summary>
        /// <value>The nominal group.</value>
        [Container(Group.NominalCreate, Group.None, MappingConstants.DefaultPriority, Order = 200)]
        public ContainerDetail NominalCreateGroup { get; private set; }

        /// <summary>Gets the type of the geometry.</summary>
        /// <value>The type of the geometry.</value>
        [Property(Group.None, PreferedTemplate = "SelectableValueLabelLeft", Intersectable = true, Order = 1)]
        public virtual SelectableValue<SwappableBehavior> GeometryType
        {
            get
            {
                if (_geometryType == null)
                {
                    // The current selection is the entry whose Type equals the toy's behavior
                    // type, and it is null when the behavior is not in the swappable list.
                    _geometryType = new SelectableValue<SwappableBehavior>(
                        false,
                        () => ConstructionHelper.UserSwappableBehaviors,
                        () => ConstructionHelper.UserSwappableBehaviors.FirstOrDefault(beh => beh.Type == Toy.Behavior.GetType()),
                        () => Strings.Geometry,
                        DisplayPropertyTooltip.None,
                        () => true,
                        beh => beh?.DescriptiveName);

                    _geometryType.OnUserChanged = () =>
                    {
                        // Picking a construction behavior replaces the toy's behavior; any other
                        // selection creates a point group from this construction.
                        if (_geometryType.BuildingValue.Data is ConstructionBehavior cb)
                        {
                            return new SetBehaviorCommand(Facade, Toy, cb);
                        }
                        return new CreatePointGroupFromConstructionCommand(Facade, Toy);
                    };

                    _geometryType.VisibilityCheck = () =>
                    {
                        // The picker is hidden for behaviors outside the swappable list, such as
                        // dimensions or guide points.
                        return ConstructionHelper.IsUserSwappable(Toy.Behavior);
                    };
                }

                return _geometryType;
            }
        }

        [Drillable]
        public virtual ConstructionMethodsBindable ConstructionMethodsBindable
        {
            get
            {
                return _constructionMethodsBindable ??
                    (_constructionMethodsBindable = new ConstructionMethodsBindable(Facade, Toy));
            }
        }

        [Property(PreferedTemplate="GeometryConstructionInputsDataTemplate", Group = Group.Inputs, Order = 10)]
        public virtual PromptInputsCloudEnabledWrapper InputBucketsWrapper
        {
            get
            {
                // The wrapper is built for this single toy by passing a one-item sequence.
                return _inputBucketsWrapper ??
                    (_inputBucketsWrapper = GetConstructionInputBucketWrapper(Facade, Toy.Yield()));
            }
        }

        [Drillable(Group.Inputs)]
        public virtual ProjectionPlaneBindable ProjectionPlaneBindable
        {
            get
            {
                return _projectionPlaneBindable ?? (_projectionPlaneBindable = new ProjectionPlaneBindable(Toy.GetFacade(), Toy.Yield()));
            }
        }

        /// <summary>Gets the construction input bucket wrapper.</summary>
        /// <returns>The input bucket wrapper.</returns>
        public static PromptInputsCloudEnabledWrapper GetConstructionInputBucketWrapper (IFacade facade, IEnumerable<Construction> constructions)
        {
            // The bucket list is built once; the step's lambda hands out a fresh copy of it on
            // each call, so changes to a returned list do not alter the shared one.
            var inputBuckets = constructions.Select(c => c.GetInputBucket()).ToList();
            var step = new AddToConstructionInputBucketStep(() => new List<Toy>(inputBuckets));
            return new PromptInputsCloudEnabledWrapper(facade, inputBuckets, step.YieldList(),
                //Construction input bucket name is "Features", not "Input Bucket"
                () => Strings.PointsFeaturesText, () => GARSALIA.Data.Metrology.Strings.Input,
                ()=> CloudInputVisibility(constructions)
            );
        }

        /// <summary>
        /// True only when every construction's actual behavior both offers FitToCloud and has it as
        /// its desired or last method; one construction that fails either test hides the cloud
        /// input. An empty sequence returns true.
        /// </summary>
        static bool CloudInputVisibility(IEnumerable<Construction> constructions)
        {
	        foreach (var construction in constructions)
	        {
		        var behavior = construction.GetActualBehavior();
		        if (!behavior.SelectableConstructionMethods.Contains(ConstructionMethod.FitToCloud))
		               return false;
		        if (!behavior.EvaluatesToMethod(ConstructionMethod.FitToCloud))
			        return false;
	        }
	        return true;
        }

        public PromptInputsWrapper GetPromptInputsWrapper (List<Toy> toys)
        {
            var constructions = toys.OfType<Construction>().ToList();
            // A count mismatch means at least one toy is not a construction; an empty list passes
            // and yields a wrapper with no buckets.
            if (constructions.Count != toys.Count)
            {
                throw new InvalidOperationException("Only should be called with constructions!");
            }

            return GetConstructionInputBucketWrapper(Facade, constructions);
        }

        [Property(Group.None, true, 15, "BoolEntryLabelLeft")]
        public BoolValue CreateCallout
        {
            get { return _createCallout ?? (_createCallout = GetCreateCalloutBoolValue(Facade, Toy)); }
        }

        [Refreshable]
        public ButtonValue DeleteNominalButton
        {
            get
            {
                if (_deleteNominalButton == null)
                {
                    // Visible and enabled only while a nominal cubby exists; clicking deletes that
                    // cubby with the default deletion mode.
                    _deleteNominalButton = new ButtonValue (() => Strings.Delete_Nominal, () => Strings.Delete_Nominal, DisplayPropertyTooltip.None, HorizontalAlignment.Left)
                    {
                        VisibilityCheck = () => Toy.GetNominalCubby() != null,
                        OnUserClicked = () => new DeleteCommand(Facade, Toy.GetNominalCubby().Yield(), DeletionMode.Default),
                        EnabledCheck = () => Toy.GetNominalCubby() != null,
                    };
                }

                return _deleteNominalButton;
            }
        }

        [Drillable(Group.NominalCreate)]
        public virtual CreateNominalBindable CreateNominalBindable => _createNominalBindable ?? (_createNominalBindable = new CreateNominalBindable(Toy, Facade));

		[Drillable(Group.Nominal)]
        public virtual IToyViewModel NominalToy => Toy.GetNominal()?.GetViewModel();

		[Drillable(Group.Actual)]
		public virtual IToyViewModel ActualToy => Toy.GetActualPhysicalToy()?.GetViewModel();

		[Drillable(Group.Geomfit_Settings)]
		public virtual TConstructionBehaviorVm ConstructionBehaviorViewModel
        {
            get
            {
				if (_constructionBehavior == null)
				{
					// The cast assumes the factory returns the view model type this class was
					// instantiated with; any other type throws InvalidCastException.
					return _constructionBehavior = (TConstructionBehaviorVm)ConstructionBehaviorViewModelFactory.WrapBehavior(this.Facade, Toy);
				}
				return _constructionBehavior;
            }
            private set
            {
                // Used by ProcessorRefresh, so that swapping the wrapped behavior raises a change
                // notification for bound views.
                _constructionBehavior = value;
                RaisePropertyChanged("ConstructionBehaviorViewModel");
            }
        }

		#endregion //UI

		/// <summary>
		/// True only for an automatic feature that has resolved to a known shape.
		/// </summary>
		public override bool HasHudAugment => Toy.Behavior is AutoFeatureBehavior && !(Toy.GetActualBehavior() is UnknownBehavior);

		public override HashSet<IToyViewModel> GraphicItemsIAffect (RecursionSafety safety = null)
        {
            var retVal = base.GraphicItemsIAffect(safety);

            // The actual, nominal and computed nominal view models are each added only when they
            // exist; the set ignores duplicates.
            var actualCloudTvm = Facade.ViewModelForToy(Toy.GetActual());
            if (actualCloudTvm != null)
            {
                retVal.Add(actualCloudTvm);
            }

            var nominalTvm = Facade.ViewModelForToy(Toy.GetNominal());
            if (nominalTvm != null)
            {
                retVal.Add(nominalTvm);
            }

            var computedNominalTvm = Facade.ViewModelForToy(Toy.GetComputedNominal());
            if (computedNominalTvm != null)
            {
                retVal.Add(computedNominalTvm);
            }

            return retVal;
        }

		public LocationOnCADMarker TemporaryCadMarker { get; set; }

		public void UpdateShouldAlwaysSkipInActionsPanel()
        {
	        ConstructionBehaviorViewModel?.UpdateShouldAlwaysSkipInActionsPanel();
        }

		public override void ProcessorRefresh()
        {
            // Compared by reference, so the wrapper is rebuilt only when the toy's actual behavior
            // is a different object than the one currently wrapped.
            if (Toy.GetActualBehavior() != ConstructionBehaviorViewModel?.ConstructionBehavior)
            {
                ConstructionBehaviorViewModel = (TConstructionBehaviorVm)ConstructionBehaviorViewModelFactory.WrapBehavior(Facade, Toy);
            }
            RaisePropertyChanged("ProjectionPlaneVm");
            (NominalToy as IRefreshable)?.ProcessorRefresh();
			(ActualToy as IRefreshable)?.ProcessorRefresh();

            //ProcessorRefresh is triggered by backplane messages (new data) --> refresh nominal toy
            RaisePropertyChanged("NominalToy");
            // The delete button's visibility depends on the nominal, so it is raised together with
            // the nominal.
            RaisePropertyChanged("DeleteNominalButton");
            RaisePropertyChanged("ActualToy");
	        RaisePropertyChanged("HasHudAugment");
	        RaisePropertyChanged("ConstructionBehaviorViewModel");

			// The base refresh runs last, after this view model's own members are up to date.
			base.ProcessorRefresh();
        }
    }
}
