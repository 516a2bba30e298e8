/*
 * Primitive holding box centres, extents and one shared box size; it is drawn as EdgeLine by
 * default, and Clone rebuilds its lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FennoVan.Core.Data.Interfaces;

using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Primitives
{
  [Serializable]
  public class Boxes : Primitive
  {
    public Boxes()
    {
      VisibilityStyle = VisibilityStyle.EdgeLine;
    }

    public double BoxSize { get; set; }

    public List<Point> BoxCenters { get; set; }

    public List<Vector> Extends { get; set; }

    public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
    {
      return primitiveVisitor.Visit(this);
    }

    /// <summary>
    /// Both lists must be non-null, because Enumerable.Select throws ArgumentNullException on a
    /// null source; each element is copied via its own Clone into a new list.
    /// </summary>
    public override Item Clone()
    {
      var node = (Boxes)base.Clone();

      node.BoxCenters = BoxCenters.Select(center => center.Clone()).ToList();
      node.Extends = Extends.Select(center => center.Clone()).ToList();

      return node;
    }
  }
}
