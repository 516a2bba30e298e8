/*
 * Point entity that stores a marker type, a size and the units for that size.
 */
namespace GARSALIA.Graphics
{
  internal class GraphicsPointTestDouble : GraphicsEntityTestDouble, IGraphicsPoint
  {
    public PointMarkerType PointMarkerType { get; set; }
    public double PointSize { get; set; }
    public PointSizeUnits PointSizeUnits { get; set; }
  }
}
