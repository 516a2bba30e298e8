/*
 * Exposes a callout that shows a regional error value, with a region radius editor, a show-region
 * toggle, the error value with its tolerance color and fit statistics, and callout information.
 * CommonInit waits until the regional toy's data toy is wrapped in a view model, then subscribes
 * this ProcessorRefresh to that view model's Refresh event. The subscription token is released in
 * OnDispose. CommonInit runs from the public constructor and from Restore, not from the
 * serialization or copy constructors. This class writes only the show-region flag to
 * serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Interfaces.Commands.Base;
using Strings = UI.Localization.Strings;


namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class CalloutRegionalValueToyViewModel : CalloutToyViewModelBase, ICalloutProvider, IRefreshable
    {
		/// <summary>
		/// Token of the Refresh subscription set up in CommonInit; it stays null until the data toy
		/// has been wrapped.
		/// </summary>
		private IDisposable _refreshToken;
		private bool _showRegion;
		public CalloutRegionalValueToy RegionalToy => Toy as CalloutRegionalValueToy;
		public bool ShowRegion => _showRegion;
		const string ShowRegionKey = "ShowRegion";
		public CalloutRegionalValueToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Reads the key written by GetObjectData; both sides use ShowRegionKey.
			info.GetValue(ShowRegionKey, out _showRegion);
		}
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(ShowRegionKey, _showRegion);
        }
		
		public override MetrologyBuildingToy DataToy => Toy;
		public IToyViewModel RegionalValuesVm => Toy.GetData()?.GetViewModel(Facade);

		public CalloutRegionalValueToyViewModel(CalloutRegionalValueToy toy, IFacade facade) : base(toy, facade)
		{
			CommonInit();
		}

		/// <summary>
		/// Copies only the show-region flag and does not call CommonInit.
		/// </summary>
		public CalloutRegionalValueToyViewModel(CalloutRegionalValueToyViewModel source) : base(source)
		{
			_showRegion = source.ShowRegion;
		}

		public void CommonInit()
		{
			Facade.OnToyWrapped(RegionalToy.GetData(), toyVm =>
			{
				_refreshToken = toyVm.EventManager.Register(ToyVmEvent.Refresh, ProcessorRefresh);
			});
		}

		protected RegionalValuesCalloutInformation _calloutInfo;
		/// <summary>
		/// The chain goes from this toy's data, taken as a CalloutToy, to that toy's data; any null
		/// link or failed cast passes null into the information object.
		/// </summary>
		public ICalloutInformation CalloutInfo => _calloutInfo ?? (_calloutInfo = new RegionalValuesCalloutInformation(((Toy as CalloutRegionalValueToy)?.GetData() as CalloutToy)?.GetData(), Toy as CalloutRegionalValueToy));


		private LengthValue _errorValue;
		[Refreshable]
		public LengthValue ErrorValue =>
			_errorValue ?? (_errorValue = new LengthValue(() => Facade, () => "Error Value")
			{
				DataSource = () => RegionalToy?.GetErrorValue()
			});

		private LengthIterator _regionRadius;
		[Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, Group = Group.None, Intersectable = true, Order = 2, PreferedTemplate = "UpDownLabelLeft")]
		public LengthIterator RegionRadius => _regionRadius ?? (_regionRadius = BuildRegionRadius());
		
		/// <summary>
		/// The optional runner goes to the command that typed edits produce. The iterator's step
		/// callback sets RegionRadius directly and reports a cosmetic change without using a
		/// command.
		/// </summary>
		public LengthIterator BuildRegionRadius(ICommandRunner overrideRunner = null)
		{
			var displayValue = new LengthValue(() => Facade, () => Strings.Region_Radius)
			{
				DataSource = () => RegionalToy?.RegionRadius,

				CommandWhenChanged = value =>
					new SetPropertyOrFieldCommand(Toy.GetFacade(), RegionalToy, nameof(RegionalToy.RegionRadius), value, RegionalToy) { Runner = overrideRunner},
				MinValue = 0
			};
			return new LengthIterator(Facade, displayValue,
				value =>
				{
					RegionalToy.RegionRadius = value;
					Facade.Building.OnToyCosmeticChange(RegionalToy);
				})
			{
				// Each step is 5% of the current radius, so a radius of 2.0 steps by 0.1 and a
				// radius of 0 steps by 0.
				StepSizeFunction = displayValue =>
				{
					return displayValue * .05;
				}
			};
		}

		private BoolValue _showRegionDisplay;
		[Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, Group = Group.None, Intersectable = true, Order = 4, PreferedTemplate = "BoolEntryLabelLeft")]
		public BoolValue ShowRegionDisplay
		{
			get
			{
				if (_showRegionDisplay == null)
				{
					// The toggle edits the private _showRegion field by name through
					// SetViewModelPropertyCommand, targeting the regional toy.
					_showRegionDisplay = new BoolValue(() => Strings.ShowRegion)
					{
						DataSource = () => ShowRegion,
						CommandWhenChanged = val => new SetViewModelPropertyCommand(Facade, this.GetPropOrField(nameof(_showRegion)), RegionalToy, toyVm => toyVm, val)
					};
				}

				return _showRegionDisplay;
			}
		}

		private FitSummaryBindable _fitResultsBindable;
		/// <summary>
		/// Values are flagged outside tolerance using the linear tolerance of DataToy's view model;
		/// without such a view model nothing is flagged.
		/// </summary>
		[Refreshable]
		public FitSummaryBindable ErrorStatistics => _fitResultsBindable ?? (_fitResultsBindable = new FitSummaryBindable(Facade, GetToyErrorStatistics,
													val => DataToy.GetViewModel<IHaveLinearToleranceValue>()?.GetToleranceDouble


													.IsOutsideTolerance(val) ?? false));

		private FitResults GetToyErrorStatistics() => (Toy as CalloutRegionalValueToy)?.GetErrorStatistics();

		private ColorValue _errorColor;

		[Refreshable]
		public ColorValue ErrorColor => _errorColor ?? (_errorColor = new ColorValue(false, () => Strings.Error_Color)
		{
			DataSource = () =>
			{
				// The color is transparent when there is no error value or when the data toy's
				// view model has no colorization settings; otherwise the tolerance colorizer maps
				// the error to a color.
				var error = RegionalToy.GetErrorValue();
				if (error == null) return System.Drawing.Color.Transparent;

				if (!(RegionalToy.GetData().GetViewModel(null) is IProvideColorizationSettingsViewModel vm))
				{
					return System.Drawing.Color.Transparent;
				}

				return vm.ToleranceSettingsBindable.Colorizer.GetColor(error.Value);
			}
		});

		protected override void OnDispose()
		{
			// Releases the Refresh subscription; the null check covers a data toy that was never
			// wrapped.
			_refreshToken?.Dispose();
			base.OnDispose();
		}

		public override void Restore()
		{
			base.Restore();
			CommonInit();
		}
	}
}
