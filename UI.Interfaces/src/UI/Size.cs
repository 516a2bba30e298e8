/*
 * Mutable width and height pair; as a struct it is copied on assignment.
 */
namespace UI.Interfaces.UI;
public struct Size
{
	public Size(double width, double height)
	{
		Width = width;
		Height = height;
	}

	public double Width { get; set; }
	public double Height { get; set; }
}
