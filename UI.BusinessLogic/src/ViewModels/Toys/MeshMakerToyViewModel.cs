/*
 * Presents a MeshMaker toy in the property UI. It lazily builds bindables for the input buckets,
 * the mesh method, the frozen state and the vertex-cloud flag; each one reads its value from the
 * toy and returns a command when the user changes it. SettingsVm chooses a settings bindable from
 * the toy's desired mesh method and keeps it until ResetSettingsBindable clears it.
 * GraphicItemsIAffect adds the view models of the toy's mesh and vertex cloud to the base set.
 * Serialization stores nothing beyond what the base class stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
	[Serializable]
	public class MeshMakerToyViewModel : ToyViewModel<MeshMaker>, IHaveInputBucketControl, IExposeToy
	{
		/// <summary>
		/// Each of these fields is created on the first read of its property and then reused; only
		/// _settingsVm is ever cleared.
		/// </summary>
		private PromptInputsWrapper _inputBucketsWrapper;
		private SelectableValue<MeshMakerSettings.MeshMethod> _meshMethod;
		private BoolValue _isFrozen;
		private BoolValue _makeVertexCloud;
		private RefreshableVmBase _settingsVm;

		[Container(Group.Inputs, Group.None, MappingConstants.DefaultPriority, Order = 10)]
		public ContainerDetail InputsGroup { get; } = new ContainerDetail {IsExpanded = true};

		[Container(Group.Settings, Group.None, MappingConstants.DefaultPriority, Order = 50)]
		public ContainerDetail SettingsContainer { get; } = new ContainerDetail {IsExpanded = true};

		protected MeshMakerToyViewModel(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		public MeshMakerToyViewModel(MeshMaker toy, IFacade facade) : base(toy, facade, VisibilityState.Visible)
		{
		}

		#region Input buckets

		[Property(Group = Group.Inputs, Order = 10, PreferedTemplate = "WrappedPhysicalToyInputsDataTemplateWithoutXYZ", Intersectable = true)]
		public PromptInputsWrapper InputBucketsWrapper =>
			_inputBucketsWrapper ?? (_inputBucketsWrapper = GetMeshMakerInputBucketWrapper(Facade, Toy.Yield()));

		/// <summary>
		/// The single-toy InputBucketsWrapper property and the multi-toy GetPromptInputsWrapper
		/// both build their wrapper here. ToList takes the buckets once, at construction, so makers
		/// added to the enumerable later are not picked up.
		/// </summary>
		public static PromptInputsWrapper GetMeshMakerInputBucketWrapper(IFacade facade, IEnumerable<MeshMaker> makers)
		{
			var inputBuckets = makers.Select(c => c.GetInputBucket()).ToList();
			// The add step's factory hands out a new list copy on each call, so whoever receives
			// it can change that list without touching the wrapper's own inputBuckets.
			var addPromptStep = new AddToMeshMakerInputBucketStep(() => { return new List<Toy>(inputBuckets); });
			return new PromptInputsWrapper(facade, inputBuckets, addPromptStep.YieldList(), () => Strings.Clouds, () => GARSALIA.Data.Metrology.Strings.Input);
		}

		/// <summary>
		/// Every element must be a MeshMaker, otherwise the counts differ and this throws. An empty
		/// list passes (0 equals 0) and yields a wrapper with no buckets.
		/// </summary>
		public PromptInputsWrapper GetPromptInputsWrapper(List<Toy> toys)
		{
			var makers = toys.OfType<MeshMaker>().ToList();
			if (makers.Count != toys.Count)
				throw new InvalidOperationException("Only should be called with Mesh Makers!");

			return GetMeshMakerInputBucketWrapper(Facade, makers);
		}
		#endregion

		[Property(Order = 5, PreferedTemplate = "SelectableValueLabelLeft")] //order 5 just means it'll be near the top
		public SelectableValue<MeshMakerSettings.MeshMethod> MeshMethod
		{
			get
			{
				if (_meshMethod == null)
				{
					// The choices are every value of the MeshMethod enum, and each is shown
					// through its localized key. The current value is read from
					// Toy.Settings.DesiredMeshMethod each time.
					_meshMethod = new SelectableValue<MeshMakerSettings.MeshMethod>(
						true,
						() => Enum.GetValues(typeof(MeshMakerSettings.MeshMethod)).Cast<MeshMakerSettings.MeshMethod>(),
						() => Toy.Settings.DesiredMeshMethod,
						() => Strings.Mesh_Method,
						namer: (MeshMakerSettings.MeshMethod method) => EnumHelper.GetLocalizationKey(method).Translate()
					)
					{
						// The lambda reads _meshMethod.BuildingValue only when a change happens,
						// by which time the field has already been assigned.
						OnUserChanged = () => new SetMeshMakerMethodCommand(Facade, Toy, _meshMethod.BuildingValue)
					};
				}
				return _meshMethod;
			}
		}

		[Property(order: 7, template: "BoolEntryLabelLeft")]
		public BoolValue IsFrozenDisplayProperty
		{
			get
			{
				if (_isFrozen == null)
				{
					// The display inverts ActivelyComputed, and the command writes the inverse
					// back. For example, checking Frozen (true) sets ActivelyComputed to false.
					_isFrozen = new BoolValue(() => Strings.Frozen)
					{
						DataSource = () => !Toy.ActivelyComputed,
						OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy, nameof(MeshMaker.ActivelyComputed), !_isFrozen.BuildingValue, Toy)
					};
				}
				return _isFrozen;
			}
		}

		[Property(Order = 9, PreferedTemplate = "BoolEntryLabelLeft")]
		public BoolValue MakeVertexCloud
		{
			get
			{
				if (_makeVertexCloud == null)
				{
					// This one uses CommandWhenChanged, which receives the new value directly
					// instead of reading BuildingValue.
					_makeVertexCloud = new BoolValue(() => Strings.Make_Vertex_Cloud)
					{
						DataSource = () => Toy.Settings.MakeVertexCloud,
						CommandWhenChanged = (value) => new MakeVertexCloudCommand(Facade, value, Toy.YieldList())
					};
				}
				return _makeVertexCloud;
			}
		}

		/// <summary>
		/// Clearing the cache makes the next read of SettingsVm rebuild it from the toy's current
		/// DesiredMeshMethod.
		/// </summary>
		public void ResetSettingsBindable()
		{
			_settingsVm = null;
		}

		[Drillable]
		public RefreshableVmBase SettingsVm
		{
			get
			{
				if (_settingsVm == null)
				{
					// A mesh method other than General or Grid leaves _settingsVm null, so the
					// getter returns null and tries again on every read.
					switch (Toy.Settings.DesiredMeshMethod)
					{
						case MeshMakerSettings.MeshMethod.General:
							_settingsVm = new MeshMakerGeneralSettingsBindable(Facade, Toy);
							break;
						case MeshMakerSettings.MeshMethod.Grid:
							_settingsVm = new MeshMakerGridSettingsBindable(Facade, Toy);
							break;
					}
				}
				return _settingsVm;
			}
		}

		public override HashSet<IToyViewModel> GraphicItemsIAffect(RecursionSafety safety = null)
		{
			var toRet = base.GraphicItemsIAffect();

			// ViewModelForToy may return null, for example when no view model exists for that toy,
			// and null results are not added.
			var mesh = Facade.ViewModelForToy(Toy.GetMesh());
			if (mesh != null)
				toRet.Add(mesh);

			var vertexCloud = Facade.ViewModelForToy(Toy.GetVertexCloud());
			if (vertexCloud != null)
				toRet.Add(vertexCloud);

			return toRet;
		}

		public override string IconResource => "MeshIcon";
	}
}
