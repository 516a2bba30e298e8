using GARSALIA.Data.Metrology;

namespace UI.Interfaces.Data {
    /// <summary>
    /// Index-based selection over a vector group toy.
    /// </summary>
    public interface IVectorSelection : IIndexBasedComponentSelection {
        VectorGroupToy VectorToy { get; }
    }
}
