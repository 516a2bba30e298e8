using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using UI.Scripting.Wpf.Models;
using UI.Settings;

namespace UI.Scripting.Wpf.Services
{
    /// <summary>
    /// Keeps the text markers of a document and shows them in the editor: a marker's background is
    /// drawn behind its lines, its foreground colours the text it covers. A marker asks for a redraw
    /// whenever it changes; without an editor that is a no-op.
    /// </summary>
    public class TextMarkerService<T> : ITextMarkerService, IBackgroundRenderer, IVisualLineTransformer
        where T : class, ITextMarker, new()
    {
        public SafeObservableCollection<ITextMarker> Markers { get; } = new SafeObservableCollection<ITextMarker>();

        public IEnumerable<ITextMarker> TextMarkers => Markers;

        public virtual TextDocument Document { get; set; }

        public object Editor { get; set; }

        public T Create(int startOffset, int length)
        {
            var marker = new T { StartOffset = startOffset, Length = length };
            marker.Service = this;
            Markers.Add(marker);
            return marker;
        }

        public void Clear()
        {
            foreach (var marker in Markers.ToList())
                Remove(marker);
        }

        public void Remove(ITextMarker marker)
        {
            if (Markers.Remove(marker))
            {
                marker.OnDeleted();
                Redraw(marker);
            }
        }

        public void RemoveAll(Predicate<ITextMarker> predicate)
        {
            foreach (var marker in Markers.Where(m => predicate(m)).ToList())
                Remove(marker);
        }

        public IEnumerable<ITextMarker> GetMarkersAtOffset(int offset) =>
            Markers.Where(m => m.StartOffset <= offset && offset <= m.StartOffset + m.Length).ToList();

        public void Redraw(ISegment segment)
        {
            if (Editor != null)
                RedrawEditor();
        }

        /// <summary>
        /// Kept apart from Redraw so that markers without an editor never touch the control. Markers
        /// change on the script thread too (the debugger's trace callback), so the redraw goes to the
        /// editor's thread.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RedrawEditor()
        {
            if (Editor is TextEditor editor)
                editor.Dispatcher.BeginInvoke(new Action(() => editor.TextArea.TextView.Redraw()));
        }

        public KnownLayer Layer => KnownLayer.Selection;

        public void Draw(TextView textView, DrawingContext drawingContext)
        {
            if (Document == null)
                return;
            foreach (var marker in Markers.Where(m => m.BackgroundColor != null).ToList())
            {
                var brush = ToBrush(marker.BackgroundColor);
                var first = Document.GetLocation(Math.Min(marker.StartOffset, Document.TextLength)).Line;
                var last = Document.GetLocation(Math.Min(marker.StartOffset + Math.Max(0, marker.Length - 1), Document.TextLength)).Line;
                var top = textView.GetVisualTopByDocumentLine(first) - textView.VerticalOffset;
                var height = (last - first + 1) * textView.DefaultLineHeight;
                drawingContext.DrawRectangle(brush, null, new Rect(0, top, textView.ActualWidth, height));
            }
        }

        public void Transform(ITextRunConstructionContext context, IList<VisualLineElement> elements)
        {
            var lineStart = context.VisualLine.StartOffset;
            foreach (var marker in Markers.Where(m => m.ForegroundColor != null).ToList())
            {
                var brush = ToBrush(marker.ForegroundColor);
                foreach (var element in elements)
                {
                    var start = lineStart + element.RelativeTextOffset;
                    if (start < marker.StartOffset + marker.Length && start + element.DocumentLength > marker.StartOffset)
                        element.TextRunProperties.SetForegroundBrush(brush);
                }
            }
        }

        /// <summary>Marker colours are either a brush or a colour.</summary>
        private static Brush ToBrush(object color) =>
            color as Brush ?? (color is Color c ? new SolidColorBrush(c) : null);
    }
}
