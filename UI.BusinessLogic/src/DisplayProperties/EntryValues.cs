using System;
using GARSALIA.Data.Metrology;
using UI.Interfaces;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.DisplayProperties
{
    /// <summary>A cell the user types into: T as the model holds it, TN the same with "no value".</summary>
    public abstract class TextEntryValue<T, TN> : EditableDataValue<T, TN>
    {
        protected TextEntryValue(Func<IFacade> facade, Func<string> label, DisplayPropertyTooltip tooltip, bool readOnly = false)
            : base(facade, label, tooltip, readOnly)
        {
        }

        public virtual string WatermarkText => RepresentsDifferentValues ? MultipleWatermark : DisplayTypeBase.NullText;
    }

    /// <summary>
    /// A number cell shown in display units (TDisplay) and kept in building units (TBldg). A typed
    /// value that passes the range and ValidChange checks goes to UpdateValue, which makes the command.
    /// </summary>
    public abstract class DoubleBasedValue<TBldg, TBldgNullable, TDisplay> : TextEntryValue<TBldg, TBldgNullable>, IDoubleBasedValue<TBldg, TBldgNullable>
    {
        protected TDisplay _displayValue;

        protected DoubleBasedValue(Func<IFacade> facade, Func<string> label, DisplayPropertyTooltip tooltip, bool readOnly = false)
            : base(facade, label, tooltip, readOnly)
        {
        }

        public virtual TDisplay DisplayValue
        {
            get => _displayValue;
            protected set
            {
                _displayValue = value;
                RaisePropertyChanged(nameof(BindableText));
            }
        }

        /// <summary>Says whether the shown value is out of its tolerance (null: no judgement).</summary>
        public Func<bool?> DataValueIsOutOfRangeCheck { get; set; }

        public virtual void UpdateValue(TDisplay newValue, TBldg buildingValue)
        {
            DisplayValue = newValue;
            RunUserChange(buildingValue);
        }
    }

    /// <summary>A double kept in building units, converted through the facade's DisplayConverter.</summary>
    public abstract class DoubleBuildingValue<TDisplay> : DoubleBasedValue<double, double?, TDisplay>
        where TDisplay : DisplayTypeBase
    {
        protected DoubleBuildingValue(Func<IFacade> facade, Func<string> label, DisplayPropertyTooltip tooltip, bool readOnly = false)
            : base(facade, label, tooltip, readOnly)
        {
            MinValue = double.MinValue;
            MaxValue = double.MaxValue;
        }

        /// <summary>
        /// A number cell reads its model as soon as it has a source, so that it holds its display
        /// value before the first refresh of what shows it (an iterator starts from that value).
        /// </summary>
        protected override void OnDataSourceSet()
        {
            if (DataSource != null)
            {
                ProcessorRefresh();
            }
        }

        protected virtual TDisplay GetDisplayValue(double? buildingValue)
        {
            var c = Converter;
            object display = typeof(TDisplay) == typeof(DisplayLength) ? c.ToDisplay(buildingValue)
                : typeof(TDisplay) == typeof(DisplayAngle) ? c.ToDisplayAngle(buildingValue)
                : typeof(TDisplay) == typeof(DisplayUnitless) ? c.ToDisplayUnitless(buildingValue)
                : typeof(TDisplay) == typeof(DisplayPercentage) ? c.ToDisplayPercentage(buildingValue)
                : typeof(TDisplay) == typeof(DisplayScale) ? c.ToDisplayScale(buildingValue)
                : typeof(TDisplay) == typeof(DisplayTime) ? c.ToDisplayTime(buildingValue)
                : typeof(TDisplay) == typeof(DisplayTemperature) ? c.ToDisplayTemperature(buildingValue)
                : typeof(TDisplay) == typeof(DisplayPressure) ? (object)c.ToDisplayPressure(buildingValue)
                : throw new NotSupportedException(typeof(TDisplay).Name);
            return (TDisplay)display;
        }

        protected virtual double GetDataSourceValue(TDisplay displayValue)
        {
            var c = Converter;
            switch (displayValue)
            {
                case DisplayLength v: return c.ToBuilding(v);
                case DisplayAngle v: return c.ToBuilding(v);
                case DisplayUnitless v: return c.ToBuilding(v);
                case DisplayPercentage v: return c.ToBuilding(v);
                case DisplayScale v: return c.ToBuilding(v);
                case DisplayTime v: return c.ToBuilding(v);
                case DisplayTemperature v: return c.ToBuilding(v);
                case DisplayPressure v: return c.ToBuilding(v);
                default: throw new NotSupportedException(typeof(TDisplay).Name);
            }
        }
    }

    /// <summary>A vector-like cell (coordinate, direction, transform) kept as TVector, shown as TDisplay.</summary>
    public abstract class VectorValue<TVector, TDisplay> : EditableDataValue<TVector, TVector>
    {
        protected TDisplay _displayValue;

        protected VectorValue(Func<IFacade> facade, Func<string> value, DisplayPropertyTooltip tooltip, bool readOnly = false)
            : base(facade, value, tooltip, readOnly)
        {
        }

        public virtual TDisplay DisplayValue
        {
            get => _displayValue;
            protected set
            {
                _displayValue = value;
                RaisePropertyChanged(nameof(BindableText));
            }
        }

        protected string _bindableText2;
        protected string _bindableText3;

        /// <summary>The texts of the second and third component (the first is BindableText).</summary>
        public virtual string BindableText2
        {
            get => _bindableText2;
            set
            {
                _bindableText2 = value;
                RaisePropertyChanged(nameof(BindableText2));
            }
        }

        public virtual string BindableText3
        {
            get => _bindableText3;
            set
            {
                _bindableText3 = value;
                RaisePropertyChanged(nameof(BindableText3));
            }
        }

        public virtual void UpdateValue(TDisplay newValue, TVector buildingValue)
        {
            DisplayValue = newValue;
            RunUserChange(buildingValue);
        }
    }
}
