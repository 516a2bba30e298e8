/*
 * Cell item that cannot be dragged and only accepts drops beside itself. A Before or After drop
 * keeps the cell items from the dropped list and inserts them next to this blueprint. They go into
 * the enclosing CellItemGroup's Children if there is one, and otherwise into the enclosing
 * Repository's CellItems.
 */
using System.Collections.Generic;
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Communication.Messaging.Services.Business;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Cell
{
    [TypeMapping(typeof(FennoVan.Core.Data.Cell.BluePrint))]
    public class BluePrint : CellItem
    {
        internal BluePrint(IModelManager modelManager) : base(modelManager)
        {
        }

        internal BluePrint(IModelManager modelManager, Model.Conversion.IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName => "Blue Print";

        public override bool CanDrag
        {
            // The setter discards its value, so CanDrag is always false.
            get => false;
            set
            {
            }
        }

        public override void Drop(List<Item> dropItems, DropPosition dropPosition)
        {
            // A drop onto the blueprint itself is ignored entirely, without calling the base.
            if (dropPosition == DropPosition.Inside)
                return;

            var items = new List<Item>();

            foreach (var item in dropItems)
            {
                // Items that are not CellItem are left out of the insertion.
                if (item is CellItem cellItem)
                    items.Add(cellItem);
            }

            var parent = FindParent<CellItemGroup>();

            if (parent != null)
            {
                if (dropPosition == DropPosition.Before)
                    parent.Children.InsertRangeBefore(this, items);
                else
                    parent.Children.InsertRangeAfter(this, items);
            }
            else
            {
                // With neither a group nor a repository above, nothing is inserted here.
                var repository = FindParent<Repository>();

                if (repository != null)
                {
                    if (dropPosition == DropPosition.Before)
                        repository.CellItems.InsertRangeBefore(this, items);
                    else
                        repository.CellItems.InsertRangeAfter(this, items);
                }
            }

            base.Drop(dropItems, dropPosition);
        }
    }
}
