/*
 * Plane primitive with a list of points, drawn as EdgeLine by default and usable as a planar, axis
 * and point primitive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FennoVan.Core.Data.Interfaces;

using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Primitives
{
  [Serializable]
  public class Plane : Primitive, IPlanarPrimitive, IAxisPrimitive, IPointPrimitive
  {
    public Plane()
    {
      VisibilityStyle = VisibilityStyle.EdgeLine;
    }

    public List<Point> Points { get; set; }

    public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
    {
      return primitiveVisitor.Visit(this);
    }

    /// <summary>
    /// Points must be non-null here, since Select throws on a null source; the copy gets a new list
    /// of cloned points.
    /// </summary>
    public override Item Clone()
    {
      var node = (Plane)base.Clone();

      node.Points = Points.Select(center => center.Clone()).ToList();

      return node;
    }
  }
}
