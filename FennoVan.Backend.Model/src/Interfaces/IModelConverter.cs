/*
 * Clones model items and converts between model and data items both ways; data-to-model can keep
 * data ids.
 */
using FennoVan.Core.Data;

namespace FennoVan.Backend.Model.Interfaces
{
    public interface IModelConverter
    {
        T Clone<T>(T item) where T : Item;

        T Convert<T>(FennoVan.Core.Data.Item dataItem, bool keepDataIds = false) where T : Item;

        T Convert<T>(Item adapterItem) where T : FennoVan.Core.Data.Item;
    }
} 
