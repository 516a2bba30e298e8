/*
 * Mesh entity that discards any mesh passed to SetMesh. It starts with lighting enabled, the
 * default specular type and edges hidden.
 */
using GARSALIA.Core;

namespace GARSALIA.Graphics
{
  internal class GraphicsMeshTestDouble : GraphicsEntityTestDouble, IGraphicsMesh
  {
    public void SetMesh(NMesh mesh)
    {
    }

    public bool EnableLighting { get; set; }
    public SpecularType Specular { get; set; }

    public bool ShowEdges { get; set; } = false;

    public GraphicsMeshTestDouble()
    {
      this.EnableLighting = true;
      this.Specular = SpecularType.Default;
    }
  }
}
