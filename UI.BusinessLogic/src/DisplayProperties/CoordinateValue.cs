/*
 * Edits a three-component length coordinate through three text fields, one per axis, each with its
 * own focus, pending text, invalid flag and multiple-values flag. A setter parses the typed text
 * as a length expression and builds a new coordinate with only that axis replaced. It then checks
 * the coordinate with ValidChange and passes it to UpdateValue; text that fails parsing or
 * validation is kept as pending text and the field is flagged invalid. Getters show the
 * multiple-values text, the pending text, the raw number while focused, or the formatted value
 * otherwise. OnRefresh reloads the display coordinate from DataSource and sets the read-only
 * state.
 */
using System;
using System.Globalization;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
namespace UI.BusinessLogic.DisplayProperties
{
    public class CoordinateValue : VectorValue<NVector,DisplayCoordinate>
    {
        #region Do Not Use Property Display Values

        /// <summary>
        /// Per-axis flags; when one is set, that axis's text shows MultipleValuesText and its
        /// existing value counts as NaN in CheckForValidEntry.
        /// </summary>
        private bool _representsDifferentValuesY;
        private bool _representsDifferentValuesZ;
        private bool _representsDifferentValuesX;
        /// <summary>
        /// Raw text the user typed that failed parsing or validation, shown back while that axis is
        /// flagged invalid.
        /// </summary>
        protected string _proposedValue1;
        protected string _proposedValue2;
        protected string _proposedValue3;
        private bool _hasFocus1;
        private bool _hasFocus2;
        private bool _hasFocus3;
        private bool _isInvalidValue2;
        private bool _isInvalidValue3;

        #endregion
        public CoordinateValue(Func<IFacade> facade, Func<string> label, DisplayPropertyTooltip tooltip, bool readOnly = false) : base(facade, label, tooltip, readOnly)
        {
        }

        /// <summary>
        /// True when any of the three axis flags is set.
        /// </summary>
        public override bool RepresentsDifferentValues => RepresentsDifferentValuesX || RepresentsDifferentValuesY || RepresentsDifferentValuesZ;

        public bool RepresentsDifferentValuesX
        {
            get { return _representsDifferentValuesX; }
            set
            {
                _representsDifferentValuesX = value;
                RaisePropertyChanged(nameof(RepresentsDifferentValuesX));
                // Each component setter raises RepresentsDifferentValues.
                RaisePropertyChanged(nameof(BindableText));
                RaisePropertyChanged(nameof(RepresentsDifferentValues));
            }
        }
        public bool RepresentsDifferentValuesY
        {
            get { return _representsDifferentValuesY; }
            set
            {
                _representsDifferentValuesY = value;
                RaisePropertyChanged(nameof(RepresentsDifferentValuesY));
                RaisePropertyChanged(nameof(BindableText2));
                RaisePropertyChanged(nameof(RepresentsDifferentValues));
            }
        }

        public bool RepresentsDifferentValuesZ
        {
            get { return _representsDifferentValuesZ; }
            set
            {
                _representsDifferentValuesZ = value;
                RaisePropertyChanged(nameof(RepresentsDifferentValuesZ));
                RaisePropertyChanged(nameof(BindableText3));
                RaisePropertyChanged(nameof(RepresentsDifferentValues));
            }
        }
        public override bool HasFocus
        {
            get { return _hasFocus1; }
            set
            {
                // Any focus change, gained or lost, drops the pending X text and clears the X
                // invalid state and message, so the field falls back to the stored value.
                if (_hasFocus1 == value) return;
                _hasFocus1 = value;
                _proposedValue1 = null;
                DisplayValueIsInvalid = false;
                InvalidValueText = null;
                RaisePropertyChanged(nameof(HasFocus));
                // The text switches between raw and formatted forms with focus, so bindings must
                // read it again.
                RaisePropertyChanged(nameof(BindableText));
            }
        }
        public bool HasFocus2
        {
            get { return _hasFocus2; }
            set
            {
                if (_hasFocus2 == value) return;
                _hasFocus2 = value;
                _proposedValue2 = null;
                DisplayValueIsInvalid2 = false;
                // InvalidValueText is shared by all three axes, so a focus change on any field
                // clears the message.
                InvalidValueText = null;
                RaisePropertyChanged(nameof(HasFocus2));
                RaisePropertyChanged(nameof(BindableText2));
            }
        }
        public bool HasFocus3
        {
            get { return _hasFocus3; }
            set
            {
                if (_hasFocus3 == value) return;
                _hasFocus3 = value;
                _proposedValue3 = null;
                DisplayValueIsInvalid3 = false;
                InvalidValueText = null;
                RaisePropertyChanged(nameof(HasFocus3));
                RaisePropertyChanged(nameof(BindableText3));
            }
        }


