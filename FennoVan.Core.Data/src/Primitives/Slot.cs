/*
 * Slot primitive with corner radius, width, length and slot type, drawn as EdgeLine by default and
 * usable as a point, axis or planar primitive.
 */
using System;

using FennoVan.Core.Data.Interfaces;

namespace FennoVan.Core.Data.Primitives
{
  [Serializable]
  public class Slot : Primitive, IPointPrimitive, IAxisPrimitive, IPlanarPrimitive
  {
    #region Constructor(s)
    public Slot()
    {
      VisibilityStyle = VisibilityStyle.EdgeLine;
    }
    #endregion

    public double CornerRadius { get; set; }

    public double Width { get; set; }

    public double Length { get; set; }

    public SlotType SlotType { get; set; }

    public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
    {
      return primitiveVisitor.Visit(this);
    }

    /// <summary>
    /// Reports only Length, as in "Slot with Length:40", and leaves width and radius out.
    /// </summary>
    public override string ToString()
    {
      return $"Slot with Length:{Length}";
    }
  }
}
