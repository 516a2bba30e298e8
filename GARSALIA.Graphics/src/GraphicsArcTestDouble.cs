/*
 * Arc entity that only records its radius, start and end angles and arrow flag as they are set.
 */
namespace GARSALIA.Graphics
{
  internal class GraphicsArcTestDouble : GraphicsEntityTestDouble, IGraphicsArc
  {
    public double Radius { get; set; }
    public double AngleStart { get; set; }
    public double AngleEnd { get; set; }
    public bool DrawArrows { get; set; }
  }
}
