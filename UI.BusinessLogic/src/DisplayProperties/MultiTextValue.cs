/*
 * Presents several TextValue editors as one text field. The data source flags
 * RepresentsDifferentValues when any value's text differs from the first one's. A user edit pushes
 * the bound text into each value and bundles their commands into one MultiPropertyPanelCommand. An
 * empty input returns early, so no user-change handler or data source is set then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;

namespace UI.BusinessLogic.DisplayProperties
{
	public class MultiTextValue : TextValue, IMultiValue
	{
		public MultiTextValue(IFacade facade, IEnumerable<TextValue> valuesIn,
			IEnumerable<object> data, Func<IMultiPanel> panel) : base(() => facade, () => valuesIn.FirstOrDefault()?.Label)
		{
			Panel = panel;
			// Materialised once so the closures see a stable list.
			var values = valuesIn as IList<TextValue> ?? valuesIn.ToList();

			var first = values.FirstOrDefault();
			if (first == null)
			{
				return;
			}

			// Define the Label
			Label = first.Label;

			// Define whether it's read-only
			_trueReadOnly = IsReadOnly = values.Any(v => v.IsReadOnly);

			// Define the data source

			Func<string> dataSrc = () =>
				{
					// Figure out what value to display
					RepresentsDifferentValues =
						values.Any(v => v.DataSource?.Invoke() != first.DataSource?.Invoke());
					// Each source is invoked again here, after the comparison above.
					return values.Select(v => v.DataSource?.Invoke()).Select(v => v ?? null).Define(v => v, false);
				};

			OnUserChanged = () =>
				{
					RepresentsDifferentValues = false;

					var commands = new List<ICommandBase>();
					foreach (var value in values)
					{
						// The shared bound text overwrites each value's display text before its
						// own handler builds a command.
						value.DisplayValue = BindableText;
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

					// This is reached only when some command exists.
					Panel().SuppressMultiEditRefreshes();

					return new MultiPropertyPanelCommand(commands[0].Facade, commands, Panel());
				};

			EnabledCheck = MultiHelperMethods.IsEnabled(values);
			VisibilityCheck = MultiHelperMethods.IsVisible(values);

			// Assigned last, after the enabled and visibility checks are in place.
			DataSource = dataSrc;
		}

		/// <inheritdoc />
		public Func<IMultiPanel> Panel { get; }
	}
}
