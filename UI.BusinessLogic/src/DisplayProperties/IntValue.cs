using System;
using System.Diagnostics;
using System.Linq.Expressions;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Injection;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.DisplayProperties
{
    using static DoubleExtensionMethods;
    /// <summary>
    /// An IntValue is a display property that stores something as an integer, such as a
    /// count.  The value can be flagged as "invalid", allowing you to bind the foreground color, or
    /// display an error message.  The display property can have a maximum and minimum value.
    /// </summary>
    [DebuggerDisplay("{BindableText}")]
    public class IntValue : TextEntryValue<int, int?>
    {
        #region Member Variables

        private bool _hasFocus;

        private int? _displayValue;

        private string _proposedValue;

        #endregion Member Variables

        #region ctor

        /// <summary>
        /// Creates a new IntValue
        /// </summary>
        public IntValue(Func<IFacade> facade, Func<string> label, DisplayPropertyTooltip tooltip = DisplayPropertyTooltip.None, bool isReadOnly = false)
            : base(facade, label, tooltip, isReadOnly)
        {
            // The bounds default to the full int range, so only set limits or ValidChange can
            // reject a whole number.
            MaxValue = Int32.MaxValue;
            MinValue = Int32.MinValue;
        }

        #endregion ctor

        #region Properties

        // Due to issues when quickly re-ordering an IntValue, we want to make this
        // explicitly bindable.  By default, when sorting, the ObservableCollection
        // that holds the items in the Operation sends a Replace command with ALL
        // the items in the list, this can invalidate the _hasFocus.  There really is
        // no way to stop this short of a complete Overhaul of the ObservableTreeNode
        // business, So this explicit setter is the path forward.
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

                RaisePropertyChanged(nameof(HasFocus));
                RaisePropertyChanged(nameof(BindableText));
            }
        }

        /// <summary>
        /// Gets the decimal representation of the value to store in the data source.
        /// </summary>
        public override int BuildingValue
        {
            // A null display value is stored as Int32.MaxValue.
            get => this.DisplayValue ?? Int32.MaxValue;
        }

        /// <summary>
        /// Gets or sets the value currently displayed.
        /// </summary>
        public int? DisplayValue
        {
            get => _displayValue;
            set
            {
                _displayValue = value;
                RaisePropertyChanged(nameof(BindableText));
                RaisePropertyChanged(nameof(DisplayValue));
            }
        }

        /// <summary>
        /// Gets the bindable text from the display value
        /// </summary>
        public override string BindableText
        {
            get
            {
                if (RepresentsDifferentValues)
                {
                    // A focused field shows the multiple-values text. An unfocused one shows the
                    // watermark.
                    return HasFocus ? MultipleValuesText : DisplayProperty.MultipleWatermark;
                }

                if (DisplayValueIsInvalid)
                {
                    return _proposedValue;
                }

                return RawValueString(this.DisplayValue);
            }

            set
            {
                // Either conversion failure or a null result is reported with the generic invalid
                // message. This replaces any more specific text set by ValidateEnteredTextAsInt.
                bool wasInvalid = DisplayValueIsInvalid;
                if (!ValidateEnteredTextAsInt(false, value, out int? validValue, this.DisplayValue) || !validValue.HasValue)
                {
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = Strings.Value_is_invalid_;
                    return;
                }

                // An unchanged value is ignored only when no error is showing. Otherwise it passes
                // through to clear the error.
                if (!wasInvalid && validValue == this.DisplayValue)
                {
                    // we've not changed the value
                    return;
                }

                // The range checks run after the unchanged check, so an out-of-range value that is
                // already stored is not flagged here.
                if (validValue < MinValue)
                {
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = string.Format(Strings.Value_cannot_be_less_than__0_, MinValue);
                    return;
                }

                if (validValue > MaxValue)
                {
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = string.Format(Strings.Value_cannot_be_greater_than__0_, MaxValue);
                    return;
                }

                // Now call provided validation method.
                InvalidValueText = this.ValidChange?.Invoke(validValue.Value);
                if (InvalidValueText != null)
                {
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    return;
                }

                DisplayValueIsInvalid = false;
                // Empty text parses, because empty input is allowed, but it is saved as null.
                UpdateValue(!string.IsNullOrEmpty(value) ? validValue : null);
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Updates the display property with a new value.  This will set the
        /// data source.
        /// </summary>
        public virtual void UpdateValue(int? newValue)
        {
            DisplayValue = newValue;

            ICommandBase cmd = null;
            // When CommandWhenChanged is set, a null value runs no command. OnUserChanged is used
            // only when CommandWhenChanged is absent.
            if (CommandWhenChanged != null)
            {
                if (newValue.HasValue)
                {
                    cmd = CommandWhenChanged(newValue.Value);
                }
            }
            else
            {
                cmd = OnUserChanged?.Invoke();
            }

            if (cmd == null)
            {
                return;
            }
            UpdateCommandDescriptionIfNeeded(cmd);

            cmd.Run();
        }

        #endregion Public Methods

        #region Protected Methods

        protected static string RawValueString(int? rawValue)
        {
            // "N0" gives culture group separators and no decimals, for example 12345 becomes
            // "12,345" in en-US.
            return rawValue?.ToString("N0") ?? DisplayTypeBase.NullText;
        }

        protected override void OnRefresh()
        {
            int? dataValue = DataSource();
            // Read-only state is recomputed only when the value changes, so a change in
            // _trueReadOnly alone takes effect on the next value change.
            if (dataValue != this.DisplayValue)
            {
                DisplayValue = dataValue;
                IsReadOnly = (dataValue == null) || _trueReadOnly;
            }

            base.OnRefresh();
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Validates text input for <see cref="int"/>
        /// </summary>
        /// <param name="allowPartialInput">If true only converts if full string can be converted</param>
        /// <param name="candidateTextInDisplay">Text to convert</param>
        /// <param name="validValue">Valid value if it exists</param>
        /// <returns>True if converted, false if not</returns>
        private bool ValidateEnteredTextAsInt(bool allowPartialInput, string candidateTextInDisplay, out int? validValue, int? currentDisplayValue)
        {
            validValue = null;
            // Clears the flag before the checks. The caller sets it again if the value turns out
            // invalid.
            this.DisplayValueIsInvalid = false;

            // Need to parse for arithmetic which could give OK
            var parseToDouble = ArithmeticParser.ParseExpression(candidateTextInDisplay, out string inputParsingErr, UnitType.Unitless, allowEmptyAndSpacesOnly: true);

            /*****
             * If we've had a problem parsing, deal with it and return
             *****/
            if (!parseToDouble.HasValue)
            {
                if (allowPartialInput)
                {
                    return false;
                }
                else
                {
                    this.DisplayValueIsInvalid = true;
                    this.InvalidValueText = inputParsingErr;

                    return false;
                }
            }

            // The cast truncates toward zero, for example 2.7 becomes 2, and the next check
            // rejects that. Doubles outside the int range give an undefined result.
            validValue = (int)parseToDouble.Value;

            /*****
             * Check for a "round tripped" D.P = D.P
             *****/
            if (!parseToDouble.Value.IsEqualWithinTolerance(validValue.Value))
            {
                InvalidValueText = Strings.Cannot_enter_a_fractional_value_;
                validValue = null;
                return false;
            }

            /*****
             * Check for a no change back in
             *****/
            if ((currentDisplayValue != null) && validValue == currentDisplayValue)
            {
                // Returns before ValidChange runs, so re-entering the stored value is never
                // rejected by the validator.
                return true;
            }

            /*****
             * Lastly "provided" validation
             *****/
            InvalidValueText = this.ValidChange?.Invoke(validValue.Value);

            return InvalidValueText == null;
        }

        #endregion Private Methods
    }
}
