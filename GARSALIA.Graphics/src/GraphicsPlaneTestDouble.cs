/*
 * Plane entity that stores a size and a list of bounding points.
 */
using System.Collections.Generic;
using System.Drawing;

using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.Graphics
{
  internal class GraphicsPlaneTestDouble : GraphicsEntityTestDouble, IGraphicsPlane
  {
    public List<NVector> BoundingPoints { get; set; }
    public double Size { get; set; }

    public GraphicsPlaneTestDouble()
    {
      // The list starts empty so callers can add points at once; assigning the property replaces
      // it.
      this.BoundingPoints = new List<NVector>();
    }
  }
}
