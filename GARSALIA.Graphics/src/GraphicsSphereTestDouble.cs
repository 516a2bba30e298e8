/*
 * Sphere entity that adds only a radius, stored as assigned.
 */
namespace GARSALIA.Graphics
{
  internal class GraphicsSphereTestDouble : GraphicsEntityTestDouble, IGraphicsSphere
  {
    public double Radius { get; set; }
  }
}
