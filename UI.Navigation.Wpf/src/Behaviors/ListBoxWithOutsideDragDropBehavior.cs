/*
 * Accepts drops from any control, but the inherited Drop still acts only within one control.
 */
using Telerik.Windows.DragDrop.Behaviors;

namespace UI.Navigation.Wpf.Behaviors
{
    public class ListBoxWithOutsideDragDropBehavior : CustomListBoxDragDropBehavior
    {
        public override bool CanDrop(DragDropState state)
        {
            return true;
        }
    }
}
