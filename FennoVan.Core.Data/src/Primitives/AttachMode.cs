/*
 * Combinable attach flags, each a distinct power of two, so Adapter|Tool is 3.
 */
using System;

namespace FennoVan.Core.Data.Primitives
{
  [Flags]
  public enum AttachMode
  {
    Adapter = 1,

    Tool = 2,

    ToolExtension = 4,

    OriginOnly = 8,

    Set = 16
  }
}
