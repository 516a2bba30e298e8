/*
 * Reorders input wrapper items within one list box by running a MoveCommand, and refuses drops
 * from other controls.
 */
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Commands.Base;
using Telerik.Windows.DragDrop.Behaviors;
using GARSALIA.Core;
using UI.BusinessLogic.ViewModels.Toys;

namespace UI.Navigation.Wpf.Behaviors
{
    public class CustomListBoxInputWrapperDragDropBehavior : ListBoxDragDropBehavior
    {
        public override bool CanDrop(DragDropState state)
        {
            if (state.IsSameControl)
            {
                return true;
            }
            else return false;
        }

        public override void Drop(DragDropState state)
        {
            if (state.IsSameControl)
            {
                int startingInsertIndex = state.InsertIndex;
                var dvm = state.DraggedItems.OfType<InputWrapperItem>().ToList();
                // First throws if no dragged item is an InputWrapperItem. Only this item is used:
                // its ToyVm gives the facade, and its Holder gives the moved item and, through
                // Parent.GetToy(), the target.
                var first = dvm.First();
                var currentFacade = first.ToyVm.Facade;
                var cmd = new MoveCommand(currentFacade, first.Holder.YieldList(), first.Holder.Parent.GetToy(), false, startingInsertIndex);
                cmd.Run();

            }
        }

        public override void DragDropCompleted(DragDropState state)
        {
        }
    }
}
