/*
 * Backs the panel for an automatic point-measurement group and offers a choice between manual
 * checks and a timed multi-pass run. Both modes depend on one stored value: a pass count of zero
 * means manual and any other count means multi-pass, so changing the count through its iterator
 * also switches the mode. The mode selector, the pass-count and delay editors, and the start and
 * add-check buttons are each built lazily on first read and then reused. Edits go through
 * SetViewModelPropertyCommand on the private fields. ProcessorRefresh re-raises the mode flags so
 * that bound visibility follows those changes.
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
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
	[Serializable]
	public class AutoMeasurePointsViewModel : PointGroupMeasurementViewModel<AutoMeasurePoints>
	{
		/// <summary>
		/// The default of 2 makes a new instance start in multi-pass mode, and 0 means manual (see
		/// CurrentMode).
		/// </summary>
		private int _numberOfPasses = 2;
		/// <summary>
		/// Delay between passes, edited through DelayBetweenPassesDisplay as a time value with a
		/// minimum of 0.
		/// </summary>
		private double _delayBetweenPasses = 1;
		[Container(Group.Measurements, Group.None, MappingConstants.DefaultPriority, null, false, Order = 100)]
		public ContainerDetail MeasurementsContainer { get; } = new ContainerDetail { IsExpanded = true };
		/// <summary>
		/// Reads back the two keys written by GetObjectData, so the key strings must stay identical
		/// on both sides.
		/// </summary>
		protected AutoMeasurePointsViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			info.GetValue("NumberOfPasses", out _numberOfPasses);
			info.GetValue("DelayBetweenPasses", out _delayBetweenPasses);
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("NumberOfPasses", _numberOfPasses);
			info.AddValue("DelayBetweenPasses", _delayBetweenPasses);
		}

		public AutoMeasurePointsViewModel(AutoMeasurePoints points, IFacade facade) : base(points,  facade)
		{
		}

		public override string IconResource => "AutomeasureIcon";

		/// <summary>
		/// The mode flags are computed from _numberOfPasses, so they are announced again on each
		/// refresh to keep bound visibility in step with the stored count.
		/// </summary>
		public override void ProcessorRefresh()
		{
			base.ProcessorRefresh();
			RaisePropertyChanged(nameof(InMultiMode));
			RaisePropertyChanged(nameof(InManualMode));
		}

		[Property(Group.Measurements, false, 10, null, CompositeGroup.None, false, Composite = CompositeGroup.AutoMeasureMeasurementsBottom)]
		public MeasurementCyclesBindable MeasurementCyclesBindable => MeasurementCycleViewModels;

		private List<MeasurementMode> _availableModes;
		/// <summary>
		/// Both modes are built once, and Modes selects from this list.
		/// </summary>
		private List<MeasurementMode> AvailableModes => _availableModes ?? (_availableModes = new List<MeasurementMode>{ MeasurementMode.Manual, MeasurementMode.Multiple });

		private SelectableValue<MeasurementMode> _modes;

		[Property(Group.Measurements, false, 0, null, CompositeGroup.None, false, Composite = CompositeGroup.AutoMeasureModeControl)]
		public SelectableValue<MeasurementMode> Modes
		{
			get
			{
				if (_modes == null)
				{
					// The current selection is found in AvailableModes by CurrentMode, which only
					// returns Manual or Multiple, so First always finds a match.
					_modes = new SelectableValue<MeasurementMode>(false, () => AvailableModes, () => AvailableModes.First(i => i == CurrentMode), () => Strings.Mode)
					{
						OnUserChanged = () =>
						{
							// Choosing a mode rewrites the pass-count text: Multiple gives 2 and
							// Manual gives 0, which are counts that CurrentMode maps back to the
							// chosen mode.
							NumberOfPassesDisplay.DisplayProperty.BindableText = (_modes.BuildingValue == MeasurementMode.Multiple ? 2 : 0).ToString();
							RaisePropertyChanged(nameof(InMultiMode));
							RaisePropertyChanged(nameof(InManualMode));
							return null;
						},
						NamerFunc = type => type.GetLocalizationKey().Translate()
					};
				}

				return _modes;
			}
		}

		/// <summary>
		/// Example: 0 passes gives Manual, and 1 or 2 passes give Multiple.
		/// </summary>
		public MeasurementMode CurrentMode => _numberOfPasses == 0 ? MeasurementMode.Manual : MeasurementMode.Multiple;

		[Property(Group.Measurements, false, 0, null, CompositeGroup.None, false, Composite = CompositeGroup.AutoMeasureModeControl)]
		public bool InMultiMode => CurrentMode == MeasurementMode.Multiple;

		[Property(Group.Measurements, false, 0, null, CompositeGroup.None, false, Composite = CompositeGroup.AutoMeasureModeControl)]
		public bool InManualMode => CurrentMode == MeasurementMode.Manual;

		private IntIterator _numberOfPassesDisplay;
		[Property(Group.Measurements, false, 0, null, CompositeGroup.None, false, Composite = CompositeGroup.AutoMeasureModeControl)]
		public IntIterator NumberOfPassesDisplay
		{
			get
			{
				if (_numberOfPassesDisplay == null)
				{
					// The edited field is addressed by name through GetPropOrField, so a rename of
					// _numberOfPasses must keep the nameof target in step. MinValue 0 keeps the
					// count from going negative, and 0 itself switches to manual.
					var displayValue = new IntValue(() => Facade, () => Strings.Number_of_Passes)
					{
						MinValue = 0,
						DataSource = () => _numberOfPasses,
						CommandWhenChanged = value => new SetViewModelPropertyCommand(Facade,
							this.GetPropOrField(nameof(_numberOfPasses)), Toy,
							toyVm => Toy.GetViewModel<AutoMeasurePointsViewModel>(Facade), value)
					};
					// Stepping the iterator runs its command at once with Do instead of returning
					// it.
					_numberOfPassesDisplay = new IntIterator(Facade, displayValue,
						value => new SetViewModelPropertyCommand(Facade, this.GetPropOrField(nameof(_numberOfPasses)),
							Toy, toyVm => toyVm, value).Do());
				}

				return _numberOfPassesDisplay;
			}
		}

		private TimeIterator _delayBetweenPassesDisplay;
		[Property(Group.Measurements, false, 0, null, CompositeGroup.None, false, Composite = CompositeGroup.AutoMeasureModeControl)]
		public TimeIterator DelayBetweenPassesDisplay
		{
			get
			{
				if (_delayBetweenPassesDisplay == null)
				{
					var displayValue = new TimeValue(() => Facade, () => Strings.Delay_Between_Passes)
					{
						MinValue = 0,
						DataSource = () => _delayBetweenPasses,
						CommandWhenChanged = value => new SetViewModelPropertyCommand(Facade,
							this.GetPropOrField(nameof(_delayBetweenPasses)), Toy,
							toyVm => toyVm, value)
					};
					_delayBetweenPassesDisplay = new TimeIterator(Facade, displayValue,
						value => new SetViewModelPropertyCommand(Facade, this.GetPropOrField(nameof(_delayBetweenPasses)),
							Toy, toyVm => toyVm, value).Do());
				}

				return _delayBetweenPassesDisplay;
			}
		}

		private ButtonValue _startMultiPass;
		[Property(Group.Measurements, false, 0, null, CompositeGroup.None, false, Composite = CompositeGroup.AutoMeasureModeControl)]
		public ButtonValue StartMultiPass
		{
			get
			{
				if (_startMultiPass == null)
				{
					// The button is visible only when the touchstone list has at least one entry,
					// every entry has a toy, and the connected instrument that matches this toy's
					// instrument has a live view model with a drive-to-point profile. An empty
					// list hides it.
					_startMultiPass = new ButtonValue(() => "Multi-Pass", () => Strings.Start)
					{
						VisibilityCheck =
						() =>
							TouchstonePoints.TouchstonePointsDisplay.Items.Count > 0 &&
							TouchstonePoints.TouchstonePointsDisplay.Items.All(ent => ent?.Toy != null && (Facade.InstManager.ConnectedInstruments.FirstOrDefault(i => i.GetToy() == Toy.GetInstrument()) as InstrumentToyViewModel)?.LiveInstrumentVM?.DriveToPointProfileBind != null)
					};
					// Starts the run with the pass count and delay current at click time; the
					// command is run here and null is returned.
					_startMultiPass.OnUserClicked = () =>
					{
						new StartMultiPassMeasurementCommand( Facade, Toy, _numberOfPasses, _delayBetweenPasses).Run();
						return null;
					};
					_startMultiPass.EnabledCheck = CanMeasureMultipass;
				}

				return _startMultiPass;
			}
		}

		/// <summary>
		/// Enabling rule for StartMultiPass, checked in order: the toy must have an instrument,
		/// that instrument must have a view model, its live instrument must report that it can
		/// drive to a point, and the touchstone bucket must hold at least one PointToy, searching
		/// child toys and drill containers. Any failed step returns false.
		/// </summary>
		private bool CanMeasureMultipass()
		{
			Instrument instrument = Toy.GetInstrument();
			if (instrument == null)
				return false;

			var instrumentVm = (IInstrumentToyViewModel)Facade.ViewModelForToy(instrument);
			if (instrumentVm == null)
			{
				return false;
			}

			if (!(instrumentVm.LiveInstrument?.CanDriveToPoint ?? false))
			{
				return false;
			}
			if (
				!Toy.GetTouchstoneBucket().GetSpecificChildToysAndDrillContainers<PointToy>()
					.Any())
			{
				return false;
			}

			return true;
		}

		private ButtonValue _onAddCheck;
		[Property(Group.Measurements, false, 10, null, CompositeGroup.None, false, Composite = CompositeGroup.AutoMeasureMeasurementsBottom)]
		public ButtonValue OnAddCheck
		{
			get
			{
				if (_onAddCheck == null)
				{
					// Shown only in manual mode; the click returns an AddMeasurementCycleCommand
					// instead of running it, unlike StartMultiPass.
					_onAddCheck = new ButtonValue(null, () => Strings.Add_Check)
					{
						VisibilityCheck = () => InManualMode,
						OnUserClicked = () => new AddMeasurementCycleCommand(Facade, Toy)
					};
				}

				return _onAddCheck;
			}
		}
	}
}
