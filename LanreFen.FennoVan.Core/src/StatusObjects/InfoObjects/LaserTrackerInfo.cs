/*
 * Info carrying a text string and no key. The category defaults to Simulation, but callers may
 * pass another.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.InfoObjects
{
  [Serializable]
  public class LaserTrackerInfo : Info
  {
    public LaserTrackerInfo(string infoStr, Category category = Category.Simulation)
      : base(null, category)
    {
      InfoStr = infoStr;
    }

    public string InfoStr { get; }
  }
}
