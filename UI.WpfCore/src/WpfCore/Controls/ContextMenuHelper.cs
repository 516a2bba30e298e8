using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.WpfCore.Controls
{
    /// <summary>
    /// Builds right-click menus from the user actions of tree nodes.
    /// </summary>
    public static class ContextMenuHelper
    {
        /// <summary>
        /// The menu actions of the given cubbies, one per action type, in Priority order. With
        /// commonToAll only the action types every cubby offers are kept.
        /// </summary>
        public static List<IUserAction> GetDistinctUserActionsFor(IEnumerable<ICubbyViewModel> cubbies, bool commonToAll = false)
        {
            var perCubby = cubbies.Where(c => c != null).Select(c => c.GetMenuItems() ?? new List<IUserAction>()).ToList();
            var distinct = perCubby.SelectMany(a => a).Where(a => a != null).GroupBy(a => a.GetType()).Select(g => g.First());
            if (commonToAll)
                distinct = distinct.Where(a => perCubby.All(list => list.Any(other => other?.GetType() == a.GetType())));
            return distinct.OrderBy(a => a.Priority).ToList();
        }

        /// <summary>
        /// Points every action at the given nodes instead of the current selection.
        /// </summary>
        public static void SetContextOnUserActions(this List<IUserAction> actions, List<IDataTreeNode> nodes)
        {
            foreach (var action in actions)
                action.OverrideSelection = nodes;
        }

        /// <summary>
        /// Fills the menu with one item per action (sub-items for command groups). Returns false,
        /// and keeps the menu from opening, when there is nothing to show.
        /// </summary>
        public static bool PopulateMenuItems(this List<IUserAction> actions, ItemsControl menu, object commandParameter = null)
        {
            if (menu == null)
                return false;
            menu.Items.Clear();
            foreach (var action in actions.Where(a => a != null))
                menu.Items.Add(CreateItem(action, commandParameter));
            var any = menu.Items.Count > 0;
            menu.Visibility = any ? Visibility.Visible : Visibility.Collapsed;
            return any;
        }

        private static MenuItem CreateItem(IUserAction action, object commandParameter)
        {
            var item = new MenuItem
            {
                Header = action.MenuTitle,
                ToolTip = string.IsNullOrEmpty(action.Tooltip) ? null : action.Tooltip,
                InputGestureText = action.InputGestureText,
                Command = action,
                CommandParameter = commandParameter
            };
            if (action is ICommandItem group && group.Children != null)
                foreach (var child in group.Children)
                    item.Items.Add(CreateItem(child, commandParameter));
            return item;
        }
    }
}
