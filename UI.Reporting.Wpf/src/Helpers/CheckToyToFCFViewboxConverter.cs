using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UI.BusinessLogic.Bindables.Components;

namespace UI.Reporting.Wpf.Helpers
{
    /// <summary>
    /// Draws a GDT check's feature control frame (its first line, and the second line of a
    /// two-tier frame) as framed text in a Viewbox, in the brush the resource key names.
    /// </summary>
    public static class CheckToyToFCFViewboxConverter
    {
        public static Viewbox GetFeatureControlFrameViewbox(GDTViewModel gdtViewModel, string foregroundBrushKey)
        {
            var fcf = gdtViewModel?.FCF;
            var brush = Application.Current?.TryFindResource(foregroundBrushKey) as Brush ?? Brushes.Black;
            var lines = new StackPanel();
            foreach (var line in new[] { fcf?.FirstLine?.ToString(), fcf?.TwoTiered == true ? fcf.SecondLine?.ToString() : null })
            {
                if (string.IsNullOrEmpty(line))
                    continue;
                var text = new TextBlock { Text = line, Foreground = brush, Margin = new Thickness(3, 0, 3, 0) };
                lines.Children.Add(fcf.UseFeatureControlFrame ? new Border { Child = text, BorderBrush = brush, BorderThickness = new Thickness(1) } : text);
            }
            return new Viewbox { Child = lines, Stretch = Stretch.Uniform, HorizontalAlignment = HorizontalAlignment.Left };
        }
    }
}
