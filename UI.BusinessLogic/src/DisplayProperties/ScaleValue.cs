/*
 * Edits one scale factor through text. Entries that do not parse, fall outside MinValue and
 * MaxValue, or are rejected by ValidChange are kept in _proposedValue and flagged invalid, so the
 * typed text is shown back. Accepted entries are converted to building units and passed to
 * UpdateValue. Refreshing reads the data source and makes the property read-only when it has no
 * value.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.DisplayProperties
{
	public class ScaleValue : DoubleBuildingValue<DisplayScale>
	{
		private bool _hasFocus;
		/// <summary>
		/// Holds a refused entry so BindableText can show it until focus changes or a later entry
		/// is accepted.
		/// </summary>
		private string _proposedValue;

		public ScaleValue(
			Func<IFacade> facade,
			Func<string> label,
			DisplayPropertyTooltip toolTip = DisplayPropertyTooltip.None,
			bool readOnly = false) : base(facade, label, toolTip, readOnly)
		{
		}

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
				// Changing focus drops any refused entry and its message, so the field shows the
				// stored value again.
				_proposedValue = null;
				DisplayValueIsInvalid = false;
				InvalidValueText = null;
				RaisePropertyChanged();
				RaisePropertyChanged("BindableText");
			}
		}

		/// <summary>
		/// Converted from the display value; RawDisplayValue is the unconverted number, or 0 when
		/// there is none.
		/// </summary>
		public override double BuildingValue => Converter.ToBuilding(DisplayValue);

		public override double RawDisplayValue => (DisplayValue?.Value).GetValueOrDefault();

		public override DisplayScale DisplayValue
		{
			get => _displayValue;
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
					if (HasFocus)
					{
						return MultipleValuesText;
					}
					return MultipleWatermark;
				}
				// Checked before focus, so a refused entry stays visible whether or not the field
				// is focused.
				if (DisplayValueIsInvalid)
				{
					return _proposedValue;
				}
				if (HasFocus)
				{
					return RawValueString(DisplayValue?.Value);
				}
				return DisplayValue?.DisplayValue;
			}
			set
			{
				var x = ArithmeticParser.ParseExpression(value, out var errorMessage, UnitType.Unitless, DisplayFormatter.UnitsProfile);

				if (!x.HasValue)
				{
					_proposedValue = value;
					DisplayValueIsInvalid = true;
					InvalidValueText = errorMessage;
					return;
				}
				// The no-change shortcut is skipped while invalid, so re-entering the stored value
				// still clears the error.
				if (!DisplayValueIsInvalid && DisplayValue != null && DisplayValue.Value.HasValue && x.Value.IsEqualWithinTolerance(DisplayValue.Value.Value))
				{
					return;
				}
				DisplayScale newValue = new DisplayScale(x.Value, DisplayFormatter);
				var b = Converter.ToBuilding(newValue);

				// Example: with MinValue 0, an entry whose building value is negative is refused
				// with a message naming the minimum in display form, and the typed text stays in
				// the field.
				if (b < MinValue)
				{
					DisplayScale minQuat = Converter?.ToDisplayScale(MinValue);
					_proposedValue = value;
					DisplayValueIsInvalid = true;
					InvalidValueText = minQuat != null ? string.Format(Strings.Value_cannot_be_less_than__0_, minQuat.DisplayValue) : Strings.Invalid_value_;
				}
				else if (b > MaxValue)
				{
					DisplayScale maxQuat = Converter?.ToDisplayScale(MaxValue);
					_proposedValue = value;
					DisplayValueIsInvalid = true;
					InvalidValueText = maxQuat != null ? string.Format(Strings.Value_cannot_be_greater_than__0_, maxQuat.DisplayValue) : Strings.Invalid_value_;
				}
				else
				{
					// ValidChange returns an error message or null; only null lets the edit
					// through to UpdateValue.
					InvalidValueText = ValidChange?.Invoke(b);
					if (InvalidValueText != null)
					{
						_proposedValue = value;
						DisplayValueIsInvalid = true;
					}
					else
					{
						DisplayValueIsInvalid = false;
						UpdateValue(newValue, b);
					}
				}
			}
		}

		protected override void OnRefresh()
		{
			double? bldg = DataSource();
			DisplayValue = Converter?.ToDisplayScale(bldg);
			// Read-only whenever the source has no value, even when _trueReadOnly is false.
			IsReadOnly = !bldg.HasValue || _trueReadOnly;
			base.OnRefresh();
		}

		public override void OnCultureChanged()
		{
			base.OnCultureChanged();
			RaisePropertyChanged("BindableText");
		}
	}
}
