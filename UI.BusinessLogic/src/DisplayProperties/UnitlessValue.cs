/*
 * Edits a single unitless number through one text field. The BindableText setter parses the entry
 * and skips it if it equals the shown value. It then builds a DisplayUnitless, converts it to
 * building units, checks MinValue, MaxValue and the ValidChange hook, and calls UpdateValue.
 * Rejected text is kept and shown until focus changes. An optional precision override fixes the
 * digits of the unfocused text, and OnRefresh reloads the value from DataSource.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Geometry;
using GARSALIA.CAD;
using JetBrains.Annotations;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.DisplayProperties
{
    public class UnitlessValue : DoubleBuildingValue<DisplayUnitless>
    {
        #region fields

        /// <summary>
        /// A negative value (the default is -1) keeps the display value's own formatting; 0 or more
        /// sets the precision used for unfocused text.
        /// </summary>
        private readonly int _precisionOverride;

        private bool _hasFocus;

        private string _proposedValue;

        #endregion //fields

        #region properties

        /// <summary>
        /// gets or sets the stepsize for up/down controls
        /// </summary>
        public double StepSize { get; set; } = 1.0;

        #endregion //properties

        #region constructor

        public UnitlessValue([NotNull]Func<IFacade> facade,  [NotNull]Func<string> label = null, [NotNull]DisplayPropertyTooltip toolTip = DisplayPropertyTooltip.None, bool readOnly = false, int lengthPrecision = -1)
            : base(facade, label, toolTip, readOnly)
        {
            _precisionOverride = lengthPrecision;
        }

        #endregion //constructor

        #region properties overrides from DataValue<double>

        public override bool HasFocus
        {
            get { return _hasFocus; }

            set
            {
                if (_hasFocus == value) { return; }

                _hasFocus = value;
                // A focus change drops rejected text and clears the error, so the field reverts to
                // the stored value.
                _proposedValue = null;
                DisplayValueIsInvalid = false;
                InvalidValueText = null;

                RaisePropertyChanged("HasFocus");
                RaisePropertyChanged("BindableText");
            }
        }

        /// <summary>
        /// The building value is always derived from the current display value through Converter.
        /// </summary>
        public override double BuildingValue => Converter.ToBuilding(DisplayValue);

        public override DisplayUnitless DisplayValue
        {
            get { return _displayValue; }
            protected set
            {
                _displayValue = value;
                RaisePropertyChanged("BindableText");
            }
        }

        public override string BindableText
        {
            get
            {
                if (RepresentsDifferentValues)
                {
                    return HasFocus ? MultipleValuesText : MultipleWatermark;
                }

                if (DisplayValueIsInvalid) { return _proposedValue; }

                // While focused, the raw value is shown so the user edits the full number.
                if (HasFocus)
                {
                    return RawValueString(DisplayValue?.Value);
                }

                // With an override of 2, a value of 3.14159 is formatted with precision 2 and the
                // formatter's rounding mode. Without an override, the display value's own
                // DisplayValue text is used.
                return _precisionOverride >= 0
                    ? (DisplayValue?.Value.HasValue == true)
                        ? DisplayTypeBase.GetFormattedString((double)DisplayValue.Value, _precisionOverride, DisplayFormatter.RoundingMode)
                        : DisplayTypeBase.NullText
                    : DisplayValue?.DisplayValue;
            }

            set
            {
                // The flag is cleared first, so every exit path leaves it true only when this
                // entry was rejected.
                DisplayValueIsInvalid = false;
                double? entryAsDouble = ArithmeticParser.ParseExpression(value, out string errorMessage, UnitType.Unitless, DisplayFormatter.UnitsProfile);
                if (entryAsDouble == null)
                {
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = errorMessage;
                    return;
                }

                // An entry equal to the shown value changes nothing, unless there is no value or the
                // selection holds differing values.
                if (!RepresentsDifferentValues && DisplayValue?.Value != null && ((double)entryAsDouble).IsEqualWithinTolerance((double)DisplayValue.Value, 1e-14)) { return; }

                var candidateDisplayValue = new DisplayUnitless((double)entryAsDouble, DisplayFormatter);
                // Limits and the ValidChange hook work in building units, so the entry is
                // converted before any check.
                double candidateAsBldUnits = Converter.ToBuilding(candidateDisplayValue);

                if (candidateAsBldUnits < MinValue)
                {
                    var minDisplayValue = Converter?.ToDisplayUnitless(MinValue);
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    // When a converter is available, the limit is formatted through it for the
                    // message; otherwise a plain invalid-value text is used.
                    InvalidValueText = minDisplayValue == null ? Strings.Invalid_value_ : string.Format(Strings.Value_cannot_be_less_than__0_, minDisplayValue.DisplayValue);
                    return;
                }

                if (candidateAsBldUnits > MaxValue)
                {
                    var maxDisplayValue = Converter?.ToDisplayUnitless(MaxValue);
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = maxDisplayValue == null ? Strings.Invalid_value_ : string.Format(Strings.Value_cannot_be_greater_than__0_, maxDisplayValue.DisplayValue);
                    return;
                }

                // The hook sees the building value; any non-null text rejects the entry and keeps
                // the typed text.
                InvalidValueText = ValidChange?.Invoke(candidateAsBldUnits);
                if (InvalidValueText != null)
                {
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    return;
                }

                DisplayValueIsInvalid = false;
                UpdateValue(candidateDisplayValue, candidateAsBldUnits);
            }
        }

        protected override void OnRefresh()
        {
            var dataSourceValue = DataSource();
            DisplayValue = Converter.ToDisplayUnitless(DataSource());
            // The editor is read-only when the source has no value or the property was created
            // read-only.
            IsReadOnly =  dataSourceValue == null ||  _trueReadOnly;

            base.OnRefresh();
        }

        public override void OnCultureChanged()
        {
            base.OnCultureChanged();
            // After the base handling, the text is re-raised so it is formatted again.
            RaisePropertyChanged("BindableText");
        }
        #endregion //properties overrides from DataValue<double>
    }
}
