/*
 * Cell item that carries a list of attach primitives, empty at construction.
 */
using System;
using System.Collections.Generic;

using FennoVan.Core.Data.Primitives;

namespace FennoVan.Core.Data.Cell
{
  [Serializable]
  public class Adapter : CellItem
  {
    public List<Primitive> AttachPrimitives { get; set; } = new List<Primitive>();
  }
}
