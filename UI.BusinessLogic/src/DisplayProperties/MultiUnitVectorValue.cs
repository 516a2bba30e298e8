/*
 * Presents several selected UnitVectorValue children as one editable three-component vector. The
 * data source merges the children's vectors one component at a time and flags each component whose
 * values differ. Each of the three text setters writes its edited component into every child,
 * leaving that child's other two components as they were. ApplyChanges then checks the combined
 * vector against every child. UpdateValue runs OnUserChanged, which pushes the texts and display
 * value into each child and wraps the children's commands in one panel command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;

namespace UI.BusinessLogic.DisplayProperties
{
	public class MultiUnitVectorValue : UnitVectorValue, IMultiValue
	{
		public IEnumerable<object> Data { get; }
		/// <summary>
		/// Built once from valuesIn, so every later pass sees the same children in the same order;
		/// the first child supplies the label.
		/// </summary>
		private readonly List<UnitVectorValue> _values;

		public MultiUnitVectorValue(
			IFacade facade,
			IEnumerable<UnitVectorValue> valuesIn,
			IEnumerable<object> data,
			Func<IMultiPanel> panel) : base(() => facade, () => valuesIn.FirstOrDefault()?.Label, DisplayPropertyTooltip.None)
		{
			Panel = panel;
			_values = valuesIn.ToList();
			_labelFunc = () => _values.FirstOrDefault()?.Label;
			Label = _labelFunc?.Invoke();
			// One read-only child is enough to make the whole combined value read-only.
			IsReadOnly = _values.Any(v => v.IsReadOnly);

			var sourceFunc = new Func<NUnitVector>(() =>
			{
				// When no child has a vector there is nothing to merge, so the source yields null
				// rather than a zero vector.
				if (_values.All(v => v.DataSource() == null))
				{
					return null;
				}
				var d = _values.Select(v => v.DataSource()).ToList();
				// Each component is merged across the children on its own, so X can agree while Y
				// differs; nulls from children without a vector stay in the list.
				var xVector = d.Select(u => u?.X).ToList().Define(u => u, false);
				var yVector = d.Select(u => u?.Y).ToList().Define(u => u, false);
				var zVector = d.Select(u => u?.Z).ToList().Define(u => u, false);


				// A null merged component is flagged as differing, and GetValueOrDefault below
				// then puts 0 in that slot of the returned vector.
				if (xVector == null)
				{
					RepresentsDifferentValues = true;
				}
				if (yVector == null)
				{
					RepresentsDifferentValues2 = true;
				}
				if (zVector == null)
				{
					RepresentsDifferentValues3 = true;
				}

				return new NUnitVector(xVector.GetValueOrDefault(), yVector.GetValueOrDefault(), zVector.GetValueOrDefault());
			});

			// Copies this value's texts and display value into each child before asking it for a
			// command, so every child commits the same edit.
			OnUserChanged = () =>
			{
				var childCommands = new List<ICommandBase>();
				foreach (var child in _values)
				{
					child.BindableText = BindableText;
					child.BindableText2 = BindableText2;
					child.BindableText3 = BindableText3;
					child.SetDisplayValue(DisplayValue);
					var command = child.OnUserChanged();
					if (command != null)
					{
						childCommands.Add(command);
					}
				}
				// No child produced a command, so there is nothing to run and panel refreshes are
				// left as they are.
				if (!childCommands.Any())
				{
					return null;
				}
				// Refreshes are suppressed before the wrapper command is built; the first child
				// command supplies the facade.
				Panel().SuppressMultiEditRefreshes();
				return new Commands.MultiPropertyPanelCommand(childCommands[0].Facade, childCommands, Panel());
			};

			EnabledCheck = MultiHelperMethods.IsEnabled(_values);
			VisibilityCheck = MultiHelperMethods.IsVisible(_values);
			DataSource = sourceFunc;
			// A proposed vector is checked against every child's own ValidChange, and the results
			// are combined through Define.
			ValidChange = (vector) => _values.Define(v => v.ValidChange?.Invoke(vector));
		}

		public override string BindableText
		{
			get => base.BindableText;

			set
			{
				// Clears the invalid flag first; CheckForValidEntry sets it again if the text does
				// not parse.
				DisplayValueIsInvalid = false;
				var x = CheckForValidEntry(value, NVector.Component.X);
				if (x != null)
				{
					// Each child gets the new X but keeps its own Y and Z, parsed from its texts;
					// the vector is converted to building units before assignment.
					foreach (var child in _values)
					{
						var displayValue = new DisplayUnitVector(new NUnitVector(new NVector(double.Parse(x), double.Parse(child.BindableText2), double.Parse(child.BindableText3))), Facade().Settings.UnitsProfile);
						NUnitVector bldg = Converter.ToBuilding(displayValue);
						child.DisplayValue.Value = bldg;
					}
					RepresentsDifferentValues = false;
					_bindableText = x;
					RaisePropertyChanged();
					// Nothing is committed yet; ApplyChanges later builds the vector from the
					// three stored texts.
					HasUncommittedChanges = true;
				}
			}
		}

		public override string BindableText2
		{
			get => base.BindableText2;

			set
			{
				DisplayValueIsInvalid = false;
				// Same flow as the X setter, but only Y is replaced and RepresentsDifferentValues2
				// is cleared.
				var x = CheckForValidEntry(value, NVector.Component.Y);
				if (x != null)
				{
					foreach (var child in _values)
					{
						var displayValue = new DisplayUnitVector(new NUnitVector(new NVector(double.Parse(child.BindableText), double.Parse(x), double.Parse(child.BindableText3))), Facade().Settings.UnitsProfile);
						NUnitVector bldg = Converter.ToBuilding(displayValue);
						child.DisplayValue.Value = bldg;
					}
					RepresentsDifferentValues2 = false;
					_bindableText2 = x;
					RaisePropertyChanged();
					HasUncommittedChanges = true;
				}
			}
		}

		public override string BindableText3
		{
			get => base.BindableText3;

			set
			{
				DisplayValueIsInvalid = false;
				// Same flow as the X setter, but only Z is replaced and RepresentsDifferentValues3
				// is cleared.
				var x = CheckForValidEntry(value, NVector.Component.Z);
				if (x != null)
				{
					foreach (var child in _values)
					{
						var displayValue = new DisplayUnitVector(new NUnitVector(new NVector(double.Parse(child.BindableText), double.Parse(child.BindableText2), double.Parse(x))), Facade().Settings.UnitsProfile);
						NUnitVector bldg = Converter.ToBuilding(displayValue);
						child.DisplayValue.Value = bldg;
					}
					RepresentsDifferentValues3 = false;
					_bindableText3 = x;
					RaisePropertyChanged();
					HasUncommittedChanges = true;
				}
			}
		}

		public override void UpdateValue(DisplayUnitVector newValue, NUnitVector bldg)
		{
			DisplayValue = newValue;
			// OnUserChanged returns null when no child produced a command, and then nothing runs.
			var command = OnUserChanged?.Invoke();
			if (command == null)
			{
				return;
			}
			UpdateCommandDescriptionIfNeeded(command);
			command.Run();
		}


		protected override void ApplyChanges()
		{
			// Built from this object's stored texts, not from the children, so all three
			// components come from the last accepted entries.
			var displayValue = new DisplayUnitVector(new NUnitVector(new NVector(double.Parse(_bindableText), double.Parse(_bindableText2), double.Parse(_bindableText3))), Facade().Settings.UnitsProfile);
			NUnitVector bldg = Converter.ToBuilding(displayValue);
			DisplayValueIsInvalid = false;
			foreach (var child in _values)
			{
				// The first child that rejects the vector stops the commit and leaves its message
				// in InvalidValueText; UpdateValue runs only when every child accepts.
				InvalidValueText = child.ValidChange?.Invoke(bldg);
				if (InvalidValueText != null)
				{
					return;
				}
			}
			UpdateValue(displayValue, bldg);
		}

		private string CheckForValidEntry(string sourceText, NVector.Component component, UnitVectorValue value = null)
		{
			// Parsed as unitless; a null result means the text was not a valid expression, and the
			// parser's message is shown.
			double? parsedValue = ArithmeticParser.ParseExpression(sourceText, out var errorMessage, UnitType.Unitless, Facade().Settings.UnitsProfile.UnitsProfile);

			if (!parsedValue.HasValue)
			{
				DisplayValueIsInvalid = true;
				InvalidValueText = errorMessage;
				return null;
			}
			double rhsValue;
			// Example: with no pending edits and X shown as 2 and not flagged, entering 2 returns
			// null and the setter changes nothing, while entering 3 returns the text of 3.
			switch (component)
			{
				case NVector.Component.X:
					// A component flagged as differing is compared against NaN instead of the
					// current display value.
					rhsValue = RepresentsDifferentValues ? double.NaN : DisplayValue.Value.X;
					break;
				case NVector.Component.Y:
					rhsValue = RepresentsDifferentValues2 ? double.NaN : DisplayValue.Value.Y;
					break;
				case NVector.Component.Z:
					rhsValue = RepresentsDifferentValues3 ? double.NaN : DisplayValue.Value.Z;
					break;
				default:
					throw new ArgumentException();
			}
			// Note that the text returned is the parsed number rather than the raw expression.
			// With edits pending, an entry equal to the committed value still replaces them.
			return !HasUncommittedChanges && parsedValue.Value.IsEqualWithinTolerance(rhsValue) ? null : parsedValue.ToString();
		}

		/// <summary>
		/// Invoked each time OnUserChanged needs the panel, not captured once.
		/// </summary>
		public Func<IMultiPanel> Panel { get; }
	}
}
