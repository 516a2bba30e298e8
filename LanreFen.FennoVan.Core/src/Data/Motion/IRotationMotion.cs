/*
 * Contract for converting a RotationPosition from internal and external values under a given unit
 * system.
 */
using LanreFen.FennoVan.Core.Interfaces;

namespace LanreFen.FennoVan.Core.Data.Motion
{
    public interface IRotationMotion
    {
        RotationPosition Convert(RotationPosition internalValues,
                                  RotationPosition externalValues,
                                  IUnitSystem units);
    }
}
