/*
 * Backs a window that edits the low and high tolerances for each row of a watch window toy. The
 * constructor turns each EditToleranceComponent into a row context. It wires the row's length or
 * angle values and its use-low and use-high toggles to command factories that write back into the
 * component's SourceData on the toy. The bulk controls (UseAllLow, UseAllHigh, SetAllValue and the
 * Set commands) build MultiCommands out of those per-row factories. The OperationGrouper collects
 * the edits: SaveAndClose accepts them, Cancel reverts them, and its callback refreshes both the
 * toy's view model and this window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;


namespace UI.BusinessLogic.Bindables.Instruments
{
	public class WatchWindowToleranceViewModel : ViewBoss
	{
		private readonly WatchWindowToy _toy;
        private readonly WatchWindowToyViewModel _watchWindowToyVm;
		/// <summary>
		/// Groups the changes made while the window is open so they can be accepted or cancelled
		/// together.
		/// </summary>
		private readonly OperationGrouper _operationGrouper;

		public ObservableCollection<WatchWindowToleranceRowDataContext> EditToleranceData { get; private set; } = new ObservableCollection<WatchWindowToleranceRowDataContext>();

		private BoolValue _useAllLow;
		private BoolValue _useAllHigh;
		private LengthValue _setAllValue;
		/// <summary>
		/// Amount used by the Set commands, starting at 0.005. SetAllValue writes it through a
		/// SetPropertyOrFieldCommand that names this field as a string, so renaming the field
		/// breaks that edit.
		/// </summary>
		private double _setValue = 0.005;

		public WatchWindowToleranceViewModel(IFacade facade, WatchWindowToy toy, List<EditToleranceComponent> dataSource) : base(new WindowParameters(includePrintPreview: true, minimizeButton: true), facade: facade)
		{
			_toy = toy;
			// The cast assumes the facade returns a WatchWindowToyViewModel for this toy; any
			// other type throws InvalidCastException.
			_watchWindowToyVm = (WatchWindowToyViewModel)facade.ViewModelForToy(_toy);
            _operationGrouper = new OperationGrouper(facade, Strings.Set_Watch_Window_Tolerance, true, () => { _watchWindowToyVm.ProcessorRefresh(); ProcessorRefresh(); });
			SetDataContexts(dataSource);
		}

		/// <summary>
		/// The type of the low value picks the branch, and the high value is then cast to that same
		/// type, so a component mixing length and angle throws. A low value that is neither type
		/// gets no commands wired, but its row is still added with all four tolerance values null.
		/// </summary>
		private void SetDataContexts(List<EditToleranceComponent> dataSource)
		{
			for (int i = 0; i < dataSource.Count; i++)
			{
				// Declared inside the loop, so each lambda below captures its own component rather
				// than the last one.
				var editComponent = dataSource[i];
				if (editComponent.ToleranceLowValue is LengthValue)
				{
                    ((LengthValue)editComponent.ToleranceLowValue).CommandWhenChanged = (val) =>
                        new SetViewModelPropertyAndReorderCollectionCommand(Facade,
                                                                            editComponent.SourceData.GetPropOrField("LowTol"),
                                                                            _toy,
                                                                            toyVm => editComponent.SourceData,
                                                                            SetViewModelPropertyAndReorderCollectionCommand.GetToleranceDoubleRangeInfo(editComponent.SourceData),
                                                                            val)
                        {
                            ExtraRefreshAction = ProcessorRefresh
                        };
					((LengthValue)editComponent.ToleranceLowValue).EnabledCheck = () => editComponent.SourceData.UseLow;
					
					((LengthValue)editComponent.ToleranceHighValue).CommandWhenChanged = (val) => 
						new SetViewModelPropertyAndReorderCollectionCommand(Facade,
																			editComponent.SourceData.GetPropOrField("HighTol"),
																			_toy,
																			toyVm => editComponent.SourceData,
																			SetViewModelPropertyAndReorderCollectionCommand.GetToleranceDoubleRangeInfo(editComponent.SourceData),
																			val)
						{
							ExtraRefreshAction = ProcessorRefresh
						};
					((LengthValue) editComponent.ToleranceHighValue).EnabledCheck = () => editComponent.SourceData.UseHigh;
				}
				else if (editComponent.ToleranceLowValue is AngleValue)
				{
                    ((AngleValue)editComponent.ToleranceLowValue).CommandWhenChanged = (val) =>
                        new SetViewModelPropertyAndReorderCollectionCommand(Facade,
                                                                            editComponent.SourceData.GetPropOrField("LowTol"),
                                                                            _toy,
                                                                            toyVm => editComponent.SourceData,
                                                                            SetViewModelPropertyAndReorderCollectionCommand.GetToleranceDoubleRangeInfo(editComponent.SourceData),
                                                                            val)
                        {
                            ExtraRefreshAction = ProcessorRefresh
                        };
					((AngleValue)editComponent.ToleranceLowValue).EnabledCheck = () => editComponent.SourceData.UseLow;
					
					((AngleValue)editComponent.ToleranceHighValue).CommandWhenChanged = (val) => 
						new SetViewModelPropertyAndReorderCollectionCommand(Facade,
																			editComponent.SourceData.GetPropOrField("HighTol"),
																			_toy,
																			toyVm => editComponent.SourceData,
																			SetViewModelPropertyAndReorderCollectionCommand.GetToleranceDoubleRangeInfo(editComponent.SourceData),
																			val)
						{
							ExtraRefreshAction = ProcessorRefresh
						};
					((AngleValue) editComponent.ToleranceHighValue).EnabledCheck = () => editComponent.SourceData.UseHigh;
				}

				// Toggles SourceData.UseLow on the toy. The low value's EnabledCheck above reads
				// the same flag, so both stay in step.
				BoolValue showLow = new BoolValue(() => null)
				{
					DataSource = () => editComponent.SourceData.UseLow,
					CommandWhenChanged = val => new SetViewModelPropertyCommand(Facade,
																				editComponent.SourceData.GetPropOrField("UseLow"),
																				new List<Toy> { _toy },
																				toyVm => editComponent.SourceData,
																				val)
				};
				BoolValue showHigh = new BoolValue(() => null)
				{
					DataSource = () => editComponent.SourceData.UseHigh,
					CommandWhenChanged = val => new SetViewModelPropertyCommand(Facade,
																				editComponent.SourceData.GetPropOrField("UseHigh"),
																				new List<Toy> { _toy },
																				toyVm => editComponent.SourceData,
																				val)
				};

				// For a wired row exactly one of the length pair or the angle pair is set; the
				// other pair stays null.
				EditToleranceData.Add(new WatchWindowToleranceRowDataContext
				{
					Label = editComponent.Label,
					LowLength = editComponent.ToleranceLowValue is LengthValue ? ((LengthValue)editComponent.ToleranceLowValue) : null,
					HighLength = editComponent.ToleranceHighValue is LengthValue ? ((LengthValue)editComponent.ToleranceHighValue) : null,
					LowAngle = editComponent.ToleranceLowValue is AngleValue ? ((AngleValue)editComponent.ToleranceLowValue) : null,
					HighAngle = editComponent.ToleranceHighValue is AngleValue ? ((AngleValue)editComponent.ToleranceHighValue) : null,
					ShowHigh = showHigh,
					ShowLow = showLow
				});
			}
		}
		/// <summary>
		/// Only builds one UseLow command per row without running it; the caller wraps the list in
		/// a MultiCommand so all rows change as one operation.
		/// </summary>
		private List<ICommandBase> UseLowCommands(bool useLow)
		{
			List<ICommandBase> commands = new List<ICommandBase>();
			foreach (var item in EditToleranceData)
			{
				commands.Add(item.ShowLow.CommandWhenChanged.Invoke(useLow));
			}
			return commands;
		}

		[Refreshable]
		public BoolValue UseAllLow
		{
			get
			{
				// Created once on first read, so bindings keep the same instance across refreshes.
				if (_useAllLow == null)
				{
					_useAllLow = new BoolValue(() => null)
					{
						DataSource = () =>
						{
							// Three-state result: true when every row uses low, null when some do,
							// false when none do. With three rows and two enabled, count is 2,
							// which is not 3 but is above 0, so the result is null. With no rows,
							// count 0 equals Count 0, so it is true.
							var count = EditToleranceData.Count(t => t.ShowLow.BuildingValue);
							if (count == EditToleranceData.Count)
								return true;
							if (count > 0)
								return null;
							return false;
						},
						CommandWhenChanged = val =>
						{
							var commands = UseLowCommands(val);
							return new MultiCommand(Facade, commands, Strings.Set_Watch_Window_Tolerance);
						}
					};
				}
				return _useAllLow;
			}
		}
		/// <summary>
		/// Mirror of UseLowCommands for the UseHigh toggles.
		/// </summary>
		private List<ICommandBase> UseHighCommands(bool useHigh)
		{
			List<ICommandBase> commands = new List<ICommandBase>();
			foreach (var item in EditToleranceData)
			{
				commands.Add(item.ShowHigh.CommandWhenChanged.Invoke(useHigh));
			}
			return commands;
		}

		[Refreshable]
		public BoolValue UseAllHigh
		{
			get
			{
				if (_useAllHigh == null)
				{
					_useAllHigh = new BoolValue(() => null)
					{
						DataSource = () =>
						{
							// Same three-state rule as UseAllLow, applied to the high toggles.
							var count = EditToleranceData.Count(t => t.ShowHigh.BuildingValue);
							if (count == EditToleranceData.Count)
								return true;
							if (count > 0)
								return null;
							return false;
						},
						CommandWhenChanged = val =>
						{
							var commands = UseHighCommands(val);
							return new MultiCommand(Facade, commands, Strings.Set_Watch_Window_Tolerance);
						}
					};
				}
				return _useAllHigh;
			}
		}


		[Refreshable]
		public LengthValue SetAllValue
		{
			get
			{
				if (_setAllValue == null)
				{
					// Editing this only changes _setValue; no tolerance changes until one of the
					// Set commands runs.
					_setAllValue = new LengthValue(() => Facade, () => Strings.Set_All){ DataSource = () => _setValue, OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, this, "_setValue", _setAllValue.BuildingValue) };
				}
				return _setAllValue;
			}
		}

		/// <summary>
		/// For each row, adds a command setting the high tolerance (length or angle) plus one
		/// turning UseHigh on, so disabled rows become enabled. A row with neither value gets only
		/// the toggle command.
		/// </summary>
		private ICommandBase SetAllHighValues(double newTolerance)
		{
			List<ICommandBase> commands = new List<ICommandBase>();
			foreach (var item in EditToleranceData)
			{
				if (item.HighLength != null)
				{
					commands.Add(item.HighLength.CommandWhenChanged(newTolerance));
				}
				else if (item.HighAngle != null)
				{
					commands.Add(item.HighAngle.CommandWhenChanged(newTolerance));
				}
				commands.Add(item.ShowHigh.CommandWhenChanged(true));
			}
			return new MultiCommand(Facade, commands);
		}

		/// <summary>
		/// Mirror of SetAllHighValues for the low side, also turning UseLow on for every row.
		/// </summary>
		private ICommandBase SetAllLowValues(double newTolerance)
		{
			List<ICommandBase> commands = new List<ICommandBase>();
			foreach (var item in EditToleranceData)
			{
				if (item.LowLength != null)
				{
					commands.Add(item.LowLength.CommandWhenChanged(newTolerance));
				}
				else if (item.LowAngle != null)
				{
					commands.Add(item.LowAngle.CommandWhenChanged(newTolerance));
				}
				commands.Add(item.ShowLow.CommandWhenChanged(true));
			}
			return new MultiCommand(Facade, commands);
		}

		/// <summary>
		/// Uses _setValue with its sign unchanged. A new DelegateCommand is created on each read of
		/// the property.
		/// </summary>
		public System.Windows.Input.ICommand SetHighValues => new Prism.Commands.DelegateCommand(() => SetAllHighValues(_setValue).Run());

		public System.Windows.Input.ICommand SetLowValues => new Prism.Commands.DelegateCommand(() => SetAllLowValues(_setValue).Run());

		public System.Windows.Input.ICommand SetAllValues => new Prism.Commands.DelegateCommand(() =>
		{
			// Makes the band symmetric whatever sign was typed: with _setValue of 0.005 or -0.005,
			// high becomes 0.005 and low becomes -0.005.
			var nonNegativeValue = Math.Abs(_setValue);
			var negativeValue = -1 * nonNegativeValue;
			var highCommand = SetAllHighValues(nonNegativeValue);
			var lowCommand = SetAllLowValues(negativeValue);
			// Low and high are wrapped in one MultiCommand so the whole set runs as a single
			// operation, low first.
			var cmd = new MultiCommand(Facade, new List<ICommandBase> { lowCommand, highCommand });
			cmd.Run();
		});

		public System.Windows.Input.ICommand SaveAndClose => new AsyncDelegateCommand(async _ =>
		{
			// Awaited before closing, so the window stays open until the grouped changes are
			// accepted.
			await _operationGrouper.Accept();
			ForceClose();
		});

		public System.Windows.Input.ICommand Cancel => new Prism.Commands.DelegateCommand(OnUserCanceled);

        /// <summary>
        /// Reverts the grouped changes before the base handling and the forced close.
        /// </summary>
        public override void OnUserCanceled()
		{
			_operationGrouper.CancelChanges();
			base.OnUserCanceled();
			ForceClose();
		}

		public override string Title => Strings.Edit_Watch_Window_Tolerances;

		/// <summary>
		/// Refreshes each row's bound values, using null checks because only one of the length or
		/// angle pairs is set. PropertyChanged for EditToleranceData is raised once per row, so
		/// with no rows it is not raised here. The base refresh runs last.
		/// </summary>
		public override void ProcessorRefresh()
		{
			foreach (var item in EditToleranceData)
			{
				item.LowLength?.ProcessorRefresh();
				item.HighLength?.ProcessorRefresh();
				item.LowAngle?.ProcessorRefresh();
				item.HighAngle?.ProcessorRefresh();
				item.ShowLow.ProcessorRefresh();
				item.ShowHigh.ProcessorRefresh();
				RaisePropertyChanged("EditToleranceData");
			}
			base.ProcessorRefresh();
		}
	}
	/// <summary>
	/// One per EditToleranceComponent. It holds both length and angle slots, and SetDataContexts
	/// fills whichever pair matches the component's value type.
	/// </summary>
	public class WatchWindowToleranceRowDataContext
    {
        public string Label { get; set; }
		/// <summary>
		/// True only when the low value is a LengthValue; angle rows and rows with no values give
		/// false.
		/// </summary>
		public bool IsLengthTolerance => LowLength != null;

		public LengthValue HighLength { get; set; }
		public AngleValue HighAngle { get; set; }
		public LengthValue LowLength { get; set; }
		public AngleValue LowAngle { get; set; }
		public BoolValue ShowLow { get; set; }
		public BoolValue ShowHigh { get; set; }
		public string RowTooltip { get; set; }
	}
}
