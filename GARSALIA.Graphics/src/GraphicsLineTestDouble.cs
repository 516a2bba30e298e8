/*
 * Line entity that holds a length, an arrow flag for each end and a pixel thickness, none of them
 * validated.
 */
namespace GARSALIA.Graphics
{
  internal class GraphicsLineTestDouble : GraphicsEntityTestDouble, IGraphicsLine
  {
    public double Length { get; set; }
    public bool DrawArrowAtStart { get; set; }
    public bool DrawArrowAtEnd { get; set; }
    public double LineThicknessInPixels { get; set; }
  }
}
