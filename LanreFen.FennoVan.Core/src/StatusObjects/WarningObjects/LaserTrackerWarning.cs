/*
 * Warning carrying a text string and no key. The category defaults to Simulation, but callers may
 * choose another.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.WarningObjects
{
  [Serializable]
  public class LaserTrackerWarning : Warning
  {
    public LaserTrackerWarning(string warningStr, Category category = Category.Simulation)
      : base(null, category)
    {
      WarningStr = warningStr;
    }

    public string WarningStr { get; }
  }
}
