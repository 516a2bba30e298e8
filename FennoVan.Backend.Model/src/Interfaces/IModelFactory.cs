/*
 * Creates model items by generic type or by core type, and system CAD primitives by name. The
 * extended interface also gets or creates items during data conversion.
 */
using FennoVan.Backend.Model.Primitives;

namespace FennoVan.Backend.Model.Interfaces
{
    public interface IModelFactory
    {
        T Create<T>() where T : Item;
        T Create<T>(System.Type coreType) where T : Item;
        CadPrimitive CreateSystemCAD(SystemCadNames cadName);
    }

    public interface IModelFactoryEx :  IModelFactory
    {
        Item GetOrCreate(Conversion.DataToModelConverter converter, object dataItem, bool keepDataIds = false);
    }
}
