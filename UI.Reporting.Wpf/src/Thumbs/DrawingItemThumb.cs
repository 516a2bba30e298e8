/*
 * Turns left-button mouse movement over a selected drawing item into a drag with a start
 * threshold, and hands the drag to subclasses through three hooks. Mouse-down resolves the item
 * and its enclosing canvas and resets the threshold state. Each later move with the button held
 * adds to a running total; once that passes the scaled threshold, OnDragStarted runs once and
 * OnDragDelta runs on that move and every later one. Mouse-up calls OnDragEnded only if the
 * threshold was passed, so a plain click never records a move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Reporting.Wpf.Helpers;
using UI.WpfCore.CoreLogic;
using VisualHelpers = UI.WpfCore.CoreLogic.VisualHelpers;

namespace UI.Reporting.Wpf.Thumbs
{
    public abstract class DrawingItemThumb : Thumb
    {
        protected RotateTransform rotateTransform;
        protected ContentControl designerItem;

        /// <summary>
        /// The threshold is divided by the toy's DisplayFactor, so with a factor of 2 the drag
        /// starts once the summed movement exceeds 2.5.
        /// </summary>
        private double deltaThreshold = 5.0;
        private double totalDelta;
        private bool pastThreshold;

        /// <summary>
        /// Snapshot of the selected items taken when a drag starts; it stays null until the first
        /// drag passes the threshold.
        /// </summary>
        protected List<DrawingItemBaseToyViewModel> drawingItems;
        protected Canvas canvas;

        protected DrawingItemThumb()
        {
        }

        private Point lastPoint;

        protected virtual void OnDragStarted()
        {
            BuildDrawingItems();

            // Save positions for command
            foreach (var item in drawingItems)
                item.SavePositionForCommand();
        }

        protected virtual void OnDragDelta(Point dragDelta)
        {
            
        }

        protected virtual void OnDragEnded()
        {
            // A single item gets OnPositionChanged(true), while several are passed together to
            // MoveMany on the drawing ancestor's view model; that call is skipped if the view
            // model is not a DrawingToyViewModel. drawingItems[0] is read in both branches, so the
            // selection must not be empty.
            if (drawingItems.Count() == 1)
                drawingItems[0].OnPositionChanged(true);
            else
                (drawingItems[0].GetToy().FindDrawingAncestor().GetViewModel() as DrawingToyViewModel)?.MoveMany(drawingItems);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            designerItem = DataContext as ContentControl;
            canvas = VisualHelpers.FindAncestor<Canvas>(designerItem);

            totalDelta = 0;
            pastThreshold = false;

            lastPoint = Mouse.GetPosition(canvas);

            if (designerItem != null)
            {
                rotateTransform = designerItem.RenderTransform as RotateTransform;
            }

            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (pastThreshold)
                OnDragEnded();

            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var currentPos = Mouse.GetPosition(canvas);
                var designerItemWrapper = DataContext as DrawingItemWrapper;

                // DataContext must be both the ContentControl captured on mouse-down and a
                // DrawingItemWrapper whose toy is selected; otherwise the move is ignored.
                if (designerItem != null && designerItemWrapper?.ToyViewModel.IsSelected == true)
                {
                    double deltaX = currentPos.X - lastPoint.X;
                    double deltaY = currentPos.Y - lastPoint.Y;

                    // lastPoint advances on every move, so movement made before the threshold is
                    // passed is never forwarded to OnDragDelta.
                    lastPoint = currentPos;
                    
                    var dragDelta = new Point(deltaX, deltaY);

                    // This is a Manhattan sum: moves of (1,1) and then (1,0.5) give totals of 2
                    // and 3.5, which passes a threshold of 2.5 on the second move.
                    totalDelta += (Math.Abs(dragDelta.X) + Math.Abs(dragDelta.Y));

                    if (totalDelta > deltaThreshold / designerItemWrapper.ToyViewModel.DisplayFactor)
                    {
                        if (!pastThreshold)
                        {
                            pastThreshold = true;
                            OnDragStarted();
                        }

                        OnDragDelta(dragDelta);
                    }
                }
            }

            base.OnMouseMove(e);
        }

        private void BuildDrawingItems()
        {
            drawingItems = new List<DrawingItemBaseToyViewModel>();

            // If the canvas children are not a list of drawing-item view models, the selection
            // stays empty.
            var children = DrawingItemCanvas.GetChildren(canvas) as IList<DrawingItemBaseToyViewModel>;
            if (children != null)
                drawingItems.AddRange(children.Where(x => x.IsSelected));
        }
    }
}
