/*
 * Drags one endpoint of a line item instead of moving whole items, and FirstPoint picks whether
 * the start or the end point follows the mouse. The base threshold logic decides when dragging
 * begins. Here the start also saves the line's points, each delta places the chosen endpoint at
 * the mouse, and the end fixes the bounding box and pushes one point-move command.
 */
using System.Windows;
using System.Windows.Input;
using UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels;
using UI.Reporting.Wpf.Helpers;

namespace UI.Reporting.Wpf.Thumbs
{
    public class MovePointThumb : DrawingItemThumb
    {
        public  static readonly DependencyProperty FirstPointProperty = DependencyProperty.Register(nameof(FirstPoint), typeof(bool), typeof(MovePointThumb), new PropertyMetadata(false));
        public bool FirstPoint
        {
            get { return (bool)GetValue(FirstPointProperty); }
            set { SetValue(FirstPointProperty, value); }
        }

        public MovePointThumb()
        {
        }

        protected override void OnDragStarted()
        {
            base.OnDragStarted();
            (((designerItem?.Content as FrameworkElement)?.DataContext) as LineAnnotationViewModel)?.SavePointsForCommand();
        }

        protected override void OnDragDelta(Point dragDelta)
        {
            base.OnDragDelta(dragDelta);

            var line = designerItem as LineItemWrapper;

            if (line != null)
            {
                // The delta value is ignored; the endpoint is set to the absolute mouse position
                // in the item's own coordinates.
                var mousePosition = Mouse.GetPosition(designerItem);

                if (FirstPoint)
                {
                    line.X1 = mousePosition.X;
                    line.Y1 = mousePosition.Y;
                }
                else
                {
                    line.X2 = mousePosition.X;
                    line.Y2 = mousePosition.Y;
                }
            }
        }

        /// <summary>
        /// The base is not called here, so a point drag never triggers OnPositionChanged or
        /// MoveMany.
        /// </summary>
        protected override void OnDragEnded()
        {
            (designerItem as LineItemWrapper)?.AdjustBoundingBoxForPoints();
            (((designerItem?.Content as FrameworkElement)?.DataContext) as LineAnnotationViewModel)?.AddPointMoveCommandToStack();
        }
    }
}
