/*
 * Mutable left, top, right and bottom edge values; the parameterless constructor leaves all four
 * at zero.
 */
namespace UI.Interfaces.UI;
public class Thickness
{
	public Thickness() { }

	public Thickness(double left, double top, double right, double bottom)
	{
		Top = top;
		Left = left;
		Right = right;
		Bottom = bottom;
	}

	public double Left { get; set; }
	public double Top { get; set; }
	public double Right { get; set; }
	public double Bottom { get; set; }
}
