/*
 * Shows one percentage as formatted text and turns typed text into a new value. Entries outside
 * MinValue and MaxValue are clamped to the nearest bound, not refused. Refreshing reads the
 * building value from the data source and makes the property read-only when that value is missing.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Localization;

namespace UI.BusinessLogic.DisplayProperties
{
	public class PercentageValue : DoubleBuildingValue<DisplayPercentage>
	{
		public PercentageValue(Func<Interfaces.Data.IFacade> facade, Func<string> label, DisplayPropertyTooltip tooltip, bool readOnly = true, bool showProgressBar = true)
			: base(facade, label, tooltip, readOnly)
		{
			ShowProgressBar = showProgressBar;
		}

		/// <summary>
		/// Upper clamp bound in building units, 100 unless changed; MinValue starts at 0.
		/// </summary>
		public override double MaxValue { get; set; } = 100;

		public bool ShowProgressBar { get; protected set; }

		public override double BuildingValue => Converter.ToBuilding(DisplayValue);

		public override DisplayPercentage DisplayValue
		{
			get => _displayValue;
			protected set
			{
				_displayValue = value;
				// Both the text and BuildingValue derive from the display value, so both are
				// notified.
				RaisePropertyChanged("BindableText");
				RaisePropertyChanged("BuildingValue");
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
				// While focused the field shows the unformatted number for editing; unfocused it
				// shows the formatted text.
				if (HasFocus)
				{
					return RawValueString(DisplayValue?.Value);
				}
				return DisplayValue?.DisplayValue;
			}
			set
			{
				DisplayValueIsInvalid = false;
				var x = ArithmeticParser.ParseExpression(value, out var errorMessage, UnitType.Unitless, DisplayFormatter.UnitsProfile);

				if (!x.HasValue)
				{
					DisplayValueIsInvalid = true;
					InvalidValueText = errorMessage;
					return;
				}
				// Entering the current value again does nothing, so no command is raised, unless there
				// is no value or the selection holds differing values.
				if (!RepresentsDifferentValues && DisplayValue?.Value != null && x.Value.IsEqualWithinTolerance(DisplayValue.Value.Value))
				{
					return;
				}
				var newValue = new DisplayPercentage(x.Value, DisplayFormatter);
				var b = Converter.ToBuilding(newValue);
				// Example: with MaxValue 100, an entry whose building value exceeds 100 is
				// replaced by a percentage built from 100, and b is recomputed from it.
				if (b < MinValue)
				{
					newValue = new DisplayPercentage(MinValue, DisplayFormatter);
				}
				else if (b > MaxValue)
				{
					newValue = new DisplayPercentage(MaxValue, DisplayFormatter);
				}
				b = Converter.ToBuilding(newValue);
				
				// The validator is given the clamped building value b.
				InvalidValueText = ValidChange?.Invoke(b);
				if (InvalidValueText != null)
				{
					DisplayValueIsInvalid = true;
					return;
				}
				DisplayValue = newValue;
				UpdateValue(newValue, b);
			}
		}

		public override double MinValue { get; set; }

		protected override void OnRefresh()
		{
			var bldg = DataSource();
			DisplayValue = Converter.ToDisplayPercentage(bldg);
			// Read-only whenever the source has no value, even when _trueReadOnly is false.
			IsReadOnly = !bldg.HasValue || _trueReadOnly;
			base.OnRefresh();
		}

		public override void OnCultureChanged()
		{
			base.OnCultureChanged();
			// The formatted text depends on culture, so the binding is told to read it again.
			RaisePropertyChanged("BindableText");
		}
	}
}
