/*
 * Line primitive with a Length, drawn as EdgeLine by default and usable as an axis primitive.
 */
using System;

using FennoVan.Core.Data.Interfaces;

using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Primitives
{
  [Serializable]
  public class Line : Primitive, IAxisPrimitive
  {
    public Line()
    {
      VisibilityStyle = VisibilityStyle.EdgeLine;
    }

    public double Length { get; set; }

    public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
    {
      return primitiveVisitor.Visit(this);
    }

    /// <summary>
    /// For Length 12.5 this gives "Line with Length:12.5", formatted with the current culture.
    /// </summary>
    public override string ToString()
    {
      return $"Line with Length:{Length}";
    }
  }
}
