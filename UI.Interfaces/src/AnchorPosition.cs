/*
 * Names nine anchor points on a three-by-three grid, plus Undefined.
 */
namespace UI.Interfaces
{
public enum AnchorPosition
{
	TopLeft,
	TopCenter,
	TopRight,
	MiddleLeft,
	Center,
	MiddleRight,
	BottomLeft,
	BottomCenter,
	BottomRight,
	Undefined
}
}
