/*
 * Sphere subtype drawn as SolidLine.
 */
using System;

namespace FennoVan.Core.Data.Primitives
{
  [Serializable]
  public class FaceReflector : Sphere
  {
    public FaceReflector()
    {
      VisibilityStyle = VisibilityStyle.SolidLine;
    }

    /// <summary>
    /// Overridden so visitors reach Visit(FaceReflector) rather than the inherited Visit(Sphere).
    /// </summary>
    public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
    {
      return primitiveVisitor.Visit(this);
    }
  }
}
