/*
 * Sphere primitive sized by Radius; it sets no VisibilityStyle, which FaceReflector sets to
 * SolidLine.
 */
using System;

using FennoVan.Core.Data.Interfaces;

using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Primitives
{
  [Serializable]
  public class Sphere : Primitive, IPointPrimitive
  {
    public double Radius { get; set; }

    public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
    {
      return primitiveVisitor.Visit(this);
    }

    /// <summary>
    /// For Radius 5 this gives "Sphere with Radius:5".
    /// </summary>
    public override string ToString()
    {
      return $"Sphere with Radius:{Radius}";
    }
  }
}
