/*
 * Frame that carries a SnappingMode, which is Frame by default.
 */
using System;

namespace FennoVan.Core.Data.Primitives
{
  [Serializable]
  public class SnappingFrame : Frame
  {
    /// <summary>
    /// Overridden so visitors reach Visit(SnappingFrame), not Visit(Frame).
    /// </summary>
    public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
    {
      return primitiveVisitor.Visit(this);
    }
    #region Properties
    public SnappingMode Mode { get; set; } = SnappingMode.Frame;
    #endregion
  }
}
