/*
 * Edits a whole, unsigned number through one text field, held as a nullable DisplayValue. The
 * BindableText setter parses the typed expression through ValidateEnteredTextAsUlong, which
 * floors, round-trip checks and clamps it and runs the ValidChange hook. The setter then applies
 * its own range and ValidChange checks before UpdateValue stores the value and runs the command
 * from OnUserChanged. Rejected text is kept in _proposedValue and shown until focus changes, and
 * OnRefresh reloads the value from DataSource.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Geometry;
using GARSALIA.CAD;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.DisplayProperties
{
    public class UlongValue : TextEntryValue<ulong, ulong?>
    {
        #region fields

        private bool _hasFocus;
        private ulong? _displayValue;
        private string _proposedValue;

        #endregion //fields

        #region properties

        /// <summary>
        /// gets or sets the stepsize for up/down controls
        /// </summary>
        public ulong StepSize { get; set; } = 1;

        #endregion //properties
        #region constructor

        /// <summary>
        /// create an unsigned whole number value
        /// </summary>
        /// <param name="label">A label used wherever we render the "results" for this property</param>
        public UlongValue(Func<IFacade> facade, Func<string> label, DisplayPropertyTooltip tooltip, bool isReadOnly = false) : base(facade, label, tooltip, isReadOnly)
        {
            // By default the full ulong range is allowed.
            MaxValue = ulong.MaxValue;
            MinValue = 0;
        }

        #endregion //constructor

        #region properties overrides from DataValue<double>

        public override bool HasFocus
        {
            get { return _hasFocus; }

            set
            {
                // A focus change drops rejected text and clears the error, so the field reverts to
                // the stored value.
                if (_hasFocus == value) { return; }

                _hasFocus = value;
                _proposedValue = null;
                DisplayValueIsInvalid = false;
                InvalidValueText = null;

                RaisePropertyChanged("HasFocus");
                RaisePropertyChanged("BindableText");
            }
        }

        /// <summary>
        /// A missing display value is reported as ulong.MaxValue.
        /// </summary>
        public override ulong BuildingValue => DisplayValue ?? ulong.MaxValue;

        public ulong? DisplayValue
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

                // While the entry is flagged invalid, the user's own text is shown rather than the
                // stored number.
                if (DisplayValueIsInvalid) { return _proposedValue; }

                return RawValueString(DisplayValue);

            }

            set
            {
                // The helper both parses and clamps. A false result or a null value rejects the
                // text with the generic invalid-value message.
                if (!ValidateEnteredTextAsUlong(false, value, out ulong? validEntry, DisplayValue, MinValue, MaxValue) || validEntry == null)
                {
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = Strings.Value_is_invalid_;
                    return;
                }

                // If the value is unchanged and there is no pending error, nothing is stored and
                // no command runs.
                if (!DisplayValueIsInvalid && validEntry == DisplayValue)
                {
                    return; // unchanged
                }

                if (validEntry < MinValue)
                {
                    var minDisplayValue = Converter?.ToDisplay((double)MinValue);
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    // When a converter is available, the limit is formatted through it for the
                    // message; otherwise a plain invalid-value text is used.
                    InvalidValueText = minDisplayValue == null ? Strings.Invalid_value_ : string.Format(Strings.Value_cannot_be_less_than__0_, minDisplayValue.DisplayValue);
                    return;
                }

                if (validEntry > MaxValue)
                {
                    var maxDisplayValue = Converter?.ToDisplay((double)MaxValue);
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = maxDisplayValue == null ? Strings.Invalid_value_ : string.Format(Strings.Value_cannot_be_greater_than__0_, maxDisplayValue.DisplayValue);
                    return;
                }

                InvalidValueText = ValidChange?.Invoke(validEntry.Value);
                if (InvalidValueText != null)
                {
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    return;
                }

                DisplayValueIsInvalid = false;
                UpdateValue(validEntry);
            }
        }

        /// <summary>
        /// Stores the value, asks OnUserChanged for a command, updates the command's description if
        /// needed and runs it. With no command, only the display value changes.
        /// </summary>
        public void UpdateValue(ulong? newValue)
        {
            DisplayValue = newValue;

            var command = OnUserChanged?.Invoke();
            if (command == null) { return; }

            UpdateCommandDescriptionIfNeeded(command);

            command.Run();
        }

        protected static string RawValueString(ulong? rawValue)
        {
            // "N0" uses the current culture's group separators, so 1234567 shows as 1,234,567
            // under an English culture; null shows the shared null text.
            var asString = rawValue?.ToString("N0");

            return asString ?? DisplayTypeBase.NullText;
        }

        protected override void OnRefresh()
        {
            var dataSourceValue = DataSource();
            // The value is only reassigned, and the read-only state only recomputed, when the
            // source value differs from what is shown.
            if (dataSourceValue != DisplayValue)
            {
                DisplayValue = DataSource();
                IsReadOnly = dataSourceValue == null || _trueReadOnly;
            }

            base.OnRefresh();
        }

        private bool ValidateEnteredTextAsUlong(bool allowPartialInput, string candidateTextInDisplay, out ulong? validValue, ulong? currentDisplayValue, ulong minValue, ulong maxValue)
        {
            validValue = null;
            // The expression is parsed as unitless with floorResults set, so a fractional result
            // is floored.
            var parsedValue = ArithmeticParser.ParseExpression(candidateTextInDisplay, out string errorMessage, UnitType.Unitless, DisplayFormatter.UnitsProfile, floorResults: true);

            if (!parsedValue.HasValue)
            {
                // Only a full entry marks the field invalid on a parse failure; partial input just
                // returns false.
                if (!allowPartialInput)
                {
                    DisplayValueIsInvalid = true;
                    InvalidValueText = errorMessage;
                }
                return false;
            }

            // The cast value is converted back and compared within 1e-14, and any mismatch is
            // rejected.
            validValue = (ulong)parsedValue.Value;
            if (!parsedValue.Value.IsEqualWithinTolerance((double)validValue.Value, 1e-14))
            {
                validValue = null;
                return false;
            }

            // An entry equal to the shown value is accepted at once, without clamping or the
            // ValidChange hook.
            if (currentDisplayValue.HasValue && validValue == currentDisplayValue)
            {
                return true;
            }

            // Out-of-range values are clamped rather than rejected. For example, a MaxValue of 100
            // turns an entry of 150 into 100.
            if (validValue < minValue)
            {
                validValue = minValue;
            }
            else if (validValue > maxValue)
            {
                validValue = maxValue;
            }

            // The ValidChange hook sees the clamped value, and a non-null message fails
            // validation.
            InvalidValueText = ValidChange?.Invoke(validValue.Value);
            if (InvalidValueText != null)
            {
                return false;
            }
            
            return true;
        }

        #endregion //properties overrides from DataValue<double>
    }
}
