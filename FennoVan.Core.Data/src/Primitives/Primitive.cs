/*
 * Abstract base of every primitive: a visual item with a type, collision, inside and normal flags,
 * and a visitor entry point.
 */
using System;

using FennoVan.Core.Data.Interfaces;

using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Primitives
{
  [Serializable]
  public abstract class Primitive : VisualItem
  {
    protected Primitive()
    {
    }

    /// <summary>
    /// New primitives start as Actual, not Nominal.
    /// </summary>
    public PrimitiveType Type { get; set; } = PrimitiveType.Actual;

    public bool IgnoreForCollisions { get; set; }

    public bool IsInside { get; set; }

    public bool ShowNormal { get; set; }
    public abstract TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor);
  }
}
