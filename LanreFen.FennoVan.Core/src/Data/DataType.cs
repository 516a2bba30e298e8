/*
 * Categories of data; Repository is zero and therefore the default value.
 */
namespace LanreFen.FennoVan.Core.Data
{
    public enum DataType
    {
        Repository,
        Machine,
        Tool,
        CellItem,
        Cad,
        Project,
        Sensor
    }
}
