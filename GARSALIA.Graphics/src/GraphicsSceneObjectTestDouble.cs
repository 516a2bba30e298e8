/*
 * Scene object entity that holds an untyped data object and a color override flag.
 */
namespace GARSALIA.Graphics
{
  internal class GraphicsSceneObjectTestDouble : GraphicsEntityTestDouble, IGraphicsSceneObject
  {
    public object Data { get; set; }
    public bool OverrideColorRGB { get; set; }
  }
}
