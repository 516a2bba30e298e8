using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UI.BusinessLogic.Commands;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;

namespace UI.BusinessLogic.DisplayProperties
{
	/// <summary>
	/// Choice control over several items; its values are read afresh from Data and Property on
	/// every access.
	/// </summary>
	public class MultiSelectableValue : SelectableValue<object>, IMultiValue
	{
		public IEnumerable<ISelectableValueProperty> Values => this.GetValues<ISelectableValueProperty>(Data, Property);

		public IEnumerable<object> Data { get; }
		public PropertyInfo Property { get; }

		public Func<IMultiPanel> Panel { get; }

		public MultiSelectableValue(IFacade facade, IEnumerable<object> data, PropertyInfo prop,
			Func<IMultiPanel> panel) : base(true, null, null, () => null)
		{
			Panel = panel;
			Data = data;
			Property = prop;

            _labelFunc = () => Values.FirstOrDefault()?.Label;

			EnabledCheck = () => Values.All(v => v?.IsEnabled ?? false);
			VisibilityCheck = () => Values.All(v => v?.IsVisible ?? false);

			// Captures the data source as it stands now, before later assignments, so
			// BuildItemsSource can read it.
			var dSource = DataSource;

			DataSource = () =>
				{
					// First() throws when Data yields no values.
					var firstVal = Values.First().NonGenericCurrentSelection;
					foreach (var value in Values)
					{
						var objValue = value.NonGenericCurrentSelection;
						// A null selection in any item counts as different, even when the first is
						// also null.
						if (objValue == null || !objValue.Equals(firstVal))
						{
							RepresentsDifferentValues = true;
							return DisplayProperty.MultipleWatermark;
						}
					}

					// If there are no different values, just return the first value
					return firstVal;
				};

			_backingListSource = () =>
				{
					// First convert the enumerable options into a list to create
					// a copy that we can trim.  The actual enumerable for the
					// options cannot be changed because it is drawn from the
					// facade.
					var popularOptions = Values.First().AvailableOptionsList
						.ToList();

					// Iterates a copy so options can be removed from popularOptions inside the
					// loop.
					foreach (var option in popularOptions.ToList())
					{
						// Check through the other values in the enumerable (skipping the
						// first value).  If the value does not exist in that current
						// other value's available options, it needs to be removed from
						// the popular list.
						if (Values.Skip(1).All(v => v.AvailableOptionsList.Contains(option)))
						{
							continue;
						}
						popularOptions.Remove(option);
					}

					// This list that represents popular options needs to be inserted
					// into an enumerable
					var toReturn = popularOptions;

					var value = dSource();

					// The watermark is offered as an entry only while the current value is null or
					// the watermark itself, so the control can show it.
					if (value == null || value.ToString() == MultipleWatermark)
					{
						// Insert the watermark to the beginning of the list so it can
						// be selected
						popularOptions.Insert(0, MultipleWatermark);
					}
					else
					{
						return toReturn;
					}

					return popularOptions;
				};

			OnUserChanged = () =>
				{
					// Do absolutely nothing if someone tries to use the watermark.
					if (BuildingValue?.ToString() == MultipleWatermark)
					{
						return null;
					}

					RepresentsDifferentValues = false;

					var commands = new List<ICommandBase>();
					foreach (var obj in data)
					{
						// Each item's value is looked up again per object, so the selection goes
						// to the current value of every item.
						var value = MultiValueHelper.GetPropertyValue<ISelectableValueProperty>(this, Property, obj);
						value.SetSelectedItem(BuildingValue);
						var command = value.OnUserChanged.Invoke();
						if (command != null)
						{
							commands.Add(command);
						}
					}

					if (!commands.Any())
					{
						return null;
					}

					Panel().SuppressMultiEditRefreshes();

					return new MultiPropertyPanelCommand(commands[0].Facade, commands, Panel());
				};

			OptionName = obj =>
				{
					// The watermark is shown as itself instead of being passed to the first item's
					// option naming.
					if (obj?.ToString() == MultipleWatermark)
					{
						return MultipleWatermark;
					}

					return Values.First().OptionName(obj) ?? DefaultOptionName(obj);
				};
		}
	}
}
