// Stand-in for AvalonEdit's document model (ICSharpCode.AvalonEdit.Document): a text document that keeps and edits
// its text and maps offsets to 1-based lines and columns, segments, and the word-border caret search.
using System;
using System.Windows.Documents;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>A span of the document.</summary>
    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
        int EndOffset { get; }
    }

    /// <summary>A 1-based line and column.</summary>
    public struct TextLocation
    {
        public TextLocation(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; }
        public int Column { get; }
    }

    public enum CaretPositioningMode
    {
        Normal,
        WordBorder,
        WordStart
    }

    /// <summary>The editor's text. TextChanged is raised after every change of the text.</summary>
    public class TextDocument
    {
        private string _text;

        public TextDocument() : this(string.Empty)
        {
        }

        public TextDocument(string initialText)
        {
            _text = initialText ?? string.Empty;
        }

        public event EventHandler TextChanged;

        public string Text
        {
            get => _text;
            set
            {
                _text = value ?? string.Empty;
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int TextLength => _text.Length;

        public string GetText(int offset, int length) => _text.Substring(offset, length);

        public void Replace(int offset, int length, string text)
        {
            Text = _text.Substring(0, offset) + text + _text.Substring(offset + length);
        }

        public void Replace(ISegment segment, string text) => Replace(segment.Offset, segment.Length, text);

        /// <summary>Offset of a 1-based line and column; a column outside the line is clamped to it.</summary>
        public int GetOffset(int line, int column)
        {
            if (line < 1)
                throw new ArgumentOutOfRangeException(nameof(line));
            int start = 0;
            for (int l = 1; l < line; l++)
            {
                var next = _text.IndexOf('\n', start);
                if (next < 0)
                    throw new ArgumentOutOfRangeException(nameof(line));
                start = next + 1;
            }
            var end = _text.IndexOf('\n', start);
            if (end < 0)
                end = _text.Length;
            else if (end > start && _text[end - 1] == '\r')
                end--;
            return start + Math.Max(0, Math.Min(column - 1, end - start));
        }

        public TextLocation GetLocation(int offset)
        {
            if (offset < 0 || offset > _text.Length)
                throw new ArgumentOutOfRangeException(nameof(offset));
            int line = 1, lineStart = 0;
            for (int i = 0; i < offset; i++)
            {
                if (_text[i] == '\n')
                {
                    line++;
                    lineStart = i + 1;
                }
            }
            return new TextLocation(line, offset - lineStart + 1);
        }
    }

    public static class TextUtilities
    {
        /// <summary>
        /// The next caret stop from offset in the direction; with WordBorder it is where the kind of character
        /// (word, white space, other) changes. -1 when there is none.
        /// </summary>
        public static int GetNextCaretPosition(TextDocument textSource, int offset, LogicalDirection direction, CaretPositioningMode mode)
        {
            var text = textSource.Text;
            if (direction == LogicalDirection.Forward)
            {
                if (offset >= text.Length)
                    return -1;
                var pos = offset + 1;
                if (mode != CaretPositioningMode.Normal)
                    while (pos < text.Length && Kind(text[pos - 1]) == Kind(text[pos]))
                        pos++;
                return pos;
            }
            else
            {
                if (offset <= 0)
                    return -1;
                var pos = offset - 1;
                if (mode != CaretPositioningMode.Normal)
                    while (pos > 0 && Kind(text[pos - 1]) == Kind(text[pos]))
                        pos--;
                return pos;
            }
        }

        private static int Kind(char c) => char.IsLetterOrDigit(c) || c == '_' ? 0 : char.IsWhiteSpace(c) ? 1 : 2;
    }
}
