/*
 * Limits list-box drag and drop to reordering within the same control. The reorder is carried out
 * by running a MoveCommand, and the base behavior's own insert is not used.
 */
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Commands.Base;
using UI.Interfaces.Data;
using Telerik.Windows.DragDrop.Behaviors;

namespace UI.Navigation.Wpf.Behaviors
{
    public class CustomListBoxDragDropBehavior : ListBoxDragDropBehavior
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
                // Dragged items that are not ICubbyViewModel are skipped. If none remain, first is
                // null, the facade check fails and nothing moves.
                var dvm = state.DraggedItems.OfType<ICubbyViewModel>().ToList();
                var first = dvm.FirstOrDefault();
                var currentFacade = first?.Facade;
                if (currentFacade != null)
                {
                    var cmd = new MoveCommand(currentFacade, dvm.Select(t => t.Cubby).ToList(), first.Cubby.Parent.GetToy(), false, startingInsertIndex);
                    cmd.Run();
                }
            }
        }

        /// <summary>
        /// Left empty, so the base class's completion step never runs and the MoveCommand alone
        /// changes the collections.
        /// </summary>
        public override void DragDropCompleted(DragDropState state)
        {
        }
    }
}
