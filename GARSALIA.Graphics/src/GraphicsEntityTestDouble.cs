/*
 * Base class for every entity double in this set. Plain auto-properties hold all the shared entity
 * state. Its behavioral members do nothing, so derived types get an entity that records what is
 * assigned but never draws, moves or checks anything.
 */
using GARSALIA.Core;
using GARSALIA.Geometry;

using System.Drawing;


namespace GARSALIA.Graphics
{
  internal class GraphicsEntityTestDouble : IGraphicsEntity
  {
    public NTransform Frame { get; set; }
    public Color DisplayColor { get; set; }
    public object UserData { get; set; }
    public int UserIndex { get; set; }
    public GeometryBase ExtractedGeom { get; set; }
    public bool Visible { get; set; }
    public bool Highlighted { get; set; }
    public bool Selected { get; set; }
    public bool HitTestable { get; set; }
    public bool Draggable { get; set; }
    public bool Overlay { get; set; }
    public int ZDisplacement { get; set; }
    public bool AlwaysOnTop { get; set; }
    public double AlwaysOnTopDepthRangeNear { get; set; }

    public double AlwaysOnTopDepthRangeFar { get; set; }

    /// <summary>
    /// Always returns true, whatever padding or camera state is passed, including null.
    /// </summary>
    public bool IsCompletelyInView(double horzPaddingWindowUnits, double vertPaddingWindowUnits, CameraState checkAtCameraState = null)
    {
      return true;
    }
    public virtual void Update()
    {

    }
    public virtual void Remove()
    {

    }
  }
}
