/*
 * Registers UnitSystem as the IUnitSystem implementation with a singleton lifetime, so every
 * resolve of IUnitSystem shares one instance.
 */
using LanreFen.FennoVan.Core.InversionOfControl;
using LanreFen.FennoVan.Core.Interfaces;
using LanreFen.FennoVan.Core.Math.Units;

namespace LanreFen.FennoVan.Core
{
  public static class Ioc
  {
    public static void RegisterTypes(IFennoVanContainer container)
    {
      container.RegisterType<IUnitSystem, UnitSystem>(TypeLifeTime.Singleton);
    }
  }
}
