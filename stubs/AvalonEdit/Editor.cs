// Stand-in for AvalonEdit's editor controls (ICSharpCode.AvalonEdit, ICSharpCode.AvalonEdit.Editing): TextEditor,
// TextArea, Caret and options. They hold the document, caret, margins and options; they lay out and draw no text.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit
{
    /// <summary>A 1-based line and column of the view.</summary>
    public struct TextViewPosition
    {
        public TextViewPosition(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; set; }
        public int Column { get; set; }
    }

    public class TextEditorOptions
    {
        public bool HighlightCurrentLine { get; set; }
        public bool HideCursorWhileTyping { get; set; }
        public bool EnableTextDragDrop { get; set; }
        public bool ConvertTabsToSpaces { get; set; }
        public bool ShowColumnRuler { get; set; }
        public bool ShowSpaces { get; set; }
        public bool ShowTabs { get; set; }
        public bool CutCopyWholeLine { get; set; }
    }

    public class TextEditor : Control
    {
        private TextDocument _document;

        public TextEditor()
        {
            TextArea = new TextArea();
            Document = new TextDocument();
        }

        public TextArea TextArea { get; }

        public TextEditorOptions Options { get; } = new TextEditorOptions();

        public IHighlightingDefinition SyntaxHighlighting { get; set; }

        /// <summary>Raised after the document's text changed.</summary>
        public event EventHandler TextChanged;

        /// <summary>
        /// Declared but never raised by this stub, unlike AvalonEdit, which raises MouseHover and
        /// MouseHoverStopped as the mouse rests over the text and moves off.
        /// </summary>
        public event MouseEventHandler MouseHover;

        public event MouseEventHandler MouseHoverStopped;

        public TextDocument Document
        {
            get => _document;
            set
            {
                if (_document != null)
                    _document.TextChanged -= OnDocumentTextChanged;
                _document = value;
                TextArea.Document = value;
                if (_document != null)
                    _document.TextChanged += OnDocumentTextChanged;
            }
        }

        public string Text
        {
            get => Document?.Text ?? string.Empty;
            set
            {
                if (Document == null)
                    Document = new TextDocument();
                Document.Text = value;
                TextArea.Caret.Offset = 0;
            }
        }

        public int CaretOffset
        {
            get => TextArea.Caret.Offset;
            set => TextArea.Caret.Offset = value;
        }

        /// <summary>The stand-in lays out no text, so no point of the control maps to a position.</summary>
        public TextViewPosition? GetPositionFromPoint(Point point) => null;

        /// <summary>
        /// AvalonEdit scrolls through the editor's ScrollViewer; this stub only stores the offset
        /// on the TextView, unclamped, and nothing scrolls.
        /// </summary>
        public void ScrollToVerticalOffset(double offset) => TextArea.TextView.VerticalOffset = offset;

        public void Cut() => ApplicationCommands.Cut.Execute(null, TextArea);

        public void Copy() => ApplicationCommands.Copy.Execute(null, TextArea);

        public void Paste() => ApplicationCommands.Paste.Execute(null, TextArea);

        private void OnDocumentTextChanged(object sender, EventArgs e) => TextChanged?.Invoke(this, e);
    }
}

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>The caret; its offset stays inside the document.</summary>
    public class Caret
    {
        private readonly TextArea _textArea;
        private int _offset;

        internal Caret(TextArea textArea)
        {
            _textArea = textArea;
        }

        public int Offset
        {
            get => _offset;
            set => _offset = Math.Max(0, Math.Min(value, _textArea.Document?.TextLength ?? 0));
        }
    }

    public class TextArea : Control
    {
        private TextDocument _document;

        public TextArea()
        {
            Caret = new Caret(this);
        }

        public TextView TextView { get; } = new TextView();

        public Caret Caret { get; }

        /// <summary>Margins shown left of the text, first one outermost.</summary>
        public ObservableCollection<UIElement> LeftMargins { get; } = new ObservableCollection<UIElement>();

        public event TextCompositionEventHandler TextEntering;

        public TextDocument Document
        {
            get => _document;
            set
            {
                _document = value;
                TextView.Document = value;
                Caret.Offset = Caret.Offset;
            }
        }

        /// <summary>Raises TextEntering, as typed text does before it is inserted.</summary>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            // Unlike AvalonEdit's TextArea, which then inserts the typed text into the document
            // unless a handler set Handled and raises TextEntered, this stub inserts nothing.
            TextEntering?.Invoke(this, e);
            base.OnTextInput(e);
        }
    }
}
