/*
 * Slot shapes, where Square is 0, so an unset Slot.SlotType is Square.
 */
namespace FennoVan.Core.Data.Primitives
{
  public enum SlotType
  {
    Square,
    Round,
    Outer,
    Arc,
    Linear
  }
}
