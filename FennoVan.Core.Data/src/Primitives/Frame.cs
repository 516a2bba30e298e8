/*
 * Frame primitive drawn as SolidLine, from which SnappingFrame derives.
 */
using System;

using FennoVan.Core.Data.Interfaces;

namespace FennoVan.Core.Data.Primitives
{
  /// <summary>
  /// Frame, it visually represents a frame
  /// </summary>
  [Serializable]
  public class Frame : Primitive
  {
    public Frame()
    {
      VisibilityStyle = VisibilityStyle.SolidLine;
    }
    /// <summary>
    /// A subclass that doesn't override this is visited through Visit(Frame), because this passes
    /// its static type.
    /// </summary>
    public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
    {
      return primitiveVisitor.Visit(this);
    }
  }
}