        public bool DisplayValueIsInvalid2
        {
            get { return _isInvalidValue2; }
            set
            {
                if (value == _isInvalidValue2) return;
                _isInvalidValue2 = value;
                RaisePropertyChanged(nameof(DisplayValueIsInvalid2));
            }
        }
        public bool DisplayValueIsInvalid3
        {
            get { return _isInvalidValue3; }
            set
            {
                if (value == _isInvalidValue3) return;
                _isInvalidValue3 = value;
                RaisePropertyChanged(nameof(DisplayValueIsInvalid3));
            }
        }

        public override NVector BuildingValue
        {
            get
            {
                // A display coordinate holding no vector builds as null rather than being
                // converted.
                if (DisplayValue.Value == null) return null;
                return Converter.ToBuilding(DisplayValue);
            }
        }

        public override string BindableText
        {
            get
            {
                if (RepresentsDifferentValuesX) return MultipleValuesText;

                if (!DisplayValueIsInvalid)
                {
                    // A focused field shows the plain number in the current UI culture for
                    // editing; an unfocused one shows the formatted DisplayValueX.
                    return HasFocus ? DisplayValue?.Value?.X.ToString(CultureInfo.CurrentUICulture) : DisplayValue?.DisplayValueX;
                }
                return _proposedValue1;
                
            }
            set
            {
                // Parses the text as an arithmetic length expression in the current units profile;
                // null means it could not be parsed, and invalidExplanation says why.
                var destVal = ArithmeticParser.ParseExpression(value, out string invalidExplanation, UnitType.Length, DisplayFormatter.UnitsProfile);

                if (destVal == null)
                {
                    _proposedValue1 = value;
                    DisplayValueIsInvalid = true;

                    InvalidValueText = invalidExplanation;
                    return;
                }

                // Null here means the entry matches the current X and nothing needs updating, so
                // the field keeps its current state.
                var d = CheckForValidEntry((double) destVal, NVector.Component.X);

                if (d == null)
                    return;
                var b = Converter.ToBuilding(d);

                // ValidChange returns a message to reject the value or null to accept it; with no
                // ValidChange set, any parsed value is accepted.
                InvalidValueText = ValidChange?.Invoke(b);

                if (InvalidValueText != null)
                {
                    _proposedValue1 = value;
                    DisplayValueIsInvalid = true;
                    return;
                }

                // Clears only the X flag; Y and Z keep their own invalid state.
                DisplayValueIsInvalid = false;

                UpdateValue(d, b);
            }
        }
        public override DisplayCoordinate DisplayValue
        {
            get { return _displayValue; }
            protected set
            {
                // There is no equality check, so every assignment notifies all three axis texts
                // again.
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
                if (RepresentsDifferentValuesY) return MultipleValuesText;

                if (!DisplayValueIsInvalid2)
                {
                    return HasFocus2 ? DisplayValue?.Value?.Y.ToString(CultureInfo.CurrentUICulture) : DisplayValue?.DisplayValueY;
                }
                return _proposedValue2;

            }
            set
            {
                // Y follows the same parse, unchanged-check, validate and update steps as X, with
                // its own pending text and invalid flag.
                var destVal = ArithmeticParser.ParseExpression(value, out string invalidExplanation, UnitType.Length, DisplayFormatter.UnitsProfile);

                if (destVal == null)
                {
                    _proposedValue2 = value;
                    DisplayValueIsInvalid2 = true;
                    InvalidValueText = invalidExplanation;

                    return;
                }
                var d = CheckForValidEntry((double)destVal, NVector.Component.Y);

                if (d == null)
                    return;
                var b = Converter.ToBuilding(d);

                InvalidValueText = ValidChange?.Invoke(b);

                if (InvalidValueText != null)
                {
                    _proposedValue2 = value;
                    DisplayValueIsInvalid2 = true;
                    return;
                }

                DisplayValueIsInvalid2 = false;

                UpdateValue(d, b);
            }
        }

