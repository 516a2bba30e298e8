using GARSALIA.Data.Metrology;

namespace UI.Interfaces.Data
{
    /// <summary>
    /// An indicator of selected cloud information
    /// </summary>
    public interface IVectorSelection : IIndexBasedComponentSelection
    {
        /// <summary>
        /// The currently selected cloud point values toy
        /// </summary>
        VectorGroupToy VectorToy { get; }
    }
}
