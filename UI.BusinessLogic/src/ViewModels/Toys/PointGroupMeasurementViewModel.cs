/*
 * Abstract base view model for point-group measurements, exposing reference (touchstone) points,
 * an instrument link, a tolerance and measurement cycles to property panels. The regular
 * constructor and Restore both run CommonInitialization to subscribe to instrument-connected
 * events; the deserialization constructor does not. Bindables and buttons are built lazily on
 * first read and cached in fields. Building the point-at button also subscribes to selection
 * changes in the touchstone inputs wrapper, so the button's enabled state follows the selection.
 * Tolerance is serialized as a plain double plus a ToleranceDouble, and OnDispose releases both
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using Strings = UI.Localization.Strings;
using ColorValue = UI.BusinessLogic.DisplayProperties.ColorValue;

namespace UI.BusinessLogic.ViewModels.Toys
{
	/// <summary>
	/// Serialization pairs GetObjectData with the protected deserialization constructor, so the
	/// "Tolerance" and "ToleranceDouble" keys must match in both.
	/// </summary>
	[Serializable]
	public abstract class PointGroupMeasurementViewModel<TGroupMeas> : MeasurementTargetViewModel<TGroupMeas>, IPointGroupMeasurementViewModel where TGroupMeas : PointGroupMeasurement
	{
		[Container(Group.ReferencePoints, Group.None, MappingConstants.DefaultPriority, Order = 50)]
		public ContainerDetail ReferencePointsContainer { get; } = new ContainerDetail {IsExpanded = true};

		/// <summary>
		/// Cached on the first read of TouchStoneBucketWrappedPhysicalToys and reused by the
		/// point-at button.
		/// </summary>
		private PromptInputsWrapper _inputBucketsWrapper;
		#region Tolerance

		protected LengthValue _toleranceDisplay;

		#endregion Tolerance
		private EditLinearToleranceBindable _editTolerance;
		private PointGroupMeasurementReferenceBindable _touchstonePoints;
		private MeasurementCyclesBindable _measurementCyclesBindable;
		/// <summary>
		/// Selection-change subscription, created only when PointAtSelectedTouchStonePoint is first
		/// read, so it may still be null at dispose.
		/// </summary>
		private IDisposable _listener;
		/// <summary>
		/// Set by CommonInitialization and disposed in OnDispose.
		/// </summary>
		private IDisposable _instrumentConnectedEventToken;

		protected PointGroupMeasurementViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			info.GetValue("Tolerance", out _tolerance);
			info.GetValue("ToleranceDouble", out _toleranceDouble);

			// A stored double counts as real when it is more than 1E-14 away from the
			// Double.MinValue sentinel. In that case it replaces any deserialized ToleranceDouble
			// with a high-only one, for example 0.5 becomes ToleranceDoubleHighOnly(0.5).
			if (!_tolerance.IsEqualWithinTolerance(Double.MinValue, 1E-14))
			{
				_toleranceDouble = new ToleranceDoubleHighOnly(_tolerance);

				// Resetting to the sentinel means the next save writes Double.MinValue, so a later
				// load does not convert the value again.
				_tolerance = Double.MinValue;
			}
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("Tolerance", _tolerance);
			info.AddValue("ToleranceDouble", _toleranceDouble);
		}

		protected PointGroupMeasurementViewModel(TGroupMeas toy, IFacade facade) : base(toy, facade)
		{
			CommonInitialization();
		}

		public override void Restore()
		{
			base.Restore();
			// The deserialization constructor skips CommonInitialization, so a restored instance
			// gets its instrument subscription here, after base.Restore.
			CommonInitialization();
		}

		private void CommonInitialization()
		{
			_instrumentConnectedEventToken = Aggregator.GetEvent<InstrumentConnectedEvent>().Subscribe
			(
				i =>
				{
					// Interface-typed == compares references, so only the exact view model
					// instance this measurement references triggers a refresh.
					if (i.InstrumentToyVm == InstrumentReference)
					{
						this.Facade.RequestRefresh(this);
					}
				}
			);
		}

		public override string IconResource { get; }

		[Property(Group.ReferencePoints, false, 10, Composite = CompositeGroup.GroupMeasurementBaselineReferences)]
		public ButtonValue SetReferenceAsTargetButtonValue
		{
			get
			{
				if (_setReferenceAsTargetButtonValue == null)
				{
					// The button is disabled when there is no instrument view model or it is not
					// connected. Clicking targets the toy's current instrument and touchstone
					// bucket at click time.
					_setReferenceAsTargetButtonValue = new ButtonValue(() => string.Empty, () => Strings.Make_Measurement_Target, DisplayPropertyTooltip.None)
					{
						OnUserClicked = () => new SetMeasurementTargetCommand
						(
							Facade,
							Toy.GetInstrument(),
							Toy.GetTouchstoneBucket()
						),

						EnabledCheck = () => InstrumentReference?.Connected ?? false
					};
				}

				return _setReferenceAsTargetButtonValue;
			}
		}

		private ButtonValue _setReferenceAsTargetButtonValue;

		[Property(Group.ReferencePoints, false, 10, Composite = CompositeGroup.GroupMeasurementBaselineReferences)]
		public PromptInputsWrapper TouchStoneBucketWrappedPhysicalToys => _inputBucketsWrapper ?? (_inputBucketsWrapper = new PromptInputsWrapper
		(
			Facade,
			Toy.GetTouchstoneBucket().YieldList(),
			new List<IPromptStep> {new AddTouchstoneInputsStep(() => Toy)},
			() => Strings.PointGroup,
			() => Strings.SelectDriftCheckReferencesPrompt
		));

		[Property(Group.ReferencePoints, false, 10, Composite = CompositeGroup.GroupMeasurementBaselineReferences)]
		public ButtonValue PointAtSelectedTouchStonePoint
		{
			get
			{
				if (_pointAtSelectedTouchStonePoint == null)
				{
					// Each change to the selected items refreshes the button so EnabledCheck runs
					// again. The callback reads the property, which by then returns the cached
					// field.
					_listener = TouchStoneBucketWrappedPhysicalToys.PropertyPanelInputCubbyManager.SelectedItems.ObserveCollectionChanged()
						.Subscribe(e =>
						{
							PointAtSelectedTouchStonePoint.ProcessorRefresh();
						});

					_pointAtSelectedTouchStonePoint = new ButtonValue(() => Strings.Point_At, () => Strings.Point_At, DisplayPropertyTooltip.None, HorizontalAlignment.Center)
					{
						OnUserClicked = () =>
						{
							// Only the first selected cubby counts; a selection whose first entry
							// is not a PointToy yields no command.
							var firstPoint = TouchStoneBucketWrappedPhysicalToys.PropertyPanelInputCubbyManager.SelectedItems.OfType<ICubbyViewModel>().FirstOrDefault();
							var point = firstPoint?.Cubby.GetToy() as PointToy;

							if (point == null)
							{
								return null;
							}

							return new PointInstrumentCommand(Facade, Toy.GetInstrument(), point.Point);
						},
						EnabledCheck = () =>
						{
							// The checks run in order: first selection is a PointToy, an
							// InstrumentToyViewModel exists, and the live instrument reports
							// CanDriveToPoint. A missing live instrument reads as false.
							var firstPoint = TouchStoneBucketWrappedPhysicalToys.PropertyPanelInputCubbyManager.SelectedItems.OfType<ICubbyViewModel>().FirstOrDefault();
							var point = firstPoint?.Cubby.GetToy();
							var pointValid = point is PointToy;

							if (!pointValid)
							{
								return false;
							}

							var instrumentVm = InstrumentVm;

							if (instrumentVm == null)
							{
								return false;
							}

							return instrumentVm.LiveInstrument?.CanDriveToPoint ?? false;
						}
					};
				}

				return _pointAtSelectedTouchStonePoint;
			}
		}

		private ButtonValue _pointAtSelectedTouchStonePoint;

		public IInstrumentToyViewModel InstrumentReference => Toy?.GetInstrument().GetViewModel<IInstrumentToyViewModel>(Facade);

		public override void ProcessorRefresh()
		{
			base.ProcessorRefresh();

			// Each cycle toy is resolved through WaitForToyToBeWrapped and its view model
			// refreshed; a null cycle collection skips this step.
			Toy.GetMeasurementCycles()?.Select(t => Facade.WaitForToyToBeWrapped(t))
				.ForEach(vm => Facade.RequestRefresh(vm));
		}

		[Property(Order = 20, Intersectable = false, PreferedTemplate = "AssociatedInstrumentTemplate")]
		public InstrumentToyViewModel InstrumentVm => Toy.GetInstrument().GetViewModel<InstrumentToyViewModel>(null);

		[Composite(CompositeGroup.ComparisonSummary, "ToleranceLabelLeft", 10)]
		[Drillable]
		public EditLinearToleranceBindable EditTolerance => _editTolerance ?? (_editTolerance = new EditLinearToleranceBindable(Facade, EditToleranceHelper.GetLinearToleranceHelper(this)));

		#region Bindings
		[Refreshable]
		public virtual PointGroupMeasurementReferenceBindable TouchstonePoints => _touchstonePoints ?? (_touchstonePoints = Toy.GetTouchstoneBucket() == null
			? null
			: new PointGroupMeasurementReferenceBindable
			(
				Facade,
				Toy,
				GetCyclePointsList
			));

		private List<PointGroupMeasurementCycle> GetCyclePointsList()
		{
			// Returns null when the cycle bucket has no children. Cubbies whose toy is not a
			// PointGroupMeasurementCycle add null entries.
			return Toy.GetCycleBucket().Children?.OfType<Cubby>()
				.Select(c => c.GetToy() as PointGroupMeasurementCycle)
				.ToList();
		}

		[Refreshable]
		public virtual MeasurementCyclesBindable MeasurementCycleViewModels
		{
			get => _measurementCyclesBindable ?? (_measurementCyclesBindable = new MeasurementCyclesBindable(Facade, Toy));
		}

		#endregion bindings

		protected override void OnDispose()
		{
			// Either subscription may be null; both are released before base cleanup.
			_instrumentConnectedEventToken?.Dispose();
			_listener?.Dispose();
			base.OnDispose();
		}

		public ToleranceDouble GetToleranceDouble
		{
			// When nothing was deserialized, the default comes from settings. Only an exact
			// TGroupMeas of DriftCheck takes DriftCheckTolerance, because typeof equality excludes
			// subclasses; every other type takes AutoMeasureTolerance.
			get => _toleranceDouble ?? (_toleranceDouble = new ToleranceDouble
						(
							typeof(TGroupMeas) == typeof (DriftCheck)
							? OverwriteSettingsProfile<ApplicationSettings>.Instance.DriftCheckTolerance
							: OverwriteSettingsProfile<ApplicationSettings>.Instance.AutoMeasureTolerance
						));
			// The setter does not replace the field; it passes the value to Set on the current or
			// freshly defaulted instance, like SetToleranceDouble.
			set => GetToleranceDouble.Set(value);
		}

		private ToleranceDouble _toleranceDouble;

		/// <summary>
		/// Double.MinValue is the sentinel for "no plain tolerance"; any other value is converted
		/// on deserialization.
		/// </summary>
		private double _tolerance = Double.MinValue;

		public void SetToleranceDouble(ToleranceDouble newTolerance)
		{
			GetToleranceDouble.Set(newTolerance);
		}
	}
}
