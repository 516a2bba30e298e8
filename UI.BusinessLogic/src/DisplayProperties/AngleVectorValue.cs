namespace UI.BusinessLogic.DisplayProperties
{
    using System;
    using System.Globalization;

    using GARSALIA.Core;
    using GARSALIA.Data.Metrology;

    using UI.Interfaces.Data;

    using Strings = UI.Localization.Strings;

    /// <summary>
    /// A three-part angle with one text box per component: BindableText, BindableText2 and
    /// BindableText3 are X, Y and Z. Each component has its own focus, proposed text, invalid flag
    /// and differing flag. The error message InvalidValueText is shared by all three.
    /// </summary>
    public class AngleVectorValue : VectorValue<NAngleVector, DisplayAngleVector>
    {
        private bool _representsDifferentValuesY;

        private bool _representsDifferentValuesZ;

        protected string _proposedValue1;

        protected string _proposedValue2;

        protected string _proposedValue3;
        private bool _hasFocus1;
        private bool _hasFocus2;
        private bool _hasFocus3;
        private bool _isInvalidValue2;
        private bool _isInvalidValue3;
        private bool _representsDifferentValuesX;

        public AngleVectorValue(Func<IFacade> facade, Func<string> label, DisplayPropertyTooltip tooltip, bool readOnly = false)
            : base(facade, label, tooltip, readOnly)
        {
        }

        /// <summary>
        /// This is true if X, Y or Z values represent different values in the file (due to
        /// multiple objects being in the settings window).
        /// </summary>
        public override bool RepresentsDifferentValues => RepresentsDifferentValuesX || RepresentsDifferentValuesY || RepresentsDifferentValuesZ;

        /// <summary>
        /// This is true if X values represent different values in the file (due to multiple objects being
        /// in the settings window).
        /// </summary>
        public bool RepresentsDifferentValuesX
        {
            get => _representsDifferentValuesX;
            set
            {
                _representsDifferentValuesX = value;
                RaisePropertyChanged(nameof(RepresentsDifferentValuesX));
                RaisePropertyChanged(nameof(BindableText));
                // Each component setter announces the combined flag.
                RaisePropertyChanged(nameof(RepresentsDifferentValues));
            }
        }

        /// <summary>
        /// This is true if the Y value represents different values in the file (due to multiple objects being
        /// in the settings window).
        /// </summary>
        public bool RepresentsDifferentValuesY
        {
            get => _representsDifferentValuesY;
            set
            {
                _representsDifferentValuesY = value;
                RaisePropertyChanged(nameof(RepresentsDifferentValuesY));
                RaisePropertyChanged(nameof(BindableText2));
                RaisePropertyChanged(nameof(RepresentsDifferentValues));
            }
        }

        /// <summary>
        /// This is true if the Z value represents different values in the file (due to multiple objects being
        /// in the settings window).
        /// </summary>
        public bool RepresentsDifferentValuesZ
        {
            get => _representsDifferentValuesZ;
            set
            {
                _representsDifferentValuesZ = value;
                RaisePropertyChanged(nameof(RepresentsDifferentValuesZ));
                RaisePropertyChanged(nameof(BindableText3));
                RaisePropertyChanged(nameof(RepresentsDifferentValues));
            }
        }

        /// <summary>
        /// This means this is the X component that's using user entered text.
        /// </summary>
        public override bool HasFocus
        {
            get => _hasFocus1;
            set
            {
                if (_hasFocus1 == value)
                {
                    return;
                }

                _hasFocus1 = value;
                // Any focus change discards X's pending text and clears the shared message, so the
                // box falls back to the stored component.
                _proposedValue1 = null;
                DisplayValueIsInvalid = false;
                InvalidValueText = null;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(BindableText));
            }
        }

        /// <summary>
        /// This means this is the Y component that's using user entered text.
        /// </summary>
        public bool HasFocus2
        {
            get => _hasFocus2;
            set
            {
                if (_hasFocus2 == value)
                {
                    return;
                }

                _hasFocus2 = value;
                _proposedValue2 = null;
                DisplayValueIsInvalid2 = false;
                // InvalidValueText is shared, so this clears whichever component's message is
                // showing.
                InvalidValueText = null;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(BindableText2));
            }
        }

        /// <summary>
        /// This means this is the Z component that's using user entered text.
        /// </summary>
        public bool HasFocus3
        {
            get => _hasFocus3;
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
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(BindableText3));
            }
        }

        public bool DisplayValueIsInvalid2
        {
            get => _isInvalidValue2;
            set
            {
                if (value == _isInvalidValue2)
                {
                    return;
                }

                _isInvalidValue2 = value;
                RaisePropertyChanged(nameof(DisplayValueIsInvalid2));
            }
        }

        public bool DisplayValueIsInvalid3
        {
            get => _isInvalidValue3;
            set
            {
                if (value == _isInvalidValue3)
                {
                    return;
                }

                _isInvalidValue3 = value;
                RaisePropertyChanged(nameof(DisplayValueIsInvalid3));
            }
        }

        /// <summary>
        /// The 3D storage value of the vector (which uses angle vectors).
        /// </summary>
        public override NAngleVector BuildingValue
        {
            get
            {
                // With no vector the result is null, and no conversion is attempted.
                if (DisplayValue.Value == null)
                {
                    return null;
                }

                return Converter.ToBuilding(DisplayValue);
            }
        }

        /// <summary>
        /// This is the X component of the result.
        /// </summary>
        public override string BindableText
        {
            get
            {
                if (RepresentsDifferentValuesX)
                {
                    // For a differing X, the marker is shown while editing and a watermark
                    // otherwise.
                    return HasFocus ? MultipleValuesText : MultipleWatermark;
                }

                if (!DisplayValueIsInvalid)
                {
                    if (!HasFocus)
                    {
                        return DisplayValue?.DisplayValueFixedAngleRx;
                    }
                    else
                    {
                        // While editing, the raw rX is shown, formatted in the current culture.
                        return DisplayValue?.Value?.rX.ToString(CultureInfo.CurrentCulture);
                    }
                }

                // Rejected X text stays visible until focus changes or a valid entry replaces it.
                return _proposedValue1;
            }
            set
            {
                var parsedValue = ArithmeticParser.ParseExpression(value, out var semanticsError, UnitType.Angle, DisplayFormatter.UnitsProfile, false);
                if (!parsedValue.HasValue)
                {
                    _proposedValue1 = value;                 // Set the proposed value until the user changes it back to something valid, where it'll get set to the source.
                    DisplayValueIsInvalid = true;
                    InvalidValueText = semanticsError;

                    return;
                }

                // Null means the entry equals the current X, so there is nothing to update.
                var displayAngle = CheckForValidEntry(parsedValue.Value, NAngleVector.Component.x);
                if (displayAngle == null)
                {
                    return;
                }

                var nativeValue = Converter.ToBuilding(displayAngle);
                // The custom check sees the whole storage vector, not only the changed component.
                InvalidValueText = ValidChange?.Invoke(nativeValue);
                if (InvalidValueText != null)
                {
                    _proposedValue1 = value;                               // Set the proposed value until the user changes it back to something valid, where it'll get set to the source.
                    DisplayValueIsInvalid = true;
                    return;
                }

                DisplayValueIsInvalid = false;
                UpdateValue(displayAngle, nativeValue);
            }
        }

        /// <summary>
        /// Always returns the last known good value.
        /// </summary>
        public override DisplayAngleVector DisplayValue
        {
            get => _displayValue;

            protected set
            {
                // One vector feeds all three boxes, so all three refresh.
                _displayValue = value;
                RaisePropertyChanged(nameof(BindableText));
                RaisePropertyChanged(nameof(BindableText2));
                RaisePropertyChanged(nameof(BindableText3));
            }
        }

        /// <summary>
        /// This is the Y component of the result.
        /// </summary>
        public override string BindableText2
        {
            get
            {
                if (RepresentsDifferentValuesY)
                {
                    return HasFocus2 ? MultipleValuesText : MultipleWatermark;
                }

                if (!DisplayValueIsInvalid2)
                {
                    if (!HasFocus2)
                    {
                        return DisplayValue?.DisplayValueFixedAngleRy;
                    }

                    // While editing, the raw rY is shown, formatted in the current culture.
                    return DisplayValue?.Value?.rY.ToString(CultureInfo.CurrentCulture);
                }

                return _proposedValue2;
            }
            set
            {
                var parsedValue = ArithmeticParser.ParseExpression(value, out var semanticsError, UnitType.Angle, DisplayFormatter.UnitsProfile, false);
                if (!parsedValue.HasValue)
                {
                    _proposedValue2 = value;                 // Set the proposed value until the user changes it back to something valid, where it'll get set to the source.
                    DisplayValueIsInvalid2 = true;
                    InvalidValueText = semanticsError;

                    return;
                }

                // Null means the entry equals the current Y, so there is nothing to update.
                var displayAngle = CheckForValidEntry(parsedValue.Value, NAngleVector.Component.y);
                if (displayAngle == null)
                {
                    return;
                }

                var nativeValue = Converter.ToBuilding(displayAngle);
                InvalidValueText = ValidChange?.Invoke(nativeValue);
                if (InvalidValueText != null)
                {
                    _proposedValue2 = value;                               // Set the proposed value until the user changes it back to something valid, where it'll get set to the source.
                    DisplayValueIsInvalid2 = true;
                    return;
                }

                DisplayValueIsInvalid2 = false;
                UpdateValue(displayAngle, nativeValue);
            }
        }

        /// <summary>
        /// This is the Z component of the result.
        /// </summary>
        public override string BindableText3
        {
            get
            {
                if (RepresentsDifferentValuesZ)
                {
                    return HasFocus3 ? MultipleValuesText : MultipleWatermark;
                }

                if (!DisplayValueIsInvalid3)
                {
                    if (!HasFocus3)
                    {
                        return DisplayValue?.DisplayValueFixedAngleRz;
                    }

                    // While editing, the raw rZ is shown, formatted in the current culture.
                    return DisplayValue?.Value?.rZ.ToString(CultureInfo.CurrentCulture);
                }

                return _proposedValue3;
            }
            set
            {
                var parsedValue = ArithmeticParser.ParseExpression(value, out var semanticsError, UnitType.Angle, DisplayFormatter.UnitsProfile, false);
                if (!parsedValue.HasValue)
                {
                    _proposedValue3 = value;                 // Set the proposed value until the user changes it back to something valid, where it'll get set to the source.
                    DisplayValueIsInvalid3 = true;
                    InvalidValueText = semanticsError;

                    return;
                }

                // Null means the entry equals the current Z, so there is nothing to update.
                var displayAngle = CheckForValidEntry(parsedValue.Value, NAngleVector.Component.z);
                if (displayAngle == null)
                {
                    return;
                }

                var nativeValue = Converter.ToBuilding(displayAngle);
                InvalidValueText = ValidChange?.Invoke(nativeValue);
                if (InvalidValueText != null)
                {
                    _proposedValue3 = value;                               // Set the proposed value until the user changes it back to something valid, where it'll get set to the source.
                    DisplayValueIsInvalid3 = true;
                    return;
                }

                DisplayValueIsInvalid3 = false;
                UpdateValue(displayAngle, nativeValue);
            }
        }

        /// <summary>
        /// Determines if we have a changed value at all.
        /// </summary>
        /// <param name="parsedValue"> The parsed value.
        /// </param>
        /// <param name="component">
        /// The component.
        /// </param>
        /// <returns>
        /// The value that should be assigned to the display.
        /// </returns>
        protected DisplayAngleVector CheckForValidEntry(double parsedValue, NAngleVector.Component component)
        {
            // Builds a new vector from the parsed component and the other two current components.
            // DisplayValue.Value must be non-null.
            DisplayAngleVector displayAngle = null;
            double valueToCompareTo;

            switch (component)
            {
                case NAngleVector.Component.x:
                    displayAngle = new DisplayAngleVector(new NAngleVector(parsedValue, DisplayValue.Value.rY, DisplayValue.Value.rZ), DisplayFormatter);
                    // NaN never matches within tolerance, so for differing values any entry counts
                    // as a change and is applied.
                    valueToCompareTo = RepresentsDifferentValuesX ? double.NaN : DisplayValue.Value.rX;
                    break;
                case NAngleVector.Component.y:
                    displayAngle = new DisplayAngleVector(new NAngleVector(DisplayValue.Value.rX, parsedValue, DisplayValue.Value.rZ), DisplayFormatter);
                    valueToCompareTo = RepresentsDifferentValuesY ? double.NaN : DisplayValue.Value.rY;
                    break;
                case NAngleVector.Component.z:
                    displayAngle = new DisplayAngleVector(new NAngleVector(DisplayValue.Value.rX, DisplayValue.Value.rY, parsedValue), DisplayFormatter);
                    valueToCompareTo = RepresentsDifferentValuesZ ? double.NaN : DisplayValue.Value.rZ;
                    break;
                default:
                    // Only the x, y and z components are accepted.
                    throw new ArgumentException();
            }

            // Skipped only when no component is flagged invalid. For example, with rX 10, typing
            // 10 returns null. Once any component is flagged invalid, even an unchanged value is
            // passed on.
            if (!DisplayValueIsInvalid && !DisplayValueIsInvalid2 && !DisplayValueIsInvalid3 && parsedValue.IsEqualWithinTolerance(valueToCompareTo, 1e-14))
            {
                return null;
            }

            return displayAngle;
        }

        protected override void OnRefresh()
        {
            var v = DataSource();
            DisplayValue = Converter.ToDisplay(v);
            // A missing stored vector makes all three boxes read-only, as does constructing the
            // field read-only.
            IsReadOnly = v == null || _trueReadOnly;

            base.OnRefresh();
        }
    }
}
