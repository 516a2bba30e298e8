/*
 * Torus entity that stores major and minor radius values as assigned.
 */
namespace GARSALIA.Graphics
{
  internal class GraphicsTorusTestDouble : GraphicsEntityTestDouble, IGraphicsTorus
  {
    public double MajorRadius { get; set; }
    public double MinorRadius { get; set; }
  }
}
