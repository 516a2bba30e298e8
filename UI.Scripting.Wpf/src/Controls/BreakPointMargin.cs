using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using UI.Scripting.Wpf.Models;
using UI.Scripting.Wpf.Services;

// The editor's margin in the editor add-in namespace MainScriptingView imports it from.
namespace ICSharpCode.AvalonEdit.AddIn
{
    /// <summary>
    /// The breakpoint margin left of the script: a dot on every line whose breakpoint is set, a
    /// click on a line sets or clears its breakpoint (lines that can run only).
    /// </summary>
    public class BreakPointMargin : FrameworkElement
    {
        private const double Width16 = 16;
        private readonly BreakpointMarkerService _service;

        public BreakPointMargin(BreakpointMarkerService service)
        {
            _service = service;
            _service.Markers.CollectionChanged += (s, e) => InvalidateVisual();
        }

        private Rendering.TextView TextView => (_service.Editor as TextEditor)?.TextArea.TextView;

        protected override Size MeasureOverride(Size availableSize) => new Size(Width16, 0);

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Transparent fill, so clicks anywhere on the margin reach it.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            var textView = TextView;
            if (textView == null)
                return;
            foreach (var marker in _service.Markers.OfType<BreakpointMarker>().Where(m => m.IsSet))
            {
                var y = textView.GetVisualTopByDocumentLine(marker.LineNumber + 1) - textView.VerticalOffset + textView.DefaultLineHeight / 2;
                drawingContext.DrawEllipse(Brushes.Red, null, new Point(Width16 / 2, y), 6, 6);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            var textView = TextView;
            if (textView == null)
                return;
            var line = (int)((e.GetPosition(this).Y + textView.VerticalOffset) / textView.DefaultLineHeight);
            var marker = _service.Markers.OfType<BreakpointMarker>().FirstOrDefault(m => m.LineNumber == line);
            if (marker == null)
                return;
            marker.OnClick.Execute(null);
            InvalidateVisual();
            e.Handled = true;
        }
    }
}
