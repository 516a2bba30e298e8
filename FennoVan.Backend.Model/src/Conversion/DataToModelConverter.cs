/*
 * Converts a tree of data items into model items in two passes. Create builds each model through
 * the factory and records the data id → model mapping. References are recorded by data key through
 * the RegisterReference methods rather than set at once. Convert then resolves every recorded
 * reference against that mapping, falling back to the model resolver when ids are kept or lookup
 * is on. It then clears its state so the instance can be used again. References that find no model
 * stay unset.
 */
namespace FennoVan.Backend.Model.Conversion {

    using System.Collections.Generic;
    using Collections;
    using Dependencies;
    using BfKey = LanreFen.FennoVan.Core.Data.BfKey;
    using Interfaces;

    public class DataToModelConverter : IConverter {

        /// <summary>
        /// Maps each data item id to the model created from it in the current conversion. Emptied
        /// after each Convert.
        /// </summary>
        private readonly Dictionary<BfKey, object> _dataItemKeyToModelMapping = new Dictionary<BfKey, object>();

        private readonly IModelResolver _modelResolver;
        private readonly IModelFactoryEx _factory;
        private readonly bool _keepDataIds;
        private readonly bool _lookUpExisting;

        /// <summary>
        /// Targets may not exist yet when a reference is recorded, so these are resolved only after
        /// the whole tree is created.
        /// </summary>
        private readonly List<ModelReference> _conversionReferences = new List<ModelReference>();

        public DataToModelConverter(IModelResolver resolver, IModelFactoryEx factory, bool keepDataIds = false, bool lookUpExisting = false) {
            _lookUpExisting = lookUpExisting;
            _modelResolver = resolver;
            _factory = factory;
            _keepDataIds = keepDataIds;
        }

        /// <summary>
        /// A root of another type than T gives null from the as cast.
        /// </summary>
        public T Convert<T>(Core.Data.Item item) where T : Item {
            var res = ((IConverter)this).Create<Item>(item);
            ResolveReferences();
            _conversionReferences.Clear();
            _dataItemKeyToModelMapping.Clear();
            return res as T;
        }

        /// <summary>
        /// Dictionary.Add throws if the same data id is created twice in one conversion.
        /// </summary>
        private void RegisterModel(BfKey key, object model) {
            _dataItemKeyToModelMapping.Add(key, model);
        }


        private void ResolveReferences() {
            foreach (var modelRef in _conversionReferences) {
                // References without a key are skipped.
                if (modelRef.DataItemKey != null) {
                    object model;
                    if (_dataItemKeyToModelMapping.TryGetValue(modelRef.DataItemKey, out model)) {
                        modelRef.Resolve(model);
                    }
                    else {
                        if (_keepDataIds || _lookUpExisting) {
                            //search existing items if ids are kept (wont be guided in GetOrCreate)
                            Item adapter;
                            if (_modelResolver.TryResolve(modelRef.DataItemKey, out adapter)) {
                                modelRef.Resolve(adapter);
                            }
                        }
                    }
                }
            }
        }


        void IConverter.RegisterReference(ObservableReferenceCollection collection, BfKey dataItemKey) {
            _conversionReferences.Add(new ModelListReference(collection, dataItemKey));
        }

        void IConverter.RegisterReference(DependencyProperty dp, BfKey dataItemKey) {
            _conversionReferences.Add(new ModelDependencyReference(dp, dataItemKey));
        }

        void IConverter.RegisterReference(Item adapter, string fieldName, BfKey dataItemKey) {
            // The field is found by name now and written only when the reference resolves.
            var field = LanreFen.FennoVan.Core.Framework.ReflectionHelper.GetField(adapter, fieldName);

            _conversionReferences.Add(new ModelReference(adapter, field, dataItemKey));
        }

        T IConverter.Create<T>(Core.Data.Item item) {
            if (item == null) {
                return null;
            }

            // The factory gets this converter, so it can create nested items and record references
            // through it.
            var modelItem = _factory.GetOrCreate(this, item, _keepDataIds);

            RegisterModel(item.Id, modelItem);

            return modelItem as T;
        }
    }
}
