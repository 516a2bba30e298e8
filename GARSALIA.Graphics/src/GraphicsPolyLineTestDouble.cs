/*
 * Polyline entity whose point list stays null until a caller assigns one.
 */
using System.Collections.Generic;

using GARSALIA.Core;

namespace GARSALIA.Graphics
{
  internal class GraphicsPolyLineTestDouble : GraphicsEntityTestDouble, IGraphicsPolyLine
  {
    public IList<NVector> Points { get; set; }
  }
}
