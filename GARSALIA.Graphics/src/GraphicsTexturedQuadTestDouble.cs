/*
 * Textured quad entity that stores a size and a texture path string.
 */
namespace GARSALIA.Graphics
{
  internal class GraphicsTexturedQuadTestDouble : GraphicsEntityTestDouble, IGraphicsTexturedQuad
  {
    public double SizeInWorld { get; set; }
    public string TexturePath { get; set; }
  }
}
