/*
 * Four motion kinds, numbered 0 to 3 in declaration order.
 */
namespace FennoVan.Backend.Common.Robots
{
  public enum MotionType
  {
    Lin,
    Joint,
    Circ,
    Spl
  }
}
