using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using UI.Reporting.Wpf.Helpers;
using UI.Reporting.Wpf.ViewModels;

namespace UI.Reporting.Wpf.Views
{
    /// <summary>
    /// Shows one drawing page: a white canvas of the page size, scaled by the drawing's display
    /// factor, whose children are made from the drawing items by DrawingItemCanvas.
    /// </summary>
    public class DrawingView : UserControl
    {
        public DrawingView()
        {
            RawArea = new Canvas { Background = Brushes.White, ClipToBounds = true, ContextMenu = new ContextMenu() };
            RawArea.SetBinding(WidthProperty, new Binding("ViewModel.PageWidth"));
            RawArea.SetBinding(HeightProperty, new Binding("ViewModel.PageHeight"));
            RawArea.SetBinding(DrawingItemCanvas.ReadOnlyProperty, new Binding("ViewModel.ReadOnly"));
            RawArea.SetBinding(DrawingItemCanvas.ChildrenProperty, new Binding(nameof(DrawingViewModel.DrawingItems)));
            var scale = new ScaleTransform();
            BindingOperations.SetBinding(scale, ScaleTransform.ScaleXProperty, new Binding("ViewModel.DisplayFactor") { FallbackValue = 1.0 });
            BindingOperations.SetBinding(scale, ScaleTransform.ScaleYProperty, new Binding("ViewModel.DisplayFactor") { FallbackValue = 1.0 });
            Content = new Border { Child = RawArea, LayoutTransform = scale };
        }

        public DrawingView(DrawingViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }

        /// <summary>The canvas the item views are placed on.</summary>
        public Canvas RawArea { get; }

        public DrawingViewModel ViewModel => DataContext as DrawingViewModel;

        /// <summary>Lets the item views go (their graphics panes can then be used elsewhere).</summary>
        public void Cleanup()
        {
            foreach (var child in RawArea.Children.OfType<ContentControl>().Select(c => c.Content).ToList())
            {
                ((child as Viewbox)?.Child as IDisposable ?? child as IDisposable)?.Dispose();
            }
            RawArea.Children.Clear();
            ViewModel?.Dispose();
        }
    }

    /// <summary>The scroll viewer around the drawing page in the drawing window.</summary>
    public class DrawingScrollViewer : ScrollViewer
    {
    }
}
