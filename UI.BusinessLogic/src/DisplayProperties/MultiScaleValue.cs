/*
 * Merges several ScaleValue editors into one multi-edit field. A user edit copies this field's
 * display value into every inner value and gathers their commands into one
 * MultiPropertyPanelCommand, after telling the panel to suppress multi-edit refreshes. The data
 * source checks each inner value against the first and flags when they differ. An empty input list
 * returns before anything but the user-change handler is set up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using GARSALIA.Core;

namespace UI.BusinessLogic.DisplayProperties
{
	public class MultiScaleValue : ScaleValue, IMultiValue
	{
		/// <inheritdoc />
		public Func<IMultiPanel> Panel { get; }

		public MultiScaleValue(IFacade facade, IEnumerable<ScaleValue> valuesIn,
			IEnumerable<object> data, Func<IMultiPanel> panel)
			: base(() => facade, () => valuesIn.FirstOrDefault()?.Label)
		{
			Panel = panel;

			// An input that is already a list is reused; otherwise it is copied once, so every
			// closure below works on the same fixed set.
			var values = valuesIn as IList<ScaleValue> ?? valuesIn.ToList();

			OnUserChanged = () =>
				{
					RepresentsDifferentValues = false;

					var commands = new List<ICommandBase>();
					foreach (var value in values)
					{
						value.DisplayValue.Value = DisplayValue.Value;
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

					// This runs only when at least one inner value produced a command.
					Panel().SuppressMultiEditRefreshes();

					return new MultiPropertyPanelCommand(commands[0].Facade, commands, panel());
				};

			var first = values.FirstOrDefault();

			if (first == null)
			{
				return;
			}

			var commandsWhenChanged = values.Select(v => v.CommandWhenChanged).ToList();

			// If any inner value lacks a change command, this field keeps whatever the base left.
			if (commandsWhenChanged.All(c => c != null))
			{
				CommandWhenChanged = (val) =>
					{
						Panel().SuppressMultiEditRefreshes();
						// Null results are dropped, so the combined command may wrap an empty
						// list.
						var cmds = commandsWhenChanged.Select(c => c(val)).Where(c => c != null).ToList();

						return new MultiPropertyPanelCommand(facade, cmds, panel());
					};
			}

			ValidChange = newValue => first.ValidChange?.Invoke(newValue);

			// Define the data source
			DataSource = () =>
				{
					var firstValue = first.DataSource?.Invoke();
					// With sources 1.0, 1.0 and 2.0, the third breaks the tolerance and the flag
					// becomes true. A value with no source also counts as different.
					RepresentsDifferentValues = values.Any(p => p?.DataSource == null ||
						!DoubleExtensionMethods.IsEqualWithinTolerance(p.DataSource(), firstValue, 1e-14));

					// Figure out what value to display
					EnabledCheck = MultiHelperMethods.IsEnabled(values);
					// Enabled and visibility checks are refreshed on every read of the data
					// source.
					VisibilityCheck = MultiHelperMethods.IsVisible(values);

					return values.Select(v => v.DataSource?.Invoke())
						.Select(v => v).Define(v => v, true);
				};

			var val = values.First();
			Tooltip = val.Tooltip;
			Label = val.Label;
			// Read-only if any one value is.
			IsReadOnly = values.Any(v => v.IsReadOnly);

			MinValue = values.Define(v => v.MinValue, false);
			MaxValue = values.Define(v => v.MaxValue, false);
		}
	}
}
