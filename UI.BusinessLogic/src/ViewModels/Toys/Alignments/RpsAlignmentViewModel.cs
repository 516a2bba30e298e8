/*
 * View model for an RPS alignment. It lazily creates and caches the bindables the UI binds to:
 * settings, fit summary, error details, reference frame button, feature list and advanced options.
 * It also creates three toggles whose state lives in private bools. Those bools are saved and
 * restored through the ISerializable pair, and toggle changes go through
 * SetViewModelPropertyCommand aimed at the private member by name. ProcessorRefresh re-announces
 * the computed properties. A static helper derives a per-axis constraint vector from a
 * construction's nominal geometry.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting;
using GARSALIA.Logging;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.Alignments
{
    [Serializable]
    public class RpsAlignmentViewModel : AlignmentToyViewModel
	{
		#region Fields

        /// <summary>
        /// This value serves both as a serialization key and, in EnableAdvanced, as the reflected
        /// member name. It must therefore stay equal to the UseAdvanced property name. The other
        /// two keys are used only for serialization.
        /// </summary>
        private const string ShowWeightsKey = "UseAdvanced";
        private const string ShowMagnitudeKey = "ShowMagnitude";
        private const string ShowOverallWeightKey = "ShowOverallWeight";

        private AlignmentFeaturePoints _behavior;
		private RpsAlignmentSettingsBindable _settingsBindable;
        private FitSummaryAlignmentBindable _fitSummaryAlignmentBindable;
        private AlignmentFitDetailsBindable _errorSet;
        private PromptToggleButtonValue _referenceFrameButton;
		private RpsAlignmentFeatures _rpsAlignmentFeatures;
		private BoolValue _enableAdvanced;
	    private TextValue _statusMessage;
        private BoolValue _showMagnitude;
        private BoolValue _showOverallWeight;
	    private RpsAdvancedOptionsBindable _advancedOptionsBindable;
        private bool _useShowMagnitude;
        private bool _useShowOverallWeight;
        private bool _useAdvanced;

        [Container(Group.Features, Group.None, MappingConstants.DefaultPriority, Order = 10)]
        public ContainerDetail FeaturesContainer { get; } = new ContainerDetail { IsExpanded = true };

        #endregion

        #region Constructors

        /// <summary>
        /// Deserialization constructor that restores the three toggles. The keys must match those
        /// written in GetObjectData, because SerializationInfo.GetBoolean throws when a key is
        /// absent.
        /// </summary>
        protected RpsAlignmentViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            UseAdvanced = info.GetBoolean(ShowWeightsKey);
            UseShowMagnitude = info.GetBoolean(ShowMagnitudeKey);
            UseShowOverallWeight = info.GetBoolean(ShowOverallWeightKey);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue(ShowWeightsKey, UseAdvanced);
            info.AddValue(ShowMagnitudeKey, UseShowMagnitude);
            info.AddValue(ShowOverallWeightKey, UseShowOverallWeight);
        }

        public RpsAlignmentViewModel(global::GARSALIA.Data.Metrology.Alignment toy, IFacade facade)
			: base(toy, facade) { }

		public override string IconResource => ("RpsAlignmentIcon");
        /// <summary>
        /// The behavior is cast on first read and cached afterwards. A behavior of another type
        /// throws InvalidCastException, and a null behavior is simply re-read on the next access.
        /// </summary>
        public AlignmentFeaturePoints Behavior => _behavior ?? (_behavior = (AlignmentFeaturePoints) Toy.Behavior);
		public InputBucket ActualBucket => (Toy.GetActualInputBucket(false));
		public InputBucket NominalBucket => (Toy.GetNominalInputBucket());

		[Drillable]
		public RpsAlignmentSettingsBindable SettingsBindable => _settingsBindable ?? (_settingsBindable = new RpsAlignmentSettingsBindable(Facade, Toy.YieldList()));

        [Refreshable]
        public AlignmentFitDetailsBindable ErrorSet => _errorSet ?? (_errorSet = new AlignmentFitDetailsBindable(Facade, Toy, this)
        {ErrorChartVisibility = () => ShowMagnitude.BuildingValue});

        [Property(Group.Summary, false, 20, Composite = CompositeGroup.RpsAlignmentFitSummaryWithStatus)]
        public FitSummaryAlignmentBindable FitSummaryAlignmentBindable => _fitSummaryAlignmentBindable ?? (_fitSummaryAlignmentBindable = new FitSummaryAlignmentBindable(Facade,
            Toy,
            ErrorSet,
            SettingsBindable,
            () => Toy.LastFitResults,
            val => GetToleranceDouble.IsOutsideTolerance(val)));

	    [Refreshable]
		public PromptToggleButtonValue ReferenceFrameButton
		{
			get
			{
			    // The button text is the alignment's frame of reference name. When no frame is
			    // set, it falls back to the first WorldFrameToy under the building root, and
			    // First() throws if there is none. Activating the button runs a prompt workflow
			    // that selects the frame.
			    return _referenceFrameButton ?? (_referenceFrameButton = new PromptToggleButtonValue(() => Facade.PromptingManager, () => Strings.Reference_Frame,
			               () => (Toy.GetFrameOfReference()?.Name
			                      ?? Facade.Building.Root.GetSpecificDescendentToys<WorldFrameToy>()
			                          .First().Name), DisplayPropertyTooltip.None, HorizontalAlignment.Left) {Workflow = () => new PromptWorkflow(Facade, new SelectRpsAlignmentReferenceFrameStep(() => Toy), () => Strings.SetAlignmentFrameText)});
			}
		}

		/// <summary>
		/// Null yields an empty string, so the status text is blank when no situation is known.
		/// </summary>
		public static string GetConstraintSituationText(AlignmentFeaturePoints.ConstraintSituation? constraintSituation)
		{
            if (constraintSituation == null)
                return string.Empty;
			return (EnumHelper.GetLocalizationKey(constraintSituation.Value).Translate());
		}

		[Property(Group.Summary, false, 10, Composite = CompositeGroup.RpsAlignmentFitSummaryWithStatus)]
        public AlignmentFeaturePoints.ConstraintSituation? LastConstraintSituation => (IsValid) ? ((AlignmentFeaturePoints) Toy.Behavior)?.LastConstraintSituation : new AlignmentFeaturePoints.ConstraintSituation?();

	    [Refreshable]
	    public TextValue StatusMessage
	    {
	        get
	        {
	            // Created once. The DataSource delegate re-evaluates LastConstraintSituation on
	            // each read, so the text follows the latest fit.
	            if (_statusMessage != null) return _statusMessage;
	            _statusMessage =
	                new TextValue(() => Facade, () => Strings.Constraint_Situation, DisplayPropertyTooltip.None, true);
	            _statusMessage.DataSource = () => GetConstraintSituationText(LastConstraintSituation);
	            return _statusMessage;
	        }
	    }

		[Property(Group.Features, false, template: "RpsAlignmentFeaturesTemplate")]
		public RpsAlignmentFeatures RpsAlignmentFeatures => _rpsAlignmentFeatures ?? (_rpsAlignmentFeatures = new RpsAlignmentFeatures(this, Facade));
	    
        [Property(Group.Advanced, false, 10, "RpsAdvancedOptionsTemplate")]
        public RpsAdvancedOptionsBindable AdavncedOptionsBindable => _advancedOptionsBindable ?? (_advancedOptionsBindable = new RpsAdvancedOptionsBindable(Toy));

	    private bool UseShowMagnitude
	    {
	        get { return _useShowMagnitude; }
	        set { _useShowMagnitude = value; }
	    }

	    [Refreshable]
		public BoolValue ShowMagnitude => _showMagnitude ?? (_showMagnitude = new BoolValue(()=>Strings.ErrorMagnitude, DisplayPropertyTooltip.None)
	    {
	        DataSource = () => UseShowMagnitude,
	        CommandWhenChanged = value => new SetViewModelPropertyCommand(Facade, ReflectionExtensions.GetPropOrField(this, nameof(UseShowMagnitude)), Toy, s => s, value)
	    });
        
        /// <summary>
        /// Derived from two toggles and has no backing field, so it is re-announced in
        /// ProcessorRefresh. For example, magnitude off and overall weight on gives true.
        /// </summary>
        public bool WeightColumnVisible => (ShowMagnitude.BuildingValue || ShowOverallWeight.BuildingValue);

	    private bool UseShowOverallWeight
	    {
	        get { return _useShowOverallWeight; }
	        set { _useShowOverallWeight = value; }
	    }

        [Refreshable]
        public BoolValue ShowOverallWeight => _showOverallWeight ?? (_showOverallWeight = new BoolValue(() => Strings.Overall_Weight, DisplayPropertyTooltip.None)
	    {
	        DataSource = () => UseShowOverallWeight,
	        CommandWhenChanged = value => new SetViewModelPropertyCommand(Facade, ReflectionExtensions.GetPropOrField(this, nameof(UseShowOverallWeight)), Toy, s => s, value)
	    });

	    private bool UseAdvanced
	    {
	        get { return _useAdvanced; }
	        set { _useAdvanced = value; }
	    }
	
	    [Refreshable]
		public BoolValue EnableAdvanced => _enableAdvanced ?? (_enableAdvanced = new BoolValue(() => Strings.Component_Weight, DisplayPropertyTooltip.None)
	    {  
            DataSource = () => UseAdvanced, 
	        CommandWhenChanged = value => new SetViewModelPropertyCommand(Facade, ReflectionExtensions.GetPropOrField(this, ShowWeightsKey), Toy, s=>s,value) 
	    });

	    public override void ProcessorRefresh()
	    {
	        base.ProcessorRefresh();
	        // These two properties are computed on each read, so only explicit notifications make
	        // bound views pick up the new values after a refresh.
	        RaisePropertyChanged(nameof(LastConstraintSituation));
	        RaisePropertyChanged(nameof(WeightColumnVisible));
	    }

	    /// <summary>
	    /// Returns a per-axis 0/1 constraint vector. A missing nominal gives (0,0,0). A point
	    /// without a normal, or an unsupported geometry type, gives (1,1,1). Points, planes and
	    /// slots start at (0,0,0) and set the dominant axis to 1; for example, a plane whose
	    /// direction is dominantly Z gives (0,0,1). Circles start at (1,1,1) and clear the dominant
	    /// axis; for example, a Z-axis circle gives (1,1,0).
	    /// </summary>
	    public static NVector EvaluateDegreesOfFreedom(FrameToy frameOfReference, Construction constructionToConsider)
	    {
	        var pToy = constructionToConsider.GetNominalOrComputedNominal();
	        if (pToy == null)
	            return new NVector(0, 0, 0);

	        NFreeVector refDir;
	        NVector defaultConstraint;
	        double defaultMagnitude;

	        // Determine reference direction and starting constraint and magnitude
	        if (pToy is PointToy point)
	        {
	            refDir = point.Normal;
                if (refDir == null)
                    return new NVector(1, 1, 1);

	            defaultConstraint = new NVector(0, 0, 0);
	            defaultMagnitude = 1;
	        }
	        else if (pToy is PlaneToy plane)
	        {
	            refDir = plane.GetDirection();
	            defaultConstraint = new NVector(0, 0, 0);
	            defaultMagnitude = 1;
	        }
	        else if (pToy is CircleToy circle)
	        {
	            refDir = circle.GetDirection();
	            defaultConstraint = new NVector(1, 1, 1);
	            defaultMagnitude = 0;
	        }
	        else if (pToy is SlotToy slot)
	        {
	            refDir = slot.SlotGeom.Frame.GetYAxis();
	            defaultConstraint = new NVector(0, 0, 0);
	            defaultMagnitude = 1;
	        }
	        else
	        {
	            return new NVector(1, 1, 1);
	        }

	        // Transform direction if relative to a frame
	        if (frameOfReference != null)
	        {
	            // With a frame given, the direction is mapped through the frame transform under
	            // its ! operator before the dominant axis is chosen. With no frame, the raw
	            // direction is used.
	            refDir = !frameOfReference.Transform * refDir;
	        }

	        // Determine dominant component and return constraints
	        var dominantComponent = refDir.GetDominantComponent(20);
            // When no single component is reported as dominant, every axis is treated as
            // constrained.
            if (dominantComponent == NVector.Component.All)
                return new NVector(1, 1, 1);

	        // The vector mutated here is created fresh in this call, so no state is shared between
	        // calls.
	        defaultConstraint.SetComponent(dominantComponent, defaultMagnitude);
	        return defaultConstraint;
	    }

	    #endregion

        protected override void OnDispose()
        {
            // The error set is disposed only if it was ever created, and before the base disposal
            // runs.
            _errorSet?.Dispose();
            base.OnDispose();
        }
    }
}
