/*
 * Try-style contract that turns a primitive into an IMesh and reports success as a bool.
 */
using LanreFen.FennoVan.Core.Interfaces;

using FennoVan.Core.Data.Primitives;

namespace FennoVan.Core.Data.Interfaces
{
  public interface ITessellationService
  {
    bool TryTessellate(Primitive primitive, out IMesh mesh);
  }
}
