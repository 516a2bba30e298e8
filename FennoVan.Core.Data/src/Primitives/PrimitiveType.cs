/*
 * Kinds of primitive; Primitive.Type defaults to Actual, not to the zero member.
 */
namespace FennoVan.Core.Data.Primitives
{
  public enum PrimitiveType
  {
    Nominal,
    Actual,
    Point,
    Unspecified
  }
}
