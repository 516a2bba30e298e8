/*
 * View model for a pattern toy. It exposes a criteria set, per-type flags for active criteria that
 * survive serialization, an input wrapper over the toy's features bucket, and callout information.
 * Most of these members are created lazily on first read. GraphicItemsIAffect reaches through the
 * features bucket's view model and guards against cycles. On dispose the criteria view model is
 * released before the base class.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Criteria;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
	[Serializable]
	public class PatternToyViewModel : ToyViewModel<PatternToy>, ICriteria, ICalloutProvider
	{
		/// <summary>
		/// The constructor and GetObjectData must use this same key, or the flags are lost on a
		/// round trip.
		/// </summary>
		private const string ActiveCriteriaSettingsKey = "ActiveCriteriaSettings";
		private CriteriaSetViewModel _criteria;
		private GarsaliaThreadSafeDictionary<GARSALIA.Data.Metrology.Criteria.Type, bool> _activeCriteriaSettings;

		[Container(Group.PatternInputs, Group.None, MappingConstants.DefaultPriority, Order = 30)]
		public ContainerDetail Patternnputs { get; } = new ContainerDetail {IsExpanded = true};

		public PatternToyViewModel(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// If the flags were never read before saving, a null was stored.
			// ActiveCriteriaSettings then falls back to the global defaults.
			info.GetValue(ActiveCriteriaSettingsKey, out _activeCriteriaSettings);
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(ActiveCriteriaSettingsKey, _activeCriteriaSettings);
			base.GetObjectData(info, context);
		}

		public PatternToyViewModel(PatternToy toy, IFacade facade) : base(toy, facade, VisibilityState.Visible)
		{
		}

		public override string IconResource => "PatternIcon";

		public List<GARSALIA.Data.Metrology.Criteria.Type> CriteriaTypesToHide()
		{
			// An empty list means no criteria type is hidden for patterns.
			return new List<GARSALIA.Data.Metrology.Criteria.Type> { };
		}

		public override HashSet<IToyViewModel> GraphicItemsIAffect(RecursionSafety safety = null)
		{
			// The first call creates the tracker. A call that reaches this view model again on the
			// same walk returns an empty set, so a cycle between the pattern and its bucket ends.
			if (safety == null)
				safety = new RecursionSafety();
			else if (safety.HaveBeenHereBefore(this))
				return new HashSet<IToyViewModel>();
			safety.Push(this);
			var toRet = base.GraphicItemsIAffect(safety);
			var bucket = Facade.ViewModelForToy(Toy.GetFeaturesBucket());
			if (bucket != null)
				toRet.UnionWith(bucket.GraphicItemsIAffect(safety));
			// The Pop pairs with the Push above and must run after both recursive calls.
			safety.Pop();
			return toRet;
		}

		[Refreshable]
		public ICriteriaSetViewModel Criteria => _criteria ?? (_criteria = new CriteriaSetViewModel(this, Facade));

		public GarsaliaThreadSafeDictionary<GARSALIA.Data.Metrology.Criteria.Type, bool> ActiveCriteriaSettings => _activeCriteriaSettings ?? (_activeCriteriaSettings = CriteriaSetViewModel.GlobalDefaultCriteria());

		public ITolerancedCriteriaSet CriteriaSource => Toy;
		public bool SupportsGdtChecks => true;

		[Property(PreferedTemplate = "ButtonNoLabel", Intersectable = true, Order = 20)]
		public MultiCriteriaButtonValue ShowCriteriaSet => GetShowCriteriaSetButtonValue();

		public NominalOverrideSet CriteriaNominalOverrides => Toy.CriteriaNominalOverrides;

		private PromptInputsWrapper _featuresInputWrapper;
		[Property(Group = Group.PatternInputs, Intersectable = true, Order = 10, PreferedTemplate = "WrappedPhysicalToyInputsDataTemplateWithoutXYZ")]
		public PromptInputsWrapper FeaturesInputWrapper =>
			_featuresInputWrapper ?? (_featuresInputWrapper = new PromptInputsWrapper(
				Facade,
				Toy.GetFeaturesBucket().YieldList<Toy>(),
				new AddToPatternInputBucketStep(() => Toy.GetFeaturesBucket()),
				() => Strings.Features,
				() => Strings.Add_Features));

		private ICalloutInformation _calloutInfo;

		public ICalloutInformation CalloutInfo => _calloutInfo ?? (_calloutInfo = new PatternToyCalloutInformation(Toy));

		protected override void OnDispose()
		{
			// The criteria view model exists only if Criteria was read, hence the null-conditional
			// call.
			_criteria?.Dispose();
			base.OnDispose();
		}
	}
}
