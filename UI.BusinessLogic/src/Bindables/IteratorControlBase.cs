/*
 * Drives a slider-style control that is bound to an editable display property. Values are stored
 * internally in building units and converted to display units for the view. The base class clamps
 * incoming slider values to the property's min and max. During a drag it forwards each value to
 * OnSlideChanging; otherwise it wraps the property's CommandWhenChanged in an undoable
 * GenericCommand, and a drag end issues one command measured from the drag-start value. Subclasses
 * supply unit conversion, equality, bounds checks, ticks and stepping: DoubleIterator does this
 * for doubles through the building's converter, and IntIterator for integers with identity
 * conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// TBldg is the value in building units; MinValue, MaxValue, BuildingValue and
    /// CommandWhenChanged of TProperty are all read in those units.
    /// </summary>
    public abstract class IteratorControlBase<TProperty, TBldg, TBldgNullable> : RefreshableVmBase, IIterativeValue where TProperty : EditableDataValue<TBldg, TBldgNullable>
    {
        protected readonly IFacade _facade;
        /// <summary>
        /// Current slider position in building units. During a drag it can differ from
        /// DisplayProperty.BuildingValue; ProcessorRefresh copies the property's value back into
        /// it.
        /// </summary>
        protected TBldg _sliderValue;
        protected bool _inDrag;
        /// <summary>
        /// Building value captured when a drag begins. On drag end it is compared with the final
        /// position and used as the value to return to on undo.
        /// </summary>
        TBldg _dragStartValue;

        public abstract TBldg DisplayStepSize { get; }

        protected internal abstract TBldg GetDisplayValue(TBldg value);
        protected internal abstract TBldg GetBuildingValue(TBldg displayValue);
        protected internal abstract bool AreEqual(TBldg oldValue, TBldg newValue);
        protected internal abstract bool GreaterThanMax(TBldg value);
        protected internal abstract bool LessThanMin(TBldg value);
        protected abstract TBldg[] GetTicks { get; }
        public abstract TBldg NextStepBuildingValue(TBldg currentValue);
        public abstract TBldg PreviousStepBuildingValue(TBldg currentValue);

        protected IteratorControlBase(IFacade facade, TProperty property, Action<TBldg> onSlideChanging)
        {
            _facade = facade;
            OnSlideChanging = onSlideChanging;
            CommandWhenChanged = property.CommandWhenChanged;
            DisplayProperty = property;
            // A property without CommandWhenChanged throws here, because RunCommand calls that
            // delegate every time a change is committed.
            if (property.CommandWhenChanged == null)
            {
                throw new InvalidOperationException("This control requires commandWhenChanged to be implemented for the display property " + property.Label);
            }
            _sliderValue = DisplayProperty.BuildingValue;
        }

        public Action<TBldg> OnSlideChanging { get; }
        public Func<TBldg, UI.Interfaces.Commands.Base.ICommandBase> CommandWhenChanged { get; }
        public Func<TBldg, TBldg> StepSizeFunction { get; set; }

        public TBldg DisplayMinValue => GetDisplayValue(DisplayProperty.MinValue);
        public TBldg DisplayMaxValue => GetDisplayValue(DisplayProperty.MaxValue);

        [Refreshable]
        public TProperty DisplayProperty { get; }
        
        /// <summary>
        /// The getter converts the stored building value to display units. The setter takes display
        /// units and converts them back before clamping.
        /// </summary>
        public virtual TBldg SliderValue
        {
            get { return GetDisplayValue(_sliderValue); }
            set
            {
                // If we're going to set a value, do some bounds checking first, so we don't run the action if we don't have to.
                TBldg newValue = GetBuildingValue(value);

                // Example: with a max of 10 and an entered building value of 12, newValue becomes
                // 10 before the comparison, so entering an over-range value again while already at
                // max does nothing.
                if (GreaterThanMax(newValue))
                    newValue = DisplayProperty.MaxValue;
                if (LessThanMin(newValue))
                    newValue = DisplayProperty.MinValue;

                // If the value is unchanged, no callback, command or refresh runs.
                if (!AreEqual(_sliderValue, newValue))
                {
                    _sliderValue = newValue;
                    
                    // During a drag only the callback runs, so intermediate positions create no
                    // undo entries. Outside a drag, the change from the property's stored value
                    // becomes one command.
                    if (_inDrag)
                        OnSlideChanging(_sliderValue);
                    else
                        RunCommand(_sliderValue, DisplayProperty.BuildingValue);

                    DisplayProperty.ProcessorRefresh();
                }
            }
        }

        /// <summary>
        /// Tick positions are converted to display units and joined without spaces, so a double
        /// slider from 0 to 10 gives "0,5,10".
        /// </summary>
        public string TicksDisplay => string.Join(",", GetTicks.Select(GetDisplayValue));

        public virtual System.Windows.Input.ICommand OnDragStarted
        {
            get
            {
                return new Prism.Commands.DelegateCommand(() =>
                {
                    // The start value comes from the property rather than _sliderValue, so it
                    // matches what undo should restore.
                    _dragStartValue = DisplayProperty.BuildingValue;
                    _inDrag = true;
                });
            }
        }

        public virtual System.Windows.Input.ICommand OnDragEnded
        {
            get
            {
                return new Prism.Commands.DelegateCommand(() =>
                {
                    _inDrag = false;
                    // If the drag ends where it started, no command runs. Otherwise one command
                    // covers the whole drag, with the start value as its undo target.
                    if (!AreEqual(_sliderValue, _dragStartValue))
                    {
                        RunCommand(_sliderValue, _dragStartValue);
                    }
                });
            }
        }

        /// <summary>
        /// Redo and undo each ask CommandWhenChanged for a new command, built from the captured new
        /// or old value, so undo applies a forward change back to the old value. If no command
        /// comes back for the new value, OnUndo is cleared so nothing is left to undo.
        /// </summary>
        private void RunCommand(TBldg newValue, TBldg oldValue)
        {
            GenericCommand cmd = new GenericCommand(_facade);
            cmd.OnDo = async () =>
            {
                Interfaces.Commands.Base.ICommandBase newCmd = CommandWhenChanged(newValue);
                if (newCmd != null)
                {
                    // Copying the inner command's description lets the undo history show what was
                    // changed.
                    cmd.Description = newCmd.Description;
                    await newCmd.Do();
                }
                else
                {
                    cmd.OnUndo = null;
                }
            };
            cmd.OnUndo = async () =>
            {
                Interfaces.Commands.Base.ICommandBase undoCmd = CommandWhenChanged(oldValue);
                if (undoCmd != null)
                {
                    await undoCmd.Do();
                }
            };
            cmd.Run();
        }

        public override void ProcessorRefresh()
        {
            // Make sure that the logic for refreshable still works.
            base.ProcessorRefresh();

            // Update all the elements on this slider.
            RaisePropertyChanged(nameof(DisplayStepSize));
            RaisePropertyChanged(nameof(DisplayMaxValue));
            RaisePropertyChanged(nameof(DisplayMinValue));
            
            // Overwrites the local position with the property's stored value before SliderValue is
            // raised, so the view shows what the property now holds.
            _sliderValue = DisplayProperty.BuildingValue;
            RaisePropertyChanged(nameof(SliderValue));

            RaisePropertyChanged(nameof(TicksDisplay));
            RaisePropertyChanged(nameof(IsVisible));
        }

        // We can't use buttons bound to the whole DisplayProperty, 
        // because we need the arguments to those commands to bind to SliderValue, not the whole display property's bounded value.
        public virtual void OnIncreaseStep()
        {
            // Steps in building units, then converts to display units because the SliderValue
            // setter expects display input; the setter then clamps and runs the command.
            TBldg newBuildingValue = NextStepBuildingValue(_sliderValue);
            SliderValue = GetDisplayValue(newBuildingValue);
            // Raised even when the setter changed nothing, for example when clamped at max, so the
            // view rereads the value it may have moved locally.
            RaisePropertyChanged(nameof(SliderValue));
        }
        public virtual void OnDecreaseStep()
        {
            TBldg newBuildingValue = PreviousStepBuildingValue(_sliderValue);
            SliderValue = GetDisplayValue(newBuildingValue);
            RaisePropertyChanged(nameof(SliderValue));
        }

        public bool IsVisible => DisplayProperty.IsVisible;
    }

    /// <summary>
    /// Shared logic for double properties. Subclasses only choose how the building's converter maps
    /// values to and from display units.
    /// </summary>
    public abstract class DoubleIterator<TDisplayProp> : IteratorControlBase<TDisplayProp, double, double?> where TDisplayProp : EditableDataValue<double, double?>
    {
        public DoubleIterator(IFacade facade, TDisplayProp property, Action<double> onSlideChanging) : base(facade, property, onSlideChanging)
        {
            // The default step is one building unit everywhere; callers can replace
            // StepSizeFunction to vary the step with the current value.
            StepSizeFunction = val => 1;
        }

        public override double DisplayStepSize {
            get {
                // The property's raw display value is passed to StepSizeFunction; zero within
                // tolerance is replaced by 1. With the default function the result is 1 either
                // way.
                double step = this.DisplayProperty.RawDisplayValue;
                if (step.IsEqualWithinTolerance(0))
                    return StepSizeFunction(1);

                return StepSizeFunction(step);
            }
        }

        protected internal override bool AreEqual(double oldValue, double newValue)
        {
            // A very tight tolerance, so any real movement counts as a change while rounding noise
            // from unit conversion does not.
            return oldValue.IsEqualWithinTolerance(newValue, 1e-14);
        }

        protected override double[] GetTicks
        {
            get
            {
                double min = DisplayProperty.MinValue;
                // Three ticks at min, midpoint and max: a min of 2 and a max of 10 give 2, 6 and
                // 10.
                double mid = DisplayProperty.MinValue + (DisplayProperty.MaxValue - DisplayProperty.MinValue) / 2;
                double max = DisplayProperty.MaxValue;
                return new double[] { min, mid, max };
            }
        }

        protected internal override bool GreaterThanMax(double value)
        {
            return value > DisplayProperty.MaxValue;
        }

        protected internal override bool LessThanMin(double value)
        {
            return value < DisplayProperty.MinValue;
        }

        public override double NextStepBuildingValue(double currentBuildingValue)
        {
            // The step is computed from the current value and is not clamped here; the SliderValue
            // setter clamps the result.
            return currentBuildingValue + StepSizeFunction(currentBuildingValue);
        }

        public override double PreviousStepBuildingValue(double currentBuildingValue)
        {
            return currentBuildingValue - StepSizeFunction(currentBuildingValue);
        }
    }

    /// <summary>
    /// Each concrete double iterator pairs one converter display method with the matching Display
    /// wrapper type for the reverse conversion.
    /// </summary>
    public class UnitlessIterator : DoubleIterator<UnitlessValue>
    {
        public UnitlessIterator(IFacade facade, UnitlessValue property, Action<double> onSlideChanging) : base(facade, property, onSlideChanging)
        {
        }
        protected internal override double GetDisplayValue(double value) => (double)_facade.Building.Converter.ToDisplayUnitless(value).Value;
        protected internal override double GetBuildingValue(double value)
        {
            // The display number is wrapped with the converter's own display formatter so that
            // ToBuilding reads it in the current display units.
            GARSALIA.Data.Metrology.DisplayUnitless unitVal = new GARSALIA.Data.Metrology.DisplayUnitless(value, _facade.Building.Converter.DisplayFormatter);
            return _facade.Building.Converter.ToBuilding(unitVal);
        }
    }

    public class LengthIterator : DoubleIterator<LengthValue>
    {
        public LengthIterator(IFacade facade, LengthValue property, Action<double> onSlideChanging) : base(facade, property, onSlideChanging)
        {
        }
        protected internal override double GetDisplayValue(double value) => (double)_facade.Building.Converter.ToDisplay(value).Value;
        protected internal override double GetBuildingValue(double displayValue)
        {
            // Same pattern for lengths: the display number is wrapped with the current formatter
            // before being converted back to building units.
            GARSALIA.Data.Metrology.DisplayLength len = new GARSALIA.Data.Metrology.DisplayLength(displayValue, _facade.Building.Converter.DisplayFormatter);
            return _facade.Building.Converter.ToBuilding(len);
        }
    }

    public class ScaleIterator : DoubleIterator<ScaleValue>
    {
        public ScaleIterator(IFacade facade, ScaleValue property, Action<double> onSlideChanging) : base(facade, property, onSlideChanging)
        {
        }
        /// <summary>
        /// Scale values use ToDisplayScale one way and a DisplayScale wrapper the other way.
        /// </summary>
        protected internal override double GetDisplayValue(double value) => (double)_facade.Building.Converter.ToDisplayScale(value).Value;
        protected internal override double GetBuildingValue(double value)
        {
            GARSALIA.Data.Metrology.DisplayScale len = new GARSALIA.Data.Metrology.DisplayScale(value, _facade.Building.Converter.DisplayFormatter);
            return _facade.Building.Converter.ToBuilding(len);
        }
    }

    public class TimeIterator : DoubleIterator<TimeValue>
    {
        public TimeIterator(IFacade facade, TimeValue property, Action<double> onSlideChanging) : base(facade, property, onSlideChanging)
        {
        }
        /// <summary>
        /// Time values use ToDisplayTime one way and a DisplayTime wrapper the other way.
        /// </summary>
        protected internal override double GetDisplayValue(double value) => (double)_facade.Building.Converter.ToDisplayTime(value).Value;
        protected internal override double GetBuildingValue(double value)
        {
            GARSALIA.Data.Metrology.DisplayTime len = new GARSALIA.Data.Metrology.DisplayTime(value, _facade.Building.Converter.DisplayFormatter);
            return _facade.Building.Converter.ToBuilding(len);
        }
    }

    /// <summary>
    /// Integer slider whose display and building values are the same number, so no conversion takes
    /// place.
    /// </summary>
    public class IntIterator : IteratorControlBase<IntValue, int, int?>
    {
        public IntIterator(IFacade facade, IntValue property, Action<int> onSlideChanging) : base(facade, property, onSlideChanging)
        {
            StepSizeFunction = val => 1;
        }

        public override int DisplayStepSize
        {
            get
            {
                // As in DoubleIterator, a zero raw display value is replaced by 1 before
                // StepSizeFunction is called.
                int step = DisplayProperty.RawDisplayValue;
                if (step == 0)
                    return StepSizeFunction(1);

                return StepSizeFunction(step);
            }
        }

        protected internal override int GetDisplayValue(int value) => value;
        protected internal override int GetBuildingValue(int displayValue) => displayValue;
        protected internal override bool AreEqual(int oldValue, int newValue) => oldValue == newValue;
        protected internal override bool GreaterThanMax(int value)
        {
            return value > DisplayProperty.MaxValue;
        }
        protected internal override bool LessThanMin(int value)
        {
            return value < DisplayProperty.MinValue;
        }
        /// <summary>
        /// Ticks start at 1 regardless of MinValue. Example: a max of 10 gives 1, 5 and 10, and
        /// nothing is appended because the last tick already equals the max.
        /// </summary>
        protected override int[] GetTicks
        {
            get
            {
                int max = DisplayProperty.MaxValue;

                // Put a tick at 1, and then add a tick every 5.
                List<int> ticks = new List<int>() { 1 };
                int val = 0;
                while (val < max)
                {
                    val += 5;
                    ticks.Add(val);
                }

                // If that didn't hit the max, then put one there too.
                if (ticks.Last() != max)
                    ticks.Add(max);

                return ticks.ToArray();
            }
        }

        public override int NextStepBuildingValue(int currentBuildingValue)
        {
            // Integer steps are not clamped here either; the SliderValue setter clamps them to the
            // property's range.
            return currentBuildingValue + StepSizeFunction(currentBuildingValue);
        }

        public override int PreviousStepBuildingValue(int currentBuildingValue)
        {
            return currentBuildingValue - StepSizeFunction(currentBuildingValue);
        }
    }
}
