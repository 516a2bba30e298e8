/*
 * Angle field for the settings window, converting between building units and display units through
 * Converter and DisplayFormatter. Reading BindableText picks, in order, the multiple-values
 * marker, rejected text that is still pending, the raw number while focused, or the formatted
 * string. Writing it parses an arithmetic expression and rejects text that is unparsable,
 * unchanged, out of range or refused by ValidChange. Rejected text is kept for display, and
 * accepted text goes through UpdateValue. OnRefresh reloads the value from DataSource and sets
 * read-only state.
 */
namespace UI.BusinessLogic.DisplayProperties
{
    using System;

    using GARSALIA.Core;
    using GARSALIA.Data.Metrology;
    using GARSALIA.Logging;
    using UI.Interfaces.Data;

    using Strings = UI.Localization.Strings;

    public class AngleValue : DoubleBuildingValue<DisplayAngle>
    {
        private bool _hasFocus;

        /// <summary>
        /// Rejected text, kept so it stays visible next to the error message until focus changes or
        /// a valid entry replaces it.
        /// </summary>
        private string _proposedValue;
        /// <summary>
        /// Step size in building units; it is 1.0 until StepSizeInBuilding is set.
        /// </summary>
        private double _stepSizeInBuilding = 1.0;

        public AngleValue(Func<IFacade> facade, Func<string> label = null, DisplayPropertyTooltip toolTip = DisplayPropertyTooltip.None, bool readOnly = false)
            : base(facade, label, toolTip, readOnly)
        {
        }

        /// <summary>
        /// Any focus change, gained or lost, discards pending rejected text and its error.
        /// BindableText is raised so the text switches between raw and formatted form.
        /// </summary>
        public override bool HasFocus
        {
            get => _hasFocus;
            set
            {
                if (_hasFocus == value)
                {
                    return;
                }

                _hasFocus = value;
                _proposedValue = null;
                DisplayValueIsInvalid = false;
                InvalidValueText = null;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(BindableText));
            }
        }

        /// <summary>
        /// This is used to pass in a step size in STORAGE units.
        /// </summary>
        public double StepSizeInBuilding
        {
            set
            {
                _stepSizeInBuilding = value;
                RaisePropertyChanged(nameof(DisplayStepSize));
            }
        }

        public double DisplayStepSize
        {
            // Converted on every read, so a new step size or units profile shows up once
            // DisplayStepSize is raised.
            get => UnitOfAngle.Convert(_stepSizeInBuilding, Converter.BuildingUnits, DisplayFormatter.UnitsProfile);
        }

        public override double BuildingValue
        {
            get
            {
                // With no display value, the building value reads as 0.
                if (DisplayValue == null)
                {
                    return 0;
                }

                return Converter.ToBuilding(DisplayValue);
            }
        }

        /// <summary>
        /// This always returns the last good cached value. It also specifies the displayed value.
        /// </summary>
        public override DisplayAngle DisplayValue
        {
            get => _displayValue;

            protected set
            {
                this._displayValue = value;
                this.RaisePropertyChanged(nameof(BindableText));
            }
        }

        /// <summary>
        /// A null display value gives 0.0.
        /// </summary>
        public override double RawDisplayValue => (DisplayValue?.Value).GetValueOrDefault();

        public override string BindableText
        {
            get
            {
                // Check order matters: the multiple-values state wins over a pending error, and a
                // pending error wins over the focus-based formatting.
                if (RepresentsDifferentValues)
                {
                    return HasFocus ? MultipleValuesText : MultipleWatermark;
                }

                if (DisplayValueIsInvalid)
                {
                    return _proposedValue;  // This should hang around while the error message appears next to it.
                }

                if (HasFocus)
                {
                    // Raw number while editing, so the user edits digits rather than formatted
                    // text with units.
                    return RawValueString(DisplayValue?.Value);
                }
                else
                {
                    return DisplayValue?.DisplayValue;
                }
            }
            set
            {
                // A null result means parsing failed, and semanticsError then holds the message to
                // show.
                var parsedValue = ArithmeticParser.ParseExpression(value, out var semanticsError, UnitType.Angle, DisplayFormatter.UnitsProfile, false);
                if (!parsedValue.HasValue)
                {
                    _proposedValue = value;                 // Set the proposed value until the user changes it back to something valid, where it'll get set to the source.
                    DisplayValueIsInvalid = true;
                    InvalidValueText = semanticsError;

                    return;
                }

                // Re-entering the current value, within 1e-14, is a no-op. The check is skipped
                // while an error is pending, so typing the old value after invalid text still runs
                // and clears the error. For example, with 45 stored, typing "45" returns here, but
                // after "abc" was rejected, "45" goes through.
                if (!DisplayValueIsInvalid && DisplayValue?.Value != null && parsedValue.Value.IsEqualWithinTolerance(DisplayValue.Value.Value, 1e-14))
                {
                    return;
                }

                var displayAngle = new DisplayAngle(parsedValue.Value, DisplayFormatter);
                var nativeValue = Converter.ToBuilding(displayAngle);

                // Bounds are compared in building units after conversion, not in the typed display
                // units.
                if (nativeValue < MinValue)
                {
                    var displayMinLength = Converter?.ToDisplayAngle(MinValue);
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;

                    // Falls back to a generic message when there is no converter to format the
                    // limit.
                    InvalidValueText = displayMinLength == null ? Strings.Invalid_value_ : string.Format(Strings.Value_cannot_be_less_than__0_, displayMinLength.DisplayValue);
                    return;
                }

                if (nativeValue > MaxValue)
                {
                    var displayMaxLength = Converter?.ToDisplayAngle(MaxValue);
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;

                    InvalidValueText = displayMaxLength == null ? Strings.Invalid_value_ : string.Format(Strings.Value_cannot_be_greater_than__0_, displayMaxLength.DisplayValue);
                    return;
                }

                // Optional extra check on the building value; a null delegate or a null result
                // accepts the value.
                InvalidValueText = ValidChange?.Invoke(nativeValue);
                if (InvalidValueText != null)
                {
                    _proposedValue = value;                               // Set the proposed value until the user changes it back to something valid, where it'll get set to the source.
                    DisplayValueIsInvalid = true;
                    return;
                }

                DisplayValueIsInvalid = false;
                UpdateValue(displayAngle, nativeValue);
            }
        }

        protected override void OnRefresh()
        {
            var angle = DataSource();
            DisplayValue = Converter?.ToDisplayAngle(angle);

            // A missing stored angle makes the field read-only; otherwise _trueReadOnly decides.
            IsReadOnly = !angle.HasValue || _trueReadOnly;

            RaisePropertyChanged(nameof(this.DisplayStepSize));

            base.OnRefresh();
        }

        /// <summary>
        /// Change all the label texts that appear in the model.
        /// </summary>
        public override void OnCultureChanged()
        {
            // BindableText is raised after the base raises label and tooltip, so the shown value
            // text is re-read after a culture change as well.
            base.OnCultureChanged();
            RaisePropertyChanged(nameof(this.BindableText));
        }
    }
}
