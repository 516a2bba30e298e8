/*
 * Circle entity whose only addition over the base entity is a stored radius.
 */
namespace GARSALIA.Graphics
{
  internal class GraphicsCircleTestDouble : GraphicsEntityTestDouble, IGraphicsCircle
  {
    public double Radius { get; set; }
  }
}
