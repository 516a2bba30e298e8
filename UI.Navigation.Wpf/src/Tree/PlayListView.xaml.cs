/*
 * Code-behind for the play list, a list of cubbies that hold play toys. A template selector
 * chooses each item's template. The view handles double click (push the toy to the properties
 * panel), the context menu, clicks on empty space (deselect all) and drags from the tree, which
 * are refused or inserted into the active play list. The context menu and the left-click handler
 * share SelectionManager.Context: opening the menu may set it, closing clears it, and deselection
 * happens only while it is null.
 */
using System;
using System.Collections.Generic;
using System.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using Telerik.Windows.Controls;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using UI.Navigation.ViewModels.Tree;
using UI.WpfCore.Behaviors;
using UI.WpfCore.Controls;
using UI.WpfCore.Views;
using UI.BusinessLogic.ViewModels.Toys.PlayToys;

namespace UI.Navigation.Wpf.Views.Tree
{
    /// <summary>
    /// Items are expected to be cubby view models; anything that is not a cubby, or a cubby whose
    /// toy is not a play toy, gets the Blank template.
    /// </summary>
    public class PlayListItemDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Blank { get; set; }
        public DataTemplate DefaultPlayToyTemplate { get; set; }
        public DataTemplate PlayMeasurementTargetTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            IPlayToyViewModel toy = (item as ICubbyViewModel)?.ToyViewModel as IPlayToyViewModel;
            if (toy == null) return Blank;

            // Measurement targets get their own template; every other play toy gets the default
            // one.
            if (toy is PlayMeasurementTargetViewModel) return PlayMeasurementTargetTemplate;
            return DefaultPlayToyTemplate;
        }
    }

    [Export]
    public partial class PlayListView : DockableViewBase, IView
    {
        public PlayListView()
        {
            this.InitializeComponent();
            // Passing true registers the handler for events already marked handled, so it still
            // runs when an inner element has handled the press.
            ListBox.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);
        }

        /// <summary>
        /// A direct cast, so it throws if the DataContext is anything other than a
        /// PlayListViewModel; every handler below relies on it.
        /// </summary>
        private PlayListViewModel ViewModel => (PlayListViewModel) this.DataContext;

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            IToyViewModel toyViewModel = null;

            FrameworkElement element = e.OriginalSource as FrameworkElement;
            object dataContext = element?.DataContext;

            ICubbyViewModel cubbyViewModel = dataContext as ICubbyViewModel;
            if (cubbyViewModel != null)
            {
                toyViewModel = cubbyViewModel.ToyViewModel;
            }

            // When the element's context is both a cubby and a toy, the toy check runs second and
            // its result wins.
            IToyViewModel toy = dataContext as IToyViewModel;
            if (toy != null)
            {
                toyViewModel = toy;
            }

            if (toyViewModel != null) new PushToPropertiesAndCriteriaPanelUserAction {Facade = toyViewModel.Facade}.Execute(null);
        }

        private async void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            IToyViewModel toyVm = element?.DataContext as IToyViewModel;

            if (toyVm != null)
            {
                // The menu is built for the cubby that holds the clicked toy, taken as the toy's
                // first holder.
                ICubbyViewModel cubVm = ViewModel.Facade.ViewModelForCubby(toyVm.GetToy().GetFirstHolderOfMe());

                var actions = new List<IUserAction>();

                actions.AddRange(ContextMenuHelper.GetDistinctUserActionsFor(cubVm.YieldList(), false));

                // When the clicked cubby is not part of the selection, it is given to the actions
                // as their explicit context, so they act on the clicked item and not on the
                // current selection.
                if (!toyVm.Facade.SelectionManager.IsSelected(cubVm))
                {
                    ContextMenuHelper.SetContextOnUserActions(actions, new List<IDataTreeNode>{ cubVm });
                }

                // The helper reports whether the menu needs a context; only then is the cubby
                // stored as the selection context, which OnContextMenuClosing clears again.
                var shouldAssignContext = ContextMenuHelper.PopulateMenuItems(actions, ListBox.ContextMenu, null);

                if (shouldAssignContext)
                {
                    ViewModel.Facade.SelectionManager.Context = cubVm;
                }
            }
            else
            {
                // A right click that lands on no toy is marked handled, so no menu opens.
                e.Handled = true;
            }
        }


        private void OnContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            ViewModel.Facade.SelectionManager.Context = null;
        }

        private async void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The DataContext is the PlayListViewModel itself only when the click hits the list
            // background rather than an item; a set context, as during an open menu, also blocks
            // deselection.
            if ((e.OriginalSource as FrameworkElement)?.DataContext is PlayListViewModel && ViewModel.Facade.SelectionManager.Context == null)
            {
                await ViewModel.Facade.SelectionManager.DeselectAll(SelectionSource.User);
            }
        }

        private async void OnDrop(object sender, DragEventArgs e)
        {
            List<Toy> toys = GetToysFromTreeDrop(e);

            if (toys != null)
            {
                // Stays -1 when no cubby or toy is under the drop point.
                var index = -1;
                ICubbyViewModel cubbyViewModel = null;

                var element = e.OriginalSource as FrameworkElement;
                var dataContext = element?.DataContext;

                var cubbyVm = dataContext as ICubbyViewModel;
                if (cubbyVm != null)
                {
                    cubbyViewModel = cubbyVm;
                }

                var toyVm = dataContext as IToyViewModel;
                if (toyVm != null)
                {
                    // A toy under the drop point is resolved to its holding cubby, replacing any
                    // cubby found above.
                    cubbyViewModel = ViewModel.Facade.ViewModelForCubby(toyVm.GetToy().GetFirstHolderOfMe());
                }

                if (cubbyViewModel != null)
                {
                    var cubby = cubbyViewModel.Cubby;
                    // The position of the target cubby among its parent's children, e.g. dropping
                    // on the third child gives 2, is passed to the command as the insert index.
                    index = cubby.GetParent().Children.IndexOf(cubby);
                }

                await new AddManyPlayToysFromDataCommand(ViewModel.Facade, toys, ViewModel.Facade.PlayToysManager.ActivePlayList, index).Run();
            }
        }

        private void ListBox_OnDragOver(object sender, DragEventArgs e)
        {
            var toys = GetToysFromTreeDrop(e);

            // The drop is refused if any dragged toy has a view model with no play toy action in
            // its menu; toys without a view model do not block it. With three toys where one lacks
            // such an action, the effect becomes None.
            if (toys != null && toys.Any(t =>
                {
                    IToyViewModel toyVm = ViewModel.Facade.ViewModelForToy(t);
                    if (toyVm == null) return false;
                    return !toyVm.GetMenuItems().Any(m => m is PlayToyUserActionBase);
                }))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void ListBox_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the preview as handled keeps the right-button press from reaching the list
            // and its items as an ordinary press.
            e.Handled = true;
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// The toys of the cubbies dragged from the tree, or null when the drop carries no tree drag
        /// data (for example files or text from elsewhere).
        /// </summary>
        private static List<Toy> GetToysFromTreeDrop(DragEventArgs e)
        {
            var details = e.Data?.GetData("DragData") as DropIndicationDetails;
            // An empty collection of dragged cubbies gives an empty list rather than null, so
            // callers still treat it as a tree drop.
            return details?.CurrentDraggedCubbies?.Select(c => c.GetToy()).ToList();
        }
    }
}
