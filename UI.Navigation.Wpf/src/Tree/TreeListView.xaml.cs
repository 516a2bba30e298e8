/*
 * Code-behind for a Telerik tree list that shows cubby view models, adding behaviour its bindings
 * cannot express. Grid events are wired when the control loads and unwired when it unloads, and
 * Loaded is re-armed each time so a control that is reattached rewires once. In-place rename runs
 * through NameContext: setting it opens the item's first cell for editing, or CellLoaded does so
 * later if the row was not yet realized. Validation checks the edit with
 * RenameToyUserAction.ValidChange, and ending the edit clears NameContext again. The file also
 * builds the context menu from user actions, clears the selection on clicks outside rows, forwards
 * row hovering to the prompting manager, and handles copy, paste and F2 bulk rename.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Logging;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.TreeListView;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using Key = System.Windows.Input.Key;
using ModifierKeys = System.Windows.Input.ModifierKeys;
using UI.Navigation.ViewModels.Tree;
using UI.Navigation.Wpf.Behaviors;
using UI.WpfCore;
using UI.WpfCore.Controls;
using UI.WpfCore.CoreLogic;
using UI.WpfCore.Services;
using UI.BusinessLogic.Facade;
using UI.WpfCore.Behaviors;

namespace UI.Navigation.Wpf.Views.Tree
{
	/// <summary>
	/// Interaction logic for TreeListView.xaml
	/// </summary>
	public partial class TreeListView : UserControl, IEditableName
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("TreeViewControl.xaml");
		/// <summary>
		/// Taken from DataContext at load; it is null when DataContext is not a TreeViewModel, and
		/// most handlers below dereference it without a check.
		/// </summary>
		private TreeViewModel _viewModel = null;
		/// <summary>
		/// The item waiting to be renamed, or null when no rename is pending.
		/// </summary>
		private ICubbyViewModel _nameContext;

		public TreeListView()
		{
			InitializeComponent();
			Loaded += OnLoaded;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Swapping Loaded for Unloaded keeps exactly one of the two subscribed, so repeated
			// load events cannot stack duplicate grid handlers.
			Unloaded += OnUnloaded;
			Loaded -= OnLoaded;
			_viewModel = DataContext as TreeViewModel;
			TreeView.MouseDoubleClick += TreeView_MouseDoubleClick;
			TreeView.CellLoaded += TreeView_CellLoaded;
			TreeView.RowLoaded += AssociatedObjectOnRowLoaded;
			// A new keyboard command provider is created on every load.
			TreeView.KeyboardCommandProvider = new RadGridViewCustomKeyboardCommandProvider(TreeView);
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			Unloaded -= OnUnloaded;
			// Re-arms Loaded so the grid events are wired again if the control is shown again.
			Loaded += OnLoaded;
			TreeView.MouseDoubleClick -= TreeView_MouseDoubleClick;
			TreeView.CellLoaded -= TreeView_CellLoaded;
			TreeView.RowLoaded -= AssociatedObjectOnRowLoaded;
		}

		/// <summary>
		/// Covers a NameContext set before its row existed: StartEditMode found no container then,
		/// so the rename starts as soon as a cell bound to that item loads, provided no row is
		/// already being edited.
		/// </summary>
		private void TreeView_CellLoaded(object sender, CellEventArgs e)
		{
			if (NameContext == null) return;
			if (e.Cell.DataContext.Equals(NameContext) && TreeView.RowInEditMode == null)
			{
				StartEditMode((GridViewCell)e.Cell);
			}
		}

		#region IEditableName

		/// <summary>
		/// Setting a non-null value starts the rename immediately; setting null only clears it and
		/// starts nothing.
		/// </summary>
		public ICubbyViewModel NameContext
		{
			internal get { return _nameContext; }
			set
			{
				_nameContext = value;
				if (_nameContext != null)
				{
					StartEditMode();
				}
			}
		}

		/// <summary>
		/// Put the cell of the NameContext into edit mode.  This is referenced when using the
		/// Rename/F2 command to minimize the code behind
		/// </summary>
		/// <param name="newCell"></param>
		private void StartEditMode(GridViewCell newCell = null)
		{
			if (newCell == null)
			{
				// NameContext must be a CubbyViewModel for this cast; the match is made against
				// the grid's items.
				ICubbyViewModel item = ((RadTreeListView)TreeView).Items
					.OfType<ICubbyViewModel>().FirstOrDefault(c => c.Equals((CubbyViewModel)NameContext));
				if (item == null) return;
				// The container is null for a row that is not realized, and then CellLoaded starts
				// the edit later.
				GridViewRow row = (GridViewRow)TreeView.ItemContainerGenerator.ContainerFromItem(item);
				if (row == null) return;
				// The first cell of the row is taken as the name cell.
				newCell = (GridViewCell)row.Cells.FirstOrDefault();
				if (newCell == null) return;
			}

			// Returning here avoids re-entering an edit that is already running.
			if (newCell.IsInEditMode) return;
			newCell.IsInEditMode = true;
		}

		#endregion IEditableName

		private void TreeView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// The event is marked handled before the button check, so double-clicks on an expander
			// also stop here.
			e.Handled = true;

			// don't push to property grid if you click on a details expander button
			if (e.MouseDevice.DirectlyOver is Button)
			{
				return;
			}

			PushToPropertiesAndCriteriaPanelUserAction action = new PushToPropertiesAndCriteriaPanelUserAction
			{
				Facade = (DataContext as TreeViewModel)?.Facade
			};
			action.Execute(null);
		}

		private void DeselectIfNotInRow(Object sender, MouseButtonEventArgs e)
		{
			// Hit-tests at the pointer; hit is null when nothing is under it.
			DependencyObject hit = VisualTreeHelper.HitTest(this, e.GetPosition(this))?.VisualHit;
			// Acts only when the click lands outside every row.
			if (!(hit is TreeListViewRow) && hit?.ParentOfType<TreeListViewRow>() == null && _viewModel.Facade != null)
			{
				// With Ctrl held the selection is kept, so multi-select clicks do not clear it.
				if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
					return;
				
				// Context is non-null while the context menu set it and has not closed yet, so
				// clicks in that state leave the selection alone.
				if (_viewModel.Facade.SelectionManager.Context != null)
					return;

				// Finishes any pending edit before the selection is cleared.
				AcceptOrCancelEdit();
				_viewModel.DeselectAll();
				logger.Debug("Deselect all - not in row!!");
			}
		}

		private async void TreeView_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// Any running edit is cancelled before the menu is built.
			TreeView.CancelEdit();
			TreeView.ContextMenu.PlacementTarget = sender as UIElement;
			IDataTreeNode dataContext = ((FrameworkElement)e.OriginalSource).DataContext as IDataTreeNode;
			List<IUserAction> listOfActions = new List<IUserAction>();
			// A right-click on empty space offers generic actions with an empty target list.
			if (dataContext == null)
			{
				listOfActions.Add(new PasteFromClipboardUserAction(_viewModel.Facade));
				listOfActions.Add(new GroupUserAction(_viewModel.Facade));
				listOfActions.Add(new ImportUserActionBase(_viewModel.Facade, null));
				listOfActions.Add(new EmbedFilesUserAction {Facade = _viewModel.Facade});
				ContextMenuHelper.SetContextOnUserActions(listOfActions, new List<IDataTreeNode>());
			}
			else
			{
				// If the clicked node is part of the selection, the actions cover the whole
				// selection; otherwise they cover only that node.
				listOfActions.AddRange(_viewModel.Facade.SelectionManager.IsSelected(dataContext)
					? ContextMenuHelper.GetDistinctUserActionsFor(_viewModel.Facade.SelectionManager.SelectedCubbyViewModels)
					: ContextMenuHelper.GetDistinctUserActionsFor(IEnumerableExtensions.YieldList(dataContext as ICubbyViewModel)));
				listOfActions.Add(new RenameToyUserAction(this) {Facade = _viewModel.Facade});

				// Only an unselected node gets an explicit context, so the actions target it
				// rather than the current selection.
				if (_viewModel.Facade.SelectionManager.IsSelected(dataContext) == false)
				{
					ContextMenuHelper.SetContextOnUserActions(listOfActions, new List<IDataTreeNode> {dataContext});
				}
			}

			bool collapseMenu = ContextMenuHelper.PopulateMenuItems(
				listOfActions,
				TreeView.ContextMenu
			);
			// When PopulateMenuItems returns true, the clicked node becomes
			// SelectionManager.Context; on empty space this is null.
			if (collapseMenu == true)
			{
				_viewModel.Facade.SelectionManager.Context = dataContext;
			}
		}

		private void ContextMenu_Closed(object sender, RoutedEventArgs e)
		{
			// Looks up the enclosing TreeView, which is a different type from this control, to
			// refresh its cursor.
			TreeView view = VisualHelpers.FindAncestor<TreeView>(this);
			view?.UpdateCursor();

			// Clearing Context lets DeselectIfNotInRow clear selections again.
			_viewModel.Facade.SelectionManager.Context = null;
		}

		/// <summary>
		/// Expand this view so the parameter view is showing.
		/// </summary>
		/// <param name="item"></param>
		public async Task ExpandItemIntoView(object item)
		{
			// BeginInvoke queues the expansion on the dispatcher, and awaiting the operation
			// completes once it has run.
			await Dispatcher.BeginInvoke((Action)(() =>
			{
				TreeView.ExpandItemIntoView(item, true);
			}));
		}

		private void TreeView_OnRowLoaded(object sender, RowLoadedEventArgs e)
		{
			TreeListViewRow row = e.Row as TreeListViewRow;
			if (row != null)
			{
				// Hover handlers are attached to each row as it loads.
				row.MouseEnter += RowOnMouseEnter;
				row.MouseLeave += RowOnMouseLeave;
			}
		}

		private void RowOnMouseEnter(object sender, MouseEventArgs mouseEventArgs)
		{
			if (!(sender is GridViewRow row))
				return;

			// Only rows whose node descriptor is an IToyViewModel take part in prompting.
			var toyViewModel = (row.DataContext as IDataTreeNode)?.Descriptor as IToyViewModel;
			if (toyViewModel == null)
				return;

			var promptingManager = toyViewModel.Facade?.PromptingManager;
			// Hovering is forwarded only while prompting is active, tagged as coming from the
			// tree.
			if (promptingManager != null && promptingManager.PromptingActive)
				promptingManager.MouseEnter(toyViewModel, SelectionSource.Tree);
		}



		private void RowOnMouseLeave(object sender, MouseEventArgs mouseEventArgs)
		{
			if (!(sender is GridViewRow row))
				return;

			var toyViewModel = (row.DataContext as IDataTreeNode)?.Descriptor as IToyViewModel;
			if (toyViewModel == null)
				return;

			var promptingManager = toyViewModel.Facade?.PromptingManager;
			if (promptingManager != null && promptingManager.PromptingActive)
				promptingManager.MouseLeave(toyViewModel);
		}


		private void TreeView_OnCellValidating(object sender, GridViewCellValidatingEventArgs e)
		{
			// Only cubby rows that have an underlying toy are validated.
			if (!(e.Row?.DataContext is CubbyViewModel cubbyViewModel))
			{
				return;
			}

			Toy underlyingModel = cubbyViewModel.GetToy();
			if (underlyingModel == null)
			{
				return;
			}

			// If the cell holds no NValidationTextBox, the event is left unchanged.
			NValidationTextBox editTextBox = e.Cell.GetChildOfType<NValidationTextBox>();
			if (editTextBox != null)
			{
				// ValidChange returns null for a valid name; any other value is shown as the
				// error.
				string validationMessage = RenameToyUserAction.ValidChange(editTextBox.Text, underlyingModel);

				e.IsValid = validationMessage == null;
				e.ErrorMessage = validationMessage;
			}
		}

		private async void TreeView_OnCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
		{
			if (!(e.OldData is CubbyViewModel cubbyViewModel))
			{
				return;
			}

			e.Cell.IsInEditMode = false;
			// NameContext is cleared after the cell leaves edit mode, and because null skips
			// StartEditMode no new edit begins.
			NameContext = null;

			// if we left the textbox with the display value invalid, reset to undecorated binding
			if (cubbyViewModel.ToyViewModel.Name.DisplayValueIsInvalid)
			{
				// Clears the invalid flag and raises BindableText so the binding re-reads the
				// stored name.
				cubbyViewModel.ToyViewModel.Name.DisplayValueIsInvalid = false;
				cubbyViewModel.ToyViewModel.Name.RaisePropertyChanged("BindableText");
			}

			// Only a Commit action commits; a cancelled edit is left as it is.
			if (e.EditAction == GridViewEditAction.Commit)
			{
				TreeView.CommitEdit();
			}
		}

		private void TreeView_OnCurrentCellChanged(object sender, GridViewCurrentCellChangedEventArgs e)
		{
			// on changing the current cell, whether from tabbing or from clicking out of the edit, accept
			// the changes
			AcceptOrCancelEdit();
		}

		/// <summary>
		/// Inspects the grid to see if there's a row in edit mode then, it will commit or cancel the
		/// edit session, depending on validation.
		/// </summary>
		public void AcceptOrCancelEdit()
		{
			if (TreeView.RowInEditMode == null)
			{
				return;
			}

			GridViewCell editCell = TreeView.CurrentCell;

			// ReSharper disable once InvertIf
			if (editCell != null)
			{
				// Commits only when IsValid is exactly true; false or null cancels.
				if (editCell.IsValid == true)
				{
					TreeView.CommitEdit();
				}
				else
				{
					TreeView.CancelEdit();
				}

				// The cell is forced out of edit mode whether the edit was committed or cancelled.
				editCell.IsInEditMode = false;
			}
		}

		private void AssociatedObjectOnRowLoaded(object sender, RowLoadedEventArgs rowLoadedEventArgs)
		{
			// Forces a layout pass each time a row loads.
			TreeView.UpdateLayout();
		}

		private void TreeView_OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// The exact Ctrl check leaves out Ctrl+Shift, and skipping rows in edit mode leaves
			// copy and paste inside the edit box untouched.
			if (TreeView.RowInEditMode == null && Keyboard.Modifiers == ModifierKeys.Control)
			{
				// copy and paste
				if (e.Key == Key.C || e.Key == Key.V)
				{
					KeyboardService.HandleKeyEvent(e);
				}
			}

			// bulk rename
			if (e.Key == Key.F2)
			{
				List<Cubby> selectedCubbies = _viewModel.Facade.SelectionManager.SelectedCubbies;

				// With more than one cubby selected, F2 opens the bulk rename for all their toys
				// and consumes the key; with zero or one selected the key is left unhandled.
				if (selectedCubbies.Count > 1)
				{
					new BulkRenameViewModel(_viewModel.Facade, selectedCubbies.Select(t => t.GetToy()).ToList()).ShowAndForget();
					e.Handled = true;
				}
			}
		}

		private void ViewableName_OnToolTipOpening(object sender, ToolTipEventArgs e)
		{
			(sender as FrameworkElement)?.GetBindingExpression(ToolTipProperty)?.UpdateTarget();
		}

		private void Role_OnToolTipOpening(object sender, ToolTipEventArgs e)
		{
			(sender as FrameworkElement)?.GetBindingExpression(ToolTipProperty)?.UpdateTarget();
		}

		private void OnSelectAll(object sender, ExecutedRoutedEventArgs e)
		{
			// Select All is passed on to the facade's user action and marked handled.
			_viewModel.Facade.UserActions.SelectAllUserAction.Execute(null);
			e.Handled = true;
		}
	}
}
