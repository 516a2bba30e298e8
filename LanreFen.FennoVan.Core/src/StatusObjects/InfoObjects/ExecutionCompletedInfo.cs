/*
 * Execution info with no key, whose PopMessage override returns true instead of the base false.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.InfoObjects
{
  [Serializable]
  public class ExecutionCompletedInfo : Info
  {
    public ExecutionCompletedInfo() : base(null, Category.Execution)
    {
    }

    public override bool PopMessage
    {
      get { return true; }
    }
  }
}
