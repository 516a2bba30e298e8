/*
 * Holds a settable Repository and resolves a BfKey to a typed item, reporting whether it
 * succeeded.
 */
using FennoVan.Backend.Model.Collections;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Model.Interfaces
{
    public interface IModelResolver
    {
        Repository Repository { get; set; }

        bool TryResolve<T>(BfKey key, out T item) where T : Item;
    }
}
