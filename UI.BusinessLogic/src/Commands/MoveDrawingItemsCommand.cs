/*
 * Moves each selected drawing item one place forward or back by swapping it with its neighbour in
 * the front-to-back list, then rewrites every ZIndex. Forward means toward index 0, the highest
 * ZIndex.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class MoveDrawingItemsCommand : MoveDrawingItemBaseCommand
    {
        private MoveDirection _moveDirection;
        public MoveDrawingItemsCommand(IFacade facade, DrawingToy toy, List<DrawingItemBase> drawingItems, MoveDirection direction)
            : base(facade, toy, drawingItems)
        {
            _moveDirection = direction;
        }

        public override async Task Do()
        {
            _oldIndicies = new Dictionary<DrawingItemBase, int>();

            // Build the list of drawings sorted on ZIndex to insure proper ordering
            var selectedItems = _drawingItems.Select(d => this.Facade.ViewModelForToy(d) as DrawingItemBaseToyViewModel)
                .Where(d => d != null)
                .OrderByDescending(d => d.ZIndex).ToList();
            // If going backto front, flip the list
            if(_moveDirection == MoveDirection.Backward)
                selectedItems.Reverse();

            var sortableList = BuildItemList(_drawingToy);

            foreach (var item in selectedItems)
            {
                var index =  sortableList.IndexOf(item);
                var swapIndex = _moveDirection == MoveDirection.Forward ? index - 1 : index + 1;

                // Items with no neighbour in the move direction, or whose neighbour is also
                // selected, are neither moved nor recorded. For example, selected items at 0 and 1
                // moving forward both stay where they are.
                if (swapIndex >= 0 && swapIndex <= sortableList.Count - 1)
                {
                    if (selectedItems.Contains(sortableList[swapIndex])) // Shortcut to avoid extra swaps created by selected items. eg 2 -> 1 -> 0
                        continue;
                    
                    _oldIndicies.Add(item.Toy, index);
                    sortableList.Swap(index, swapIndex);
                }
            }

            UpdateZIndicies(sortableList);

            Facade.Building.OnToyCosmeticChange(_drawingToy);
        }
    }
}
