/*
 * Metrology info holding a count as a long, with no object key.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.InfoObjects
{
  [Serializable]
  public class ImportInfo : Info
  {
    public ImportInfo(long count) : base(null, Category.Metrology)
    {
      Count = count;
    }
    public long Count { get; }
  }
}
