/*
 * Poly-cylinder entity that holds point, radius and color lists plus a lighting flag. The lists
 * stay null until assigned and are never checked against each other.
 */
using System.Collections.Generic;
using System.Drawing;

using GARSALIA.Core;

namespace GARSALIA.Graphics
{
  internal class GraphicsPolyCylinderTestDouble : GraphicsEntityTestDouble, IGraphicsPolyCylinder
  {
    public IList<NVector> Points { get; set; }
    public IList<double> Radii { get; set; }
    public IList<Color> Colors { get; set; }
    public bool EnableLighting { get; set; }
  }
}
