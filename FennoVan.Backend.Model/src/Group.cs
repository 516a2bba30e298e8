/*
 * A group item that owns an ordered Children list of other items and forwards its lifecycle work
 * to that list. The data-backed constructor converts each stored child through the converter. The
 * initialize, delete and top-down iteration hooks run the base step for the group itself before
 * the children, while Convert writes the children before the base fields. Drop places items either
 * inside the group or next to it in its container, and list-change messages and list lookups are
 * routed to Children by list name.
 */
using System;
using System.Collections.Generic;

using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Communication.Messaging.Services.Business;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Features.Behaviours;
using LanreFen.FennoVan.Core.Attributes;

using Data = FennoVan.Core.Data;

namespace FennoVan.Backend.Model
{
    [TypeMapping(typeof(Data.Group))]
    public class Group : Item
    {
        internal Group(IModelManager modelManager)
            : base(modelManager)
        {
            // Both constructors build Children, so the list exists even when the data item is not
            // a group.
            Children = new ObservableCollection(this, nameof(Children), ModelManager);
        }

        internal Group(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            Children = new ObservableCollection(this, nameof(Children), ModelManager);

            // Data of another type is accepted and simply leaves Children empty.
            if (!(item is Data.Group data))
            {
                return;
            }

            foreach (Data.Item child in data.Children)
            {
                // Children are added in the order stored in the data.
                Children.AddOnLoad(converter.Create<Item>(child));
            }
        }

        public override string DefaultName => "Group";

        public ObservableCollection Children { get; }

        public override void Drop(List<Item> dropItems, DropPosition dropPosition)
        {
            // Inside moves the dropped items into this group; Before and After place them next to
            // this group in whatever list contains it.
            if (dropPosition == DropPosition.Inside)
            {
                Children.AddRange(dropItems);
            }

            if (dropPosition != DropPosition.Inside)
            {
                // The container comes from the dependency manager; when it is null, Before and
                // After place nothing, but base.Drop still runs.
                ObservableCollection parent = DependencyManager.MyContainer;

                if (dropPosition == DropPosition.Before)
                {
                    parent?.InsertRangeBefore(this, dropItems);
                }
                else
                {
                    parent?.InsertRangeAfter(this, dropItems);
                }
            }

            // Runs for every drop position, after the group has placed the items.
            base.Drop(dropItems, dropPosition);
        }

        protected override void OnInitializing(bool publish)
        {
            base.OnInitializing(publish);
            Children.InitializeInternal(publish);
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();
            Children.DeleteInternal();
        }

        internal override void IterateAllTopDown(Action<Item> actionOnItem)
        {
            base.IterateAllTopDown(actionOnItem);
            Children.IterateTopDown(actionOnItem);
        }        

        internal override void Convert(ModelToDataConverter converter, Data.Item item)
        {
            if (item is Data.Group data)
            {
                // If the target is not a Data.Group, no children are written; otherwise they are
                // appended in list order before the base fields are filled.
                foreach (Item child in Children)
                {
                    data.Children.Add(converter.Convert<Data.Item>(child));
                }
            }

            base.Convert(converter, item);
        }

        public override void OnListChanged(string listName, FennoVan.Communication.Messaging.Data.ListChangedEvent listMessage)
        {
            if (listName == Children.ListName)
            {
                Children.HandleListChanged(listMessage);
            }

            base.OnListChanged(listName, listMessage);
        }

        public override IObservableList<Item> GetListByName(string listName)
        {
            if (listName == Children.ListName)
            {
                return Children;
            }

            return base.GetListByName(listName);
        }
    }
}
