/*
 * Edits a three-component vector as three separate text fields, and also defines instrument
 * variants of the length, angle, time, temperature and pressure values. Each vector field has its
 * own focus flag, pending text and invalid flag, but all three share one InvalidValueText and one
 * DisplayValue. Text entered in a field is parsed as a length expression. A candidate vector is
 * then built that replaces only that component, converted to the building form, passed through
 * ValidChange and stored through UpdateValue. OnRefresh reloads the vector from DataSource, which
 * notifies all three fields at once. Each instrument subclass keeps a units profile passed to its
 * constructor and builds its converter from it.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using System.Globalization;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.DisplayProperties
{
    using static DoubleExtensionMethods;

    /// <summary>
    /// The X field uses the inherited HasFocus, DisplayValueIsInvalid and BindableText members,
    /// while Y and Z use the numbered members declared here.
    /// </summary>
    public class FreeVectorValue : VectorValue<NFreeVector, DisplayFreeVector>
    {
        /// <summary>
        /// Raw text the user typed into the X field, kept only while that entry is invalid so the
        /// field keeps showing it instead of the stored value.
        /// </summary>
        protected string _proposedValue1;

        protected string _proposedValue2;

        protected string _proposedValue3;

        /// <summary>
        /// Backs the inherited HasFocus for the X field; the Y and Z fields use the two flags
        /// below.
        /// </summary>
        private bool _hasFocus1;

        private bool _hasFocus2;

        private bool _hasFocus3;

        /// <summary>
        /// The X field's invalid flag is the inherited DisplayValueIsInvalid, so only Y and Z need
        /// their own.
        /// </summary>
        private bool _isInvalidValue2;

        private bool _isInvalidValue3;

        public FreeVectorValue(Func<IFacade> facade, Func<string> label, DisplayPropertyTooltip tooltip, bool readOnly = false)
            : base(facade, label, tooltip, readOnly)
        {
        }

        /// <summary>
        /// A change of focus discards any rejected entry and its error, so a field left with bad
        /// text reverts to the stored value.
        /// </summary>
        public override bool HasFocus
        {
            get
            {
                return _hasFocus1;
            }

            set
            {
                if (_hasFocus1 == value)
                {
                    return;
                }

                _hasFocus1 = value;
                _proposedValue1 = null;
                DisplayValueIsInvalid = false;
                // InvalidValueText is shared by all three fields, so a focus change on any field
                // clears the message set by another.
                InvalidValueText = null;
                RaisePropertyChanged(nameof(HasFocus));
                // The getter switches between raw and formatted text on focus, so the bound text
                // must be re-read.
                RaisePropertyChanged(nameof(BindableText));
            }
        }

        /// <summary>
        /// Focus state for the Y field; it resets the Y pending text and flag in the same way as
        /// HasFocus does for X.
        /// </summary>
        public bool HasFocus2
        {
            get
            {
                return _hasFocus2;
            }

            set
            {
                if (_hasFocus2 == value)
                {
                    return;
                }

                _hasFocus2 = value;
                _proposedValue2 = null;
                DisplayValueIsInvalid2 = false;
                InvalidValueText = null;
                RaisePropertyChanged(nameof(HasFocus2));
                RaisePropertyChanged(nameof(BindableText2));
            }
        }

        /// <summary>
        /// Focus state for the Z field; it resets the Z pending text and flag in the same way as
        /// HasFocus does for X.
        /// </summary>
        public bool HasFocus3
        {
            get
            {
                return _hasFocus3;
            }

            set
            {
                if (_hasFocus3 == value)
                {
                    return;
                }

                _hasFocus3 = value;
                _proposedValue3 = null;
                DisplayValueIsInvalid3 = false;
                InvalidValueText = null;
                RaisePropertyChanged(nameof(HasFocus3));
                RaisePropertyChanged(nameof(BindableText3));
            }
        }

        /// <summary>
        /// Raises a change notification only when the flag actually flips.
        /// </summary>
        public bool DisplayValueIsInvalid2
        {
            get => _isInvalidValue2;

            set
            {
                if (value != _isInvalidValue2)
                {
                    _isInvalidValue2 = value;
                    RaisePropertyChanged(nameof(DisplayValueIsInvalid2));
                }
            }
        }

        public bool DisplayValueIsInvalid3
        {
            get => _isInvalidValue3;

            set
            {
                if (value != _isInvalidValue3)
                {
                    _isInvalidValue3 = value;
                    RaisePropertyChanged(nameof(DisplayValueIsInvalid3));
                }
            }
        }

        /// <summary>
        /// Converted from the display vector on every read; nothing is cached.
        /// </summary>
        public override NFreeVector BuildingValue => Converter.ToBuilding(DisplayValue);

        public override string BindableText
        {
            get
            {
                if (RepresentsDifferentValues)
                {
                    return MultipleValuesText;
                }

                // While focused, the field shows the unformatted X number in the current culture
                // so it can be edited. Unfocused, it shows the formatted DisplayValueX. Either
                // branch gives null when there is no vector.
                if (!DisplayValueIsInvalid)
                {
                    return HasFocus ? DisplayValue?.Value?.X.ToString(CultureInfo.CurrentCulture) : DisplayValue?.DisplayValueX;
                }
                else
                {
                    return _proposedValue1;
                }
            }

            // The entry is parsed as an arithmetic expression in length units of the current
            // profile, so input such as "1+1" yields 2.
            set
            {
                // Parse for arithmetic
                var parsedValue = ArithmeticParser.ParseExpression(value, out string inputParsingErr, UnitType.Length, DisplayFormatter.UnitsProfile);

                // A failed parse keeps the typed text and the parser's error, and leaves the
                // stored vector untouched.
                if (!parsedValue.HasValue)
                {
                    _proposedValue1 = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = inputParsingErr;
                    return;
                }

                // A null result means the entry matches the current X value, so no validation or
                // update runs.
                DisplayFreeVector temp = CheckForValidEntry(parsedValue.Value, NVector.Component.X);
                if (temp == null)
                {
                    return;
                }

                // Now call provided validation method.
                NFreeVector building = Converter.ToBuilding(temp);
                // A null delegate or a null reply accepts the change; any other string is the
                // rejection message.
                InvalidValueText = ValidChange?.Invoke(building);

                if (InvalidValueText != null)
                {
                    _proposedValue1 = value;
                    DisplayValueIsInvalid = true;
                    return;
                }

                // The flag is cleared before UpdateValue so that any text re-read triggered by the
                // update returns the stored value, not the old proposed text.
                DisplayValueIsInvalid = false;
                UpdateValue(temp, building);
            }
        }

        public override DisplayFreeVector DisplayValue
        {
            get
            {
                return _displayValue;
            }

            // One vector backs all three fields, so every field's text is refreshed on each
            // assignment.
            protected set
            {
                _displayValue = value;
                RaisePropertyChanged(nameof(BindableText));
                RaisePropertyChanged(nameof(BindableText2));
                RaisePropertyChanged(nameof(BindableText3));
            }
        }

        public override string BindableText2
        {
            get
            {
                if (RepresentsDifferentValues)
                {
                    return MultipleValuesText;
                }

                if (!DisplayValueIsInvalid2)
                {
                    // Same rule as the X field, applied to the Y component with HasFocus2 and
                    // DisplayValueIsInvalid2.
                    return HasFocus2 ? DisplayValue?.Value?.Y.ToString(CultureInfo.CurrentCulture) : DisplayValue?.DisplayValueY;
                }
                else
                {
                    return _proposedValue2;
                }
            }

            // Same flow as the X setter, but it replaces only Y and records failures in
            // _proposedValue2 and DisplayValueIsInvalid2.
            set
            {
                // Parse for arithmetic
                var parsedValue = ArithmeticParser.ParseExpression(value, out string inputParsingErr, UnitType.Length, DisplayFormatter.UnitsProfile);

                if (!parsedValue.HasValue)
                {
                    _proposedValue2 = value;
                    DisplayValueIsInvalid2 = true;
                    InvalidValueText = inputParsingErr;
                    return;
                }

                DisplayFreeVector temp = CheckForValidEntry(parsedValue.Value, NVector.Component.Y);
                if (temp == null)
                {
                    return;
                }

                // Now call provided validation method.
                NFreeVector building = Converter.ToBuilding(temp);
                InvalidValueText = ValidChange?.Invoke(building);

                if (InvalidValueText != null)
                {
                    _proposedValue2 = value;
                    DisplayValueIsInvalid2 = true;
                    return;
                }

                DisplayValueIsInvalid2 = false;
                UpdateValue(temp, building);
            }
        }

        public override string BindableText3
        {
            get
            {
                if (RepresentsDifferentValues)
                {
                    return MultipleValuesText;
                }

                if (!DisplayValueIsInvalid3)
                {
                    // Same rule as the X field, applied to the Z component with HasFocus3 and
                    // DisplayValueIsInvalid3.
                    return HasFocus3 ? DisplayValue?.Value?.Z.ToString(CultureInfo.CurrentCulture) : DisplayValue?.DisplayValueZ;
                }
                else
                {
                    return _proposedValue3;
                }
            }

            // Same flow as the X setter, but it replaces only Z and records failures in
            // _proposedValue3 and DisplayValueIsInvalid3.
            set
            {
                // Parse for arithmetic
                var parsedValue = ArithmeticParser.ParseExpression(value, out string inputParsingErr, UnitType.Length, DisplayFormatter.UnitsProfile);

                if (!parsedValue.HasValue)
                {
                    _proposedValue3 = value;
                    DisplayValueIsInvalid3 = true;
                    InvalidValueText = inputParsingErr;
                    return;
                }

                DisplayFreeVector temp = CheckForValidEntry(parsedValue.Value, NVector.Component.Z);
                if (temp == null)
                {
                    return;
                }

                // Now call provided validation method.
                NFreeVector building = Converter.ToBuilding(temp);
                InvalidValueText = ValidChange?.Invoke(building);

                if (InvalidValueText != null)
                {
                    _proposedValue3 = value;
                    DisplayValueIsInvalid3 = true;
                    return;
                }

                DisplayValueIsInvalid3 = false;
                UpdateValue(temp, building);
            }
        }

        /// <summary>
        /// Builds a candidate vector from the parsed number and the other two components of the
        /// current DisplayValue, which must therefore be non-null along with its Value. It also
        /// remembers the old value of the edited component for comparison.
        /// </summary>
        private DisplayFreeVector CheckForValidEntry(double parsedValue, NVector.Component component)
        {
            DisplayFreeVector temp;
            double buildingVal;
            switch (component)
            {
                case NVector.Component.X:
                    temp = new DisplayFreeVector(
                        new NFreeVector(
                            parsedValue,
                            DisplayValue.Value.Y,
                            DisplayValue.Value.Z),
                        DisplayFormatter
                    );
                    buildingVal = DisplayValue.Value.X;
                    break;
                case NVector.Component.Y:
                    temp = new DisplayFreeVector(
                        new NFreeVector(
                            DisplayValue.Value.X,
                            parsedValue,
                            DisplayValue.Value.Z),
                        DisplayFormatter
                    );
                    buildingVal = DisplayValue.Value.Y;
                    break;
                case NVector.Component.Z:
                    temp = new DisplayFreeVector(
                        new NFreeVector(
                            DisplayValue.Value.X,
                            DisplayValue.Value.Y,
                            parsedValue),
                        DisplayFormatter
                    );
                    buildingVal = DisplayValue.Value.Z;
                    break;
                default:
                    // Only the X, Y and Z components are handled.
                    throw new ArgumentException();
            }

            // Returns null only when no field is flagged invalid and the number equals the old
            // component within tolerance. For example, with X at 2, typing "1+1" returns null and
            // nothing runs. If any field is flagged, the same number still returns a vector, so it
            // goes through validation and clears that field's flag.
            if (!DisplayValueIsInvalid && !DisplayValueIsInvalid2 && !DisplayValueIsInvalid3 && parsedValue.IsEqualWithinTolerance(buildingVal))
            {
                return null;
            }

            return temp;
        }

        /// <summary>
        /// A null source value forces read-only whatever the constructor flag was; otherwise
        /// _trueReadOnly decides. Assigning DisplayValue refreshes all three field texts.
        /// </summary>
        protected override void OnRefresh()
        {
            NFreeVector newValue = DataSource();
            DisplayValue = Converter.ToDisplay(newValue);
            IsReadOnly = (newValue == null) || _trueReadOnly;
            base.OnRefresh();
        }
    }

    /// <summary>
    /// A length value whose conversions use a units profile fixed at construction instead of the
    /// one the converter would otherwise take.
    /// </summary>
    public class InstrumentLengthValue : LengthValue
    {
        public InstrumentLengthValue(
            Func<IFacade> facade,
            Func<string> label,
            UnitsProfile unitsProfile,
            DisplayPropertyTooltip toolTip = DisplayPropertyTooltip.None,
            bool readOnly = false)
            : base(facade, label, toolTip, readOnly)
        {
            UnitsProfile = unitsProfile;
        }

        /// <summary>
        /// A new converter is created on every access, pairing the current DisplayFormatter with
        /// the stored profile.
        /// </summary>
        protected override DisplayConverter Converter => new DisplayConverter(DisplayFormatter, UnitsProfile);

        private UnitsProfile UnitsProfile { get; }
    }

    /// <summary>
    /// An angle value whose conversions use the units profile given to its constructor.
    /// </summary>
    public class InstrumentAngleValue : AngleValue
    {
        public InstrumentAngleValue(
            Func<IFacade> facade,
            Func<string> label,
            UnitsProfile unitsProfile,
            DisplayPropertyTooltip toolTip = DisplayPropertyTooltip.None,
            bool readOnly = false)
            : base(facade, label, toolTip, readOnly)
        {
            UnitsProfile = unitsProfile;
        }

        /// <summary>
        /// A new converter is created on every access from the current formatter and the fixed
        /// profile.
        /// </summary>
        protected override DisplayConverter Converter => new DisplayConverter(DisplayFormatter, UnitsProfile);

        private UnitsProfile UnitsProfile { get; }
    }

    /// <summary>
    /// A time value whose conversions use the units profile given to its constructor.
    /// </summary>
    public class InstrumentTimeValue : TimeValue
    {
        public InstrumentTimeValue(
            Func<IFacade> facade,
            Func<string> label,
            UnitsProfile unitsProfile,
            DisplayPropertyTooltip toolTip = DisplayPropertyTooltip.None,
            bool readOnly = false)
            : base(facade, label, toolTip, readOnly)
        {
            UnitsProfile = unitsProfile;
        }

        /// <summary>
        /// Built anew on each access, like the other instrument converters.
        /// </summary>
        protected override DisplayConverter Converter => new DisplayConverter(DisplayFormatter, UnitsProfile);

        private UnitsProfile UnitsProfile { get; }
    }

    /// <summary>
    /// A temperature value whose conversions use the units profile given to its constructor.
    /// </summary>
    public class InstrumentTemperatureValue : TemperatureValue
    {
        public InstrumentTemperatureValue(
            Func<IFacade> facade,
            Func<string> label,
            UnitsProfile unitsProfile,
            DisplayPropertyTooltip toolTip = DisplayPropertyTooltip.None,
            bool readOnly = false)
            : base(facade, label, toolTip, readOnly)
        {
            UnitsProfile = unitsProfile;
        }

        /// <summary>
        /// Built anew on each access, like the other instrument converters.
        /// </summary>
        protected override DisplayConverter Converter => new DisplayConverter(DisplayFormatter, UnitsProfile);

        private UnitsProfile UnitsProfile { get; }
    }

    /// <summary>
    /// A pressure value whose conversions use the units profile given to its constructor.
    /// </summary>
    public class InstrumentPressureValue : PressureValue
    {
        public InstrumentPressureValue(
            Func<IFacade> facade,
            Func<string> label,
            UnitsProfile unitsProfile,
            DisplayPropertyTooltip toolTip = DisplayPropertyTooltip.None,
            bool readOnly = false)
            : base(facade, label, toolTip, readOnly)

        {
            UnitsProfile = unitsProfile;
        }

        /// <summary>
        /// Built anew on each access, like the other instrument converters.
        /// </summary>
        protected override DisplayConverter Converter => new DisplayConverter(DisplayFormatter, UnitsProfile);

        private UnitsProfile UnitsProfile { get; }
    }
}
