/*
 * Visual model with a dependency manager that also exposes its snapping primitives.
 */
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Dependencies;

namespace FennoVan.Backend.Model.Interfaces
{
    public interface ISnappableModel : IVisualModel, IDependency
    {
        ObservableCollection SnappingPrimitives { get; }
    }
}
