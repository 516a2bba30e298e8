using System;
using System.Collections.Generic;
using FennoVan.Core.Data.Interfaces;

namespace FennoVan.Core.Data.Parts
{
  /// <summary>
  /// A workpiece with its features.
  /// </summary>
  [Serializable]
  public class Part : PhysicalItem
  {
    public List<Item> Features { get; set; } = new List<Item>();
  }
}
