/*
 * Service lookup by type, optionally narrowed with a string key.
 */
namespace LanreFen.FennoVan.Core.InversionOfControl
{
    public interface IServiceProvider
    {
        T GetService<T>();
        T GetService<T>(string key);
    }
}
