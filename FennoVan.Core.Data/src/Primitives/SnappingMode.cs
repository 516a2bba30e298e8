/*
 * Snapping modes, where Point is 0, while SnappingFrame starts at Frame.
 */
namespace FennoVan.Core.Data.Primitives
{
  public enum SnappingMode
  {
    Point,
    Normal,
    Frame,
    Offset,
    AbsoluteSnappingPoint,
    SnapUp
  }
}
