/*
 * Paraboloid entity that stores length, K, angular start and span, and wall thickness as plain
 * values.
 */
namespace GARSALIA.Graphics
{
  internal class GraphicsParaboloidTestDouble : GraphicsEntityTestDouble, IGraphicsParaboloid
  {
    public double Length { get; set; }

    public double K { get; set; }

    public double ThetaStart { get; set; }

    public double ThetaSpan { get; set; }

    public double WallThickness { get; set; }
  }
}
