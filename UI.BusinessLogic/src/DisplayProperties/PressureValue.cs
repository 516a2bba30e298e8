/*
 * Edits one pressure value through text and refuses entries that are out of range or rejected,
 * without clamping them. A refused entry is kept in _proposedValue and shown back while
 * DisplayValueIsInvalid is set. Changing focus discards that entry along with its error. Accepted
 * entries are converted to the data-source value and passed to UpdateValue.
 */
using System;
using System.Diagnostics;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.DisplayProperties
{
	[DebuggerDisplay("{BindableText}")]
	public class PressureValue : DoubleBuildingValue<DisplayPressure>
	{
		private bool _hasFocus;
		/// <summary>
		/// Text the user typed that was refused; BindableText returns it while the value is
		/// invalid, so the entry stays in the field.
		/// </summary>
		private string _proposedValue;

		public PressureValue(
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
				// Gaining or losing focus abandons a refused entry, so the field falls back to the
				// stored value.
				_proposedValue = null;
				DisplayValueIsInvalid = false;
				InvalidValueText = null;
				RaisePropertyChanged();
				RaisePropertyChanged("BindableText");
			}
		}

		public override double RawDisplayValue => (DisplayValue?.Value).GetValueOrDefault();

		/// <summary>
		/// Zero when there is no display value; otherwise converted through GetDataSourceValue.
		/// </summary>
		public override double BuildingValue => DisplayValue != null ? GetDataSourceValue(DisplayValue) : 0;

		public override DisplayPressure DisplayValue
		{
			get => _displayValue;
			protected set
			{
				_displayValue = value;
				RaisePropertyChanged("BindableText");
				RaisePropertyChanged("RawDisplayValue");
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
				// still reaches the branch that clears the error.
				if (!DisplayValueIsInvalid && DisplayValue != null && DisplayValue.Value.HasValue && x.Value.IsEqualWithinTolerance(DisplayValue.Value.Value))
				{
					return;
				}
				DisplayPressure newValue = new DisplayPressure(x.Value, DisplayFormatter);
				var b = GetDataSourceValue(newValue);

				// Out-of-range entries are refused, not clamped; the message names the bound in
				// display form, or is generic when there is no converter.
				if (b < MinValue)
				{
					DisplayPressure minQuat = Converter?.ToDisplayPressure(MinValue);
					_proposedValue = value;
					DisplayValueIsInvalid = true;
					InvalidValueText = minQuat != null ? string.Format(Strings.Value_cannot_be_less_than__0_, minQuat.DisplayValue) : Strings.Invalid_value_;
				}
				else if (b > MaxValue)
				{
					DisplayPressure maxQuat = Converter?.ToDisplayPressure(MaxValue);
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

		public override void OnCultureChanged()
		{
			base.OnCultureChanged();
			RaisePropertyChanged("BindableText");
		}

		protected override void OnRefresh()
		{
			double? bldg = DataSource();
			DisplayValue = Converter?.ToDisplayPressure(bldg);
			// Read-only whenever the source has no value, even when _trueReadOnly is false.
			IsReadOnly = !bldg.HasValue || _trueReadOnly;
			base.OnRefresh();
		}
	}
}