        public override string BindableText3
        {
            get
            {
                if (RepresentsDifferentValuesZ) return MultipleValuesText;

                if (!DisplayValueIsInvalid3)
                {
                    return HasFocus3 ? DisplayValue?.Value?.Z.ToString(CultureInfo.CurrentUICulture) : DisplayValue?.DisplayValueZ;
                }
                return _proposedValue3;

            }
            set
            {
                // Z repeats the same steps with its own pending text and invalid flag.
                var destVal = ArithmeticParser.ParseExpression(value, out string invalidExplanation, UnitType.Length, DisplayFormatter.UnitsProfile);

                if (destVal == null)
                {
                    _proposedValue3 = value;
                    DisplayValueIsInvalid3 = true;
                    InvalidValueText = invalidExplanation;

                    return;
                }
                var d = CheckForValidEntry((double)destVal, NVector.Component.Z);

                if (d == null)
                    return;
                var b = Converter.ToBuilding(d);

                InvalidValueText = ValidChange?.Invoke(b);

                if (InvalidValueText != null)
                {
                    _proposedValue3 = value;
                    DisplayValueIsInvalid3 = true;
                    return;
                }

                DisplayValueIsInvalid3 = false;

                UpdateValue(d, b);
            }
        }

        /// <summary>
        /// Builds the candidate coordinate by replacing one axis of the current DisplayValue with
        /// the parsed value and keeping the other two; DisplayValue and its Value must be non-null.
        /// Returns null to skip the update when no axis is flagged invalid and the parsed value
        /// matches the existing one within 1e-14. For example, with X at 2.5, typing 2.5 into the X
        /// field sends nothing.
        /// </summary>
        protected DisplayCoordinate CheckForValidEntry(double parsedValue, NVector.Component component)
        {
            DisplayCoordinate parsedVector;
            double existingValue;
            switch (component)
            {
                case NVector.Component.X:
                    parsedVector = new DisplayCoordinate(new NVector(parsedValue, DisplayValue.Value.Y, DisplayValue.Value.Z), DisplayFormatter);
                    // An axis showing multiple values uses NaN as its existing value instead of
                    // the coordinate's own X.
                    existingValue = RepresentsDifferentValuesX ? Double.NaN : DisplayValue.Value.X;
                    break;
                case NVector.Component.Y:
                    parsedVector = new DisplayCoordinate(new NVector(DisplayValue.Value.X, parsedValue, DisplayValue.Value.Z), DisplayFormatter);
                    existingValue = RepresentsDifferentValuesY ? Double.NaN : DisplayValue.Value.Y;
                    break;
                case NVector.Component.Z:
                    parsedVector = new DisplayCoordinate(new NVector(DisplayValue.Value.X, DisplayValue.Value.Y, parsedValue), DisplayFormatter);
                    existingValue = RepresentsDifferentValuesZ ? Double.NaN : DisplayValue.Value.Z;
                    break;
                default:
                    // Only the X, Y and Z components are handled; any other value throws.
                    throw new ArgumentException();
            }

            // If any axis is flagged invalid, the candidate is returned even when unchanged, so
            // re-entering the current value still goes through validation and can clear that
            // axis's flag.
            if (!DisplayValueIsInvalid &&
                !DisplayValueIsInvalid2 &&
                !DisplayValueIsInvalid3 &&
                parsedValue.IsEqualWithinTolerance(existingValue, 1e-14))
                return null;
            return parsedVector;
        }

        protected override void OnRefresh()
        {
            var vector = DataSource();
            DisplayValue = Converter.ToDisplay(vector);

            // A null source vector makes the field read-only; otherwise the configured read-only
            // setting applies.
            IsReadOnly = (vector == null || _trueReadOnly);

            base.OnRefresh();
        }
    }
}
