using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.DisplayProperties
{
    using static DoubleExtensionMethods;

    /// <summary>
    /// The LengthValue DisplayProperty is a double DisplayProperty
    /// that stores a length.  It can be converted to
    /// different length units.  The expectation is that it always
    /// stores its value in a <see cref="UnitOfLength.UnitType"/> that
    /// is sent to the underlying data provider.
    /// </summary>
    [DebuggerDisplay("{BindableText}")]
    public class LengthValue : DoubleBuildingValue<DisplayLength>
    {
        #region Member Variables

        private bool _hasFocus;

        /// <summary>
        /// Holds the rejected text while the field is flagged invalid.
        /// </summary>
        private string _proposedValue;

        #endregion Member Variables

        #region Constructor

        /// <summary>
        /// Creates a new LengthDisplayProperty.
        /// </summary>
        public LengthValue(Func<IFacade> facade, Func<string> label = null, DisplayPropertyTooltip tooltip = DisplayPropertyTooltip.None, bool isReadOnly = false)
            : base(facade, label, tooltip, isReadOnly)
        {
        }

        #endregion Constructor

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
        /// Gets the value as a double.  This is what actually holds
        /// the data.
        /// </summary>
        public override double RawDisplayValue => this.DisplayValue?.Value ?? 0;

        /// <summary>
        /// Gets a string representation of the value displayed to 7 significant digits
        /// </summary>
        public string DisplayValueTo7Digits => DisplayTypeBase.GetFormattedString(RawDisplayValue, 7, MidpointRounding.AwayFromZero);

        /// <summary>
        /// Gets the displayed value converted for the data source, or 0 when there is none.
        /// </summary>
        public override double BuildingValue
        {
            get
            {
                if (DisplayValue != null)
                {
                    // Converts into data-source units. Subclasses can override the conversion.
                    return GetDataSourceValue(DisplayValue);
                }
                return 0;
            }
        }

        public override DisplayLength DisplayValue
        {
            get
            {
                return _displayValue;
            }

            protected set
            {
                _displayValue = value;
                // The formatted and 7-digit texts both come from this value, so both are
                // refreshed.
                RaisePropertyChanged(nameof(BindableText));
                RaisePropertyChanged(nameof(RawDisplayValue));
                RaisePropertyChanged(nameof(DisplayValueTo7Digits));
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
                    return HasFocus ? MultipleValuesText : DisplayProperty.MultipleWatermark;
                }

                if (DisplayValueIsInvalid)
                {
                    // We have an existing error having been validated as incorrect.
                    // Show the "proposed" value
                    return _proposedValue;
                }

                // Has focus bindable text is "unrounded", we then split in IsValidChange and show
                // the revised value which will be rounded with all the Digits past D.P showing the number of sig figs in the units
                return HasFocus ? DoubleBasedValue<double, double?, DisplayLength>.RawValueString(this.DisplayValue?.Value) : this.DisplayValue?.DisplayValue;
            }

            set
            {
                // Firstly parse any units out of the candidate string.  If the use has entered some Units(altered the sig figs)
                // then make sure they don't round trip
                DisplayLength displayLengthFromText;

                // Parse for arithmetic
                var parsedValue = ArithmeticParser.ParseExpression(value, out string inputParsingErr, UnitType.Length, DisplayFormatter.UnitsProfile);

                if (!parsedValue.HasValue)
                {
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = inputParsingErr;
                    return;
                }

                // The comparison is in display units, so the input is treated as unchanged when it
                // matches the stored display value within tolerance.
                if (!DisplayValueIsInvalid && this.DisplayValue != null && this.DisplayValue.Value.HasValue && parsedValue.Value.IsEqualWithinTolerance(this.DisplayValue.Value.Value))
                {
                    // we've not changed the value
                    return;
                }

                // Else firstly check against units of measure validation rule
                displayLengthFromText = new DisplayLength(parsedValue.Value, DisplayFormatter);

                // The limits and ValidChange are checked in data-source units, not in the units
                // the user typed.
                var buildingVal = GetDataSourceValue(displayLengthFromText);

                // Note if user has typed units then check to make sure clamping is against those units and sig fig count
                // not against conversions back to building then display in wrong sig figs etc.
                if (buildingVal < MinValue)
                {
                    var displayValueOfMinVal = Converter?.ToDisplay(MinValue);
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    // When there is no converter the generic message is shown, since the limit
                    // cannot be put in display units.
                    InvalidValueText = displayValueOfMinVal == null ? Strings.Invalid_value_ : string.Format(Strings.Value_cannot_be_less_than__0_, displayValueOfMinVal.DisplayValue);
                    return;
                }

                if (buildingVal > MaxValue)
                {
                    var displayValueOfMaxVal = Converter?.ToDisplay(MaxValue);
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = displayValueOfMaxVal == null ? Strings.Invalid_value_ : string.Format(Strings.Value_cannot_be_greater_than__0_, displayValueOfMaxVal.DisplayValue);
                    return;
                }

                // Now call provided validation method.
                InvalidValueText = this.ValidChange?.Invoke(buildingVal);
                if (InvalidValueText != null)
                {
                    _proposedValue = value;
                    DisplayValueIsInvalid = true;
                    return;
                }

                // All is good, so as the user entered no units, but clamping was against legacy unit of measure and sig fig Units profile.
                // Create a new length that has the same displayed value as the currently (unrounded if necessary) displayed value, not round tripped
                // clamped value based on sig fig count of the Building Length.
                DisplayValueIsInvalid = false;
                // Both forms are stored: the display length as typed and the converted value for
                // the data source.
                UpdateValue(displayLengthFromText, buildingVal);
            }
        }

        /// <summary>
        /// Refreshes the bindable text when the culture changes
        /// </summary>
        public override void OnCultureChanged()
        {
            base.OnCultureChanged();
            // The culture changes decimal separators, so the text must be formatted again.
            this.RaisePropertyChanged(nameof(BindableText));
        }

        protected override void OnRefresh()
        {
            double? rawValue = DataSource();
            DisplayValue = GetDisplayValue(rawValue);
            IsReadOnly = (rawValue == null) || _trueReadOnly;
            base.OnRefresh();
        }
    }

    /// <summary>
    /// A LengthValue with a special overload behavior for Display when the 'Building' length is changed.
    /// This basically picks up and applies the DisplayFormatter passed to it regardless of attempting it's own logic.
    /// </summary>
    public class DisplayOnlyLengthValue : LengthValue
    {
        #region Member Variables

        /// <summary>
        /// Called every time the formatter is built, so a change in the unit is picked up on the
        /// next read.
        /// </summary>
        private readonly Func<UnitOfLength.UnitType> _displayLengthUnit;

        #endregion Member Variables

        /// <summary>
        /// The LengthDisplayProperty also is updated whenever a new UnitOfLength changes
        /// </summary>
        /// <param name="facade">The facade.</param>
        /// <param name="label">The string representing the label for this property</param>
        /// <param name="toolTip">The tooltip for this property</param>
        public DisplayOnlyLengthValue(Func<IFacade> facade, Func<string> label, Func<UnitOfLength.UnitType> lengthUnitFunc, DisplayPropertyTooltip toolTip = DisplayPropertyTooltip.None, bool readOnly = false)
            : base(facade, label, toolTip, readOnly)
        {
            _displayLengthUnit = lengthUnitFunc;
        }

        /// <summary>
        /// A new formatter is built on each access, from the settings profile with the length unit
        /// replaced.
        /// </summary>
        protected override IDisplayFormatter DisplayFormatter
            => new DisplayFormatter(Facade().Settings.UnitsProfile)
            {
                UnitsProfile =
                {
                    LengthUnits = _displayLengthUnit()
                }
            };

        protected override double GetDataSourceValue(DisplayLength displayLength)
        {
            if (!displayLength.Value.HasValue)
            {
                // A missing length is written as 0, not null.
                return 0;
            }

            return UnitOfLength.Convert(
                value: displayLength.Value.Value,
                from: DisplayFormatter.UnitsProfile,
                to: Converter.BuildingUnits);
        }

        protected override DisplayLength GetDisplayValue(double? newValue)
        {
            if (!newValue.HasValue)
            {
                // No data gives an empty length that still carries the current formatter.
                return new DisplayLength(DisplayFormatter);
            }

            return new DisplayLength(
                displayLength: UnitOfLength.Convert(
                    newValue.Value,
                    Converter.BuildingUnits,
                    DisplayFormatter.UnitsProfile),
                displayFormatter: DisplayFormatter);
        }
    }
}
