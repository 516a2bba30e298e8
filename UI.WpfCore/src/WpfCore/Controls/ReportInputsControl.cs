/*
 * Shows a report's cubby items in a Telerik grid where rows can be renamed inline, deleted with
 * the Delete key, or acted on through a context menu. A name edit is checked on each keystroke. A
 * committed edit runs a rename command, and a cancelled edit clears the invalid flag so the stored
 * name shows again. Moving to another cell commits a valid edit or cancels an invalid one. While
 * the context menu is open, the facade's selection manager holds the right-clicked item as its
 * context.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GARSALIA.Data.Framework;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.WpfCore.Behaviors;
using Key = System.Windows.Input.Key;

namespace UI.WpfCore.Controls
{
    public partial class ReportInputsControl : UserControl, IEditableName
    {
        public ReportInputsControl()
        {
            InitializeComponent();
            ReportItems.KeyboardCommandProvider = new RadGridViewCustomKeyboardCommandProvider(ReportItems);

            // On load, a view model that has children but no selection gets its first child
            // selected; otherwise the current selection is passed back through UpdateSelection. A
            // missing view model or cubby view model stops here.
            Loaded += (s, e) =>
            {
                var viewModel = (ReportInputsBindableBase) DataContext;
                var children = viewModel?.CubbyVm?.Children.OfType<ICubbyViewModel>().ToList();
                if (children is null) return;
                if(children.Any() && viewModel.SelectedItems.Count == 0)
                    viewModel.SelectedItems.Add(children.First());
                else
                    viewModel.UpdateSelection(viewModel.SelectedItems.ToList());
            };
        }

        /// <summary>
        /// Deletes every selected row's cubby in one command; other keys, and Delete with nothing
        /// selected, pass through unhandled.
        /// </summary>
        private async void ReportItems_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key is Key.Delete)
            {
                var list = ReportItems.SelectedItems.Cast<CubbyViewModel>().ToList();
                if (!list.Any()) return;

                // Marked handled before the await, while the key is still routing, so nothing above
                // the grid (such as the window's Delete shortcut) also processes the Delete key.
                e.Handled = true;
                // The facade of the first selected row is used for the whole batch.
                await new DeleteCommand(list.First().Facade, list.Select(cvm => cvm.Cubby)).Run();
            }
           
        }

        private ReportInputsBindableBase ViewModel => DataContext as ReportInputsBindableBase;
        
        /// <summary>
        /// Runs on each keystroke in a name cell: ValidChange returns null for an acceptable name,
        /// otherwise the message shown on the cell. Rows without a toy, or cells without a
        /// NValidationTextBox, keep the grid's own verdict.
        /// </summary>
        private void ReportItems_OnCellValidating(object sender, GridViewCellValidatingEventArgs e)
        {
            var dataContext = e.Row?.DataContext as CubbyViewModel;
            var toy = dataContext?.GetToy();
            if (toy == null) return;
            var nameView = e.Cell.GetChildOfType<NValidationTextBox>();
            if (nameView == null) return;
            
            var changeMsg = RenameToyUserAction.ValidChange(nameView.Text, toy); // As-You-Type validation
            e.IsValid = changeMsg == null;
            e.ErrorMessage = changeMsg;
        }

        private async void ReportItems_OnCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {

            var context = (e.Cell as FrameworkElement)?.DataContext;
            // A commit renames the toy to the editor's text; any other edit action restores the
            // name display instead.
            if (!(context is CubbyViewModel cubbyVm)) return;            if (e.EditAction == GridViewEditAction.Commit)
            {
                var txt = e.Cell.GetChildOfType<NValidationTextBox>();
                if (txt != null)
                {
                    var newName = txt.Text;
                    var toy = cubbyVm.GetToy();
                    await new RenameToyCommand(cubbyVm.Facade, toy, newName).Run();
                }

                e.Cell.IsInEditMode = false;
            }
            else
            {
                // Clearing the flag and raising BindableText makes the bound name drop the
                // rejected text and show its stored value.
                if (cubbyVm.ToyViewModel.Name.DisplayValueIsInvalid)
                {
                    cubbyVm.ToyViewModel.Name.DisplayValueIsInvalid = false;
                    cubbyVm.ToyViewModel.Name.RaisePropertyChanged(nameof(cubbyVm.ToyViewModel.Name.BindableText));
                }

                e.Cell.IsInEditMode = false; // Needed to connect child property change to cell validation
                ReportItems.CommitEdit();
            }

            cubbyVm.ToyViewModel.Name.ProcessorRefresh();
        }

        private void ReportItems_OnCurrentCellChanged(object sender, GridViewCurrentCellChangedEventArgs e)
        {
            AcceptOrCancelEdit();
        }

        /// <summary>
        /// Ends an open row edit: a valid current cell is committed, an invalid one is cancelled,
        /// and the cell leaves edit mode either way. Does nothing when no row is in edit mode.
        /// </summary>
        public void AcceptOrCancelEdit()
        {
            if (ReportItems.RowInEditMode == null) return;
            var cell = ReportItems.CurrentCell;
            if (cell.IsValid) ReportItems.CommitEdit();
            else ReportItems.CancelEdit();

            cell.IsInEditMode = false;
        }

        /// <summary>
        /// Setting an item opens the first cell of its row for editing. Nothing happens if the item
        /// is not among the grid's rows or no row container is found for it.
        /// </summary>
        public ICubbyViewModel NameContext
        {
            set
            {
                var row = ReportItems.Items.OfType<ICubbyViewModel>().FirstOrDefault(c => c.Equals((CubbyViewModel) value));
                if (row == null) return;
                var cell = (ReportItems.ItemContainerGenerator.ContainerFromItem(row) as GridViewRow)?.Cells.FirstOrDefault() as GridViewCell;
                if (cell == null) return;
                cell.IsInEditMode = true;
            }
        }

        /// <summary>
        /// Builds the menu from the selection plus the right-clicked item: any open edit is
        /// cancelled first, the item under the pointer is added if not already selected, and the
        /// distinct actions for that set are collected.
        /// </summary>
        private async void ReportItems_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ReportItems.CancelEdit();
            // Configuring the Context Menu
            var contextMenu = ReportItems.ContextMenu;
            var cubbyVms = ReportItems.SelectedItems.Cast<IDataTreeNode>().ToList();
            var navTarget = e.OriginalSource as FrameworkElement;
            var navigationContext = navTarget?.DataContext as ICubbyViewModel;
            if (navigationContext != null && !cubbyVms.Contains(navigationContext))
                cubbyVms.Add(navigationContext);

            // When there is no item under the pointer, the opening is marked handled so the menu
            // does not appear, even if rows are selected.
            if (navigationContext == null || !cubbyVms.Any())
            {
                e.Handled = true;
                return;
            }

            contextMenu.PlacementTarget = sender as UIElement;

            var viewModel = (ReportInputsBindableBase) DataContext;
            var userActions = new List<IUserAction>();
            userActions.AddRange(ContextMenuHelper.GetDistinctUserActionsFor(cubbyVms.Cast<ICubbyViewModel>().ToList(), false));

            // Rename is offered only for a single item. With two rows selected and a third,
            // unselected row right-clicked, the set has three items and no rename; right-clicking
            // the only selected row gives one item.
            if (cubbyVms.Count == 1)
                userActions.Add(new RenameToyUserAction(this) { Facade = viewModel.Facade });
            userActions.RemoveAll(userAction => userAction is PushToPropertiesPanelUserAction);

            ContextMenuHelper.SetContextOnUserActions(userActions, cubbyVms);

            // The selection manager's context is set only when PopulateMenuItems reports success.
            if (ContextMenuHelper.PopulateMenuItems(userActions, ReportItems.ContextMenu))
                ViewModel.Facade.SelectionManager.Context = navigationContext;
        }

        private void ContextMenu_OnClosed(object sender, RoutedEventArgs e) => ((ReportInputsBindableBase) DataContext).Facade.SelectionManager.Context = null;
    }
}
