/*
 * Internal contract used by model constructors to hand over data keys for later linking, to a
 * collection, a dependency property or a named field. It also creates model items from data items.
 */
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Dependencies;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Model.Conversion
{
    internal interface IConverter
    {
        void RegisterReference(ObservableReferenceCollection collection, BfKey dataItemKey);
        void RegisterReference(DependencyProperty dp, BfKey dataItemKey);
        void RegisterReference(Item adapter, string fieldName, BfKey dataItemKey);

        T Create<T>(FennoVan.Core.Data.Item item) where T : Item;
    }
}
