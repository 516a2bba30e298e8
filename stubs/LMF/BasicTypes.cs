// Stand-in for the LMF tracker SDK's value types (LMF.Tracker.BasicTypes.*): values the tracker keeps, with their
// limits and change events. Setting a writable value clamps it to its limits and raises Changed when it changes.
using System;

namespace LMF.Tracker.BasicTypes.DoubleValue
{
    public delegate void DoubleValueChangedHandler(ReadOnlyDoubleValue sender, double newValue);

    public class ReadOnlyDoubleValue
    {
        private double _value;

        public ReadOnlyDoubleValue(string label, double value, double min = double.MinValue, double max = double.MaxValue)
        {
            Label = label;
            _value = value;
            MinValue = min;
            MaxValue = max;
        }

        public string Label { get; }
        public double MinValue { get; }
        public double MaxValue { get; }
        public event DoubleValueChangedHandler Changed;

        public double Value
        {
            get => _value;
            set => SetValue(value);
        }

        protected internal void SetValue(double value)
        {
            value = Math.Max(MinValue, Math.Min(MaxValue, value));
            if (value.Equals(_value))
                return;
            _value = value;
            Changed?.Invoke(this, value);
        }

        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.CurrentCulture);
    }

    public class DoubleValue : ReadOnlyDoubleValue
    {
        public DoubleValue(string label, double value, double min = double.MinValue, double max = double.MaxValue) : base(label, value, min, max) { }
    }
}

namespace LMF.Tracker.BasicTypes.BoolValue
{
    public delegate void BoolValueChangedHandler(ReadOnlyBoolValue sender, bool newValue);

    public class ReadOnlyBoolValue
    {
        private bool _value;

        public ReadOnlyBoolValue(string label, bool value)
        {
            Label = label;
            _value = value;
        }

        public string Label { get; }
        public event BoolValueChangedHandler Changed;

        public bool Value
        {
            get => _value;
            set => SetValue(value);
        }

        protected internal void SetValue(bool value)
        {
            if (value == _value)
                return;
            _value = value;
            Changed?.Invoke(this, value);
        }

        public override string ToString() => Value.ToString();
    }

    public class BoolValue : ReadOnlyBoolValue
    {
        public BoolValue(string label, bool value) : base(label, value) { }
    }
}

namespace LMF.Tracker.BasicTypes.TimeSpanValue
{
    public delegate void TimeSpanValueChangedHandler(ReadOnlyTimeSpanValue sender, TimeSpan newValue);

    public class ReadOnlyTimeSpanValue
    {
        private TimeSpan _value;

        public ReadOnlyTimeSpanValue(string label, TimeSpan value)
        {
            Label = label;
            _value = value;
        }

        public string Label { get; }
        public event TimeSpanValueChangedHandler Changed;
        public TimeSpan Value => _value;

        protected internal void SetValue(TimeSpan value)
        {
            if (value == _value)
                return;
            _value = value;
            Changed?.Invoke(this, value);
        }
    }
}

namespace LMF.Tracker.BasicTypes.EnumTypes
{
    public delegate void EnumValueChangedHandler<T>(EnumValue<T> sender, T newValue);

    /// <summary>A settable enumeration value (accuracy, meteo source, ...).</summary>
    public class EnumValue<T>
    {
        private T _value;

        public EnumValue(string label, T value)
        {
            Label = label;
            _value = value;
        }

        public string Label { get; }
        public event EnumValueChangedHandler<T> Changed;

        public T Value
        {
            get => _value;
            set
            {
                if (Equals(value, _value))
                    return;
                _value = value;
                Changed?.Invoke(this, value);
            }
        }

        public override string ToString() => Value.ToString();
    }

    public delegate void PowerSourceValueChangedHandler(ReadOnlyPowerSourceValue sender, LMF.Tracker.Enums.EPowerSource newValue);

    public class ReadOnlyPowerSourceValue
    {
        private LMF.Tracker.Enums.EPowerSource _value;

        public ReadOnlyPowerSourceValue(LMF.Tracker.Enums.EPowerSource value) { _value = value; }

        public event PowerSourceValueChangedHandler Changed;
        public LMF.Tracker.Enums.EPowerSource Value => _value;

        protected internal void SetValue(LMF.Tracker.Enums.EPowerSource value)
        {
            if (value == _value)
                return;
            _value = value;
            Changed?.Invoke(this, value);
        }
    }
}

namespace LMF.Tracker.BasicTypes.Collections
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>A read-only list the tracker fills.</summary>
    public class ReadOnlyCollectionBase<T> : IEnumerable<T>
    {
        protected readonly List<T> Items = new List<T>();

        public int Count => Items.Count;
        public T this[int index] => Items[index];
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }
}
