/*
 * Ellipse entity that stores major and minor axis values exactly as assigned.
 */
namespace GARSALIA.Graphics
{
  internal class GraphicsEllipseTestDouble : GraphicsEntityTestDouble, IGraphicsEllipse
  {
    public double MajorAxis { get; set; }
    public double MinorAxis { get; set; }
  }
}
