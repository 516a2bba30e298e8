/*
 * Two graphics entity types for CAD content, a single model entity and a whole model. Each keeps
 * its settings as auto-properties on top of the base entity's inert members, so assigning a value
 * changes nothing else.
 */
using System.Collections.Generic;

using GARSALIA.CAD;
using GARSALIA.Geometry;

using System.Drawing;

namespace GARSALIA.Graphics
{
  internal class GraphicsCADModelEntityTestDouble : GraphicsEntityTestDouble, IGraphicsCADModelEntity
  {
    public CADModelEntity EntityInModel { get; set; }
  }
  internal class GraphicsCADModelTestDouble : GraphicsEntityTestDouble, IGraphicsCADModel
  {
    public CADModel CADModel { get; set; }
    public bool SuppressEdges { get; set; }

    public bool OverrideColorRGB { get; set; }
    public bool UseBackFaceColor { get; set; }
    public Color BackFaceColor { get; set; }
    /// <summary>
    /// Null until a caller assigns it; nothing here creates the list.
    /// </summary>
    public IList<Plane> ClippingPlanes { get; set; }
    public bool ShowPMI { get; set; }
  }
}
