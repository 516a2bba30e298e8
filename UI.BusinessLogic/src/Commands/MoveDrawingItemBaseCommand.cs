/*
 * Holds the shared state and helpers for commands that restack the items of one drawing. In Do,
 * subclasses fill _oldIndicies with each moved item's position in the front-to-back list, and Undo
 * uses it to put those items back. Lists are ordered by ZIndex from highest to lowest, and
 * UpdateZIndicies turns list position back into ZIndex, giving the last item 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public abstract class MoveDrawingItemBaseCommand : CommandBase
    {
        protected DrawingToy _drawingToy;
        protected List<DrawingItemBase> _drawingItems;
        /// <summary>
        /// Maps each item to its position in the descending-ZIndex list before the move. It is null
        /// until a subclass's Do runs.
        /// </summary>
        protected Dictionary<DrawingItemBase, int> _oldIndicies;

        public MoveDrawingItemBaseCommand(IFacade facade, DrawingToy drawingToy, List<DrawingItemBase> items) : base(facade)
        {
            _drawingToy = drawingToy;
            _drawingItems = items;
        }

        public override async Task Undo()
        {
            // Items are reinserted in ascending order of old position, so each insert lands where
            // the item was. An index past the end of the list, for example 5 in a list of 3,
            // appends the item instead.
            var sortedItems = _oldIndicies.OrderBy(i => i.Value).Select(i => (DrawingItemBaseToyViewModel) Facade.ViewModelForToy(i.Key)).ToList();
            var remainingItems = BuildItemList(_drawingToy).Except(sortedItems).ToList();

            foreach (var item in sortedItems)
            {
                var index = _oldIndicies[item.Toy];
                if (index > remainingItems.Count)
                    remainingItems.Add(item);
                else
                    remainingItems.Insert(index, item);
            }

            UpdateZIndicies(remainingItems);

            Facade.Building.OnToyCosmeticChange(_drawingToy);
        }

        public override string Description
        {
            get { return Localization.Strings.Change_Drawing_Item_Layer; }
            set { }
        }

        #region Helpers

        /// <summary>
        /// Returns a list of <see cref="DrawingItemBaseToyViewModel"/> children sorted on ZIndex.
        /// </summary>
        /// <param name="drawingToy"></param>
        /// <returns></returns>
        protected List<DrawingItemBaseToyViewModel> BuildItemList(GARSALIA.Data.Framework.Toy drawingToy)
        {
            var sortableList = new List<DrawingItemBaseToyViewModel>();

            // A null drawing yields an empty list, and children whose view model is not a drawing
            // item are dropped.
            if (drawingToy != null)
            {
                sortableList.AddRange(
                    drawingToy
                        .GetChildren()
                        .Select(t => t.GetToy().GetViewModel(null) as DrawingItemBaseToyViewModel)
                        .Where(t => t != null)
                        .ToList());
            }

            sortableList.Sort(new SortByZIndex());

            return sortableList;
        }

        /// <summary>
        /// Resets the ZIndicies so they are zero initialized according to their position in the given list.
        /// </summary>
        /// <param name="sortedList"></param>
        protected void UpdateZIndicies(List<DrawingItemBaseToyViewModel> sortedList)
        {
            // Reverses the caller's list in place, so the last entry gets ZIndex 0: items listed
            // with ZIndex 9, 5, 2 end up with 2, 1, 0.
            sortedList.Reverse();
            for (var i = 0; i < sortedList.Count; i++)
                sortedList[i].ZIndex = i;
        }

        protected class SortByZIndex : IComparer<DrawingItemBaseToyViewModel>
        {
            int IComparer<DrawingItemBaseToyViewModel>.Compare(DrawingItemBaseToyViewModel a, DrawingItemBaseToyViewModel b)
            {
                if (a.ZIndex > b.ZIndex)
                    return -1;

                if (a.ZIndex < b.ZIndex)
                    return 1;

                return 0;
            }
        }

        #endregion Helpers
    }
}
