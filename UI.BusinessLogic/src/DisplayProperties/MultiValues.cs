/*
 * Lets one slider or one entered value change the same numeric property of several selected items
 * at once. MultiIteratorHandler holds the shared slider state. It clamps each new value and
 * previews it while a drag is in progress. Each committed change becomes one undoable
 * GenericCommand whose undo restores every item's own earlier value. The four Multi*Iterator
 * classes differ only in their value types and forward their drag, step and slider members to a
 * handler that uses them as its iterator, while MultiLengthValue copies a typed value into each
 * item and bundles the resulting commands for the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using System.Windows.Input;
using GARSALIA.Core;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;


namespace UI.BusinessLogic.DisplayProperties
{

	/// <summary>
	/// Shared slider logic: _iterator supplies the display/building conversion, stepping, bounds
	/// and the command for a new value, and _valuesIn are the per-item properties that change
	/// together.
	/// </summary>
	internal class MultiIteratorHandler<TBldg,TBldgNullable, TProperty, TIterator> where TProperty:EditableDataValue<TBldg,TBldgNullable> where TIterator: IteratorControlBase<TProperty,TBldg,TBldgNullable>
	{
		/// <summary>
		/// Each item's building value at drag start, held from OnDragStarted until OnDragEnded;
		/// while set, RunCommand uses it as the undo target.
		/// </summary>
		private Dictionary<TProperty, TBldg> _dragStartValue;
		private readonly IEnumerable<TProperty> _valuesIn;
		/// <summary>
		/// While true, slider changes are only previewed through OnSlideChanging instead of
		/// creating a command for every movement.
		/// </summary>
		private bool _inDrag;
		private TBldg _sliderValue;
		private readonly TIterator _iterator;
		private readonly IFacade _facade;

		public MultiIteratorHandler(IEnumerable<TProperty> valuesIn, TIterator iterator, IFacade facade)
		{
			_facade = facade;
			_iterator = iterator;
			// Materialized once, so the snapshot and undo loops always see the same items.
			var valuesList = valuesIn.ToList();
			_valuesIn = valuesList;
			// The initial slider position is the items' building values combined by Define.
			_sliderValue = valuesList.Define(v => v.BuildingValue);
		}

		public ICommand OnDragStarted
		{
			get
			{
				return new DelegateCommand(() =>
				{
					// Snapshot taken before any movement, so undo returns to the values from
					// before the drag.
					_dragStartValue = _valuesIn.ToDictionary(s => s, s => s.BuildingValue);
					_inDrag = true;
				});
			}
		}

		public ICommand OnDragEnded
		{
			get
			{
				return new DelegateCommand(() =>
				{
					_inDrag = false;
					// A whole drag yields at most one command, and none if the slider ends where
					// the combined start values were.
					if (!_iterator.AreEqual(_sliderValue, _dragStartValue.Define(p => p.Value)))
					{
						RunCommand(_sliderValue);
					}
					// Cleared only after RunCommand has copied the snapshot; clearing it first
					// would make RunCommand fall back to the items' current values as the undo
					// target.
					_dragStartValue = null;
					
				});
			}
		}

		public void OnIncreaseStep()
		{
			// Steps from the stored building value, then converts to display units because the
			// SliderValue setter expects display units and converts back, clamps and commits.
			var v = _iterator.NextStepBuildingValue(_sliderValue);
			SliderValue = _iterator.GetDisplayValue(v);
		}

		public void OnDescreaseStep()
		{
			var v = _iterator.PreviousStepBuildingValue(_sliderValue);
			SliderValue = _iterator.GetDisplayValue(v);
		}

		public TBldg SliderValue
		{
			get { return _iterator.GetDisplayValue(_sliderValue); }
			set
			{
				var v = _iterator.GetBuildingValue(value);
				// With MinValue 0 and MaxValue 10, a building value of 12 becomes 10 and -3
				// becomes 0; the min check runs last, so it wins if the bounds are inverted.
				if (_iterator.GreaterThanMax(v))
					v = _iterator.DisplayProperty.MaxValue;
				if (_iterator.LessThanMin(v))
					v = _iterator.DisplayProperty.MinValue;

				// Assigning an equal value does nothing: no command, preview or refresh.
				if (!_iterator.AreEqual(_sliderValue, v))
				{
					_sliderValue = v;

					if (_inDrag)
					{
						_iterator.OnSlideChanging(_sliderValue);
					}
					else
					{
						RunCommand(_sliderValue);
					}
					// The refresh runs after both a preview and a commit.
					_iterator.DisplayProperty.ProcessorRefresh();
				}
			}
		}

		private void RunCommand(TBldg newValue)
		{
			var cmd = new GenericCommand(_facade);
			_iterator.DisplayProperty.UpdateCommandDescriptionIfNeeded(cmd);
			// The undo target is the drag-start snapshot when a drag is ending and otherwise the
			// items' values just before this change, copied so later changes to either do not
			// alter this command.
			var copy = _dragStartValue?.ToDictionary(p => p.Key, p => p.Value) ?? _valuesIn.ToDictionary(v => v, v => v.BuildingValue);
			cmd.OnDo = async () =>
			{
				// If the iterator produces no command for the new value, nothing changed, so undo
				// is removed.
				var c = _iterator.CommandWhenChanged(newValue);
				if (c != null)
					await c.Do();
				else
					cmd.OnUndo = null;
			};
			cmd.OnUndo = async () =>
			{
				// Each item is restored separately because items may have started from different
				// values; for example, lengths 2 and 5 both set to 3 return to 2 and 5.
				foreach (var keyValuePair in copy)
				{
					var c = keyValuePair.Key.CommandWhenChanged(keyValuePair.Value);
					if (c != null)
						await c.Do();
				}
			};
			cmd.Run();
		}
	}


	/// <summary>
	/// Multi-item LengthIterator whose base is built on the first item's DisplayProperty, so an
	/// empty list throws at First(); the handler gets this instance as its iterator, so conversion,
	/// stepping and clamping follow LengthIterator behaviour.
	/// </summary>
	public class MultiLengthIterator : LengthIterator, IMultiValue
	{
		public Func<IMultiPanel> Panel { get; }
		private readonly MultiIteratorHandler<double, double?, LengthValue, LengthIterator> _handler;

		/// <summary>One slider driving the iterators of every selected item (built by MultiWrapper).</summary>
		public MultiLengthIterator(IFacade facade, List<LengthIterator> values, IEnumerable<object> data, Func<IMultiPanel> panel)
			: base(facade, values.First().DisplayProperty, null)
		{
			Panel = panel;
			// Each source iterator contributes its DisplayProperty as one of the values moved
			// together.
			_handler = new MultiIteratorHandler<double, double?, LengthValue, LengthIterator>(values.Select(v => v.DisplayProperty), this, facade);
		}

		public override ICommand OnDragStarted => _handler.OnDragStarted;

		public override ICommand OnDragEnded => _handler.OnDragEnded;

		public override void OnIncreaseStep()
		{
			_handler.OnIncreaseStep();
		}

		public override void OnDecreaseStep()
		{
			_handler.OnDescreaseStep();
		}

		public override double SliderValue
		{
			get { return _handler.SliderValue; }
			set { _handler.SliderValue = value; }
		}
	}

	/// <summary>
	/// Same arrangement as MultiLengthIterator, for scale values.
	/// </summary>
	public class MultiScaleIterator : ScaleIterator, IMultiValue
	{
		public Func<IMultiPanel> Panel { get; }
		private readonly MultiIteratorHandler<double, double?, ScaleValue, ScaleIterator> _handler;

		/// <summary>One slider driving the iterators of every selected item (built by MultiWrapper).</summary>
		public MultiScaleIterator(IFacade facade, List<ScaleIterator> values, IEnumerable<object> data, Func<IMultiPanel> panel)
			: base(facade, values.First().DisplayProperty, null)
		{
			Panel = panel;
			_handler = new MultiIteratorHandler<double, double?, ScaleValue, ScaleIterator>(values.Select(v => v.DisplayProperty), this, facade);
		}
		public override ICommand OnDragStarted => _handler.OnDragStarted;

		public override ICommand OnDragEnded => _handler.OnDragEnded;

		public override void OnIncreaseStep()
		{
			_handler.OnIncreaseStep();
		}

		public override void OnDecreaseStep()
		{
			_handler.OnDescreaseStep();
		}

		public override double SliderValue
		{
			get { return _handler.SliderValue; }
			set { _handler.SliderValue = value; }
		}
	}

	/// <summary>
	/// Same arrangement as MultiLengthIterator, for unitless values.
	/// </summary>
	public class MultiUnitlessIterator : UnitlessIterator, IMultiValue
	{
		public Func<IMultiPanel> Panel { get; }
		private readonly MultiIteratorHandler<double, double?, UnitlessValue, UnitlessIterator> _handler;

		/// <summary>One slider driving the iterators of every selected item (built by MultiWrapper).</summary>
		public MultiUnitlessIterator(IFacade facade, List<UnitlessIterator> values, IEnumerable<object> data, Func<IMultiPanel> panel)
			: base(facade, values.First().DisplayProperty, null)
		{
			Panel = panel;
			_handler = new MultiIteratorHandler<double, double?, UnitlessValue, UnitlessIterator>(values.Select(v => v.DisplayProperty), this, facade);
		}
		public override ICommand OnDragStarted => _handler.OnDragStarted;

		public override ICommand OnDragEnded => _handler.OnDragEnded;

		public override void OnIncreaseStep()
		{
			_handler.OnIncreaseStep();
		}

		public override void OnDecreaseStep()
		{
			_handler.OnDescreaseStep();
		}

		public override double SliderValue
		{
			get { return _handler.SliderValue; }
			set { _handler.SliderValue = value; }
		}
	}

	/// <summary>
	/// Same arrangement as MultiLengthIterator, with int building values and int? as the nullable
	/// form.
	/// </summary>
	public class MultiIntIterator : IntIterator, IMultiValue
	{
		public Func<IMultiPanel> Panel { get; }
		private readonly MultiIteratorHandler<int, int?, IntValue, IntIterator> _handler;

		/// <summary>One slider driving the iterators of every selected item (built by MultiWrapper).</summary>
		public MultiIntIterator(IFacade facade, List<IntIterator> values, IEnumerable<object> data, Func<IMultiPanel> panel)
			: base(facade, values.First().DisplayProperty, null)
		{
			Panel = panel;
			_handler = new MultiIteratorHandler<int, int?, IntValue, IntIterator>(values.Select(v => v.DisplayProperty), this, facade);
		}
		public override ICommand OnDragStarted => _handler.OnDragStarted;

		public override ICommand OnDragEnded => _handler.OnDragEnded;

		public override void OnIncreaseStep()
		{
			_handler.OnIncreaseStep();
		}

		public override void OnDecreaseStep()
		{
			_handler.OnDescreaseStep();
		}

		public override int SliderValue
		{
			get { return _handler.SliderValue; }
			set { _handler.SliderValue = value; }
		}
	}




	/// <summary>
	/// Length field shared by several items: its own DisplayValue holds the entered value, and its
	/// checks and data are combined from _displayProps.
	/// </summary>
	public class MultiLengthValue : LengthValue, IMultiValue
	{
		private IList<LengthValue> _displayProps;
		public Func<IMultiPanel> Panel { get; }
		public MultiLengthValue(IFacade facade, IEnumerable<LengthValue> valuesIn, IEnumerable<object> data, Func<IMultiPanel> panel)
			: base(()=>facade, ()=>valuesIn.FirstOrDefault()?.Label, DisplayPropertyTooltip.None, false)
		{
			Panel = panel;
			// Reuses the caller's list when one is passed, so later changes to that list are seen;
			// any other sequence is copied once.
			_displayProps = (valuesIn as IList<LengthValue>) ?? valuesIn.ToList();

			// Copies the entered display value into every item, gathers each item's command and
			// returns null when none produced one; panel refreshes are suppressed before the
			// combined command is built.
			OnUserChanged = () =>
			{
				RepresentsDifferentValues = false;
				var cmds = new List<ICommandBase>();
				foreach (var lengthValue in _displayProps)
				{
					lengthValue.DisplayValue.Value = DisplayValue.Value;
					var c = lengthValue.OnUserChanged();
					if (c != null)
					{
						cmds.Add(c);
					}
				}
				if (!cmds.Any()) return null;
                Panel().SuppressMultiEditRefreshes();
                // The facade comes from the first collected command, which exists because an empty
                // list returned earlier.
                return new MultiPropertyPanelCommand(cmds[0].Facade, cmds, Panel(), null);
			};

			var firstValue = _displayProps.FirstOrDefault();
			if (firstValue != null)
			{
				var commandsWhenChanged = _displayProps.Select(v => v.CommandWhenChanged).ToList();
				// A combined CommandWhenChanged is set only when every item has one; otherwise it
				// stays unset.
				if (commandsWhenChanged.All(c => c != null))
				{
					CommandWhenChanged = val =>
					{
                        Panel().SuppressMultiEditRefreshes();
						// Items returning null are dropped, and the combined command is still
						// built even if none remain.
						var cmds = commandsWhenChanged.Select(c => c(val)).Where(c=>c!=null).ToList();
						return new MultiPropertyPanelCommand(facade, cmds, panel(), null);
						
					};
				}
				// Validation defers to the first item only.
				ValidChange = newValue => firstValue.ValidChange?.Invoke(newValue);
				EnabledCheck = MultiHelperMethods.IsEnabled(_displayProps);
				VisibilityCheck = MultiHelperMethods.IsVisible(_displayProps);
				this.DataSource = () =>
				{
					var firstDataValue = firstValue.DataSource?.Invoke();
					// Each DataSource read also updates the mixed-value flag, which is set when
					// any item's data is not equal to the first item's within tolerance.
					RepresentsDifferentValues = _displayProps.Any(p => p?.DataSource?.Invoke().IsEqualWithinTolerance(firstDataValue)!=true);
					return _displayProps.Select(v => v.DataSource?.Invoke()).Define(v => v, true);
				};
				Tooltip = firstValue.Tooltip;
				Label = firstValue.Label;
			}
		}

		public override double MinValue
		{
			get
			{
				// Both bounds are the items' bounds combined by Define.
				return _displayProps.Define(d => d.MinValue);
			}
		}


		public override double MaxValue
		{
			get
			{
				return _displayProps.Define(d => d.MaxValue);
			}
		}

		public override bool IsReadOnly
		{
			// Read-only as soon as any item is read-only; the setter ignores assignments.
			get { return _displayProps.Any(p => p.IsReadOnly); }
			protected set
			{
				
			}
		}
	}
}
