/*
 * Holds a single drawing graphics event value, PositionChanged.
 */
namespace UI.BusinessLogic.ViewModels.Toys.Drawings
{
    public enum DrawingGraphicsEvent
    {
        PositionChanged
    }
}
