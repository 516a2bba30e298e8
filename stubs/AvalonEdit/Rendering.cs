// Stand-in for AvalonEdit's rendering (ICSharpCode.AvalonEdit.Rendering): the TextView with its background renderers
// and line transformers, and the visual-line types they are handed. Lines have a fixed height; no text is drawn.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Rendering
{
    public enum KnownLayer
    {
        Background,
        Selection,
        Text,
        Caret
    }

    /// <summary>Draws behind the text of a layer.</summary>
    public interface IBackgroundRenderer
    {
        KnownLayer Layer { get; }
        void Draw(TextView textView, DrawingContext drawingContext);
    }

    /// <summary>Changes the elements a visual line is built from (colours, fonts).</summary>
    public interface IVisualLineTransformer
    {
        void Transform(ITextRunConstructionContext context, IList<VisualLineElement> elements);
    }

    public interface ITextRunConstructionContext
    {
        TextDocument Document { get; }
        VisualLine VisualLine { get; }
    }

    public class VisualLine
    {
        public VisualLine(int startOffset)
        {
            StartOffset = startOffset;
        }

        /// <summary>Document offset where the line starts.</summary>
        public int StartOffset { get; }
    }

    public class VisualLineElementTextRunProperties
    {
        public Brush ForegroundBrush { get; private set; }

        public void SetForegroundBrush(Brush brush) => ForegroundBrush = brush;
    }

    public class VisualLineElement
    {
        public VisualLineElement(int relativeTextOffset, int documentLength)
        {
            RelativeTextOffset = relativeTextOffset;
            DocumentLength = documentLength;
        }

        /// <summary>Offset from the start of the visual line.</summary>
        public int RelativeTextOffset { get; }
        public int DocumentLength { get; }
        public VisualLineElementTextRunProperties TextRunProperties { get; } = new VisualLineElementTextRunProperties();
    }

    public class TextView : FrameworkElement
    {
        public TextDocument Document { get; set; }

        public IList<IBackgroundRenderer> BackgroundRenderers { get; } = new ObservableCollection<IBackgroundRenderer>();

        public IList<IVisualLineTransformer> LineTransformers { get; } = new ObservableCollection<IVisualLineTransformer>();

        public double DefaultLineHeight { get; } = 16;

        public double VerticalOffset { get; internal set; }

        /// <summary>The stand-in builds no visual lines, so none is shown.</summary>
        public VisualLine GetVisualLine(int documentLineNumber) => null;

        /// <summary>Top of a 1-based document line, in document coordinates.</summary>
        public double GetVisualTopByDocumentLine(int line) => (line - 1) * DefaultLineHeight;

        public void Redraw() => InvalidateVisual();

        public void Redraw(ISegment segment) => InvalidateVisual();

        protected override void OnRender(DrawingContext drawingContext)
        {
            foreach (var renderer in BackgroundRenderers)
                renderer.Draw(this, drawingContext);
        }
    }
}
