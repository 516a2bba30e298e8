/*
 * Auto is 0, so an unset Feature.Geometry is Auto; Box is 1 and the rest count up from there.
 */
namespace FennoVan.Core.Data.Features
{
  public enum GeometryType
  {
    Auto = 0,
    Box,
    Circle,
    Cone,
    Cylinder,
    Ellipse,
    FlangeCircle,
    FlangeSlot,
    Frame,
    HemPoint,
    Hexagon,
    Line,
    Plane,
    Point,
    PolyLine,
    PolySurface,
    Slot,
    Sphere
  }
}
