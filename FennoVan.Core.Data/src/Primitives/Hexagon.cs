/*
 * Hexagon primitive sized by SideLength, drawn as EdgeLine by default, and usable as a point, axis
 * or planar primitive.
 */
using System;

using FennoVan.Core.Data.Interfaces;

namespace FennoVan.Core.Data.Primitives
{
  [Serializable]
  public class Hexagon : Primitive, IPointPrimitive, IAxisPrimitive, IPlanarPrimitive
  {
    #region Constructor(s)
    public Hexagon()
    {
      VisibilityStyle = VisibilityStyle.EdgeLine;
    }
    #endregion

    public double SideLength { get; set; }

    /// <summary>
    /// Dispatches to the Hexagon overload of the visitor.
    /// </summary>
    public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
    {
      return primitiveVisitor.Visit(this);
    }
  }
}
