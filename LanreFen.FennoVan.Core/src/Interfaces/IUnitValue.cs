/*
 * Value exposing RawValue, a settable Value and a Unit string.
 */
namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IUnitValue
    {
        double RawValue { get; }
        double Value { get; set; }
        string Unit { get; }
    }
}
