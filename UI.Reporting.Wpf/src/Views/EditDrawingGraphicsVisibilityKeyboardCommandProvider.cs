/*
 * Keyboard command provider for a Telerik grid data control that returns an empty command list for
 * every key, so no key commands are provided.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;

namespace UI.Reporting.Wpf.Views
{
	public class EditDrawingGraphicsVisibilityKeyboardCommandProvider : DefaultKeyboardCommandProvider
	{
		public EditDrawingGraphicsVisibilityKeyboardCommandProvider(GridViewDataControl dataControl) : base(dataControl) { }

		public override IEnumerable<ICommand> ProvideCommandsForKey(Key key)
		{
			return new List<ICommand>();
		}
	}
}
