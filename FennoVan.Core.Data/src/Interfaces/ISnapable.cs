/*
 * Visual item that also exposes a list of snapping primitives.
 */
using System.Collections.Generic;

using FennoVan.Core.Data.Primitives;

namespace FennoVan.Core.Data.Interfaces
{
  public interface ISnapable : IVisual
  {
    List<Primitive> SnappingPrimitives { get; set; }
  }
}
