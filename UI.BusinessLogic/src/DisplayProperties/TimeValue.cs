/*
 * A numeric property shown and edited as a time. Refresh reads the data-source value, converts it
 * into a DisplayTime and derives the read-only state. Typed text is parsed and converted to
 * data-source units, then checked in turn against MinValue, MaxValue and ValidChange; only a value
 * passing all three reaches UpdateValue. A failing entry is kept as typed, with its error message,
 * until the next focus change discards it.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.DisplayProperties
{
    [System.Diagnostics.DebuggerDisplay("{" + nameof(BindableText) + "}")]
    public class TimeValue : DoubleBuildingValue<DisplayTime>
    { 
        private bool _hasFocus;
        private string _proposedValue;
        public TimeValue(Func<IFacade> facade, Func<string> label, DisplayPropertyTooltip toolTip = DisplayPropertyTooltip.None, bool readOnly = false)
            : base(facade, label, toolTip, readOnly)
        {
        }

        public override bool HasFocus
        {
            get => _hasFocus;
            set
            {
                if (_hasFocus == value)
                    return;
                
                _hasFocus = value;
                // Gaining or losing focus drops any rejected entry and its message, so the stored
                // time is shown again.
                _proposedValue = null;
                DisplayValueIsInvalid = false;
                InvalidValueText = null;
                RaisePropertyChanged(nameof(HasFocus));
                RaisePropertyChanged(nameof(BindableText));
            }
        }

        /// <summary>
        /// 0 when no display value exists or it holds no number.
        /// </summary>
        public override double RawDisplayValue => DisplayValue?.Value.GetValueOrDefault(0) ?? 0;

        /// <summary>
        /// The shown time converted back to data-source units; 0 when nothing is shown.
        /// </summary>
        public override double BuildingValue => DisplayValue != null ? GetDataSourceValue(DisplayValue) : 0d;

        public override DisplayTime DisplayValue
        {
            get => _displayValue;
            protected set
            {
                _displayValue = value;
                RaisePropertyChanged(nameof(BindableText));
                RaisePropertyChanged(nameof(RawDisplayValue));
            }
        }

        public override string BindableText
        {
            get
            {
                if (RepresentsDifferentValues)
                {
                    // Differing underlying values show the multiple-values text while focused and
                    // a watermark otherwise.
                    return HasFocus ? DataValue<double?>.MultipleValuesText : MultipleWatermark;
                }

                if (DisplayValueIsInvalid)
                    return _proposedValue;

                // Focused, the raw number is offered for editing; unfocused, the formatted display
                // string is shown.
                return HasFocus ? RawValueString(DisplayValue?.Value) : DisplayValue?.DisplayValue;
            }
            set
            {
                // Parsed as unitless with the current units profile; a null result carries the
                // parser's error text.
                var val = ArithmeticParser.ParseExpression(value, out var error, UnitType.Unitless, DisplayFormatter.UnitsProfile);
                if (val == null)
                {
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = error;
                    return;
                }

                // When the current entry is valid, a value within 1E-14 of the shown number is
                // treated as unchanged.
                if (!DisplayValueIsInvalid &&
                    DisplayValue is { Value: { } } &&
                    Math.Abs(val.Value - DisplayValue.Value.Value).IsEqualWithinTolerance(0, 1E-14))
                    return;

                var proposed = new DisplayTime(val.Value, DisplayFormatter);
                // Limits apply to the data-source value; the message converts the limit back to a
                // display time.
                var proposedValue = GetDataSourceValue(proposed);

                if (proposedValue < MinValue)
                {
                    var minValue = Converter?.ToDisplayTime(MinValue);
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    // Falls back to the generic invalid-value text when no converter is available.
                    InvalidValueText = minValue == null ? Strings.Invalid_value_ : string.Format(Strings.Value_cannot_be_less_than__0_, minValue.DisplayValue);
                    return;
                }

                if (proposedValue > MaxValue)
                {
                    var maxValue = Converter?.ToDisplayTime(MaxValue);
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = maxValue == null ? Strings.Invalid_value_ : string.Format(Strings.Value_cannot_be_greater_than__0_, maxValue.DisplayValue);
                    return;
                }

                // The last check; a non-null message rejects the entry and keeps it as typed.
                InvalidValueText = ValidChange?.Invoke(proposedValue);
                if (InvalidValueText != null)
                {
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    return;
                }
                DisplayValueIsInvalid = false;

                UpdateValue(proposed, proposedValue);
            }
        }
        public override void OnCultureChanged()
        {
            base.OnCultureChanged();
            RaisePropertyChanged(nameof(BindableText));
        }
        
        protected override void OnRefresh()
        {
            var val = DataSource();
            DisplayValue = Converter?.ToDisplayTime(val);
            // A null data-source value forces read-only; otherwise _trueReadOnly decides.
            IsReadOnly = val == null || _trueReadOnly;
            base.OnRefresh();
        }
    }
}
