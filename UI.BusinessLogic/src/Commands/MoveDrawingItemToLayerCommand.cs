/*
 * Moves the selected drawing items as a block to a target position in the front-to-back list,
 * recording each item's old position for the base Undo.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class MoveDrawingItemToLayerCommand : MoveDrawingItemBaseCommand
    {
        private int _newIndex;
        public MoveDrawingItemToLayerCommand(DrawingToy drawingToy, List<DrawingItemBase> items, int newIndex, IFacade facade)
            : base(facade, drawingToy, items)
        {
            _newIndex = newIndex;
        }

        public override async Task Do()
        {
            _oldIndicies = new Dictionary<DrawingItemBase, int>();

            // Build the list of drawings sorted on ZIndex to insure proper ordering
            var selectedItems = _drawingItems.Select(d => this.Facade.ViewModelForToy(d) as DrawingItemBaseToyViewModel)
                .Where(d => d != null)
                .OrderByDescending(d => d.ZIndex).ToList();

            var sortableList = BuildItemList(_drawingToy);
            // Each selected item above the target is removed before the insert, so the target
            // shifts down by one for each such item. With items A to E, moving A to position 3
            // gives an offset of 2 and the list B, C, A, D, E.
            var offset = _newIndex;

            foreach (var item in selectedItems)
            {
                var index = sortableList.IndexOf(item);
                _oldIndicies.Add(item.Toy, index);
                if (_newIndex > index)
                    offset--;
            }

            sortableList = sortableList.Except(selectedItems).ToList();

            // An offset of -1, which comes from a target of -1, or an offset past the shortened
            // list appends the items, placing them at the back.
            if (offset == -1 || offset >= sortableList.Count())
                sortableList.AddRange(selectedItems);
            else
                sortableList.InsertRange(offset, selectedItems);

            UpdateZIndicies(sortableList);

            Facade.Building.OnToyCosmeticChange(_drawingToy);
        }
    }
}
