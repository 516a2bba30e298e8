/*
 * Tries to read a typed property from a file and reports success as a bool.
 */
namespace LanreFen.FennoVan.Core.Services.Serialization
{
    public interface IHeaderSerializer
    {
        bool TryReadFileProperty<T1, T2>(out T2 value, string fileName) where T1 : class where T2 : class;
    }
}
