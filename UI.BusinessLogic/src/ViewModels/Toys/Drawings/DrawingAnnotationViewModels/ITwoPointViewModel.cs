/*
 * Settable coordinates of two points, (X1, Y1) and (X2, Y2), plus an untyped PointsChangedTrigger
 * object.
 */
namespace UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels
{
    public interface ITwoPointViewModel
    {
        double X1 { get; set; }
        double Y1 { get; set; }
        double X2 { get; set; }
        double Y2 { get; set; }

        object PointsChangedTrigger { get; set; }
    }
}
