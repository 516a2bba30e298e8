/*
 * Keeps a Canvas's children in step with a list of drawing item view models assigned through the
 * Children attached property. When a new list arrives, OnChildrenChanged matches existing views to
 * view models by DataContext. It creates views for unmatched view models through AddToCanvas and
 * rebuilds table content flagged NeedsRedraw. It then removes and disposes views whose view model
 * is gone and finally runs FirstWrapProcessing on all wrappers. The ReadOnly attached property
 * must hold a bool before any item is added, because AddToCanvas and ReplaceTableContent unbox it
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Reporting.Wpf.Views;
using UI.WpfCore.CoreLogic;

namespace UI.Reporting.Wpf.Helpers
{
    /// <summary>
    /// DrawingItemCanvas
    /// </summary>
    public class DrawingItemCanvas : System.Windows.Interactivity.Behavior<Canvas>
    {
        #region Dependency Properties


        /// <summary>
        /// ReadOnly Dependency Property
        /// </summary>
        public static readonly DependencyProperty ReadOnlyProperty =
            DependencyProperty.RegisterAttached("ReadOnly", typeof(object), typeof(DrawingItemCanvas), new PropertyMetadata(null, OnReadOnlyChanged));

        /// <summary>
        /// Sets the value of the ReadOnly property
        /// </summary>
        public static void SetReadOnly(DependencyObject element, object value)
        {
            element.SetValue(ReadOnlyProperty, value);
        }

        /// <summary>
        /// Gets the value of the ReadOnly property
        /// </summary>
        public static object GetReadOnly(DependencyObject element)
        {
            return element.GetValue(ReadOnlyProperty);
        }

        private static void OnReadOnlyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Children Dependency Property
        /// </summary>
        public static readonly DependencyProperty ChildrenProperty =
            DependencyProperty.RegisterAttached("Children", typeof(object), typeof(DrawingItemCanvas), new PropertyMetadata(null, OnChildrenChanged));

        /// <summary>
        /// Sets the value of the Children property
        /// </summary>
        public static void SetChildren(DependencyObject element, object value)
        {
            element.SetValue(ChildrenProperty, value);
        }

        /// <summary>
        /// Gets the value of the Children property
        /// </summary>
        public static object GetChildren(DependencyObject element)
        {
            return element.GetValue(ChildrenProperty);
        }

        /// <summary>
        /// WPF calls this only when the Children value changes, so assigning the same list instance
        /// again does not resynchronise the canvas.
        /// </summary>
        private static void OnChildrenChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            // Targets that are not a Canvas and values that are not a view model list, including
            // null, leave the canvas untouched.
            if (dependencyObject is not Canvas canvas ||
                args.NewValue is not IList<DrawingItemBaseToyViewModel> toys)
                return;

            // The snapshot is materialised so that removing elements from canvas.Children later
            // does not disturb enumeration; elements whose DataContext is not a drawing item view
            // model get a null ViewModel.
            var itemsInCanvas =
                canvas.Children.OfType<FrameworkElement>().Where(f => f.DataContext != null).
                    Select(c => new { Element = c, ViewModel = c.DataContext as DrawingItemBaseToyViewModel }).ToList();

            // Despite its name, this collects view models that already have a view and are kept;
            // everything else in the snapshot is removed below.
            List<DrawingItemBaseToyViewModel> addedToys = new();
            foreach (DrawingItemBaseToyViewModel vm in toys)
            {
                if (vm != null)
                {
                    // Matching is by reference, so a view model with no view in the snapshot gets
                    // a new one.
                    if (itemsInCanvas.FirstOrDefault(c => c.ViewModel == vm) == null)
                    {
                        AddToCanvas(vm, canvas);
                    }
                    else
                    {
                        addedToys.Add(vm);
                        // An existing table view is refreshed in place rather than recreated, and
                        // only when its view model asks for it.
                        if (vm is DrawingTableToyViewModel tableVm && tableVm.NeedsRedraw)
                        {
                            ReplaceTableContent(tableVm, canvas);
                        }
                    }
                }
            }

            // Except also drops duplicates, so a view model with several elements is visited once
            // and the inner loop removes all of them; views just created by AddToCanvas are not in
            // the snapshot and stay.
            foreach (DrawingItemBaseToyViewModel removedVm in
                itemsInCanvas.Select(c => c.ViewModel).Except(addedToys).ToList())
            {
                if (removedVm != null)
                {
                    // Remove from selection BEFORE removing from canvas - otherwise the drawingitemview might get disposed / detached,
                    // which then doesn't happen anymore
                    canvas.FindAncestor<DrawingWindowView>()?.ViewModel?.SelectionManager?.RemoveFromSelection(removedVm);
                }

                // The element matching removedVm by reference is removed; when removedVm is null,
                // this also removes every element whose DataContext is not a drawing item view
                // model.
                foreach (var content in
                    itemsInCanvas.Where(c => c.ViewModel == removedVm))
                {
                    canvas.Children.Remove(content.Element);

                    // Disposal looks through the wrapper to its content: a scaled wrapper holds a
                    // Viewbox, whose child is disposed; otherwise the content, or the element
                    // itself when it is not a wrapper, is disposed if disposable.
                    object wrapper = content.Element;
                    if (wrapper is DrawingItemWrapper drawItemWrapper)
                    {
                        wrapper = drawItemWrapper.Content;
                    }
                    Viewbox contentView = wrapper as Viewbox;

                    if (contentView != null)
                    {
                        (contentView.Child as IDisposable)?.Dispose();
                    }
                    else
                    {
                        (wrapper as IDisposable)?.Dispose();
                    }
                }
            }
            // Runs after additions and removals so newly added wrappers flagged FirstWrap are
            // sized in the same pass.
            FirstWrapProcessing(canvas);
        }

        private static void AddToCanvas(DrawingItemBaseToyViewModel toyVm, Canvas canvas)
        {
            // Without a DrawingView ancestor nothing is added, and the view model stays unmatched
            // until the next list change.
            if (canvas.FindAncestor<DrawingView>() is not {} viewer)
                return;

            bool isReadOnly = (bool)GetReadOnly(canvas);

            // The factory can return several elements for one view model; each is added
            // separately.
            var items = DrawingItemViewFactory.Factory(toyVm, viewer.ViewModel, isReadOnly);

            //Take displayfactor from parent
            DrawingToyViewModel? parentView = toyVm.GetDrawingToyViewModel();
            // Copies the parent drawing's DisplayFactor so the item renders at the same scale as
            // its drawing.
            if (parentView != null)
            {
                toyVm.DisplayFactor = parentView.DisplayFactor;
            }

            foreach (FrameworkElement frameworkElement in items)
            {
                // When the window substitutes a temporary item for this element, the element is
                // not added to the canvas.
                if (canvas.FindAncestor<DrawingWindowView>()?.SubstituteTemporaryItem(frameworkElement as ContentControl) == true)
                    continue;

                canvas.Children.Add(frameworkElement);

                if (frameworkElement is not DrawingItemWrapper dw)
                    continue;

                // Read-only items are notified at once; editable items get Selectable from the
                // window, false when no window is found, and DrawingItemWrapper copies it on
                // Loaded.
                if (isReadOnly)
                {
                    dw.ToyViewModel.OnLoadedToView();
                }
                else
                {
                    dw.ToyViewModel.Selectable = canvas.FindAncestor<DrawingWindowView>()?.ViewModel.IsSelectionEnabled ?? false;
                }
            }
        }

        /// <summary>
        /// Replaces the content of the table wrapper if it was found in the canvas
        /// </summary>
        private static void ReplaceTableContent(DrawingTableToyViewModel tableToyVm, Canvas canvas)
        {
            if (canvas.FindAncestor<DrawingView>() is not {} viewer)
                return;

            //The existing table wrapper could already have numbers inside that would be lost with new wrapper
            //so we check for wrapper and then replace the content
            var dtWrapper = canvas.Children.OfType<DrawingTableItemWrapper>().FirstOrDefault(d => d.DataContext == tableToyVm);
            // A full new wrapper is built only to take its content; the cast below expects that
            // content to be a Viewbox, as SetContent produces when Scale is set.
            var newWrapper = DrawingItemViewFactory.Factory(tableToyVm, viewer.ViewModel, (bool)GetReadOnly(canvas)).FirstOrDefault() as DrawingItemWrapper;

            if (dtWrapper != null && newWrapper != null)
            {
                //Fit it once to the canvas, then update the wrapper
                UIElement child = ((Viewbox)newWrapper.Content).Child;
                // Measuring with unbounded space yields the content's natural size.
                child.Measure(new Size(double.MaxValue, double.MaxValue));
                Size size = child.DesiredSize;

                //Keep proportions
                double proportion = size.Width / size.Height;
                // Width is kept and height follows the natural aspect ratio: natural 300 by 150
                // gives proportion 2, so a width of 400 sets height to 200.
                tableToyVm.Height = tableToyVm.Width / proportion;

                dtWrapper.Content = newWrapper.Content;
            }
            // The flag is cleared even when no existing wrapper was found, so the redraw is not
            // attempted again.
            tableToyVm.NeedsRedraw = false;
        }

        /// <summary>
        /// Checks if there are FirstWrap properties present
        /// </summary>
        private static void FirstWrapProcessing(Canvas canvas)
        {
            // Collects wrappers whose view model is still flagged FirstWrap, across the whole
            // canvas.
            var result = canvas.Children.OfType<DrawingItemWrapper>().Where(d => d.DataContext is DrawingItemBaseToyViewModel vm && vm.FirstWrap).ToList();
            var win = canvas.FindAncestor<DrawingWindowView>();
            // Edit mode is disabled once, only when at least one wrapper needs first-wrap
            // handling.
            if (result.Any())
            {
                //disable edit mode, since it can produce strange results when moving/resizing the interface
                win?.ViewModel?.DisableEditMode();

                foreach (DrawingItemWrapper wrapper in result)
                {
                    if (wrapper.DataContext is DrawingItemBaseToyViewModel vm)
                    {
                        // Clearing the flag first keeps later FirstWrapProcessing passes from
                        // handling the same item again.
                        vm.FirstWrap = false;
                        vm.OnPositionChanged(false);
                        vm.OnFirstWrap();
                    }
                    // Scaled wrappers are sized to their content's natural size, measured with
                    // unbounded space.
                    if (wrapper.Scale)
                    {
                        if (wrapper.Content is Viewbox viewbox && viewbox.Child is UIElement uiElement)
                        {
                            uiElement.Measure(new Size(double.MaxValue, double.MaxValue));

                            wrapper.Width = uiElement.DesiredSize.Width;
                            wrapper.Height = uiElement.DesiredSize.Height;

                        }
                    }
                }
            }
        }

        #endregion
    }
}
