/*
 * Info with no key and General category that overrides PopMessage to return true.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.InfoObjects
{
  [Serializable]
  public class FirstFlangePrimitiveTragetSelectedInfo : Info
  {
    public FirstFlangePrimitiveTragetSelectedInfo() : base(null, Category.General)
    {
    }

    public override bool PopMessage
    {
      get { return true; }
    }
  }
}
