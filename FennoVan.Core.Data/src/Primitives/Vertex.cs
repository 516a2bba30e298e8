/*
 * Point primitive with a float Size and a FitPointError, which stays null until set.
 */
using System;

using FennoVan.Core.Data.Fitting;
using FennoVan.Core.Data.Interfaces;

namespace FennoVan.Core.Data.Primitives
{
  [Serializable]
  public class Vertex : Primitive, IPointPrimitive
  {
    public float Size { get; set; }
    public FitPointError FitError { get; set; }
    /// <summary>
    /// Dispatches to the Vertex overload of the visitor.
    /// </summary>
    public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
    {
      return primitiveVisitor.Visit(this);
    }
  }
}
