/*
 * Exposes the DependencyManager of the implementing item.
 */
namespace FennoVan.Backend.Model.Dependencies
{
    public interface IDependency
    {
        DependencyManager DependencyManager { get; }
    }
}
