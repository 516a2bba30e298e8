/*
 * Wraps Telerik's default grid keyboard command provider. It passes the base commands through
 * unchanged for every key except Return, where it returns an empty list so the grid runs no
 * command.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GARSALIA.Logging;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace UI.WpfCore.Controls
{
    // Disables Enter Key Shortcut Behaviour on the Propeties Grid View
    public class PropertiesGridViewCustomKeyboardCommandProvider : DefaultKeyboardCommandProvider
    {
        private GridViewDataControl _parentGrid;

        public PropertiesGridViewCustomKeyboardCommandProvider(GridViewDataControl grid) : base(grid)
        {
            _parentGrid = grid;
        }

        public override IEnumerable<ICommand> ProvideCommandsForKey(Key key)
        {
            // ToList gives a separate list, so Clear empties only this result.
            List<ICommand> commands = base.ProvideCommandsForKey(key).ToList();

            if (key == Key.Return)
            {
                commands.Clear();
            }
            return commands;
        }
    }
}
