namespace FennoVan.Backend.Model.Conversion {

    using LanreFen.FennoVan.Core.Conversion;

    /// <summary>
    /// Writes model items back into data items: the data type comes from the type mapper, and
    /// every item fills in its own members (and converts its children through this converter).
    /// </summary>
    public class ModelToDataConverter {
        private readonly TypeMapper _typeMapper;

        public ModelToDataConverter(TypeMapper modelTypeMapper) {
            _typeMapper = modelTypeMapper;
        }

        /// <summary>
        /// A null item gives null; a model type without a mapped data type throws.
        /// </summary>
        public T Convert<T>(Item item) where T : FennoVan.Core.Data.Item {
            if (item == null) {
                return null;
            }
            if (!_typeMapper.RecursiveGetStorageType(item.GetType(), out var storageType)) {
                throw new System.ArgumentException($"No data type is mapped for {item.GetType().Name}.");
            }
            var data = (FennoVan.Core.Data.Item)System.Activator.CreateInstance(storageType, true);
            item.Convert(this, data);
            return data as T;
        }
    }
    
}
