using System;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Fixtures
{
  /// <summary>
  /// Holds a part; Part is the key of the held part.
  /// </summary>
  [Serializable]
  public class Fixture : PhysicalItem
  {
    public BfKey Part { get; set; }
  }
}
