/*
 * Polyline primitive whose vertices are Transforms rather than Points, drawn as EdgeLine by
 * default.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FennoVan.Core.Data.Interfaces;

using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Primitives
{
  [Serializable]
  public class PolyLine : Primitive
  {
    #region Constructor(s)
    public PolyLine()
    {
      VisibilityStyle = VisibilityStyle.EdgeLine;
    }
    #endregion

    /// <summary>
    /// Stays null until set, but Clone needs a list here.
    /// </summary>
    public List<Transform> Points { get; set; }

    public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
    {
      return primitiveVisitor.Visit(this);
    }

    /// <summary>
    /// Rebuilds Points from each Transform's Clone so the copy has its own list.
    /// </summary>
    public override Item Clone()
    {
      var node = (PolyLine)base.Clone();

      node.Points = Points.Select(center => center.Clone()).ToList();

      return node;
    }
  }
}
