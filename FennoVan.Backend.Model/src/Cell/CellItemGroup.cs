/*
 * Cell item that groups other cell items in an owned Children collection. The loading constructor
 * creates a model item for each child in the data item, and Convert writes each child back as a
 * generic data Item, so groups can nest. Drop moves items into the group on an Inside drop. The
 * lifecycle hooks, both top-down walks, list messages and lookup by name are extended to Children.
 */
using System;
using System.Collections.Generic;
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services.Business;
using LanreFen.FennoVan.Core.Attributes;
using Item = FennoVan.Backend.Model.Item;

namespace FennoVan.Backend.Model.Cell
{
    [TypeMapping(typeof(FennoVan.Core.Data.Cell.CellItemGroup))]
    public class CellItemGroup : CellItem
    {
        internal CellItemGroup(IModelManager modelManager) : base(modelManager)
        {
            Children = new ObservableCollection(this, nameof(Children), ModelManager);
        }

        internal CellItemGroup(IModelManager modelManager, Model.Conversion.IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // Children is created before the type check, so it is never null, even when the data
            // item is not a group.
            Children = new ObservableCollection(this, nameof(Children), ModelManager);
            var dataItem = item as FennoVan.Core.Data.Cell.CellItemGroup;

            if (dataItem == null)
                return;

            foreach (var child in dataItem.Children)
            {
                Children.AddOnLoad(converter.Create<Item>(child));
            }
        }

        public override string DefaultName => "Group";

        public ObservableCollection Children { get; }

        /// <summary>
        /// A drop onto the group itself (position Inside) moves the items into Children; Before and
        /// After drops go to the base class, which places them next to the group.
        /// </summary>
        public override void Drop(List<Item> dropItems, DropPosition dropPosition)
        {
            if(dropPosition != DropPosition.Inside)
            {
                base.Drop(dropItems, dropPosition);
                return;
            }

            var items = new List<Item>();

            foreach (var item in dropItems)
            {
                if (item is CellItem cellItem)
                    items.Add(cellItem);
                else if (item is CellItemGroup group)
                    items.Add(group);

                // An item already in Children is removed first, so dropping an existing child
                // re-adds it through AddRange instead of holding it twice.
                if (Children.Contains(item))
                    Children.Remove(item);
            }

            Children.AddRange(items);

            // The base is still called with Inside; CellItem.Drop sends Inside drops on to its own
            // base, so the reordering branch there does not run again.
            base.Drop(dropItems, dropPosition);
        }

        protected override void OnInitializing(bool publish)
        {
            // Children are initialized before the base, and on deletion they are deleted before
            // the base.
            Children.InitializeInternal(publish);
            base.OnInitializing(publish);
        }

        protected override void OnDeleting()
        {
            Children.DeleteInternal();
            base.OnDeleting();
        }

        internal override void IterateAllTopDown(Action<Item> actionOnItem)
        {
            base.IterateAllTopDown(actionOnItem);
            // The base step runs before Children in the walk.
            Children.IterateTopDown(actionOnItem);
        }

        internal override void IterateTreeTopDown(Action<Item> actionOnItem)
        {
            base.IterateTreeTopDown(actionOnItem);
            Children.IterateTreeTopDown(actionOnItem);
        }

        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            var dataItem = item as FennoVan.Core.Data.Cell.CellItemGroup;

            if (dataItem != null)
            {
                foreach (var child in Children)
                {
                    // Children are converted as the general data Item type, so nested groups and
                    // other cell items both fit.
                    dataItem.Children.Add(converter.Convert<FennoVan.Core.Data.Item>(child));
                }
            }

            base.Convert(converter, item);
        }

        public override void OnListChanged(string listName, ListChangedEvent listMessage)
        {
            if(listName == Children.ListName)
                Children.HandleListChanged(listMessage);

            // Other list names go only to the base.
            base.OnListChanged(listName, listMessage);
        }

        public override IObservableList<Item> GetListByName(string listName)
        {
            if (listName == Children.ListName)
                return Children;

            return base.GetListByName(listName);
        }
    }
}
