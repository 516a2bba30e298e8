/*
 * Full callout view that adds a context menu to the shared callout behaviour of CalloutViewBase.
 * When the menu opens, it gathers user actions either for every selected callout or for this
 * callout alone, attaches them to their target nodes and fills the CalloutBody menu. Closing the
 * menu clears the selection manager's context.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using GARSALIA.Core;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Graphics3D.ViewModels;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.WpfCore.Controls;
using UI.WpfCore.Converters;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// Interaction logic for CalloutView.xaml
    /// </summary>
    public partial class CalloutView : CalloutViewBase
    {
        public override Grid CalloutGrid => CalloutBody;

        public CalloutView(CalloutCubbyViewModel vm, UI.Graphics3D.ViewModels.CalloutOverlayViewModel calloutOverlayVm) : base(vm, calloutOverlayVm)
        {
            InitializeComponent();
        }

        private async void OverlayCanvas_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var callout = DataContext as CalloutCubbyViewModel;
            // Marking the event handled stops WPF from opening the menu when the DataContext is
            // not a callout.
            if (callout == null)
            {
                e.Handled = true;
                return;
            }
            var actionList = new List<IUserAction>();
            var nodeList = new List<IDataTreeNode>();

            var sharedFacade = callout.Facade;

            // Only selected callouts count here, because OfType filters out any other selected
            // items.
            var listCallout = sharedFacade.SelectionManager.SelectedCubbyViewModels.OfType<CalloutCubbyViewModel>().Cast<ICubbyViewModel>().ToList();
            if (listCallout.Any())
            {
                // Right-clicking a selected callout acts on the whole selected set; right-clicking
                // an unselected one acts on it alone, even when other callouts are selected.
                if (sharedFacade.SelectionManager.IsSelected(callout))
                {
                    actionList.AddRange(ContextMenuHelper.GetDistinctUserActionsFor(listCallout,true));
                    listCallout.ForEach(al=> nodeList.Add(al));
                }
                    
                else
                {
                    actionList.AddRange(ContextMenuHelper.GetDistinctUserActionsFor(callout.YieldList<ICubbyViewModel>(), true));
                    nodeList.Add(callout);
                }
                    
            }
            else
            {
                actionList.AddRange(ContextMenuHelper.GetDistinctUserActionsFor(callout.YieldList<ICubbyViewModel>(), true));
                nodeList.Add(callout);
            }

            // Actions are bound to their target nodes before the menu items are built from them.
            ContextMenuHelper.SetContextOnUserActions(actionList, nodeList);
            ContextMenuHelper.PopulateMenuItems(actionList, CalloutBody.ContextMenu);
            
        }

        private void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            CalloutOverlayViewModel.Facade.SelectionManager.Context = null;
        }
    }
}
