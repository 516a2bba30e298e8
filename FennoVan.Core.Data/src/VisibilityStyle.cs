using System;

namespace FennoVan.Core.Data
{
  /// <summary>
  /// Drawing style for visuals; the order sets the numeric values.
  /// </summary>
  [Serializable]
  public enum VisibilityStyle
  {
    /// <summary>
    /// draw solid and lines
    /// </summary>
    SolidLine,

    /// <summary>
    /// draw solid, edges and lines of the surface
    /// </summary>
    SolidEdgeLine,

    /// <summary>
    /// draw solid and edges of the surface
    /// </summary>
    SolidEdge,

    /// <summary>
    /// draw only edges and lines of the surface
    /// </summary>
    EdgeLine,

    /// <summary>
    /// draw only edges of the surface
    /// </summary>
    Edge,

    /// <summary>
    /// Draws lines only, with no solid or edges.
    /// </summary>
    Line,
    Wireframe,
    Shaded,
    Simple,
    Surface,
    Basic,
    Both,
    TransparentFilled,
    DetailedWithDimensionsAndRenderedAnnotation,
    DiameterDimension
  }
}
