/*
 * Maps key presses on a grid or tree list to commands, keeping the default mapping only for
 * vertical navigation keys. Up, Down, Prior, Next, Home and End go to the base provider. Every
 * other key needs a current cell and otherwise yields no commands. Left and Right fold or unfold
 * tree rows directly. F2 starts editing. While a cell is editing, Tab and Return commit and Escape
 * cancels.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.TreeListView;

namespace UI.WpfCore.Behaviors
{
    public class RadGridViewCustomKeyboardCommandProvider : DefaultKeyboardCommandProvider
    {
        private readonly GridViewDataControl dataControl;

        public RadGridViewCustomKeyboardCommandProvider(GridViewDataControl dataControl)
            : base(dataControl)
        {
            this.dataControl = dataControl;
        }

        public override IEnumerable<ICommand> ProvideCommandsForKey(Key key)
        {
            var targetedCell = this.dataControl.CurrentCell;

            switch (key)
            {
                case Key.Up:
                case Key.Down:
                case Key.Prior:
                case Key.Next:
                case Key.Home:
                case Key.End:
                    return base.ProvideCommandsForKey(key);
            }

            // With no current cell, an empty list means the key does nothing here.
            if (targetedCell == null)
            {
                return new List<ICommand>();
            }

            switch (key)
            {
                // Left and Right change the row itself instead of returning a command; a row that
                // is not a tree row casts to null and is left alone, and after the break no
                // edit-mode case matches, so an empty list comes back.
                case Key.Left:
                    TreeListViewRow row = targetedCell.ParentRow as TreeListViewRow;
                    if (row != null)
                    {
                        row.IsExpanded = false;
                    }

                    break;
                case Key.Right:
                    TreeListViewRow row2 = targetedCell.ParentRow as TreeListViewRow;
                    if (row2 != null)
                    {
                        row2.IsExpanded = true;
                    }

                    break;
                case Key.F2:
                    // Only a RadGridView cell is switched into edit mode here, but BeginEdit is
                    // returned for any control.
                    if (this.dataControl is RadGridView)
                    {
                        targetedCell.IsInEditMode = true;
                    }
                    return new List<ICommand>() { RadGridViewCommands.BeginEdit };
            }

            // Tab and Return give the same CommitEdit command, so Tab does not also move to
            // another cell from this provider.
            if (targetedCell.IsInEditMode)
            {
                if (key == Key.Tab)
                {
                    return new List<ICommand>() { RadGridViewCommands.CommitEdit };
                }
                else if (key == Key.Return)
                {
                    return new List<ICommand>() { RadGridViewCommands.CommitEdit };
                }
                else if (key == Key.Escape)
                {
                    return new List<ICommand>() { RadGridViewCommands.CancelCellEdit };
                }
            }

            return new List<ICommand>();
        }
    }
}
