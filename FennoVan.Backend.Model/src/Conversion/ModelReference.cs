/*
 * Deferred references recorded during data-to-model conversion. Each holds the key of its target
 * data item. Once the converter finds the matching model, Resolve stores it in one of three ways:
 * by reflection into a field, into a DependencyProperty, or by adding it to a reference
 * collection. A null model, or one that is not an Item, is ignored.
 */
using System.Reflection;
using LanreFen.FennoVan.Core.Data;
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Dependencies;
namespace FennoVan.Backend.Model.Conversion {

    public class ModelReference {
        public ModelReference(object adapterOject, FieldInfo fieldToResolve, BfKey dataItemKey) {
            AdapterOject = adapterOject;
            FieldToResolve = fieldToResolve;
            DataItemKey = dataItemKey;
        }

        public object AdapterOject { get; }

        public FieldInfo FieldToResolve { get; }

        public BfKey DataItemKey { get; }

        public virtual void Resolve(object adapter) {
            if (adapter == null) {
                return;
            }

            // Writes the resolved model into the named field of the adapter object.
            FieldToResolve.SetValue(AdapterOject, adapter);
        }
        
    }

    public class ModelDependencyReference : ModelReference {
        /// <summary>
        /// The base gets no object and no field because this Resolve override does not use them.
        /// </summary>
        public ModelDependencyReference(DependencyProperty dp, BfKey dataItemKey) : base(null, null, dataItemKey) {
            DependencyProperty = dp;
        }

        public DependencyProperty DependencyProperty { get; }

        public override void Resolve(object adapter)
        {
            var item = adapter as Item;
            if (item != null) {
                DependencyProperty.Set(item);
            }
        }


    }

    public class ModelListReference : ModelReference {

        public ModelListReference(ObservableReferenceCollection listToAddTo, BfKey dataItemKey) : base(null, null, dataItemKey) {
            CollectionToAddTo = listToAddTo;
        }

        public ObservableReferenceCollection CollectionToAddTo { get; }

        public override void Resolve(object adapter) {
            var item = adapter as Item;
            // Add registers the item with this collection and publishes a list-added change.
            if (item != null) {
                CollectionToAddTo.Add(item);
            }
        }
    }
}
