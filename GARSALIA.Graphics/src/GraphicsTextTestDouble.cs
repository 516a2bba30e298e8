/*
 * Text entity that stores content, font, size with its units, alignment and background settings.
 * Nothing checks these values or renders the text.
 */
using System.Drawing;
using GARSALIA.Core;

namespace GARSALIA.Graphics
{
  internal class GraphicsTextTestDouble : GraphicsEntityTestDouble, IGraphicsText
  {
    public string Text { get; set; }
    public string Font { get; set; }
    public double Size { get; set; }
    public TextSizeUnits SizeUnits { get; set; }
    public TextAlignmentType Alignment { get; set; }
    public bool Background { get; set; }
    public Color BackgroundColor { get; set; }
  }
}
