/*
 * Presents a three-component length vector as three editable text boxes, one per axis, converting
 * between the display units profile and building units. Each axis keeps its own focus flag,
 * rejected-text buffer, invalid flag and multiple-values flag, while the first axis reuses the
 * base class's HasFocus and DisplayValueIsInvalid. Typing into a box parses an arithmetic
 * expression, and CheckForValidEntry swaps that one component into a new vector built from the
 * current one. The candidate is then checked by ValidChange in building units and handed in both
 * unit forms to UpdateValue. OnRefresh pulls the building-unit vector from DataSource and rebuilds
 * DisplayValue, which notifies all three boxes at once.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using System;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.DisplayProperties
{
    /// <summary>
    /// The generic arguments pair the raw NVector with DisplayLengthVector, the wrapper that
    /// carries the formatter and the per-axis display strings read by the BindableText getters.
    /// </summary>
    public class LengthVectorValue : VectorValue<NVector, DisplayLengthVector>
    {
        #region Fields
        /// <summary>
        /// Per-axis multiple-values flags: while one is set, the matching box shows
        /// MultipleValuesText or MultipleWatermark instead of a number.
        /// </summary>
        private bool _representsDifferentValuesY;
        private bool _representsDifferentValuesZ;
        private bool _representsDifferentValuesX;
        /// <summary>
        /// Text the user typed that failed parsing or ValidChange. The getters echo it back while
        /// that axis is invalid so the entry is not lost, and any focus change on that axis clears
        /// it.
        /// </summary>
        protected string _proposedValue1;
        protected string _proposedValue2;
        protected string _proposedValue3;
        /// <summary>
        /// _hasFocus1 backs the overridden HasFocus. There is no invalid field for the first axis
        /// because it uses the base DisplayValueIsInvalid.
        /// </summary>
        private bool _hasFocus1;
        private bool _hasFocus2;
        private bool _hasFocus3;
        private bool _isInvalidValue2;
        private bool _isInvalidValue3;
        #endregion

        #region Ctor & Dtor
        /// <summary>
        /// Constructor, passes through to VectorValue.
        /// </summary>
        public LengthVectorValue(Func<IFacade> facade, Func<string> label, DisplayPropertyTooltip tooltip, bool readOnly = false) : base(facade, label, tooltip, readOnly) { }
        #endregion

        #region Properties
        /// <summary>
        /// Gets a value indicating whether this LengthVectorValue represents different values.
        /// </summary>
        public override bool RepresentsDifferentValues { get { return RepresentsDifferentValuesX || RepresentsDifferentValuesY || RepresentsDifferentValuesZ; } }

        /// <summary>
        /// Flag indicating whether the LengthVectorValue represents multiple different x-values.
        /// </summary>
        public bool RepresentsDifferentValuesX
        {
            get
            {
                return _representsDifferentValuesX;
            }
            set
            {
                _representsDifferentValuesX = value;
                RaisePropertyChanged("RepresentsDifferentValuesX");
                // BindableText is raised because its getter returns a placeholder instead of the X
                // value while this flag is set.
                RaisePropertyChanged(nameof(BindableText));
                // Each component flag raises RepresentsDifferentValues, since all three feed that
                // combined getter.
                RaisePropertyChanged("RepresentsDifferentValues");
            }
        }

        /// <summary>
        /// Flag indicating whether the LengthVectorValue represents multiple different y-values.
        /// </summary>
        public bool RepresentsDifferentValuesY
        {
            get
            {
                return _representsDifferentValuesY;
            }
            set
            {
                _representsDifferentValuesY = value;
                RaisePropertyChanged("RepresentsDifferentValuesY");
                RaisePropertyChanged(nameof(BindableText2));
                RaisePropertyChanged("RepresentsDifferentValues");
            }
        }

        /// <summary>
        /// Flag indicating whether the LengthVectorValue represents multiple different z-values.
        /// </summary>
        public bool RepresentsDifferentValuesZ
        {
            get
            {
                return _representsDifferentValuesZ;
            }
            set
            {
                _representsDifferentValuesZ = value;
                RaisePropertyChanged("RepresentsDifferentValuesZ");
                RaisePropertyChanged(nameof(BindableText3));
                RaisePropertyChanged("RepresentsDifferentValues");
            }
        }

        /// <summary>
        /// Overridden version of the HasFocus to set HasFocus of the first property.
        /// </summary>
        public override bool HasFocus
        {
            get
            {
                return _hasFocus1;
            }
            set
            {
                // The reset runs only on a real change, so a repeated notification with the same
                // focus value keeps a pending invalid entry on screen.
                if (_hasFocus1 != value)
                {
                    _hasFocus1 = value;
                    // Gaining or losing focus discards the rejected text and clears the error, so
                    // the box falls back to the stored value. BindableText is raised because the
                    // getter switches between raw and formatted text with focus.
                    _proposedValue1 = null;
                    DisplayValueIsInvalid = false;
                    InvalidValueText = null;
                    RaisePropertyChanged("HasFocus");
                    RaisePropertyChanged(nameof(BindableText));
                }
            }
        }

        /// <summary>
        /// HasFocus for the second value.
        /// </summary>
        public bool HasFocus2
        {
            get { return _hasFocus2; }
            set
            {
                if (_hasFocus2 != value)
                {
                    _hasFocus2 = value;
                    _proposedValue2 = null;
                    DisplayValueIsInvalid2 = false;
                    // InvalidValueText is shared by all three boxes, so a focus change here also
                    // clears an error raised by another axis.
                    InvalidValueText = null;
                    RaisePropertyChanged("HasFocus2");
                    RaisePropertyChanged(nameof(BindableText2));
                }
            }
        }

        /// <summary>
        /// HasFocus for the third value.
        /// </summary>
        public bool HasFocus3
        {
            get { return _hasFocus3; }
            set
            {
                if (_hasFocus3 != value)
                {
                    _hasFocus3 = value;
                    _proposedValue3 = null;
                    DisplayValueIsInvalid3 = false;
                    InvalidValueText = null;
                    RaisePropertyChanged("HasFocus3");
                    RaisePropertyChanged(nameof(BindableText3));
                }
            }
        }

        /// <summary>
        /// Flag indicating whether the proposed text in the second text box is valid or not.
        /// </summary>
        public bool DisplayValueIsInvalid2
        {
            get { return _isInvalidValue2; }
            set
            {
                if (value != _isInvalidValue2)
                {
                    _isInvalidValue2 = value;
                    RaisePropertyChanged(nameof(DisplayValueIsInvalid2));
                }
            }
        }

        /// <summary>
        /// Flag indicating whether the proposed test in the third text box is valid or not.
        /// </summary>
        public bool DisplayValueIsInvalid3
        {
            get { return _isInvalidValue3; }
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
        /// Provides the converted building value -  which is assumed/required to be in mm
        /// </summary>
        public override NVector BuildingValue => DisplayValue.Value?.Convert(DisplayFormatter.UnitsProfile, Converter.BuildingUnits);

        /// <summary>
        /// Overloaded version of the BindableText to supply the bound X-value of the length vector value if the internal flag allows.
        /// </summary>
        public override string BindableText
        {
            get
            {
                // Order of precedence: the multiple-values placeholder, then the rejected text,
                // then the value. With focus the raw number is shown for editing, and without
                // focus the formatted DisplayValueX.
                if (RepresentsDifferentValuesX)
                {
                    return HasFocus ? MultipleValuesText : MultipleWatermark;
                }
                
                if (DisplayValueIsInvalid)
                    return _proposedValue1;
                
                return HasFocus ? RawValueString(DisplayValue?.Value?.X) : DisplayValue?.DisplayValueX;
            }
            set
            {
                // The text may be an arithmetic expression in the length units of the current
                // display profile. parsedSum is null when it cannot be evaluated, and errorText
                // then holds the reason.
                var parsedSum = ArithmeticParser.ParseExpression(value, out var errorText, UnitType.Length, DisplayFormatter.UnitsProfile);

                if (parsedSum == null)
                {
                    _proposedValue1 = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = errorText;
                    return;
                }

                // Null means the entry equals the current X value and no box is invalid, so the
                // edit is dropped without touching any state.
                var newDisplayValue = CheckForValidEntry(parsedSum.Value, NVector.Component.X);

                if (newDisplayValue == null)
                    return;

                // ValidChange sees the whole candidate vector in building units. For example, if X
                // is changed to 250, the vector it checks keeps the current Y and Z.
                var compare = newDisplayValue.Value.Convert(DisplayFormatter.UnitsProfile, Converter.BuildingUnits);

                // Assigning the result unconditionally also clears an earlier error text when the
                // check passes or no check is set.
                InvalidValueText = ValidChange?.Invoke(compare);

                if (InvalidValueText != null)
                {
                    _proposedValue1 = value;
                    DisplayValueIsInvalid = true;
                    return;
                }
                
                DisplayValueIsInvalid = false;

                // The base UpdateValue receives both the display-unit vector and its building-unit
                // copy.
                UpdateValue(newDisplayValue, compare);
            }
        }

        /// <summary>
        /// Override the overload of the accessor for the Display value so it may include updates to all fields at once.
        /// </summary>
        public override DisplayLengthVector DisplayValue
        {
            get
            {
                return _displayValue;
            }
            protected set
            {
                // All three boxes read from this one vector, so replacing it refreshes each of
                // them.
                _displayValue = value;
                RaisePropertyChanged(nameof(BindableText));
                RaisePropertyChanged(nameof(BindableText2));
                RaisePropertyChanged(nameof(BindableText3));
            }
        }

        /// <summary>
        /// Second writable/bindable pair of text - Y-value components.
        /// </summary>
        public override string BindableText2
        {
            get
            {
                if (RepresentsDifferentValuesY)
                {
                    return HasFocus2 ? MultipleValuesText : MultipleWatermark;
                }

                if (DisplayValueIsInvalid2)
                    return _proposedValue2;

                return HasFocus2 ? RawValueString(DisplayValue.Value?.Y) : DisplayValue.DisplayValueY;
            }
            set
            {
                var parsedSum = ArithmeticParser.ParseExpression(value, out var errorText, UnitType.Length, DisplayFormatter.UnitsProfile);

                if (parsedSum == null)
                {
                    _proposedValue2 = value;
                    DisplayValueIsInvalid2 = true;
                    InvalidValueText = errorText;
                    return;
                }

                var newDisplayValue = CheckForValidEntry(parsedSum.Value, NVector.Component.Y);

                if (newDisplayValue == null)
                    return;

                var compare = newDisplayValue.Value.Convert(DisplayFormatter.UnitsProfile, Converter.BuildingUnits);

                InvalidValueText = ValidChange?.Invoke(compare);

                if (InvalidValueText != null)
                {
                    _proposedValue2 = value;
                    DisplayValueIsInvalid2 = true;
                    return;
                }

                DisplayValueIsInvalid2 = false;

                UpdateValue(newDisplayValue, compare);
            }
        }

        /// <summary>
        /// Third writable/bindable pair of text - Z-axis components.
        /// </summary>
        public override string BindableText3
        {
            get
            {
                if (RepresentsDifferentValuesZ)
                {
                    return HasFocus3 ? MultipleValuesText : MultipleWatermark;
                }

                if (DisplayValueIsInvalid3)
                    return _proposedValue3;

                return HasFocus3 ? RawValueString(DisplayValue.Value?.Z) : DisplayValue.DisplayValueZ;
            }
            set
            {
                var parsedSum = ArithmeticParser.ParseExpression(value, out var errorText, UnitType.Length, DisplayFormatter.UnitsProfile);

                if (parsedSum == null)
                {
                    _proposedValue3 = value;
                    DisplayValueIsInvalid3 = true;
                    InvalidValueText = errorText;
                    return;
                }

                var newDisplayValue = CheckForValidEntry(parsedSum.Value, NVector.Component.Z);

                if (newDisplayValue == null)
                    return;

                var compare = newDisplayValue.Value.Convert(DisplayFormatter.UnitsProfile, Converter.BuildingUnits);

                InvalidValueText = ValidChange?.Invoke(compare);

                if (InvalidValueText != null)
                {
                    _proposedValue3 = value;
                    DisplayValueIsInvalid3 = true;
                    return;
                }

                DisplayValueIsInvalid3 = false;

                UpdateValue(newDisplayValue, compare);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Checks whether the given parsed value is valid enough to use to create a new display value.
        /// </summary>
        protected DisplayLengthVector CheckForValidEntry(double parsedValue, NVector.Component component)
        {
            // Builds the candidate by replacing only the edited component and copying the other
            // two from the current DisplayValue. DisplayValue.Value must therefore be set before
            // any box is edited.
            DisplayLengthVector newVec;
            double previousValue;

            switch (component)
            {
                case NVector.Component.X:
                    newVec = new DisplayLengthVector(new NVector(parsedValue, DisplayValue.Value.Y, DisplayValue.Value.Z), DisplayFormatter);
                    // A component that represents several differing values has no single previous
                    // value, so NaN is compared instead of the stored component.
                    previousValue = RepresentsDifferentValuesX ? double.NaN : DisplayValue.Value.X;
                    break;
                case NVector.Component.Y:
                    newVec = new DisplayLengthVector(new NVector(DisplayValue.Value.X, parsedValue, DisplayValue.Value.Z), DisplayFormatter);
                    previousValue = RepresentsDifferentValuesY ? double.NaN : DisplayValue.Value.Y;
                    break;
                case NVector.Component.Z:
                    newVec = new DisplayLengthVector(new NVector(DisplayValue.Value.X, DisplayValue.Value.Y, parsedValue), DisplayFormatter);
                    previousValue = RepresentsDifferentValuesZ ? double.NaN : DisplayValue.Value.Z;
                    break;
                default:
                    // Only X, Y and Z are handled, and any other component is rejected.
                    throw new ArgumentException();
            }

            // The unchanged shortcut is skipped while any box is invalid. For example, retyping X
            // as 100 when X is already 100, while the Y box holds rejected text, still returns a
            // vector, so the entry goes on to validation and clears the X box's invalid state.
            if (!DisplayValueIsInvalid && !DisplayValueIsInvalid2 && !DisplayValueIsInvalid3 && parsedValue.IsEqualWithinTolerance(previousValue))
                return null;

            return newVec;
        }

        /// <summary>
        /// Refreshes the cached value from the additional data source.
        /// </summary>
        protected override void OnRefresh()
        {
            var vector = DataSource();

            // The data source supplies building units, which are converted here into the display
            // profile, the reverse of BuildingValue. A null vector still produces a
            // DisplayLengthVector that wraps null.
            DisplayValue = new DisplayLengthVector(vector?.Convert(Converter.BuildingUnits, DisplayFormatter.UnitsProfile), DisplayFormatter);

            // With no data the property becomes read-only; otherwise it follows _trueReadOnly.
            IsReadOnly = vector == null || _trueReadOnly;

            // The base OnRefresh is called last, after the new DisplayValue and read-only state
            // are in place.
            base.OnRefresh();
        }

        #endregion
    }
}
