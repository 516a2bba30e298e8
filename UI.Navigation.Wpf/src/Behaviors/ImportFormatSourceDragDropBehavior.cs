using GARSALIA.Data.Metrology.Import;
using System.Linq;
using System.Collections;
using UI.Navigation.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop.Behaviors;

namespace UI.Navigation.Wpf.Behaviors
{
    /// <summary>
    /// Moves import fields between lists; Blank fields act as placeholders that are never carried
    /// across and are put back in the source list.
    /// </summary>
    public class ImportFormatSourceDragDropBehavior : ListBoxDragDropBehavior
    {
        public override void DragDropCompleted(DragDropState state)
        {

            // A same-control drop was already handled in Drop, and a copy leaves the source
            // unchanged.
            if (state.IsSameControl || !IsMovingItems(state))
            {
                return;
            }

            RemoveItems(state.SourceItemsSource, state.DraggedItems);

            // Each Blank dragged out is replaced by a new Blank appended at the end of the source
            // list, so the source keeps its number of placeholders.
            int numOfBlanks = state.DraggedItems.OfType<ImportFieldValue>().Count(f => f.Value == ImportField.Ignored);
            for (int i = 0; i < numOfBlanks; i++)
            {
                state.SourceItemsSource.Add(new ImportFieldValue(ImportField.Ignored));
            }
        }

        public override void Drop(DragDropState state)
        {
            IEnumerable draggedItems = state.DraggedItems;
            int insertIndex = state.InsertIndex;

            if (state.IsSameControl)
            {
                // Custom logic for moving items within a control
                if (IsMovingItems(state))
                {
                    // If we are moving items within the same control, we need to decrease the destination index by the number of items that we remove from the destination before the specified insert index
                    if (insertIndex != -1)
                    {
                        // For example, dragging items at 1 and 2 to insert index 4 removes two
                        // items ahead of it, so they are inserted at 2.
                        insertIndex -= state.DraggedItems.OfType<object>().Count(item => state.DestinationItemsSource.IndexOf(item) < insertIndex);
                    }

                    RemoveItems(state.DestinationItemsSource, state.DraggedItems);
                }
                else
                {
                    // For a copy within the same control, new instances are made so no object
                    // appears twice in one list.
                    draggedItems = CopyDraggedItems(state);
                }
            }

            // Handle empties
            draggedItems = draggedItems.OfType<ImportFieldValue>().Where(f => f.Value != ImportField.Ignored || (state.IsSameControl && IsMovingItems(state)));

            // Blanks are filtered out here, so dropping a Blank from another list or copying one
            // inserts nothing; a Blank moved within its own list was removed above and goes back
            // at the insert index.
            InsertItems(state.DestinationItemsSource, insertIndex, draggedItems);
        }
    }
}
