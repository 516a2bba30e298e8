/*
 * Builds the actions offered for a group of drawing items: two layer moves, passing -1 and 0 as
 * the layer value, a forward and a backward move, and an edit action only when every item can be
 * edited.
 */
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Commands.Base;
using UI.Reporting.Wpf.UserActions;
using System.Collections.Generic;
using System.Linq;
using UI.Reporting.Wpf.ViewModels;

namespace UI.Reporting.Wpf.Helpers
{
    internal static class DrawingItemUserActionHelper
    {
        public static List<IUserAction> GetCommonUserActionsForDrawingItems(IEnumerable<DrawingItemBaseToyViewModel> dwgItems, DrawingWindowViewModel dwgVm)
        {
            // The input is enumerated once into a list, so the Toy projection and the CanEdit
            // check below work on the same items.
            var lsttsls = dwgItems.ToList();
            var dwgItemBases = lsttsls.Select(vm => vm.Toy).ToList();
            var facade = dwgVm.Facade;
            var commonUserActions = new List<IUserAction>
            {
                new MoveDrawingItemToLayerAction(facade, dwgVm.DrawingViewModel.Toy, dwgItemBases, -1),
                new MoveDrawingItemToLayerAction(facade, dwgVm.DrawingViewModel.Toy, dwgItemBases, 0),
                new MoveDrawingItemsAction(facade, dwgVm.DrawingViewModel.Toy, dwgItemBases, MoveDirection.Forward),
                new MoveDrawingItemsAction(facade, dwgVm.DrawingViewModel.Toy, dwgItemBases, MoveDirection.Backward),
            };
            // All returns true for an empty list, so an empty group still gets the edit action.
            if (lsttsls.All(di => di.CanEdit))
            {
                commonUserActions.Add(new EditDrawingItemAction(facade, dwgVm));
            }
            return commonUserActions;
        }
    }
}
