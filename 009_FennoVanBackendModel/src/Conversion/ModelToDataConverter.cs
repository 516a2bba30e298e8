namespace FennoVan.Backend.Model.Conversion {

    using LanreFen.FennoVan.Core.Conversion;

    /// <summary>
    /// Only stores the type mapper.
    /// </summary>
    public class ModelToDataConverter {
        private readonly TypeMapper _typeMapper;

        public ModelToDataConverter(TypeMapper modelTypeMapper) {
            _typeMapper = modelTypeMapper;
        }
    }
    
}
