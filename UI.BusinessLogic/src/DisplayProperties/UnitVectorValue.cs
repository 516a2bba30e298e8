/*
 * Edits a unit vector as three UI-bound text fields, one per component. Each field's setter parses
 * an arithmetic expression. A failure keeps the typed text and flags that field invalid, while an
 * accepted number is stored as current-culture text and marks the vector as having uncommitted
 * changes. Nothing reaches the data until the apply command rebuilds the vector from all three
 * texts, checks it with ValidChange and calls UpdateValue. The cancel command, every refresh and
 * every DisplayValue assignment reset the texts from the committed vector.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using Prism.Commands;
using UI.Interfaces.Data;
using UI.Localization;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Input;

namespace UI.BusinessLogic.DisplayProperties
{
	[DebuggerDisplay("{BindableText}")]
	public class UnitVectorValue : VectorValue<NUnitVector, DisplayUnitVector>
	{
		/// <summary>
		/// Rejected text for each field, shown back while that field is invalid and dropped when
		/// its focus changes.
		/// </summary>
		protected string _proposedValue1;
		protected string _proposedValue2;
		protected string _proposedValue3;
		private bool _hasFocus1;
		private bool _hasFocus2;
		private bool _hasFocus3;
		private bool _isInvalidValue2;
		private bool _isInvalidValue3;
		/// <summary>
		/// Raised by any accepted edit and cleared whenever DisplayValue is assigned or changes are
		/// cancelled. While it is set, CheckForValidEntry accepts values that equal the committed
		/// ones.
		/// </summary>
		private bool _hasUncommittedChanges;
		protected Func<string> _label;

		public UnitVectorValue(Func<IFacade> facade, Func<string> label, DisplayPropertyTooltip tooltip = DisplayPropertyTooltip.None, bool readOnly = false)
			: base(facade, value: null, tooltip, readOnly)
		{
			_label = label;
			// Label is evaluated once here, and the function itself is kept in _label.
			Label = label?.Invoke();
		}

		#region Field 2 (Y Component) Members
		public bool RepresentsDifferentValues2 { get; set; }

		public virtual string WatermarkText2
		{
			get
			{
				if (RepresentsDifferentValues2)
				{
					return MultipleWatermark;
				}

				return DisplayTypeBase.NullText;
			}
		}
		#endregion

		#region Field 3 (Z Component) Members
		public bool RepresentsDifferentValues3 { get; set; }

		public virtual string WatermarkText3
		{
			get
			{
				if (RepresentsDifferentValues3)
				{
					return MultipleWatermark;
				}

				return DisplayTypeBase.NullText;
			}
		}
		#endregion


		/// <summary>
		/// Field 1's focus. Any focus change discards rejected text and clears the invalid flag, so
		/// the field falls back to its last accepted text. InvalidValueText is shared by all three
		/// fields, so the message is cleared whichever field raised it.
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

				_proposedValue1 = null;
				DisplayValueIsInvalid = false;
				InvalidValueText = null;
				RaisePropertyChanged();
				RaisePropertyChanged(nameof(BindableText));
			}
		}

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
				InvalidValueText = null;
				RaisePropertyChanged();
				RaisePropertyChanged(nameof(BindableText2));
			}
		}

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
			get
			{
				return _isInvalidValue2;
			}
			set
			{
				if (value == _isInvalidValue2)
				{
					return;
				}

				_isInvalidValue2 = value;
				RaisePropertyChanged();
			}
		}

		public bool DisplayValueIsInvalid3
		{
			get
			{
				return _isInvalidValue3;
			}
			set
			{
				if (value == _isInvalidValue3)
				{
					return;
				}

				_isInvalidValue3 = value;
				RaisePropertyChanged();
			}
		}

		public override NUnitVector BuildingValue
		{
			get
			{
				if (DisplayValue.Value == null)
				{
					return null;
				}

				return Converter.ToBuilding(DisplayValue);
			}
		}

		/// <summary>
		/// A null vector puts its DisplayValueX text into all three fields. Otherwise each field
		/// gets its component in the current culture, the same culture that double.TryParse and
		/// double.Parse use when reading these texts back.
		/// </summary>
		public override DisplayUnitVector DisplayValue
		{
			get => _displayValue;
			protected set
			{
				_displayValue = value;

				if (_displayValue.Value == null)
				{
					_bindableText = _displayValue.DisplayValueX;
					_bindableText2 = _displayValue.DisplayValueX;
					_bindableText3 = _displayValue.DisplayValueX;
				}
				else
				{
					_bindableText = _displayValue.Value.X.ToString(CultureInfo.CurrentCulture);
					_bindableText2 = _displayValue.Value.Y.ToString(CultureInfo.CurrentCulture);
					_bindableText3 = _displayValue.Value.Z.ToString(CultureInfo.CurrentCulture);
				}

				RaisePropertyChanged(nameof(BindableText));
				RaisePropertyChanged(nameof(BindableText2));
				RaisePropertyChanged(nameof(BindableText3));

				// Any assignment, including a refresh, discards pending edits.
				HasUncommittedChanges = false;
			}
		}

		public bool HasUncommittedChanges
		{
			get => _hasUncommittedChanges;
			set
			{
				if (_hasUncommittedChanges != value)
				{
					_hasUncommittedChanges = value;
					RaisePropertyChanged();
				}
			}
		}

		/// <summary>
		/// Checks run in order. A mixed selection shows a watermark when unfocused and
		/// MultipleValuesText when focused. A null vector shows the stored text, and an invalid
		/// field shows the rejected text. Otherwise the stored text is parsed, falling back to the
		/// committed X, and shown raw while focused or formatted when not.
		/// </summary>
		public override string BindableText
		{
			get
			{
				if (RepresentsDifferentValues)
				{
					if (!HasFocus)
					{
						return MultipleWatermark;
					}
					return DataValue<NUnitVector>.MultipleValuesText;
				}
				if (_displayValue.Value == null)
				{
					return _bindableText;
				}

				if (DisplayValueIsInvalid)
				{
					return _proposedValue1;
				}

				DisplayUnitless valueParsed = new DisplayUnitless(double.TryParse(_bindableText, out var val) ? val : _displayValue.Value.X, DisplayFormatter);
				if (HasFocus)
				{
					return RawValueString(valueParsed.Value);
				}

				return valueParsed.DisplayValue;
			}
			set
			{
				// The input may be an expression and is read as unitless under the current units
				// profile.
				double? parsedValue = ArithmeticParser.ParseExpression(input: value, out var invalidInputDescription, UnitType.Unitless, Facade().Settings.UnitsProfile);
				if (!parsedValue.HasValue)
				{
					_proposedValue1 = value;
					DisplayValueIsInvalid = true;
					InvalidValueText = invalidInputDescription;
					return;
				}

				// Null means the value matches the committed X and nothing else is pending, so the
				// edit is dropped without marking changes. For example, typing 0.5 when X is 0.5
				// and no field is invalid or pending leaves everything untouched.
				var validString = CheckForValidEntry(parsedValue.Value, NVector.Component.X);
				if (validString == null)
				{
					return;
				}

				DisplayValueIsInvalid = false;
				InvalidValueText = null;

				_bindableText = validString;
				RaisePropertyChanged(nameof(BindableText));

				HasUncommittedChanges = true;
			}
		}

		/// <summary>
		/// Same as BindableText for the Y component, using field 2's flags, focus and stored text.
		/// </summary>
		public override string BindableText2
		{
			get
			{
				if (RepresentsDifferentValues2)
				{
					if (!HasFocus2)
					{
						return MultipleWatermark;
					}
					return DataValue<NUnitVector>.MultipleValuesText;
				}
				if (_displayValue.Value == null)
				{
					return _bindableText2;
				}

				if (DisplayValueIsInvalid2)
				{
					return _proposedValue2;
				}

				double unitlessYvalue = double.TryParse(_bindableText2, out var val) ? val : _displayValue.Value.Y;

				DisplayUnitless valueParsed = new DisplayUnitless(unitlessYvalue, DisplayFormatter);
				if (HasFocus2)
				{
					return RawValueString(valueParsed.Value);
				}

				return valueParsed.DisplayValue;
			}
			set
			{
				double? parsedValue = ArithmeticParser.ParseExpression(input: value, out var invalidInputDescription, UnitType.Unitless, Facade().Settings.UnitsProfile);
				if (!parsedValue.HasValue)
				{
					_proposedValue2 = value;
					DisplayValueIsInvalid2 = true;
					InvalidValueText = invalidInputDescription;
					return;
				}
				var validString = CheckForValidEntry(parsedValue.Value, NVector.Component.Y);
				if (validString == null)
				{
					return;
				}

				DisplayValueIsInvalid2 = false;
				InvalidValueText = null;

				_bindableText2 = validString;
				RaisePropertyChanged(nameof(BindableText2));

				HasUncommittedChanges = true;
			}
		}

		/// <summary>
		/// Same as BindableText for the Z component, using field 3's state.
		/// </summary>
		public override string BindableText3
		{
			get
			{
				if (RepresentsDifferentValues3)
				{
					if (!HasFocus3)
					{
						return MultipleWatermark;
					}
					return DataValue<NUnitVector>.MultipleValuesText;
				}
				if (_displayValue.Value == null)
				{
					return _bindableText3;
				}

				if (DisplayValueIsInvalid3)
				{
					return _proposedValue3;
				}

				double unitlessZvalue = double.TryParse(_bindableText3, out var val) ? val : _displayValue.Value.Z;

				DisplayUnitless valueParsed = new DisplayUnitless(unitlessZvalue, DisplayFormatter);
				if (HasFocus3)
				{
					return RawValueString(valueParsed.Value);
				}

				return valueParsed.DisplayValue;
			}
			set
			{
				double? parsedValue = ArithmeticParser.ParseExpression(input: value, out var invalidInputDescription, UnitType.Unitless, Facade().Settings.UnitsProfile);
				if (!parsedValue.HasValue)
				{
					_proposedValue3 = value;
					DisplayValueIsInvalid3 = true;
					InvalidValueText = invalidInputDescription;
					return;
				}
				var validString = CheckForValidEntry(parsedValue.Value, NVector.Component.Z);
				if (validString == null)
				{
					return;
				}

				DisplayValueIsInvalid3 = false;
				InvalidValueText = null;

				_bindableText3 = validString;
				RaisePropertyChanged(nameof(BindableText3));

				HasUncommittedChanges = true;
			}
		}

		protected override void OnRefresh()
		{
			var buildingVector = DataSource();
			// Assigning DisplayValue here replaces all three texts and clears uncommitted changes,
			// so a refresh discards unapplied edits.
			DisplayValue = Converter.ToDisplay(buildingVector);

			// Editing is blocked when the source yields no vector or _trueReadOnly is set.
			IsReadOnly = buildingVector == null || _trueReadOnly;

			base.OnRefresh();
		}

		/// <summary>
		/// Returns the value as current-culture text, or null when it equals the committed
		/// component within tolerance, no field is invalid and no edits are pending; the
		/// comparison is against the committed value, not earlier typed text.
		/// </summary>
		private string CheckForValidEntry(double parsedValue, NVector.Component component)
		{
			// The comparison target is the committed component, so this requires DisplayValue to
			// hold a vector.
			double aboutToBeOverwrittenValue = default;
			switch (component)
			{
				case NVector.Component.X:
					aboutToBeOverwrittenValue = DisplayValue.Value.X;
					break;
				case NVector.Component.Y:
					aboutToBeOverwrittenValue = DisplayValue.Value.Y;
					break;
				case NVector.Component.Z:
					aboutToBeOverwrittenValue = DisplayValue.Value.Z;
					break;
				default:
					throw new ArgumentException();
			}

			if (!DisplayValueIsInvalid && !DisplayValueIsInvalid2 && !DisplayValueIsInvalid3
				&& !HasUncommittedChanges
				&& parsedValue.IsEqualWithinTolerance(aboutToBeOverwrittenValue))
			{
				return null;
			}

			return parsedValue.ToString(CultureInfo.CurrentCulture);
		}

		public void SetDisplayValue(DisplayUnitVector vector)
		{
			DisplayValue = vector;
		}

		protected virtual void ApplyChanges()
		{
			DisplayValueIsInvalid = false;
			// The three texts were written in the current culture, which double.Parse also uses by
			// default. A rejected field never overwrote its text, so each component uses its last
			// accepted value.
			DisplayUnitVector newValue = new DisplayUnitVector(new NUnitVector(new NVector(double.Parse(_bindableText),
				double.Parse(_bindableText2), double.Parse(_bindableText3))), Facade().Settings.UnitsProfile);

			NUnitVector buildingVec = Converter.ToBuilding(newValue);
			// ValidChange returns an error message or null. With no validator the message stays
			// null and the change goes through.
			InvalidValueText = ValidChange?.Invoke(buildingVec);

			if (InvalidValueText != null)
			{
				return;
			}

			UpdateValue(newValue, buildingVec);
		}

		private void CancelChanges()
		{
			// Resets every field to the committed vector and clears the pending flag. Rejected
			// text and invalid flags are left for the focus setters to clear.
			_bindableText =  DisplayValue.Value.X.ToString(CultureInfo.CurrentCulture);
			_bindableText2 =  DisplayValue.Value.Y.ToString(CultureInfo.CurrentCulture);
			_bindableText3 = DisplayValue.Value.Z.ToString(CultureInfo.CurrentCulture);
			HasUncommittedChanges = false;
			RaisePropertyChanged(nameof(BindableText));
			RaisePropertyChanged(nameof(BindableText2));
			RaisePropertyChanged(nameof(BindableText3));
		}

		/// <summary>
		/// Each read creates a new DelegateCommand around the same method.
		/// </summary>
		public ICommand OnApply => new DelegateCommand(ApplyChanges);
		public ICommand OnCancel => new DelegateCommand(CancelChanges);
	}
}
