/*
 * Kinds of feature constraint: none, thin or thick.
 */
namespace FennoVan.Core.Data.Features.Constraints
{
  public enum ConstraintType
  {
    None = 0,
    Thin = 1,
    Thick = 2
  }
}
