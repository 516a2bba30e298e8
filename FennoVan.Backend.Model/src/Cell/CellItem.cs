/*
 * Base model class for items in the cell layer, drawn on GraphicLayer.Cell. Its Drop handles
 * reordering. When every dropped item is a cell item or group and the drop lands before or after
 * this item, the items are inserted beside it in the nearest CellItemGroup, or in the nearest
 * Repository when there is no group.
 */
using System.Collections.Generic;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Communication.Messaging.Services.Business;
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Cell
{
    [TypeMapping(typeof(FennoVan.Core.Data.Cell.CellItem))]
    public class CellItem : PhysicalItem, ISnappableModel
    {
        internal CellItem(IModelManager modelManager) : base(modelManager)
        {
        }

        internal CellItem(IModelManager modelManager, Model.Conversion.IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName => "Cell Item";

        public override GraphicLayer Layer => GraphicLayer.Cell;

        public override void Drop(List<Item> dropItems, DropPosition dropPosition)
        {
            // TrueForAll is true for an empty list, so an empty Before or After drop takes this
            // branch with nothing to insert. A mix containing any other item type, or an Inside
            // drop, goes to PhysicalItem's Drop instead.
            if (dropItems.TrueForAll(item => item is CellItem || item is CellItemGroup) && dropPosition != DropPosition.Inside)
            {
                var items = new List<Item>();

                foreach (var item in dropItems)
                {
                    if(item is CellItem cellItem)
                        items.Add(cellItem);
                    else if (item is CellItemGroup group)
                        items.Add(group);
                }

                var parent = FindParent<CellItemGroup>();

                if (parent != null)
                {
                    if(dropPosition == DropPosition.Before)
                        parent.Children.InsertRangeBefore(this, items);
                    else
                        parent.Children.InsertRangeAfter(this,items);
                }
                else
                {
                    // If no repository is found either, the drop does nothing.
                    var repository = FindParent<Repository>();

                    if (repository != null)
                    {
                        if (dropPosition == DropPosition.Before)
                            repository.CellItems.InsertRangeBefore(this, items);
                        else
                            repository.CellItems.InsertRangeAfter(this, items);
                    }
                }
            }
            else
                base.Drop(dropItems, dropPosition);
        }
    }
}
