/*
 * Cone entity that stores length, angle, angular start and span, and wall thickness, with no
 * checks on any value.
 */
namespace GARSALIA.Graphics
{
  internal class GraphicsConeTestDouble : GraphicsEntityTestDouble, IGraphicsCone
  {
    public double Length { get; set; }
    public double Angle { get; set; }
    public double ThetaStart { get; set; }
    public double ThetaSpan { get; set; }

    public double WallThickness { get; set; }
  }
}
