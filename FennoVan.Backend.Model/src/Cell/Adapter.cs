/*
 * Cell item that owns a collection of attach primitives. The loading constructor builds a model
 * item for each primitive in the data item, and Convert writes each one back as a Primitive before
 * the base conversion runs. Initialization, deletion, the full top-down walk, list-change messages
 * and list lookup by name are all extended to cover AttachPrimitives.
 */
using System;
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Cell
{
    [TypeMapping(typeof(FennoVan.Core.Data.Cell.Adapter))]
    public class Adapter : CellItem
    {
        internal Adapter(IModelManager modelManager) : base(modelManager)
        {
            AttachPrimitives = new ObservableCollection(this, nameof(AttachPrimitives), ModelManager);
        }

        internal Adapter(IModelManager modelManager, Model.Conversion.IConverter converter, object item, bool keepDataId) 
            : base(modelManager, converter, item, keepDataId)
        {
            // The collection is created before the type check, so it exists even when item is not
            // a data-layer Adapter.
            AttachPrimitives = new ObservableCollection(this, nameof(AttachPrimitives),ModelManager);
            var dataItem = item as FennoVan.Core.Data.Cell.Adapter;

            if (dataItem == null)
                return;

            foreach (var primitive in dataItem.AttachPrimitives)
            {
                AttachPrimitives.AddOnLoad(converter.Create<Model.Item>(primitive));
            }
        }

        public override string DefaultName => "Adapter";

        public ObservableCollection AttachPrimitives { get; }

        protected override void OnInitializing(bool publish)
        {
            // The base step runs first and the collection second, both on initialization and on
            // deletion.
            base.OnInitializing(publish);
            AttachPrimitives.InitializeInternal(publish);
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();
            AttachPrimitives.DeleteInternal();
        }

        internal override void IterateAllTopDown(Action<Model.Item> actionOnItem)
        {
            base.IterateAllTopDown(actionOnItem);
            AttachPrimitives.IterateTopDown(actionOnItem);
        }
 
        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            var dataItem = item as FennoVan.Core.Data.Cell.Adapter;

            if (dataItem != null)
            {
                foreach (var model in AttachPrimitives)
                {
                    // Each child is converted with Primitive as the target type, mirroring the
                    // primitives read in the loading constructor.
                    dataItem.AttachPrimitives.Add(converter.Convert<Primitive>(model));
                }
            }

            base.Convert(converter, item);
        }

        public override void OnListChanged(string listName, ListChangedEvent listMessage)
        {
           // Messages for any other list pass straight to the base.
           if(listName == AttachPrimitives.ListName)
                AttachPrimitives.HandleListChanged(listMessage);

            base.OnListChanged(listName, listMessage);
        }

        public override IObservableList<Model.Item> GetListByName(string listName)
        {
            // Names other than AttachPrimitives fall back to the base lookup.
            if (listName == AttachPrimitives.ListName)
                return AttachPrimitives;

            return base.GetListByName(listName);
        }
    }
}
