/*
 * Lifetimes for registration; Singleton is zero and is the container's default.
 */
namespace LanreFen.FennoVan.Core.InversionOfControl
{
    public enum TypeLifeTime
    {
        Singleton,
        Instance
    }
}
