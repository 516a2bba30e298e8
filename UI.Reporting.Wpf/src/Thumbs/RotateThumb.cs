/*
 * Rotates a designer item about its render transform origin by following the mouse around that
 * point on the canvas. At drag start it records the centre in canvas coordinates, the vector from
 * the centre to the mouse, and the current angle. It installs a zero RotateTransform when the item
 * has none. Each drag delta then sets the angle to the start angle plus the turn since then,
 * rounded to whole degrees. The delta argument is not used; the live mouse position is.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace UI.Reporting.Wpf.Thumbs
{
    public class RotateThumb : DrawingItemThumb
    {
        private double initialAngle;
        private Vector startVector;
        private Point centerPoint;

        public RotateThumb()
        {
            ToolTip = Localization.Strings.Rotate_around_the_center_of_the_selected_item;
        }

        protected override void OnDragStarted()
        {
            base.OnDragStarted();

            if (canvas != null)
            {
                centerPoint = designerItem.TranslatePoint(
                    new Point(designerItem.ActualWidth * designerItem.RenderTransformOrigin.X,
                              designerItem.ActualHeight * designerItem.RenderTransformOrigin.Y),
                canvas);

                if (designerItem.ActualWidth == double.NaN || designerItem.ActualHeight == double.NaN)
                    return;

                Point startPoint = Mouse.GetPosition(canvas);
                startVector = Point.Subtract(startPoint, centerPoint);

                rotateTransform = designerItem.RenderTransform as RotateTransform;
                if (rotateTransform == null)
                {
                    // Any other render transform on the item is replaced, and the drag deltas rely
                    // on a RotateTransform being present.
                    designerItem.RenderTransform = new RotateTransform(0);
                    initialAngle = 0;
                }
                else
                {
                    initialAngle = rotateTransform.Angle;
                }
            }
        }

        protected override void OnDragDelta(Point dragDelta)
        {
            if (designerItem != null && canvas != null)
            {
                Point newPoint = Mouse.GetPosition(canvas);

                Vector deltaVector = Point.Subtract(newPoint, centerPoint);

                // This is the signed angle in degrees from the start vector, with the y axis
                // pointing down. If the mouse moves from right of the centre to directly below it,
                // the angle is 90, so an item at 30 goes to 120 and turns clockwise on screen.
                double angle = Vector.AngleBetween(startVector, deltaVector);

                RotateTransform rt = designerItem.RenderTransform as RotateTransform;
                rt.Angle = initialAngle + Math.Round(angle, 0);
                designerItem.InvalidateMeasure();
            }
        }
    }
}
