namespace UI.Reporting.Wpf.Helpers
{
    using System.Linq;
    using System.Windows;
    using BusinessLogic.Commands;
    using BusinessLogic.ViewModels.Toys.Drawings;
    using GARSALIA.Data.Metrology;
    using Telerik.Windows.DragDrop.Behaviors;
    using ViewModels;

    /// <summary>
    /// Defines the <see cref="LayersViewDragDropBehavior" />
    /// </summary>
    internal class LayersViewDragDropBehavior : ListBoxDragDropBehavior
    {
        /// <summary>
        /// Defines the DrawingViewModelProperty.
        /// </summary>
        public static readonly DependencyProperty DrawingViewModelProperty = DependencyProperty.RegisterAttached("DrawingViewModel", typeof(DrawingViewModel), typeof(LayersViewDragDropBehavior));

        /// <summary>
        /// Defines the DropIndicatorProviderProperty.
        /// </summary>
        public static readonly DependencyProperty DropIndicatorProviderProperty = DependencyProperty.RegisterAttached("DropIndicatorProvider", typeof(LayersViewDropIndicatorProvider), typeof(LayersViewDragDropBehavior));

        /// <summary>
        /// The SetDrawingViewModel.
        /// </summary>
        /// <param name="element">The element<see cref="DependencyObject"/>.</param>
        /// <param name="value">The value<see cref="object"/>.</param>
        public static void SetDrawingViewModel(DependencyObject element, object value)
        {
            element.SetValue(DrawingViewModelProperty, value);
        }

        /// <summary>
        /// The GetDrawingViewModel.
        /// </summary>
        /// <param name="element">The element<see cref="DependencyObject"/>.</param>
        /// <returns>The <see cref="DrawingViewModel"/>.</returns>
        public static DrawingViewModel GetDrawingViewModel(DependencyObject element)
        {
            return (DrawingViewModel)element.GetValue(DrawingViewModelProperty);
        }

        /// <summary>
        /// The SetDropIndicatorProvider.
        /// </summary>
        /// <param name="element">The element<see cref="DependencyObject"/>.</param>
        /// <param name="value">The value<see cref="object"/>.</param>
        public static void SetDropIndicatorProvider(DependencyObject element, object value)
        {
            element.SetValue(DropIndicatorProviderProperty, value);
        }

        /// <summary>
        /// The GetDropIndicatorProvider.
        /// </summary>
        /// <param name="element">The element<see cref="DependencyObject"/>.</param>
        /// <returns>The <see cref="LayersViewDropIndicatorProvider"/>.</returns>
        public static LayersViewDropIndicatorProvider GetDropIndicatorProvider(DependencyObject element)
        {
            return (LayersViewDropIndicatorProvider)element.GetValue(DropIndicatorProviderProperty);
        }

        /// <summary>
        /// The CanDrop.
        /// </summary>
        /// <param name="state">The state<see cref="DragDropState"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool CanDrop(DragDropState state)
        {
            // Only reordering inside the same list is accepted. The drop line is shown for that
            // case and hidden for drops from elsewhere.
            if (state.IsSameControl)
            {
                // This needs a DropIndicatorProvider attached to the behavior and needs
                // CreateDropVisual to have run already. Otherwise this line throws a null
                // reference.
                var provider = GetDropIndicatorProvider(this);
                provider.CurrentDropVisual.Visibility = Visibility.Visible;
                return true;
            }
            else
            {
                var provider = GetDropIndicatorProvider(this);
                provider.CurrentDropVisual.Visibility = Visibility.Collapsed;
            }

            return false;
        }

        /// <summary>
        /// The Drop.
        /// </summary>
        /// <param name="state">The state<see cref="DragDropState"/>.</param>
        public override void Drop(DragDropState state)
        {
            if (state == null || !state.IsSameControl)
            {
                return;
            }

            // InsertIndex is the list position where the items were dropped. It is passed on to
            // the command unchanged.
            var index = state.InsertIndex;

            // Dragged items that are not drawing items are ignored. The command receives their
            // underlying toys, not the view models.
            var items = state.DraggedItems?.OfType<DrawingItemBaseToyViewModel>().Select(v => v.Toy).ToList();
            // This guard only covers a null DraggedItems. A list that filters down to empty is
            // still passed to the command.
            if (items == null)
            {
                return;
            }

            var drawingViewModel = GetDrawingViewModel(this);
            // The command is built against the attached DrawingViewModel, which must be set on the
            // behavior.
            new MoveDrawingItemToLayerCommand(drawingViewModel.Toy, items, index, drawingViewModel.Facade).Run();
        }

        /// <summary>
        /// The DragDropCompleted.
        /// </summary>
        /// <param name="state">The state<see cref="DragDropState"/>.</param>
        public override void DragDropCompleted(DragDropState state)
        {
        }
    }
}
