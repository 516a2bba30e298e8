/*
 * Contract for objects with an Initialize step that returns success as a bool.
 */
namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IInitializable
    {
        bool Initialize();
    }
}
