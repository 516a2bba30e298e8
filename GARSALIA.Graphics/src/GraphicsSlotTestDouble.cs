/*
 * Slot entity that stores a shape, length and width; the constructor sets the shape to
 * SlotShape.Round.
 */
namespace GARSALIA.Graphics
{
  internal class GraphicsSlotTestDouble : GraphicsEntityTestDouble, IGraphicsSlot
  {
    public SlotShape Shape { get; set; }
    public double Length { get; set; }
    public double Width { get; set; }

    public GraphicsSlotTestDouble()
    {
      this.Shape = SlotShape.Round;
    }
  }
}
