/*
 * Info carrying a free-text message, keyed to no object, in the General category.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.InfoObjects
{
  [Serializable]
  public class DebugInfo : Info
  {
    public DebugInfo(string message) : base(null, Category.General)
    {
      Message = message;
    }
    public string Message { get; }
  }
}
