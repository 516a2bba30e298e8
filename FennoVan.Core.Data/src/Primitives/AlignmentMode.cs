/*
 * How AlignmentConstraint relates its primitives, where Parallel is the default.
 */
namespace FennoVan.Core.Data.Primitives
{
  public enum AlignmentMode
  {
    Parallel,

    Coaxial
  }
}
