/*
 * Cylinder entity that stores a length and a radius without validating either.
 */
namespace GARSALIA.Graphics
{
  internal class GraphicsCylinderTestDouble : GraphicsEntityTestDouble, IGraphicsCylinder
  {
    public double Length { get; set; }
    public double Radius { get; set; }
  }
}
