/*
 * Surface primitive given as points plus a list of integer face indices; it sets no
 * VisibilityStyle of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Primitives
{
  [Serializable]
  public class PolySurface : Primitive
  {
    public List<int> FaceIndices { get; set; }
    public List<Point> Points { get; set; }
    public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
    {
      return primitiveVisitor.Visit(this);
    }

    public override Item Clone()
    {
      var node = (PolySurface)base.Clone();

      node.Points = Points.Select(center => center.Clone()).ToList();
      // ToList copies the ints into a new list, so editing one object's indices leaves the other's
      // alone; both lists must be non-null here.
      node.FaceIndices = FaceIndices.ToList();

      return node;
    }
  }
}
