/*
 * Ellipse primitive with major and minor lengths, drawn as EdgeLine by default and usable as a
 * point, axis or planar primitive.
 */
using System;

using FennoVan.Core.Data.Interfaces;

namespace FennoVan.Core.Data.Primitives
{
  [Serializable]
  public class Ellipse : Primitive, IPointPrimitive, IAxisPrimitive, IPlanarPrimitive
  {
    #region Constructor(s)
    public Ellipse()
    {
      VisibilityStyle = VisibilityStyle.EdgeLine;
    }
    #endregion

    public double MajorLength { get; set; }

    public double MinorLength { get; set; }

    /// <summary>
    /// Calls Visit(this) so the visitor's Ellipse overload runs.
    /// </summary>
    public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
    {
      return primitiveVisitor.Visit(this);
    }
  }
}
