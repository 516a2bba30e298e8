/*
 * Simulation info with no key and no data beyond its type.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.InfoObjects
{
  [Serializable]
  public class WarmingUpLaserInfo : Info
  {
    public WarmingUpLaserInfo() : base(null, Category.Simulation)
    {}

  }
}
