/*
 * Leader line entity that holds a window-space attach point and has no behavior of its own.
 */
namespace GARSALIA.Graphics
{
  internal class GraphicsCalloutLeaderLineTestDouble : GraphicsEntityTestDouble, IGraphicsCalloutLeaderLine
  {
    public WindowPos WindowAttachPoint { get; set; }
  }
}
